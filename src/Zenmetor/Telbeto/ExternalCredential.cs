/*
 * Pairs a credential type with a credential id string, both set through setters after
 * parameterless construction.
 */
using System;


namespace zenmetor.Telbeto {
public class ExternalCredential {
    // Default Constructor
    public ExternalCredential (){}


    //-------------------------------------------------------//
    // Instance Properties

    /** 
    * Typed: PlayerCredentialType 
    */
    public PlayerCredentialType credentialType {
        get;
        set;
    }
	
    /** 
    * Typed: String 
    */
    public String credentialId {
        get;
        set;
    }
    
    
    //-------------------------------------------------------//
    // Serialization

    //--------------------------------------
    // Object Serialization

    public override string ToString() {
        // Six-space indentation nests each credential under the credentials label that
        // DetailedPlayerInfo prints, two lines per credential.
        string str = 
                "      credentialType: " + credentialType + "\n" + 
                                 "      credentialId: " + credentialId;

        return str;
    }
    
}
}
