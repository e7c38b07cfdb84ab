using System;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to ReceiveMail messages
    /// </summary>
    public class MailMessageNotification : AbstractTelbetoMessage
    {
        
        /// <summary>
        /// Constructor that sets the messageJSON, parameters and sets passthrough to null
        /// <param name='message'>
        /// Message.
        /// </param>
        /// </summary>
        public MailMessageNotification( MailMessage message ) : base()
        {
            // The message is kept by reference.
            this.message = message;
            this.passthrough = null;
        }
        
        /// <summary>
        /// Constructor that sets the messageJSON, message and passthrough
        /// </summary>
        /// <param name='message'>
        /// Message.
        /// </param>
        /// <param name='passthrough'>
        /// The passthrough value.
        /// </param>
        public MailMessageNotification( MailMessage message, string passthrough ) : base()
        {
            this.message = message;
            this.passthrough = passthrough;
        }
        
        /// <summary>
        /// Empty MailMessageNotification constructor required for serialization.
        /// </summary>
        public MailMessageNotification()
        {
            //do nothing
        }
        
        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public MailMessage message
        {
            get; set;
        }
        
        /// <summary>
        /// Provides a string representation of this object.  Useful for debugging
        /// and logging.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that contains the string representation of this <see cref="MailMessageNotification"/>.
        /// </returns>
        public override string ToString ()
        {
            // A newline precedes the message because MailMessage text starts with its own indent.
            // A null message prints as empty.
            string result = "MailMessageNotification: " +
                            "\n  message: \n" + message +
                            "\n  passthrough: " + passthrough;
            
            return result;
        }

    }
}
