using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to GetMatchesByScoreRange response messages
    /// </summary>
    public class GetMatchesByScoreRangeResponse : AbstractTelbetoResponseMessage
    {
        /// <summary>
        /// Constructor for creating a <see cref="GetMatchesByScoreRangeResponse"/>. 
        /// </summary>
        public GetMatchesByScoreRangeResponse() : base()
        {}
        
        /// <summary>
        /// Gets or sets the matchmaking unique id (identifier definition set by the client).
        /// </summary>
        /// <value>
        /// The matchmaking id.
        /// </value>
        public string matchmakingId
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the player entries.
        /// </summary>
        /// <value>
        /// The entries sorted in ascending order by score.
        /// </value>
        public List<RankedMatchmakingScore> entries
        {
            get; set;
        }
        
        /// <summary>
        /// Provides a string representation of this object.  Useful for debugging
        /// and logging.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that contains the string representation of this <see cref="GetMatchesByScoreRangeResponse"/>.
        /// </returns>
        public override string ToString ()
        {
            // Starts empty so a null list prints as nothing.
            string entriesString = string.Empty;
            if( null != entries )
            {
                foreach( RankedMatchmakingScore entry in entries )
                {
                    // One entry per line, in the order the list holds them; the docs describe that
                    // order as ascending by score.
                    entriesString += entry + "\n";
                }
            }
            
            
            string result = "GetMatchesByScoreRangeResponse: " +
                            "\n  matchmakingId: " + matchmakingId + 
                            "\n  entries: " + entriesString + 
                            "\n  " + StatusToString();
            
            return result;
        }

    }
}
