/*
 * Describes a group invitation: its id, the recipient's PlayerInfo, the group name and type, a
 * creation time and an optional expiry in milliseconds. It does not derive from the message base
 * classes and has no passthrough. Three constructors build it with or without an expiry, or empty
 * so the setters can fill it later.
 */
using System;

namespace zenmetor.Telbeto
{
	public class SentGroupInvite {
        public string invitationId	{ get; set; }
        		
        public PlayerInfo recipientPlayerInfo	{ get; set; }
        		
        public string groupName	{ get; set; }
        		
        public string groupType	{ get; set; }
        		
        public DateTime createDate	{ get; set; }

        public long? expirationInMillis { get; set; }
        	
	 	/// <summary>
	 	/// Leaves expirationInMillis null, which ToString shows as an empty value.
	 	/// </summary>
	 	public SentGroupInvite(
	            string invitationId, 
	            PlayerInfo recipientPlayerInfo, 
	            string groupName, 
	            string groupType,
	            DateTime createDate) {
	        this.invitationId = invitationId;
	        this.recipientPlayerInfo = recipientPlayerInfo;
	        this.groupName = groupName;
	        this.groupType = groupType;
	        this.createDate = createDate;	        
	    }       		

        public SentGroupInvite(
                string invitationId, 
                PlayerInfo recipientPlayerInfo, 
                string groupName, 
                string groupType,
                DateTime createDate,
                long expirationInMillis) {
            this.invitationId = invitationId;
            this.recipientPlayerInfo = recipientPlayerInfo;
            this.groupName = groupName;
            this.groupType = groupType;
            this.createDate = createDate;
            this.expirationInMillis = expirationInMillis;
        }               

        /// <summary>
        /// Leaves every property at its default: null strings and PlayerInfo, DateTime.MinValue for
        /// createDate, and a null expiry.
        /// </summary>
        public SentGroupInvite() {
        }                            
	    	    	    		    		                    
	    /// <summary>
	    /// Output has no class header and indents four spaces, and the recipientPlayerInfo text
	    /// starts on its own line. createDate uses the default, culture-dependent DateTime format.
	    /// </summary>
	    public override string ToString() {
	        string retVal = "    invitationId: " + invitationId + "\n"
	            + "    recipientPlayerInfo: \n" + recipientPlayerInfo + "\n"
	            + "    groupName: " + groupName + "\n" 
	            + "    groupType: " + groupType + "\n"
	            + "    createDate: " + createDate + "\n"
	            + "    expirationInMillis: " + expirationInMillis;
	        return retVal;
	    }
	}
}
