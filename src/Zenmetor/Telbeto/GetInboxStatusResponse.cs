using System;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to GetInboxStatus response messages
    /// </summary>
    public class GetInboxStatusResponse : AbstractTelbetoResponseMessage
    {
        
        /// <summary>
        /// Constructor for creating a <see cref="GetInboxStatusResponse"/>. 
        /// </summary>
        public GetInboxStatusResponse() : base()
        {}
        
        /// <summary>
        /// Gets or sets the count of total mails.
        /// </summary>
        /// <value>
        /// The total mail count.
        /// </value>
        public long totalMailCount
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the count of unread mails.
        /// </summary>
        /// <value>
        /// The unread mail count.
        /// </value>
        public long unreadMailCount
        {
            get; set;
        }
        
        /// <summary>
        /// Provides a string representation of this object.  Useful for debugging
        /// and logging.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that contains the string representation of this <see cref="GetInboxStatusResponse"/>.
        /// </returns>
        public override string ToString ()
        {
            // Both counts are long. Nothing here enforces that unread is not greater than total.
            string result = "GetInboxStatusResponse: " +
                            "\n  totalMailCount: " + totalMailCount + 
                            "\n  unreadMailCount: " + unreadMailCount + 
                            "\n  " + StatusToString();
            
            return result;
        }

    }
}
