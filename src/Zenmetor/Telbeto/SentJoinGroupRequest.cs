/*
 * Describes a join request: its id, the group name and type, a creation time and an optional
 * expiry in milliseconds. Like SentGroupInvite it stands alone, without the message base classes,
 * and it can be built with or without an expiry, or empty.
 */
using System;

namespace zenmetor.Telbeto
{
	public class SentJoinGroupRequest {
        public string requestId	{ get; set; }
        	
        public string groupName	{ get; set; }
        		
        public string groupType	{ get; set; }
        		
        public DateTime createDate	{ get; set; }
         		
        public long? expirationInMillis { get; set; }
        	
	 	/// <summary>
	 	/// Leaves expirationInMillis null.
	 	/// </summary>
	 	public SentJoinGroupRequest(
	            string requestId, 
	            string groupName, 
	            string groupType,
	            DateTime createDate) {
	        this.requestId = requestId;
	        this.groupName = groupName;
	        this.groupType = groupType;
	        this.createDate = createDate;	        
	    }           		

        public SentJoinGroupRequest(
                string requestId, 
                string groupName, 
                string groupType,
                DateTime createDate,
                long expirationInMillis) {
            this.requestId = requestId;
            this.groupName = groupName;
            this.groupType = groupType;
            this.createDate = createDate;
            this.expirationInMillis = expirationInMillis;
        }               

        /// <summary>
        /// All properties keep their defaults: null strings, DateTime.MinValue and a null expiry.
        /// </summary>
        public SentJoinGroupRequest() {
        }                            
	    	    	    		    		                    
        /// <summary>
        /// Output starts with a four-space indent and no type header. A null expiry prints as an
        /// empty value.
        /// </summary>
        public override string ToString() {
            string retVal = "    requestId: " + requestId + "\n"
                + "    groupName: " + groupName + "\n" 
                + "    groupType: " + groupType + "\n"
                + "    createDate: " + createDate + "\n"
                + "    expirationInMillis: " + expirationInMillis;
            return retVal;
        }
	}
}
