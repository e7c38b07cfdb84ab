using System;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to DeleteMailRequest messages
    /// </summary>
    public class DeleteMailRequest : AbstractTelbetoMessage
    {
        
        /// <summary>
        /// Constructor that provides the parameters needed for creating a DeleteMailRequest
        /// message and sets the passthrough to null
        /// </summary>
        /// <param name='id'>
        /// The id of the mail to be deleted.
        /// </param>
        public DeleteMailRequest( string id ) : base()
        {
            // The id is not checked; null or empty is stored unchanged.
            this.id = id;
            this.passthrough = null;
        }
        
        /// <summary>
        /// Constructor that provides the parameters needed for creating a DeleteMailRequest
        /// message and sets the passthrough
        /// </summary>
        /// <param name='id'>
        /// The id of the mail to be deleted.
        /// </param>
        /// <param name='passthrough'>
        /// The passthrough value.
        /// </param>
        public DeleteMailRequest( string id, string passthrough ) : base()
        {
            this.id = id;
            this.passthrough = passthrough;
        }
        
        /// <summary>
        /// Gets or sets the id of the mail to be deleted.
        /// </summary>
        /// <value>
        /// The id of the mail.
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
        /// A <see cref="String"/> that contains the string representation of this <see cref="DeleteMailRequest"/>.
        /// </returns>
        public override string ToString ()
        {
            // A null id prints as empty.
            string result = "DeleteMailRequest: " +
                            "\n  id: " + id +
                            "\n  passthrough: " + passthrough;
            
            return result;
        }

    }
}
