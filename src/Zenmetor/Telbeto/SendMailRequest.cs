using System;
using System.Collections.Generic;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to SendMailRequest messages
    /// </summary>
    public class SendMailRequest : AbstractTelbetoMessage
    {
        
        /// <summary>
        /// Constructor that provides the parameters needed for creating a SendMail message and sets tags,
        /// expiryDate and passthrough to null
        /// </summary>
        /// <param name='fromPlayerId'>
        /// From player id.
        /// </param>
        /// <param name='toPlayerId'>
        /// To player id.
        /// </param>
        /// <param name='subject'>
        /// Subject.
        /// </param>
        /// <param name='body'>
        /// Body.
        /// </param>
        public SendMailRequest( string fromPlayerId, string toPlayerId, string subject, string body ) : base()
        {
            // Ids, subject and body are stored unchanged. The subject may carry the marker format
            // that MailMessage splits for display.
            this.fromPlayerId = fromPlayerId;
            this.toPlayerId = toPlayerId;
            this.subject = subject;
            this.body = body;
            // Null tags and a null expiry date are the defaults for this form.
            this.tags = null;
            // The expiry date is nullable, so null means no expiry value is given.
            this.expiryDate = null;
            this.passthrough = null;
        }
        
        /// <summary>
        /// Constructor that provides the parameters needed for creating a SendMail message and sets the expiryDate
        /// and passthrough to null
        /// </summary>
        /// <param name='fromPlayerId'>
        /// From player id.
        /// </param>
        /// <param name='toPlayerId'>
        /// To player id.
        /// </param>
        /// <param name='subject'>
        /// Subject.
        /// </param>
        /// <param name='body'>
        /// Body.
        /// </param>
        /// <param name='tags'>
        /// Tags.
        /// </param>
        public SendMailRequest( string fromPlayerId, string toPlayerId, string subject, string body, List<string> tags ) : base()
        {
            this.fromPlayerId = fromPlayerId;
            this.toPlayerId = toPlayerId;
            this.subject = subject;
            this.body = body;
            this.tags = tags;
            // Expiry stays null when only tags are given.
            this.expiryDate = null;
            this.passthrough = null;
        }
        
        /// <summary>
        /// Constructor that provides the parameters needed for creating a SendMail message and sets the 
        /// passthrough to null
        /// </summary>
        /// <param name='fromPlayerId'>
        /// From player id.
        /// </param>
        /// <param name='toPlayerId'>
        /// To player id.
        /// </param>
        /// <param name='subject'>
        /// Subject.
        /// </param>
        /// <param name='body'>
        /// Body.
        /// </param>
        /// <param name='tags'>
        /// Tags.
        /// </param>
        /// <param name='expiryDate'>
        /// Expiry date for the mail message.
        /// </param>
        public SendMailRequest( string fromPlayerId, string toPlayerId, string subject, string body, List<string> tags, DateTime? expiryDate ) : base()
        {
            this.fromPlayerId = fromPlayerId;
            this.toPlayerId = toPlayerId;
            this.subject = subject;
            this.body = body;
            this.tags = tags;
            // Null is allowed here as well, since the type is nullable.
            this.expiryDate = expiryDate;
            // No constructor takes a passthrough; it can only be set through the property.
            this.passthrough = null;
        }
        
        /// <summary>
        /// Gets or sets the origin's playerId.
        /// </summary>
        /// <value>
        /// From player id.
        /// </value>
        public string fromPlayerId
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the deliverTo's playerId.
        /// </summary>
        /// <value>
        /// To player id.
        /// </value>
        public string toPlayerId
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the subject.
        /// </summary>
        /// <value>
        /// The subject.
        /// </value>
        public string subject
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the body.
        /// </summary>
        /// <value>
        /// The mail message.
        /// </value>
        public string body
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the tags for SendMail.
        /// </summary>
        /// <value>
        /// The tags.
        /// </value>
        public List<string> tags
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the expiry date of the mail.
        /// </summary>
        /// <value>
        /// The expiry date.
        /// </value>
        public DateTime? expiryDate
        {
            get; set;
        }
        
        /// <summary>
        /// Provides a string representation of this object.  Useful for debugging
        /// and logging.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that contains the string representation of this <see cref="SendMailRequest"/>.
        /// </returns>
        public override string ToString ()
        {
            // Starts empty so null tags print as nothing.
            string tagsString = string.Empty;
            if( null != tags )
            {
                foreach( string tag in tags )
                {
                    // Space-separated with a trailing space.
                    tagsString += tag + " ";
                }
            }
            
            // expiryDate is not part of this text.
            string result = "SendMailRequest: " +
                            "\n  fromPlayerId: " + fromPlayerId + 
                            "\n  toPlayerId: " + toPlayerId + 
                            "\n  subject: " + subject + 
                            "\n  body: " + body + 
                            "\n  tags: " + tagsString + 
                            "\n  passthrough: " + passthrough;
            
            return result;
        }

    }
}
