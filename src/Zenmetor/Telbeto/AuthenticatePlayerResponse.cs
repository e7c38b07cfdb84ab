using System;


namespace zenmetor.Telbeto {
/// <summary>
/// Response to a password sign-in. Unlike the other sign-in responses, it has no zenmetorId.
/// </summary>
public class AuthenticatePlayerResponse : AbstractTelbetoResponseMessage {
    // Default Constructor
    public AuthenticatePlayerResponse (){}


    //-------------------------------------------------------//
    // Instance Properties

    /** 
    * Typed: string 
    */
    public string loginId {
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
    public string session {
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
        // The fields are listed in property order, and the base status comes last.
        string str = 
                "AuthenticatePlayerResponse: \n" + 
                "  loginId: " + loginId + "\n" + 
                "  playerInfo: \n" + playerInfo + "\n" + 
                "  session: " + session + "\n" + 
                                 "  expireTime: " + expireTime + "\n" + 
                                 "  " + StatusToString();

        return str;
    }
    
}
}
