/*
 * Carries a single receipt string, with passthrough set to null or to the supplied value. No
 * protocol or SDK version is attached to this request, and the receipt is the only payload field.
 */
using System;


namespace zenmetor.Telbeto {
public class ConsumeInAppPurchaseRequest : AbstractTelbetoMessage {
    // Constructors
    public ConsumeInAppPurchaseRequest (String receipt) {
        // The receipt is stored as given, null or empty included.
        this.receipt = receipt;
        passthrough = null;
    }
    public ConsumeInAppPurchaseRequest (String receipt, String passthrough) {
        this.receipt = receipt;
        this.passthrough = passthrough;
    }

    //-------------------------------------------------------//
    // Instance Properties

    /** 
    * Typed: String 
    */
    public String receipt {
        get;
        set;
    }
    
    
    //-------------------------------------------------------//
    // Serialization

    //--------------------------------------
    // Object Serialization

    public override string ToString() {
        // Prints the receipt and passthrough on separate lines under the class name.
        string str = 
                "ConsumeInAppPurchaseRequest: \n" + 
                "  receipt: " + receipt + "\n" + 
                                 "  passthrough: " + passthrough;

        return str;
    }
    
}
}
