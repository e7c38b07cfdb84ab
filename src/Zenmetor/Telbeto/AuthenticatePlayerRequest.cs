/*
 * Carries a password authentication request: login id, password, game, platform and store, plus
 * protocol and client SDK versions. Each constructor copies its arguments and reads the two
 * versions from Config when the object is built. The five-argument form sets passthrough to null,
 * while the six-argument form keeps the caller's value. ToString renders all fields one per line.
 */
using System;


namespace zenmetor.Telbeto {
public class AuthenticatePlayerRequest : AbstractTelbetoMessage {
    // Constructors
    public AuthenticatePlayerRequest (String loginId, String password, String gameId, PlatformType platform, String store) {
        // Values are stored unchanged; no argument is validated here.
        this.loginId = loginId;
        this.password = password;
        this.gameId = gameId;
        this.platform = platform;
        this.store = store;
        // The versions are copied from Config at construction time rather than supplied by the
        // caller.
        this.protocolVersion = Config.protocolVersion;
        this.clientSdkVersion = Config.clientSdkVersion;
        passthrough = null;
    }
    /// <summary>
    /// Takes the same arguments in the same order as the first constructor, with passthrough
    /// appended.
    /// </summary>
    public AuthenticatePlayerRequest (String loginId, String password, String gameId, PlatformType platform, String store, String passthrough) {
        this.loginId = loginId;
        this.password = password;
        this.gameId = gameId;
        this.platform = platform;
        this.store = store;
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
    public String password {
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
    * Typed: PlatformType 
    */
    public PlatformType platform {
        get;
        set;
    }
	
    /** 
    * Typed: String 
    */
    public String store {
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
        // Each field is written as stored, one per line, with null strings printing as empty text
        // and passthrough closing the string without a newline.
        string str = 
                "AuthenticatePlayerRequest: \n" + 
                "  loginId: " + loginId + "\n" + 
                "  password: " + password + "\n" + 
                "  gameId: " + gameId + "\n" + 
                "  platform: " + platform + "\n" + 
                "  store: " + store + "\n" + 
                "  protocolVersion: " + protocolVersion + "\n" + 
                "  clientSdkVersion: " + clientSdkVersion + "\n" + 
                                 "  passthrough: " + passthrough;

        return str;
    }
    
}
}
