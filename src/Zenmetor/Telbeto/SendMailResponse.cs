using System;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to SendMail response messages
    /// </summary>
    public class SendMailResponse : AbstractTelbetoResponseMessage
    {
        /// <summary>
        /// Constructor for creating a <see cref="SendMailResponse"/>. 
        /// </summary>
        public SendMailResponse() : base()
        {}
        
        /// <summary>
        /// Gets or sets the id of the message created
        /// </summary>
        /// <returns>
        /// The <see cref="string"/> for the mailId of the mail that was sent.
        /// </returns>
        /// <value>
        /// The messageId of the mail sent.
        /// </value>
        public string id
        {
            get; set;
        }
        
        /// <summary>
        /// Provides a string representation of this object.  Useful for debugging
        /// and logging.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that contains the string representation of this <see cref="SendMailResponse"/>.
        /// </returns>
        public override string ToString ()
        {
            // Status text comes from the shared base response.
            string result = "SendMailResponse: " +
                            "\n  id: " + id + 
                            "\n  " + StatusToString();
            
            return result;
        }

    }
}
