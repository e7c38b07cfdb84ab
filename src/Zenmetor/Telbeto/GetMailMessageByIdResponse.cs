using System;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to GetMailMessageById response messages
    /// </summary>
    public class GetMailMessageByIdResponse : AbstractTelbetoResponseMessage
    {
        /// <summary>
        /// Constructor for creating a <see cref="GetMailMessageByIdResponse"/>. 
        /// </summary>
        public GetMailMessageByIdResponse() : base()
        {}
        
        /// <summary>
        /// Gets or sets the mail message returned by requested id.
        /// </summary>
        /// <returns>
        /// The <see cref="MailMessage"/> object.
        /// </returns>
        /// <value>
        /// The mail messaged with the requested id.
        /// </value>
        public MailMessage mail
        {
            get; set;
        }
        
        /// <summary>
        /// Provides a string representation of this object.  Useful for debugging
        /// and logging.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that contains the string representation of this <see cref="GetMailMessageByIdResponse"/>.
        /// </returns>
        public override string ToString ()
        {
            // Starts null so that a missing mail prints as empty; MailMessage.ToString is only
            // called on a real object.
            string mailString = null;
            if( null != mail )
            {
                mailString = mail.ToString();
            }
            
            // MailMessage text ends with its own newline, so a present mail leaves a blank line
            // before the status.
            string result = "GetMailMessageByIdResponse: " +
                            "\n  mail: " + mailString + 
                            "\n  " + StatusToString();
            
            return result;
        }

    }
}
