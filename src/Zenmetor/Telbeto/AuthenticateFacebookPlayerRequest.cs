/*
 * Carries the fields of a Facebook authentication request: login id, access token, client id and
 * secret, game, platform and store. Both constructors copy their arguments and stamp
 * protocolVersion and clientSdkVersion from Config, so a request keeps the versions that were
 * current when it was built. The shorter constructor leaves the inherited passthrough null, and
 * the longer one stores the caller's value. ToString lists every field, one per line.
 */
using System;


namespace zenmetor.Telbeto {
public class AuthenticateFacebookPlayerRequest : AbstractTelbetoMessage {
    // Constructors
    public AuthenticateFacebookPlayerRequest (String loginId, String accessToken, String clientId, String clientSecret, String gameId, PlatformType platform, String store) {
        // Arguments are stored exactly as given; nothing here checks for null or empty values.
        this.loginId = loginId;
        this.accessToken = accessToken;
        this.clientId = clientId;
        this.clientSecret = clientSecret;
        this.gameId = gameId;
        this.platform = platform;
        this.store = store;
        // Config is read once, here, so changing Config afterwards does not alter the versions
        // already stored on this object.
        this.protocolVersion = Config.protocolVersion;
        this.clientSdkVersion = Config.clientSdkVersion;
        // Sets the inherited passthrough to null, which ToString prints as empty text after its
        // label.
        passthrough = null;
    }
    /// <summary>
    /// Takes the same arguments in the same order as the first constructor, with passthrough
    /// appended and kept.
    /// </summary>
    public AuthenticateFacebookPlayerRequest (String loginId, String accessToken, String clientId, String clientSecret, String gameId, PlatformType platform, String store, String passthrough) {
        this.loginId = loginId;
        this.accessToken = accessToken;
        this.clientId = clientId;
        this.clientSecret = clientSecret;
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
    public String accessToken {
        get;
        set;
    }
	
    /** 
    * Typed: String 
    */
    public String clientId {
        get;
        set;
    }
	
    /** 
    * Typed: String 
    */
    public String clientSecret {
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
        // Fields print in constructor order, with passthrough last and no trailing newline; a null
        // string prints as nothing and platform prints through its own ToString.
        string str = 
                "AuthenticateFacebookPlayerRequest: \n" + 
                "  loginId: " + loginId + "\n" + 
                "  accessToken: " + accessToken + "\n" + 
                "  clientId: " + clientId + "\n" + 
                "  clientSecret: " + clientSecret + "\n" + 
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
