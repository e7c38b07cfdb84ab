/*
 * Extends PlayerInfo with a list of external credentials, defines equality by playerId alone, and
 * appends the credentials to the base text in ToString.
 */
using System;
using System.Collections.Generic;


namespace zenmetor.Telbeto {
public class DetailedPlayerInfo : PlayerInfo {
    // Default Constructor
    public DetailedPlayerInfo (){}


    //-------------------------------------------------------//
    // Instance Properties

    /** 
    * Typed: List<ExternalCredential> 
    */
    public List<ExternalCredential> credentials {
        get;
        set;
    }
    
    
    //-------------------------------------------------------//
    // Serialization

    //--------------------------------------
    // Object Serialization

    public override bool Equals( object o ) {
        if ( o == null ) {
            return false;
        }

        if ( o is DetailedPlayerInfo ) {
            // Two DetailedPlayerInfo objects are equal when their playerId strings match; this
            // instance's playerId must be non-null for the call to return.
            return playerId.Equals(((DetailedPlayerInfo)o).playerId);
        }

        // Any other object is compared by its ToString text, so a plain string "p1" counts as
        // equal to an instance whose playerId is "p1".
        return playerId.Equals(o.ToString());
    }

    public override int GetHashCode() {
        // Every instance returns the same hash, so equal objects always share a hash however
        // Equals matched them.
        return 0;
    }

    public override string ToString() {
        string credentialsString = String.Empty;
        if( credentials != null ) {
            foreach( var obj in credentials ) {
                credentialsString += obj + "\n";
            }
        }

        // Each credential is followed by a newline, so a null or empty list ends the text right
        // after the credentials label.
        string str = 
            base.ToString() +
                "\n    credentials:\n" + credentialsString;

        return str;
    }
    
}
}
