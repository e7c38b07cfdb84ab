/*
 * Carries a player id and a list of attribute names for deletion, with passthrough null or
 * supplied. The constructors keep the caller's list object itself rather than a copy, so changes
 * the caller makes to that list after construction show up in this request and in its ToString
 * output.
 */
using System;
using System.Collections.Generic;


namespace zenmetor.Telbeto {
public class DeleteAttributesRequest : AbstractTelbetoMessage {
    // Constructors
    public DeleteAttributesRequest (String playerId, List<String> attributeNames) {
        this.playerId = playerId;
        this.attributeNames = attributeNames;
        passthrough = null;
    }
    public DeleteAttributesRequest (String playerId, List<String> attributeNames, String passthrough) {
        this.playerId = playerId;
        this.attributeNames = attributeNames;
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
        // Starts empty so a null or empty list prints nothing after its label.
        string attributeNamesString = String.Empty;
        if( attributeNames != null ) {
            foreach( var obj in attributeNames ) {
                // Names are joined with two trailing spaces each, so ["hp", "mp"] gives "hp  mp
                // ".
                attributeNamesString += obj + "  ";
            }
        }

        string str = 
                "DeleteAttributesRequest: \n" + 
                "  playerId: " + playerId + "\n" + 
                "  attributeNames: " + attributeNamesString + "\n" + 
                                 "  passthrough: " + passthrough;

        return str;
    }
    
}
}
