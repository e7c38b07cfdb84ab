/*
 * Holds the reply to an all-attributes deletion: the player's details and the inherited status.
 */
using System;


namespace zenmetor.Telbeto {
public class DeleteAllAttributesResponse : AbstractTelbetoResponseMessage {
    // Default Constructor
    public DeleteAllAttributesResponse (){}


    //-------------------------------------------------------//
    // Instance Properties

    /** 
    * Typed: PlayerInfo 
    */
    public PlayerInfo playerInfo {
        get;
        set;
    }
    
    
    //-------------------------------------------------------//
    // Serialization

    //--------------------------------------
    // Object Serialization

    public override string ToString() {
        // A null playerInfo leaves an empty line under its label before the status.
        string str = 
                "DeleteAllAttributesResponse: \n" + 
                "  playerInfo: \n" + playerInfo + "\n" + 
                                 "  " + StatusToString();

        return str;
    }
    
}
}
