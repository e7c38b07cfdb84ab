/*
 * Carries a single player id for fetching all of that player's attributes, with passthrough set to
 * null or to the given value.
 */
using System;


namespace zenmetor.Telbeto {
public class GetAllAttributesRequest : AbstractTelbetoMessage {
    // Constructors
    public GetAllAttributesRequest (String playerId) {
        // The player id is stored as given; null is not rejected here.
        this.playerId = playerId;
        passthrough = null;
    }
    public GetAllAttributesRequest (String playerId, String passthrough) {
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
                "GetAllAttributesRequest: \n" + 
                "  playerId: " + playerId + "\n" + 
                                 "  passthrough: " + passthrough;

        return str;
    }
    
}
}
