/*
 * Holds only the inherited status for a password-reset reply, which ToString prints under the
 * class name.
 */
using System;


namespace zenmetor.Telbeto {
public class ForgotEmailPasswordResponse : AbstractTelbetoResponseMessage {
    // Default Constructor
    public ForgotEmailPasswordResponse (){}
    
    
    //-------------------------------------------------------//
    // Serialization

    //--------------------------------------
    // Object Serialization

    public override string ToString() {
        string str = 
                "ForgotEmailPasswordResponse: \n" + 
                                 "  " + StatusToString();

        return str;
    }
    
}
}
