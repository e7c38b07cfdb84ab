using System;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to MarkMailMessagesAsRead response messages
    /// </summary>
    public class MarkMailMessagesAsReadResponse : AbstractTelbetoResponseMessage
    {
        /// <summary>
        /// Constructor for creating a <see cref="MarkMailMessagesAsReadResponse"/>. 
        /// </summary>
        public MarkMailMessagesAsReadResponse() : base()
        {}
        
        /// <summary>
        /// Gets or sets the number of messages marked.
        /// </summary>
        /// <value>
        /// The number of messages marked.
        /// </value>
        public int numberOfMessagesMarked
        {
            get; set;
        }
       
        
        /// <summary>
        /// Provides a string representation of this object.  Useful for debugging
        /// and logging.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that contains the string representation of this <see cref="MarkMailMessagesAsReadResponse"/>.
        /// </returns>
        public override string ToString ()
        {
            // An int count; status text comes from the base response.
            string result = "MarkMailMessagesAsReadResponse: " +
                            "\n  numberOfMessagesMarked: " + numberOfMessagesMarked + 
                            "\n  " + StatusToString();
            
            return result;
        }

    }
}
