/*
 * Holds the reply to a nickname check: one nickname string plus the inherited status, which
 * ToString prints on two lines under the class name.
 */
using System;


namespace zenmetor.Telbeto {
public class CheckNickNameResponse : AbstractTelbetoResponseMessage {
    // Default Constructor
    public CheckNickNameResponse (){}


    //-------------------------------------------------------//
    // Instance Properties

    /** 
    * Typed: string 
    */
    public string nickName {
        get;
        set;
    }
    
    
    //-------------------------------------------------------//
    // Serialization

    //--------------------------------------
    // Object Serialization

    public override string ToString() {
        // A null nickName prints as empty text ahead of the status line.
        string str = 
                "CheckNickNameResponse: \n" + 
                "  nickName: " + nickName + "\n" + 
                                 "  " + StatusToString();

        return str;
    }
    
}
}
