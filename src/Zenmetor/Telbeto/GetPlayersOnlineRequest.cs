/*
 * Carries a list of player ids to check for online presence, with passthrough null or supplied.
 * The list is kept by reference, so later changes by the caller show in this request.
 */
using System;
using System.Collections.Generic;


namespace zenmetor.Telbeto {
public class GetPlayersOnlineRequest : AbstractTelbetoMessage {
    // Constructors
    public GetPlayersOnlineRequest (List<String> playerIds) {
        this.playerIds = playerIds;
        passthrough = null;
    }
    public GetPlayersOnlineRequest (List<String> playerIds, String passthrough) {
        this.playerIds = playerIds;
        this.passthrough = passthrough;
    }

    //-------------------------------------------------------//
    // Instance Properties

    /** 
    * Typed: List<String> 
    */
    public List<String> playerIds {
        get;
        set;
    }
    
    
    //-------------------------------------------------------//
    // Serialization

    //--------------------------------------
    // Object Serialization

    public override string ToString() {
        // Starts empty so a null list prints nothing after its label.
        string playerIdsString = String.Empty;
        if( playerIds != null ) {
            foreach( var obj in playerIds ) {
                // Ids are joined with two trailing spaces each, so ["a", "b"] gives "a  b  ".
                playerIdsString += obj + "  ";
            }
        }

        string str = 
                "GetPlayersOnlineRequest: \n" + 
                "  playerIds: " + playerIdsString + "\n" + 
                                 "  passthrough: " + passthrough;

        return str;
    }
    
}
}
