/*
 * Holds the reply to a currency query: the player's details and a list of Currency entries, plus
 * the inherited status.
 */
using System;
using System.Collections.Generic;


namespace zenmetor.Telbeto {
public class GetCurrenciesResponse : AbstractTelbetoResponseMessage {
    // Default Constructor
    public GetCurrenciesResponse (){}


    //-------------------------------------------------------//
    // Instance Properties

    /** 
    * Typed: PlayerInfo 
    */
    public PlayerInfo playerInfo {
        get;
        set;
    }
    /** 
    * Typed: List< Currency > 
    */
    public List<Currency> currencies {
        get;
        set;
    }
    
    
    //-------------------------------------------------------//
    // Serialization

    //--------------------------------------
    // Object Serialization

    public override string ToString() {
        // Starts with a newline, unlike the other list builders, so the first currency begins
        // below the label; with a null or empty list only that newline remains.
        string currenciesString = "\n";
        if( currencies != null ) {
            foreach( var obj in currencies ) {
                // Each Currency prints as two indented lines followed by a newline, e.g. type 1
                // and value 500 add "    type: 1" and "    value: 500".
                currenciesString += obj + "\n";
            }
        }

        string str = 
                "GetCurrenciesResponse: \n" + 
                "  playerInfo: \n" + playerInfo + "\n" + 
                "  currencies: " + currenciesString + 
                                 "  " + StatusToString();

        return str;
    }
    
}
}
