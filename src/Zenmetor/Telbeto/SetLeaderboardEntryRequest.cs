using System;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to SetLeaderboardEntry request messages
    /// </summary>
    public class SetLeaderboardEntryRequest : AbstractTelbetoMessage
    {
        
        /// <summary>
        /// Constructor that sets the messageJSON, entry and sets passthrough to null
        /// </summary>
        /// <param name='entry'>
        /// Entry to set.
        /// </param>
        public SetLeaderboardEntryRequest( LeaderboardEntry entry ) : base()
        {
            // The entry is kept by reference; changing it after construction changes what this
            // request holds.
            this.entry = entry;
            this.passthrough = null;
        }
        
        /// <summary>
        /// Constructor that sets the messageJSON, entry and passthrough
        /// </summary>
        /// <param name='entry'>
        /// Entry to set.
        /// </param>
        /// <param name='passthrough'>
        /// The passthrough value.
        /// </param>
        public SetLeaderboardEntryRequest( LeaderboardEntry entry, string passthrough ) : base()
        {
            this.entry = entry;
            this.passthrough = passthrough;
        }
        
        /// <summary>
        /// Gets or sets the entry.
        /// </summary>
        /// <value>
        /// The entry.
        /// </value>
        public LeaderboardEntry entry
        {
            get; set;
        }
        
        /// <summary>
        /// Provides a string representation of this object.  Useful for debugging
        /// and logging.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that contains the string representation of this <see cref="SetLeaderboardEntryRequest"/>.
        /// </returns>
        public override string ToString ()
        {
            // A newline precedes the entry because LeaderboardEntry text starts with its own
            // four-space indent. A null entry prints as empty.
            string result = "SetLeaderboardEntryRequest: " +
                            "\n  entry: \n" + entry + 
                            "\n  passthrough: " + passthrough;
            
            return result;
        }

    }
}
