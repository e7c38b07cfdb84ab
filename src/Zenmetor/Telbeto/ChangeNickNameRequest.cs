/*
 * Carries a current nickname and a proposed nickname. Unlike the authentication requests, its
 * constructors attach no protocol or SDK version; they only store the two names and set
 * passthrough either to null or to the supplied value.
 */
using System;


namespace zenmetor.Telbeto {
public class ChangeNickNameRequest : AbstractTelbetoMessage {
    // Constructors
    public ChangeNickNameRequest (String currentName, String proposedName) {
        // Neither name is checked, so equal, empty or null names are stored as given.
        this.currentName = currentName;
        this.proposedName = proposedName;
        passthrough = null;
    }
    public ChangeNickNameRequest (String currentName, String proposedName, String passthrough) {
        this.currentName = currentName;
        this.proposedName = proposedName;
        this.passthrough = passthrough;
    }

    //-------------------------------------------------------//
    // Instance Properties

    /** 
    * Typed: String 
    */
    public String currentName {
        get;
        set;
    }
	
    /** 
    * Typed: String 
    */
    public String proposedName {
        get;
        set;
    }
    
    
    //-------------------------------------------------------//
    // Serialization

    //--------------------------------------
    // Object Serialization

    public override string ToString() {
        // Prints three lines under the class name: the two names, then passthrough, with null
        // values printing as empty text.
        string str = 
                "ChangeNickNameRequest: \n" + 
                "  currentName: " + currentName + "\n" + 
                                 "  proposedName: " + proposedName + "\n" + 
                                 "  passthrough: " + passthrough;

        return str;
    }
    
}
}
