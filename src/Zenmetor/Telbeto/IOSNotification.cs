/*
 * Holds the content of an iOS notification: a message, localization keys with their arguments, and
 * a launch image name. It can be built with all five values at once or created empty and filled
 * through setters, and ToString prints each value on an indented line.
 */
using System;


namespace zenmetor.Telbeto 
{
    public class IOSNotification 
    {
        // Constructors
    	public IOSNotification (String message, String localizedViewButtonKey, String localizedMessageKey, String[] localizedMessageKeyArgs, String launchImage) {
    		// All five values are stored as given, the arguments array by reference, so later
    		// edits to that array show in this object.
    		this.message = message;
    		this.localizedViewButtonKey = localizedViewButtonKey;
    		this.localizedMessageKey = localizedMessageKey;
    		this.localizedMessageKeyArgs = localizedMessageKeyArgs;
    		this.launchImage = launchImage;
    	}
    
        // Default Constructor
    	public IOSNotification (){}
    
    
    	//-------------------------------------------------------//
    	// Instance Properties
    
    	/** 
    	* Typed: String 
    	*/
    	public String message {
    		get;
    		set;
    	}
    	
	    /** 
	    * Typed: String 
	    */
	    public String localizedViewButtonKey {
	    	get;
	    	set;
	    }
    	
	    /** 
	    * Typed: String 
	    */
	    public String localizedMessageKey {
	    	get;
	    	set;
	    }
    	
	    /** 
	    * Typed: String[] 
	    */
	    public String[] localizedMessageKeyArgs {
	    	get;
	    	set;
	    }
    	
	    /** 
	    * Typed: String 
	    */
	    public String launchImage {
	    	get;
	    	set;
	    }
        
        
        //-------------------------------------------------------//
        // Serialization
    
        //--------------------------------------
        // Object Serialization
    
        public override string ToString() {
        	// Four-space indentation nests these lines under a parent label; null values print as
        	// empty text.
        	string str = 
        			"    message: " + message + "\n" + 
        			"    localizedViewButtonKey: " + localizedViewButtonKey + "\n" + 
        			"    localizedMessageKey: " + localizedMessageKey + "\n" + 
        			"    localizedMessageKeyArgs: " + localizedMessageKeyArgs + "\n" + 
        					 "    launchImage: " + launchImage;
    
    		return str;
        }
    
    }
}
