using System;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to DeleteMail response messages
    /// </summary>
    public class DeleteMailResponse : AbstractTelbetoResponseMessage
    {
        /// <summary>
        /// Constructor for creating a <see cref="DeleteMailResponse"/>. 
        /// </summary>
        public DeleteMailResponse() : base()
        {}
        
        /// <summary>
        /// Gets or sets the mailId of the mail that was deleted.
        /// </summary>
        /// <returns>
        /// The <see cref="System.String"/>.
        /// </returns>
        /// <value>
        /// The id of the deleted mail.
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
        /// A <see cref="String"/> that contains the string representation of this <see cref="DeleteMailResponse"/>.
        /// </returns>
        public override string ToString ()
        {
            // Status text comes from the shared base response.
            string result = "DeleteMailResponse: " +
                            "\n  id: " + id + 
                            "\n  " + StatusToString();
            
            return result;
        }
    }
}
