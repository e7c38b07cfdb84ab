using System;
using System.Collections.Generic;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to GetMail response messages
    /// </summary>
    public class GetMailResponse : AbstractTelbetoResponseMessage
    {
        
        /// <summary>
        /// Constructor for creating a <see cref="GetMailResponse"/>. 
        /// </summary>
        public GetMailResponse() : base()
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
        /// Gets or sets the total size.
        /// </summary>
        /// <value>
        /// The total size.
        /// </value>
        public long totalSize
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the total number of pages.
        /// </summary>
        /// <value>
        /// The total pages.
        /// </value>
        public int totalPages
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the mail messages.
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
        /// A <see cref="String"/> that contains the string representation of this <see cref="GetMailResponse"/>.
        /// </returns>
        public override string ToString ()
        {
            // Starts empty so a null list prints as nothing.
            string messagesString = string.Empty;
            if( null != messages )
            {
                foreach( MailMessage message in messages )
                {
                    // Each message already ends with a newline, so this adds a blank line between
                    // messages.
                    messagesString += message + "\n";
                }
            }
            
            // totalSize is a long and totalPages an int. Nothing here checks that they agree with
            // each other.
            string result = "GetMailResponse: " +
                            "\n  page: " + page + 
                            "\n  size: " + size + 
                            "\n  totalSize: " + totalSize + 
                            "\n  totalPages: " + totalPages +
                            "\n  messages: " + messagesString + 
                            "\n  " + StatusToString();
            
            return result;
        }

    }
}
