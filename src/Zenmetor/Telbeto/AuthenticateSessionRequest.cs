/*
 * Carries a session authentication request built from a login id, a session id and a game id. Both
 * constructors store these three values, read protocolVersion and clientSdkVersion from Config at
 * construction, and set the inherited passthrough either to null or to the caller's value.
 * ToString lists the fields one per line with passthrough last.
 */
using System;


namespace zenmetor.Telbeto {
public class AuthenticateSessionRequest : AbstractTelbetoMessage {
    // Constructors
    public AuthenticateSessionRequest (String loginId, String sessionId, String gameId) {
        // Arguments are kept as given, with no null or format checks.
        this.loginId = loginId;
        this.sessionId = sessionId;
        this.gameId = gameId;
        // The versions come from Config at the moment of construction, so the caller cannot supply
        // them.
        this.protocolVersion = Config.protocolVersion;
        this.clientSdkVersion = Config.clientSdkVersion;
        passthrough = null;
    }
    /// <summary>
    /// Identical to the three-argument constructor except that the caller's passthrough is stored.
    /// </summary>
    public AuthenticateSessionRequest (String loginId, String sessionId, String gameId, String passthrough) {
        this.loginId = loginId;
        this.sessionId = sessionId;
        this.gameId = gameId;
        this.protocolVersion = Config.protocolVersion;
        this.clientSdkVersion = Config.clientSdkVersion;
        this.passthrough = passthrough;
    }

    //-------------------------------------------------------//
    // Instance Properties

    /** 
    * Typed: String 
    */
    public String loginId {
        get;
        set;
    }
	
    /** 
    * Typed: String 
    */
    public String sessionId {
        get;
        set;
    }
	
    /** 
    * Typed: String 
    */
    public String gameId {
        get;
        set;
    }
	
    /** 
    * Typed: int 
    */
    public int protocolVersion {
        get;
        set;
    }
	
    /** 
    * Typed: String 
    */
    public String clientSdkVersion {
        get;
        set;
    }
    
    
    //-------------------------------------------------------//
    // Serialization

    //--------------------------------------
    // Object Serialization

    public override string ToString() {
        // Null strings print as empty text, and the result has no trailing newline.
        string str = 
                "AuthenticateSessionRequest: \n" + 
                "  loginId: " + loginId + "\n" + 
                "  sessionId: " + sessionId + "\n" + 
                "  gameId: " + gameId + "\n" + 
                "  protocolVersion: " + protocolVersion + "\n" + 
                "  clientSdkVersion: " + clientSdkVersion + "\n" + 
                                 "  passthrough: " + passthrough;

        return str;
    }
    
}
}
