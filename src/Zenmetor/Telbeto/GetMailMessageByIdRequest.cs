using System;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to GetMailMessageById request messages
    /// </summary>
    public class GetMailMessageByIdRequest : AbstractTelbetoMessage
    {
        
        /// <summary>
        /// Constructor that provides the parameters needed for creating a GetMailMessageById
        /// message and sets the passthrough to null
        /// </summary>
        /// <param name='id'>
        /// Unique identifier for a mail message.
        /// </param>
        public GetMailMessageByIdRequest( string id ) : base()
        {
            // The id is stored unchanged.
            this.id = id;
            this.passthrough = null;
        }
        
        /// <summary>
        /// Constructor that provides the parameters needed for creating a GetMailMessageById
        /// message and sets the passthrough
        /// </summary>
        /// <param name='id'>
        /// Unique identifier for a mail message.
        /// </param>
        /// <param name='passthrough'>
        /// The passthrough value.
        /// </param>
        public GetMailMessageByIdRequest( string id, string passthrough ) : base()
        {
            this.id = id;
            this.passthrough = passthrough;
        }
        
        /// <summary>
        /// Gets or sets the id of the mail to be retrieved.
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
        /// A <see cref="String"/> that contains the string representation of this <see cref="GetMailMessageByIdRequest"/>.
        /// </returns>
        public override string ToString ()
        {
            // A null id prints as empty.
            string result = "GetMailMessageByIdRequest: " +
                            "\n  id: " + id +
                            "\n  passthrough: " + passthrough;
            
            return result;
        }

    }
}
