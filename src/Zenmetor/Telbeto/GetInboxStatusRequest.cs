using System;
using System.Collections.Generic;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to GetInboxStatus request messages
    /// </summary>
    public class GetInboxStatusRequest : AbstractTelbetoMessage
    {
        
        /// <summary>
        /// Default constructor, sets tags and passthrough to null
        /// </summary>
        public GetInboxStatusRequest() : base()
        {
            // Null tags means no tag filter is sent.
            this.tags = null;
            this.passthrough = null;
        }
        
        /// <summary>
        /// Constructor that takes only a passthrough, sets tags to null
        /// </summary>
        /// <param name='passthrough'>
        /// The passthrough value.
        /// </param>
        public GetInboxStatusRequest( string passthrough ) : base()
        {
            // Only passthrough is taken; tags stay null, meaning no filter.
            this.tags = null;
            this.passthrough = passthrough;
        }
        
        /// <summary>
        /// Constructor that sets the tags, sets passthrough to null
        /// </summary>
        /// <param name='tags'>
        /// The tags for mail messages. Can be null.
        /// </param>
        public GetInboxStatusRequest( List<string> tags ) : base()
        {
            // Tags may be null, which is the same as the no-filter constructors.
            this.tags = tags;
            this.passthrough = null;
        }
        
        /// <summary>
        /// Constructor that sets the tags and passthrough
        /// </summary>
        /// <param name='tags'>
        /// The tags for mail messages. Can be null.
        /// </param>
        /// <param name='passthrough'>
        /// The passthrough value.
        /// </param>
        public GetInboxStatusRequest( List<string> tags, string passthrough ) : base()
        {
            this.tags = tags;
            this.passthrough = passthrough;
        }
        
        /// <summary>
        /// Gets or sets the tags for GetInboxStatus.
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
        /// A <see cref="String"/> that contains the string representation of this <see cref="GetInboxStatusRequest"/>.
        /// </returns>
        public override string ToString ()
        {
           // Starts empty so null tags print as nothing.
           string tagsString = string.Empty;
            if( null != tags )
            {
                // Tags "a" and "b" give "a, b".
                tagsString = string.Join( ", ", tags.ToArray() );
            }
            
            string result = "GetInboxStatusRequest: " +
                            "\n  tags: " + tagsString + 
                            "\n  passthrough: " + passthrough;
            
            return result;
        }

    }
}
