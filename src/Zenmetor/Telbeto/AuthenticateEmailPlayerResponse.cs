/*
 * Holds the reply to an email authentication: the player's id, a session token, player details,
 * the login id and the session expiry, plus the status kept by AbstractTelbetoResponseMessage.
 * Only the parameterless constructor exists, so each field is filled through its setter after
 * construction. ToString renders the fields as an indented multi-line dump that ends with the
 * status line.
 */
using System;


namespace zenmetor.Telbeto {
public class AuthenticateEmailPlayerResponse : AbstractTelbetoResponseMessage {
    // Default Constructor
    public AuthenticateEmailPlayerResponse (){}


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
        // A null string or null playerInfo prints as empty text, and an expireTime that was never
        // assigned prints as DateTime.MinValue; the status from StatusToString always comes last.
        string str = 
                "AuthenticateEmailPlayerResponse: \n" + 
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
