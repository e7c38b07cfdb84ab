/*
 * Pairs an integer currency type with a long amount; it can be built from both values at once or
 * created empty and filled through setters.
 */
using System;


namespace zenmetor.Telbeto {
public class Currency {
    // Constructors
    public Currency (int type, long value) {
        this.type = type;
        this.value = value;
    }

    // Default Constructor
    public Currency (){}


    //-------------------------------------------------------//
    // Instance Properties

    /** 
    * Typed: int 
    */
    public int type {
        get;
        set;
    }
	
    /** 
    * Typed: long 
    */
    public long value {
        // A long, so amounts beyond the int range are held without overflow.
        get;
        set;
    }
    
    
    //-------------------------------------------------------//
    // Serialization

    //--------------------------------------
    // Object Serialization

    public override string ToString() {
        // Each line is indented four spaces so the pair nests under a parent's label, as
        // GetCurrenciesResponse prints it; type 1 and value 500 give "    type: 1" and "    value:
        // 500".
        string str = 
                "    type: " + (type) + "\n" + 
                                 "    value: " + (value);

        return str;
    }
    
}
}
