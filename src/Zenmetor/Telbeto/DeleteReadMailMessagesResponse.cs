using System;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to DeleteReadMailMessages response messages
    /// </summary>
    public class DeleteReadMailMessagesResponse : AbstractTelbetoResponseMessage
    {
        
        /// <summary>
        /// Constructor for creating a <see cref="DeleteReadMailMessagesResponse"/>. 
        /// </summary>
        public DeleteReadMailMessagesResponse() : base()
        {}
        
        /// <summary>
        /// Gets or sets the number of messages deleted.
        /// </summary>
        /// <value>
        /// The number of mail messages deleted.
        /// </value>
        public int numberOfMessagesDeleted
        {
            get; set;
        }
        
        /// <summary>
        /// Provides a string representation of this object.  Useful for debugging
        /// and logging.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that contains the string representation of this <see cref="DeleteReadMailMessagesResponse"/>.
        /// </returns>
        public override string ToString ()
        {
            // An int count; status text comes from the base response.
            string result = "DeleteReadMailMessagesResponse: " +
                            "\n  numberOfMessagesDeleted: " + numberOfMessagesDeleted + 
                            "\n  " + StatusToString();
            
            return result;
        }

    }
}
