/*
 * Holds the reply for a multi-player attribute lookup: a list of PlayerAndAttributes entries and
 * the inherited status.
 */
using System;
using System.Collections.Generic;


namespace zenmetor.Telbeto {
public class GetAttributesForPlayersResponse : AbstractTelbetoResponseMessage {
    // Default Constructor
    public GetAttributesForPlayersResponse (){}


    //-------------------------------------------------------//
    // Instance Properties

    /** 
    * Typed: List<PlayerAndAttributes> 
    */
    public List<PlayerAndAttributes> playerAndAttributesList {
        get;
        set;
    }
    
    
    //-------------------------------------------------------//
    // Serialization

    //--------------------------------------
    // Object Serialization

    public override string ToString() {
        // Starts empty so a null list prints only the label and a blank line.
        string playerAndAttributesListString = String.Empty;
        if( playerAndAttributesList != null ) {
            foreach( var obj in playerAndAttributesList ) {
                // Entries are separated by two spaces, not newlines, so they run together in one
                // stretch of text after the label.
                playerAndAttributesListString += obj + "  ";
            }
        }

        string str = 
                "GetAttributesForPlayersResponse: \n" + 
                "  playerAndAttributesList: \n" + playerAndAttributesListString + "\n" + 
                                 "  " + StatusToString();

        return str;
    }
    
}
}
