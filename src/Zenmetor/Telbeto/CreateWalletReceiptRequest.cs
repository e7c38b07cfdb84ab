/*
 * Carries receipt data tied to a currency: an integer currency type, a provider type string, the
 * raw receipt data and the state the receipt starts in. The constructors store these four values
 * and set passthrough to null or to the given value; no protocol or SDK version is attached.
 * ToString lists them one per line.
 */
using System;


namespace zenmetor.Telbeto {
public class CreateWalletReceiptRequest : AbstractTelbetoMessage {
    // Constructors
    public CreateWalletReceiptRequest (int currencyType, String providerType, String receiptData, ReceiptState initialState) {
        // currencyType is a plain int with no range check, so any value, zero or negative
        // included, is kept.
        this.currencyType = currencyType;
        this.providerType = providerType;
        this.receiptData = receiptData;
        this.initialState = initialState;
        passthrough = null;
    }
    /// <summary>
    /// Same four values as the first constructor, plus the caller's passthrough.
    /// </summary>
    public CreateWalletReceiptRequest (int currencyType, String providerType, String receiptData, ReceiptState initialState, String passthrough) {
        this.currencyType = currencyType;
        this.providerType = providerType;
        this.receiptData = receiptData;
        this.initialState = initialState;
        this.passthrough = passthrough;
    }

    //-------------------------------------------------------//
    // Instance Properties

    /** 
    * Typed: int 
    */
    public int currencyType {
        get;
        set;
    }
	
    /** 
    * Typed: String 
    */
    public String providerType {
        get;
        set;
    }
	
    /** 
    * Typed: String 
    */
    public String receiptData {
        get;
        set;
    }
	
    /** 
    * Typed: ReceiptState 
    */
    public ReceiptState initialState {
        get;
        set;
    }
    
    
    //-------------------------------------------------------//
    // Serialization

    //--------------------------------------
    // Object Serialization

    public override string ToString() {
        // initialState prints through its own ToString, and null strings print as empty text.
        string str = 
                "CreateWalletReceiptRequest: \n" + 
                "  currencyType: " + currencyType + "\n" + 
                "  providerType: " + providerType + "\n" + 
                "  receiptData: " + receiptData + "\n" + 
                "  initialState: " + initialState + "\n" + 
                                 "  passthrough: " + passthrough;

        return str;
    }
    
}
}
