/*
 * Holds the reply to account creation: a session token, the new player's details and the session
 * expiry, plus the inherited status. Unlike the authentication responses it has no login id field.
 */
using System;


namespace zenmetor.Telbeto {
public class CreatePlayerResponse : AbstractTelbetoResponseMessage {
    // Default Constructor
    public CreatePlayerResponse (){}


    //-------------------------------------------------------//
    // Instance Properties

    /** 
    * Typed: String 
    */
    public String session {
        get;
        set;
    }
	
    /** 
    * Typed: PlayerInfo 
    */
    public PlayerInfo playerInfo {
        get;
        set;
    }
	
    /** 
    * Typed: DateTime 
    */
    public DateTime expireTime {
        get;
        set;
    }
    
    
    //-------------------------------------------------------//
    // Serialization

    //--------------------------------------
    // Object Serialization

    public override string ToString() {
        // A null session or playerInfo prints as empty text, an unassigned expireTime as
        // DateTime.MinValue, and the status follows on the last line.
        string str = 
                "CreatePlayerResponse: \n" + 
                "  session: " + session + "\n" + 
                "  playerInfo: \n" + playerInfo + "\n" + 
                                 "  expireTime: " + expireTime + "\n" + 
                                 "  " + StatusToString();

        return str;
    }
    
}
}
