/*
 * Holds the reply to an online-presence query: a list of PlayerInfo entries and the inherited
 * status.
 */
using System;
using System.Collections.Generic;


namespace zenmetor.Telbeto {
public class GetPlayersOnlineResponse : AbstractTelbetoResponseMessage {
    // Default Constructor
    public GetPlayersOnlineResponse (){}


    //-------------------------------------------------------//
    // Instance Properties

    /** 
    * Typed: List<PlayerInfo> 
    */
    public List<PlayerInfo> players {
        get;
        set;
    }
    
    
    //-------------------------------------------------------//
    // Serialization

    //--------------------------------------
    // Object Serialization

    public override string ToString() {
        // Starts empty so a null list leaves a blank line under the label.
        string playersString = String.Empty;
        if( players != null ) {
            foreach( var obj in players ) {
                // Each player's text ends with a newline, and one more newline follows the list,
                // leaving a blank line before the status.
                playersString += obj + "\n";
            }
        }

        string str = 
                "GetPlayersOnlineResponse: \n" + 
                "  players:\n" + playersString + "\n" + 
                                 "  " + StatusToString();

        return str;
    }
    
}
}
