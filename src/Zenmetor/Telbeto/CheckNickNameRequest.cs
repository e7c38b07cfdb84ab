/*
 * Carries a nickname and the game it belongs to for a check. Both constructors store these two
 * values, take protocolVersion and clientSdkVersion from Config when the object is built, and set
 * passthrough to null or to the caller's value. ToString prints the fields one per line.
 */
using System;


namespace zenmetor.Telbeto {
public class CheckNickNameRequest : AbstractTelbetoMessage {
    // Constructors
    public CheckNickNameRequest (String nickName, String gameId) {
        // Stored as given; the nickname is not trimmed or validated here.
        this.nickName = nickName;
        this.gameId = gameId;
        // Config values are copied once, at construction.
        this.protocolVersion = Config.protocolVersion;
        this.clientSdkVersion = Config.clientSdkVersion;
        passthrough = null;
    }
    /// <summary>
    /// Same as the two-argument form, with the caller's passthrough kept.
    /// </summary>
    public CheckNickNameRequest (String nickName, String gameId, String passthrough) {
        this.nickName = nickName;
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
    public String nickName {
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
        // Null strings print as empty text, and passthrough closes the string without a newline.
        string str = 
                "CheckNickNameRequest: \n" + 
                "  nickName: " + nickName + "\n" + 
                "  gameId: " + gameId + "\n" + 
                "  protocolVersion: " + protocolVersion + "\n" + 
                "  clientSdkVersion: " + clientSdkVersion + "\n" + 
                                 "  passthrough: " + passthrough;

        return str;
    }
    
}
}
