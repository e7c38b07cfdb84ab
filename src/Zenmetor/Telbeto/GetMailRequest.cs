using System;
using System.Collections.Generic;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to GetMail request messages
    /// </summary>
    public class GetMailRequest : AbstractTelbetoMessage
    {
        /// <summary>
        /// Constructor that sets the messageJSON, parameters and sets passthrough and tags to null
        /// </summary>
        /// <param name='page'>
        /// Page number. Can be &lt;=1
        /// </param>
        /// <param name='size'>
        /// Number of mail entires to retrieve
        /// </param>
        /// <param name='unreadMessagesOnly'>
        /// Flag to retrieve all mail or only unread messages
        /// </param>
        public GetMailRequest( int page, int size, bool unreadMessagesOnly ) : base()
        {
            // Page and size are stored without range checks; the docs allow a page of 1 or below.
            this.page = page;
            this.size = size;
            this.unreadMessagesOnly = unreadMessagesOnly;
            // Null tags means no tag filter.
            this.tags = null;
            this.passthrough = null;
        }
        
        /// <summary>
        /// Constructor that sets the messageJSON, parameters and passthrough and sets tags to null
        /// </summary>
        /// <param name='page'>
        /// Page number. Can be &lt;=1
        /// </param>
        /// <param name='size'>
        /// Size.
        /// </param>
        /// <param name='unreadMessagesOnly'>
        /// Unread messages only.
        /// </param>
        /// <param name='passthrough'>
        /// The passthrough value.
        /// </param>
        public GetMailRequest( int page, int size, bool unreadMessagesOnly, string passthrough ) : base()
        {
            this.page = page;
            this.size = size;
            this.unreadMessagesOnly = unreadMessagesOnly;
            // Tags stay null when only a passthrough is given.
            this.tags = null;
            this.passthrough = passthrough;
        }
        
        /// <summary>
        /// Constructor that sets the messageJSON, parameters and sets passthrough to null
        /// </summary>
        /// <param name='page'>
        /// Page number. Can be &lt;=1
        /// </param>
        /// <param name='size'>
        /// Size.
        /// </param>
        /// <param name='unreadMessagesOnly'>
        /// Unread messages only.
        /// </param>
        /// <param name='tags'>
        /// Tags. Can be null or empty.
        /// </param>
        public GetMailRequest( int page, int size, bool unreadMessagesOnly, List<string> tags ) : base()
        {
            this.page = page;
            this.size = size;
            this.unreadMessagesOnly = unreadMessagesOnly;
            // Tags may be null or empty.
            this.tags = tags;
            this.passthrough = null;
        }
        
        
        /// <summary>
        /// Constructor that sets the messageJSON, parameters and passthrough
        /// </summary>
        /// <param name='page'>
        /// Page number. Can be &lt;=1
        /// </param>
        /// <param name='size'>
        /// Size.
        /// </param>
        /// <param name='unreadMessagesOnly'>
        /// Unread messages only.
        /// </param>
        /// <param name='tags'>
        /// Tags.
        /// </param>
        /// <param name='passthrough'>
        /// The passthrough value.
        /// </param>
        public GetMailRequest( int page, int size, bool unreadMessagesOnly, List<string> tags, string passthrough ) : base()
        {
            this.page = page;
            this.size = size;
            this.unreadMessagesOnly = unreadMessagesOnly;
            this.tags = tags;
            this.passthrough = passthrough;
        }
        
        /// <summary>
        /// Gets or sets the page number.
        /// </summary>
        /// <value>
        /// The page number. Can be &lt;=1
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
        /// Gets or sets a value indicating whether this <see cref="GetMailRequest"/> unread messages only.
        /// </summary>
        /// <value>
        /// <c>true</c> if unread messages only; otherwise, <c>false</c>.
        /// </value>
        public bool unreadMessagesOnly
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the tags.
        /// </summary>
        /// <value>
        /// The tags.
        /// </value>
        public List<string> tags
        {
            get; set;
        }

        /// <summary>
        /// Provides a string representation of this object.  Useful for debugging
        /// and logging.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that contains the string representation of this <see cref="GetMailRequest"/>.
        /// </returns>
        public override string ToString ()
        {
            // Starts empty so null tags print as nothing.
            string tagsString = string.Empty;
            if( null != tags )
            {
                foreach( string tag in tags )
                {
                    // Tags are separated by one space with a trailing space; "a","b" give "a b ".
                    tagsString += tag + " ";
                }
            }
            
            string result = "GetMailRequest: " +
                            "\n  page: " + page + 
                            "\n  size: " + size + 
                            "\n  unreadMessagesOnly: " + unreadMessagesOnly + 
                            "\n  tags: " + tagsString + 
                            "\n  passthrough: " + passthrough;
            
            return result;
        }

    }
}
