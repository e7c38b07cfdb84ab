/*
 * Holds the reply to a nickname change: a list of suggested names alongside the inherited status.
 * ToString flattens that list onto a single line placed before the status.
 */
using System;
using System.Collections.Generic;


namespace zenmetor.Telbeto {
public class ChangeNickNameResponse : AbstractTelbetoResponseMessage {
    // Default Constructor
    public ChangeNickNameResponse (){}


    //-------------------------------------------------------//
    // Instance Properties

    /** 
    * Typed: List<String> 
    */
    public List<String> suggestedNames {
        get;
        set;
    }
    
    
    //-------------------------------------------------------//
    // Serialization

    //--------------------------------------
    // Object Serialization

    public override string ToString() {
        // Starts empty so that a null or empty list prints nothing after the label.
        string suggestedNamesString = String.Empty;
        if( suggestedNames != null ) {
            foreach( var obj in suggestedNames ) {
                // Each name is followed by two spaces, so ["a", "b"] becomes "a  b  " with a
                // trailing gap.
                suggestedNamesString += obj + "  ";
            }
        }

        string str = 
                "ChangeNickNameResponse: \n" + 
                "  suggestedNames: " + suggestedNamesString + "\n" + 
                                 "  " + StatusToString();

        return str;
    }
    
}
}
