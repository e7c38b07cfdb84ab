using System;
using System.Collections.Generic;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to MarkMailMessagesAsRead request messages
    /// </summary>
    public class MarkMailMessagesAsReadRequest : AbstractTelbetoMessage
    {
        
        /// <summary>
        /// Constructor that sets the messageJSON, recipientPlayerId, tags and sets passthrough to null
        /// </summary>
        /// <param name='recipientPlayerId'>
        /// Recipient player id.
        /// </param>
        /// <param name='tags'>
        /// Tags.
        /// </param>
        public MarkMailMessagesAsReadRequest( string recipientPlayerId, List<string> tags ) : base()
        {
            // The tags list is kept by reference; null is stored as is.
            this.recipientPlayerId = recipientPlayerId;
            this.tags = tags;
            this.passthrough = null;
        }
        
        /// <summary>
        /// Constructor that sets the messageJSON, recipientPlayerId, tags and passthrough
        /// </summary>
        /// <param name='recipientPlayerId'>
        /// Recipient player id.
        /// </param>
        /// <param name='tags'>
        /// Tags.
        /// </param>
        /// <param name='passthrough'>
        /// The passthrough value.
        /// </param>
        public MarkMailMessagesAsReadRequest( string recipientPlayerId, List<string> tags, string passthrough ) : base()
        {
            this.recipientPlayerId = recipientPlayerId;
            this.tags = tags;
            this.passthrough = passthrough;
        }
        
        /// <summary>
        /// Gets or sets the recipient player id.
        /// </summary>
        /// <value>
        /// The recipient player id.
        /// </value>
        public string recipientPlayerId
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the tags for the mail messages.
        /// </summary>
        /// <value>
        /// The tags for the mail message.
        /// </value>
        public List<string> tags
        {
            get; set;
        }
        
        /// <summary>
        /// Provides a string representation of this object.  Useful for debugging
        /// and logging.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that contains the string representation of this <see cref="MarkMailMessagesAsReadRequest"/>.
        /// </returns>
        public override string ToString ()
        {
            // Starts empty so null tags print as nothing.
            string tagsString = string.Empty;
            if( null != tags )
            {
                // Tags "a" and "b" give "a, b".
                tagsString = string.Join( ", ", tags.ToArray() );
            }
            
            string result = "MarkMailMessagesAsReadRequest: " +
                            "\n  recipientPlayerId: " + recipientPlayerId + 
                            "\n  tags: " + tagsString + 
                            "\n  passthrough: " + passthrough;
            
            return result;
        }

    }
}
