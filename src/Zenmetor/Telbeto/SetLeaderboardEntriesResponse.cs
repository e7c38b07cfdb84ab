using System;
using System.Collections.Generic;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to SetLeaderboardEntries response messages
    /// </summary>
    public class SetLeaderboardEntriesResponse : AbstractTelbetoResponseMessage
    {
        /// <summary>
        /// Constructor for creating a <see cref="SetLeaderboardEntriesResponse"/>. 
        /// </summary>
        public SetLeaderboardEntriesResponse() : base()
        {}
        
        /// <summary>
        /// Gets or sets the names of all the leaderboards to which entries were added.
        /// </summary>
        /// <value>
        /// The names of the leaderboards.
        /// </value>
        public List<string> leaderboardNames
        {
            get; set;
        }
        
        /// <summary>
        /// Provides a string representation of this object.  Useful for debugging
        /// and logging.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that contains the string representation of this <see cref="SetLeaderboardEntriesResponse"/>.
        /// </returns>
        public override string ToString ()
        {
            
            // Starts empty so a null list prints as nothing instead of throwing.
            string leaderboardNamesString = string.Empty;
            if( null != leaderboardNames )
            {
                foreach( string leaderboardName in leaderboardNames )
                {
                    // One name per line; the trailing newline means the status line below is only
                    // indented by two spaces, not preceded by another newline.
                    leaderboardNamesString += leaderboardName + "\n";
                }
            }
            
            string result = "SetLeaderboardEntriesResponse: " +
                            "\n  leaderboardNames: \n" + leaderboardNamesString + 
                            "  " + StatusToString();
            
            return result;
        }

    }
}
