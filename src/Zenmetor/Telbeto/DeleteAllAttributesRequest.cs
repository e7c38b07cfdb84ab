/*
 * Carries a single player id for an all-attributes deletion, with passthrough set to null or to
 * the given value.
 */
using System;


namespace zenmetor.Telbeto {
public class DeleteAllAttributesRequest : AbstractTelbetoMessage {
    // Constructors
    public DeleteAllAttributesRequest (String playerId) {
        // The player id is stored as given; null is not rejected here.
        this.playerId = playerId;
        passthrough = null;
    }
    public DeleteAllAttributesRequest (String playerId, String passthrough) {
        this.playerId = playerId;
        this.passthrough = passthrough;
    }

    //-------------------------------------------------------//
    // Instance Properties

    /** 
    * Typed: String 
    */
    public String playerId {
        get;
        set;
    }
    
    
    //-------------------------------------------------------//
    // Serialization

    //--------------------------------------
    // Object Serialization

    public override string ToString() {
        // Two lines under the class name: the player id, then passthrough.
        string str = 
                "DeleteAllAttributesRequest: \n" + 
                "  playerId: " + playerId + "\n" + 
                                 "  passthrough: " + passthrough;

        return str;
    }
    
}
}
