/*
 * Carries a list of player ids and a list of attribute names for a multi-player attribute lookup,
 * with passthrough null or supplied. Both lists are kept by reference, so later edits to them by
 * the caller show in this request. ToString flattens each list onto one line.
 */
using System;
using System.Collections.Generic;


namespace zenmetor.Telbeto {
public class GetAttributesForPlayersRequest : AbstractTelbetoMessage {
    // Constructors
    public GetAttributesForPlayersRequest (List<String> playerIds, List<String> attributeNames) {
        this.playerIds = playerIds;
        this.attributeNames = attributeNames;
        passthrough = null;
    }
    public GetAttributesForPlayersRequest (List<String> playerIds, List<String> attributeNames, String passthrough) {
        this.playerIds = playerIds;
        this.attributeNames = attributeNames;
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
	
    /** 
    * Typed: List<String> 
    */
    public List<String> attributeNames {
        get;
        set;
    }
    
    
    //-------------------------------------------------------//
    // Serialization

    //--------------------------------------
    // Object Serialization

    public override string ToString() {
        // Both lists use the same pattern: start empty, then append each item followed by two
        // spaces, so a null list prints nothing.
        string playerIdsString = String.Empty;
        if( playerIds != null ) {
            foreach( var obj in playerIds ) {
                playerIdsString += obj + "  ";
            }
        }

        // For attributeNames ["level"] this yields "level  ".
        string attributeNamesString = String.Empty;
        if( attributeNames != null ) {
            foreach( var obj in attributeNames ) {
                attributeNamesString += obj + "  ";
            }
        }

        // The two flattened lists get a line each, then passthrough closes the string.
        string str = 
                "GetAttributesForPlayersRequest: \n" + 
                "  playerIds: " + playerIdsString + "\n" + 
                "  attributeNames: " + attributeNamesString + "\n" + 
                                 "  passthrough: " + passthrough;

        return str;
    }
    
}
}
