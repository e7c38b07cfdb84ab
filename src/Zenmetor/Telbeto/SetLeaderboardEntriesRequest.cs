using System;
using System.Collections.Generic;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to SetLeaderboardEntries request messages
    /// </summary>
    public class SetLeaderboardEntriesRequest : AbstractTelbetoMessage
    {
        /// <summary>
        /// Constructor that sets the messageJSON, entries and sets passthrough to null
        /// </summary>
        /// <param name='entries'>
        /// Entries to be set.
        /// </param>
        public SetLeaderboardEntriesRequest( List<LeaderboardEntry> entries ) : base()
        {
            // The list is kept by reference, so later changes by the caller show up in this
            // request.
            this.entries = entries;
            this.passthrough = null;
        }
        
        /// <summary>
        /// Constructor that sets the messageJSON, entries and passthrough
        /// </summary>
        /// <param name='entries'>
        /// Entries to be set.
        /// </param>
        /// <param name='passthrough'>
        /// The passthrough value.
        /// </param>
        public SetLeaderboardEntriesRequest( List<LeaderboardEntry> entries, string passthrough ) : base()
        {
            this.entries = entries;
            this.passthrough = passthrough;
        }
        
        /// <summary>
        /// Gets or sets the entries.
        /// </summary>
        /// <value>
        /// The entries.
        /// </value>
        public List<LeaderboardEntry> entries
        {
            get; set;
        }
        
        /// <summary>
        /// Provides a string representation of this object.  Useful for debugging
        /// and logging.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that contains the string representation of this <see cref="SetLeaderboardEntriesRequest"/>.
        /// </returns>
        public override string ToString ()
        {
            // Starts empty so a null list prints as nothing instead of throwing.
            string entriesString = string.Empty;
            if( null != entries )
            {
                foreach( LeaderboardEntry entry in entries )
                {
                    // Each entry's multi-line text is joined with two spaces, so entries run on
                    // from one another without a line break.
                    entriesString += entry + "  ";
                }
            }
            
            string result = "SetLeaderboardEntriesRequest: " +
                            "\n  entries: " + entriesString + 
                            "\n  passthrough: " + passthrough;
            
            return result;
        }

    }
}
