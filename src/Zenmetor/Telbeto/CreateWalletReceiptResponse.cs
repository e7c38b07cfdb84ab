/*
 * Holds the reply to a wallet receipt creation: the player's details, the currency and provider
 * types, a receipt id and the initial state, plus the inherited status. All fields are set after
 * parameterless construction.
 */
using System;


namespace zenmetor.Telbeto {
public class CreateWalletReceiptResponse : AbstractTelbetoResponseMessage {
    // Default Constructor
    public CreateWalletReceiptResponse (){}


    //-------------------------------------------------------//
    // Instance Properties

    /** 
    * Typed: PlayerInfo 
    */
    public PlayerInfo playerInfo {
        get;
        set;
    }
	
    /** 
    * Typed: int 
    */
    public int currencyType {
        // An int property, so it reads 0 until assigned.
        get;
        set;
    }
	
    /** 
    * Typed: string 
    */
    public string providerType {
        get;
        set;
    }
	
    /** 
    * Typed: string 
    */
    public string receiptId {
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
        // playerInfo sits on its own line after its label; null values print as empty text and the
        // status closes the output.
        string str = 
                "CreateWalletReceiptResponse: \n" + 
                "  playerInfo: \n" + playerInfo + "\n" + 
                "  currencyType: " + currencyType + "\n" + 
                "  providerType: " + providerType + "\n" + 
                "  receiptId: " + receiptId + "\n" + 
                                 "  initialState: " + initialState + "\n" + 
                                 "  " + StatusToString();

        return str;
    }
    
}
}
