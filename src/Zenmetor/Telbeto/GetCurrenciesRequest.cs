/*
 * Carries a currency query with no parameters of its own; the constructors only set passthrough to
 * null or to the given value.
 */
using System;


namespace zenmetor.Telbeto {
public class GetCurrenciesRequest : AbstractTelbetoMessage {
    // Constructors
    public GetCurrenciesRequest () {
        passthrough = null;
    }
    public GetCurrenciesRequest (String passthrough) {
        this.passthrough = passthrough;
    }
    
    
    //-------------------------------------------------------//
    // Serialization

    //--------------------------------------
    // Object Serialization

    public override string ToString() {
        // Prints just the class name and passthrough.
        string str = 
                "GetCurrenciesRequest: \n" + 
                                 "  passthrough: " + passthrough;

        return str;
    }
    
}
}
