/*
 * Carries a password-reset request for an email address within a game, optionally with a language
 * code. Both constructors read protocolVersion and clientSdkVersion from Config at construction
 * and always set passthrough to null, since neither takes a passthrough argument. ToString prints
 * every field one per line.
 */
using System;


namespace zenmetor.Telbeto {
public class ForgotEmailPasswordRequest : AbstractTelbetoMessage {
    // Constructors
    public ForgotEmailPasswordRequest (String email, String gameId) {
        // The email is stored as given; its format is not checked.
        this.email = email;
        this.gameId = gameId;
        this.protocolVersion = Config.protocolVersion;
        this.clientSdkVersion = Config.clientSdkVersion;
        // The two-argument form carries no language code.
        this.languageCode = null;
        passthrough = null;
    }
    /// <summary>
    /// Same as the two-argument form but stores the given languageCode; passthrough is still null.
    /// </summary>
    public ForgotEmailPasswordRequest (String email, String gameId, String languageCode) {
        this.email = email;
        this.gameId = gameId;
        this.protocolVersion = Config.protocolVersion;
        this.clientSdkVersion = Config.clientSdkVersion;
        this.languageCode = languageCode;
        passthrough = null;
    }

    //-------------------------------------------------------//
    // Instance Properties

    /** 
    * Typed: String 
    */
    public String email {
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
    * Typed: String 
    */
    public String languageCode {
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
        // languageCode prints after the versions, not in declaration order, and a null code prints
        // as empty text.
        string str = 
                "ForgotEmailPasswordRequest: \n" + 
                "  email: " + email + "\n" + 
                "  gameId: " + gameId + "\n" + 
                "  protocolVersion: " + protocolVersion + "\n" + 
                "  clientSdkVersion: " + clientSdkVersion + "\n" + 
                "  languageCode: " + languageCode + "\n" + 
                                 "  passthrough: " + passthrough;

        return str;
    }
    
}
}
