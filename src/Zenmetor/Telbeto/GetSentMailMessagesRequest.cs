using System;
using System.Collections.Generic;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to GetSentMailMessages request messges
    /// </summary>
    public class GetSentMailMessagesRequest : AbstractTelbetoMessage
    {
        
        /// <summary>
        /// Constructor that sets the messageJSON, page, size and sets tags and passthrough to null
        /// </summary>
        /// <param name='page'>
        /// The page number. Can be &lt;=1
        /// </param>
        /// <param name='size'>
        /// The maximum number of sent mail message entries to retrieve
        /// </param>
        public GetSentMailMessagesRequest( int page, int size ) : base()
        {
            // Page and size are stored without checks; size is the maximum number of entries to
            // return.
            this.page = page;
            this.size = size;
            // Null tags means no tag filter.
            this.tags = null;
            this.passthrough = null;
        }
        
        /// <summary>
        /// Constructor that sets the messageJSON, page, size, passthrough and sets tags to null
        /// </summary>
        /// <param name='page'>
        /// The page number. Can be &lt;=1
        /// </param>
        /// <param name='size'>
        /// The maximum number of sent mail message entries to retrieve
        /// </param>
        /// <param name='passthrough'>
        /// The passthrough value.
        /// </param>
        public GetSentMailMessagesRequest( int page, int size, string passthrough ) : base()
        {
            this.page = page;
            this.size = size;
            // Tags stay null when only a passthrough is given.
            this.tags = null;
            this.passthrough = passthrough;
        }
        
        /// <summary>
        /// Constructor that sets the messageJSON, page, size, tags and sets passthrough to null
        /// </summary>
        /// <param name='page'>
        /// The page number. Can be &lt;=1
        /// </param>
        /// <param name='size'>
        /// The maximum number of sent mail message entries to retrieve
        /// </param>
        /// <param name='tags'>
        /// Tags. Can be empty or null.
        /// </param>
        public GetSentMailMessagesRequest( int page, int size, List<string> tags ) : base()
        {
            this.page = page;
            this.size = size;
            // Tags may be empty or null.
            this.tags = tags;
            this.passthrough = null;
        }
        
        /// <summary>
        /// Constructor that sets the messageJSON, page, size, tags and passthrough
        /// </summary>
        /// <param name='page'>
        /// The page number. Can be &lt;=1
        /// </param>
        /// <param name='size'>
        /// The maximum number of sent mail message entries to retrieve
        /// </param>
        /// <param name='tags'>
        /// Tags. Can be empty or null.
        /// </param>
        /// <param name='passthrough'>
        /// The passthrough value.
        /// </param>
        public GetSentMailMessagesRequest( int page, int size, List<string> tags, string passthrough ) : base()
        {
            this.page = page;
            this.size = size;
            this.tags = tags;
            this.passthrough = passthrough;
        }
        
        /// <summary>
        /// Gets or sets the page number.
        /// </summary>
        /// <value>
        /// The page number. Can be &lt;=1.
        /// </value>
        public int page
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the maximum number of sent mail message entries to retrieve
        /// </summary>
        /// <value>
        /// The number of sent mail message entries.
        /// </value>
        public int size
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the tags.
        /// </summary>
        /// <value>
        /// The tags. Can be empty or null.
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
        /// A <see cref="String"/> that contains the string representation of this <see cref="GetSentMailMessagesRequest"/>.
        /// </returns>
        public override string ToString ()
        {
            // Starts empty so null tags print as nothing.
            string tagsString = string.Empty;
            if( null != tags )
            {
                foreach( string tag in tags )
                {
                    // Space-separated with a trailing space.
                    tagsString += tag + " ";
                }
            }
            
            string result = "GetSentMailMessagesRequest: " +
                            "\n  page: " + page + 
                            "\n  size: " + size + 
                            "\n  tags: " + tagsString + 
                            "\n  passthrough: " + passthrough;
            
            return result;
        }

    }
}
