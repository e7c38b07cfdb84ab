using System;
using System.Collections.Generic;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to GetSentMailMessages response messages
    /// </summary>
    public class GetSentMailMessagesResponse : AbstractTelbetoResponseMessage
    {
        
        /// <summary>
        /// Constructor for creating a <see cref="GetSentMailMessagesResponse"/>. 
        /// </summary>
        public GetSentMailMessagesResponse() : base()
        {}
        
        /// <summary>
        /// Gets or sets the page number.
        /// </summary>
        /// <value>
        /// The page number.
        /// </value>
        public int page
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
        public int size
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the total pages for the sent mail message result.
        /// </summary>
        /// <value>
        /// The total pages.
        /// </value>
        public int totalPages
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the total number of sent messages.
        /// </summary>
        /// <value>
        /// The total number of sent messages.
        /// </value>
        public long totalSize
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the sent mail messages.
        /// </summary>
        /// <value>
        /// The messages.
        /// </value>
        public List<MailMessage> messages
        {
            get; set;
        }
        
        /// <summary>
        /// Provides a string representation of this object.  Useful for debugging
        /// and logging.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that contains the string representation of this <see cref="GetSentMailMessagesResponse"/>.
        /// </returns>
        public override string ToString ()
        {
            // Starts empty so a null list prints as nothing.
            string messagesString = string.Empty;
            if( null != messages )
            {
                foreach( MailMessage message in messages )
                {
                    // Each message already ends with a newline, so messages are separated by a
                    // blank line.
                    messagesString += message + "\n";
                }
            }
            
            // totalPages comes before totalSize here, the reverse of GetMailResponse's layout.
            string result = "GetSentMailMessagesResponse: " +
                            "\n  page: " + page + 
                            "\n  size: " + size + 
                            "\n  totalPages: " + totalPages +
                            "\n  totalSize: " + totalSize + 
                            "\n  messages: " + messagesString + 
                            "\n  " + StatusToString();
            
            return result;
        }

    }
}
