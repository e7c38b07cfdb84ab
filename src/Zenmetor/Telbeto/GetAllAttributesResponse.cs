/*
 * Holds the reply listing a player's attributes: the player's details and a list of
 * PlayerAttribute entries, plus the inherited status.
 */
using System;
using System.Collections.Generic;


namespace zenmetor.Telbeto {
public class GetAllAttributesResponse : AbstractTelbetoResponseMessage {
    // Default Constructor
    public GetAllAttributesResponse (){}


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
    * Typed: List< PlayerAttribute > 
    */
    public List<PlayerAttribute> attributes {
        get;
        set;
    }
    
    
    //-------------------------------------------------------//
    // Serialization

    //--------------------------------------
    // Object Serialization

    public override string ToString() {
        // Starts empty so a null list prints nothing under the attributes label.
        string attributesString = String.Empty;
        if( attributes != null ) {
            foreach( var obj in attributes ) {
                // Each attribute gets its own line, and nothing else separates the list from what
                // follows, so the status line comes right after the last attribute.
                attributesString += obj + "\n";
            }
        }

        string str = 
                "GetAllAttributesResponse: \n" + 
                "  playerInfo: \n" + playerInfo + "\n" + 
                "  attributes: \n" + attributesString + 
                                 "  " + StatusToString();

        return str;
    }
    
}
}
