/*
 * Holds the reply to a purchase consumption: whether it was consumed, when, the player's details
 * and the product id, plus the inherited status. All fields are set after parameterless
 * construction.
 */
using System;


namespace zenmetor.Telbeto {
public class ConsumeInAppPurchaseResponse : AbstractTelbetoResponseMessage {
    // Default Constructor
    public ConsumeInAppPurchaseResponse (){}


    //-------------------------------------------------------//
    // Instance Properties

    /** 
    * Typed: bool 
    */
    public bool consumed {
        // A bool, so it reads false until assigned and an unfilled response looks not consumed.
        get;
        set;
    }
	
    /** 
    * Typed: DateTime 
    */
    public DateTime whenConsumed {
        get;
        set;
    }
	
    /** 
    * Typed: PlayerInfo 
    */
    public PlayerInfo playerInfo {
        get;
        set;
    }
    /** 
    * Typed: string 
    */
    public string productId {
        get;
        set;
    }
    
    
    //-------------------------------------------------------//
    // Serialization

    //--------------------------------------
    // Object Serialization

    public override string ToString() {
        // An unassigned whenConsumed prints as DateTime.MinValue, and a null playerInfo or
        // productId prints as empty text before the status line.
        string str = 
                "ConsumeInAppPurchaseResponse: \n" + 
                "  consumed: " + consumed + "\n" + 
                "  whenConsumed: " + whenConsumed + "\n" + 
                "  playerInfo: \n" + playerInfo + "\n" + 
                                 "  productId: " + productId + "\n" + 
                                 "  " + StatusToString();

        return str;
    }
    
}
}
