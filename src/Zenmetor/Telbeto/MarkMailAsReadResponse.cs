using System;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to MarkMailAsRead response messages
    /// </summary>
    public class MarkMailAsReadResponse : AbstractTelbetoResponseMessage
    {
        /// <summary>
        /// Constructor for creating a <see cref="MarkMailAsReadResponse"/>. 
        /// </summary>
        public MarkMailAsReadResponse() : base()
        {}
        
        /// <summary>
        /// Gets or sets the mailId of the mail that was read.
        /// </summary>
        /// <returns>
        /// The <see cref="System.String"/>.
        /// </returns>
        /// <value>
        /// The id of the mail marked as read.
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
        /// A <see cref="String"/> that contains the string representation of this <see cref="MarkMailAsReadResponse"/>.
        /// </returns>
        public override string ToString ()
        {
            // Status text comes from the shared base response.
            string result = "MarkMailAsReadResponse: " +
                            "\n  id: " + id + 
                            "\n  " + StatusToString();
            
            return result;
        }

    }
}
