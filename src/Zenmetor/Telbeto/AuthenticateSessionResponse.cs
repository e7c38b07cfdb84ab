/*
 * Holds the reply to a session authentication: the player's id, a session token, player details,
 * the login id and the session expiry, plus the inherited status. Only the parameterless
 * constructor exists, so each field is set through its setter, and ToString renders them as an
 * indented dump closed by the status line.
 */
using System;


namespace zenmetor.Telbeto {
public class AuthenticateSessionResponse : AbstractTelbetoResponseMessage {
    // Default Constructor
    public AuthenticateSessionResponse (){}


    //-------------------------------------------------------//
    // Instance Properties

    /** 
    * Typed: string 
    */
    public string zenmetorId {
        get;
        set;
    }
	
    /** 
    * Typed: string 
    */
    public string session {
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
    * Typed: string 
    */
    public string loginId {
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
        // A null string or playerInfo prints as empty text and an unassigned expireTime as
        // DateTime.MinValue; the status line always comes last.
        string str = 
                "AuthenticateSessionResponse: \n" + 
                "  zenmetorId: " + zenmetorId + "\n" + 
                "  session: " + session + "\n" + 
                "  playerInfo: \n" + playerInfo + "\n" + 
                                 "  loginId: " + loginId + "\n" + 
                                 "  expireTime: " + expireTime + "\n" + 
                                 "  " + StatusToString();

        return str;
    }
    
}
}
