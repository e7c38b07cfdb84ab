/*
 * Carries a new-account request: login id, password, game, platform and store, with
 * protocolVersion and clientSdkVersion copied from Config when built. Two constructors exist and
 * their argument order differs: the five-argument form takes platform before store, while the
 * six-argument form takes store before platform and then passthrough. ToString prints the other
 * fields as stored.
 */
using System;


namespace zenmetor.Telbeto {
public class CreatePlayerRequest : AbstractTelbetoMessage {
    // Constructors
    public CreatePlayerRequest (String loginId, String password, String gameId, PlatformType platform, String store) {
        // Each argument is stored as given, with no validation.
        this.loginId = loginId;
        this.password = password;
        this.gameId = gameId;
        this.platform = platform;
        this.store = store;
        // The versions are read from Config at construction, not taken from the caller.
        this.protocolVersion = Config.protocolVersion;
        this.clientSdkVersion = Config.clientSdkVersion;
        // No passthrough is carried through this constructor.
        passthrough = null;
    }
    /// <summary>
    /// Callers must pass store as the fourth argument and platform as the fifth here, the reverse
    /// of the five-argument constructor, with passthrough last.
    /// </summary>
    public CreatePlayerRequest (String loginId, String password, String gameId, String store, PlatformType platform, String passthrough) {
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
        // The password is masked; every other field is printed as-is.
        string str = 
                "CreatePlayerRequest: \n" + 
                "  loginId: " + loginId + "\n" + 
                "  password: " + (password == null ? "null" : "********") + "\n" + 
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
