using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to ApplyDeltaToMatchmakingScores response messages
    /// </summary>
    public class ApplyDeltaToMatchmakingScoresResponse : AbstractTelbetoResponseMessage
    {
        /// <summary>
        /// Constructor for creating a <see cref="ApplyDeltaToMatchmakingScoresResponse"/>. 
        /// </summary>
        public ApplyDeltaToMatchmakingScoresResponse() : base()
        {}
        
        /// <summary>
        /// Gets or sets the matchmaking ids processed in the request
        /// </summary>
        /// <value>
        /// The matchmaking ids.
        /// </value>
        public List<string> matchmakingIds
        {
            get; set;
        }
        
        /// <summary>
        /// Provides a string representation of this object.  Useful for debugging
        /// and logging.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that contains the string representation of this <see cref="ApplyDeltaToMatchmakingScoresResponse"/>.
        /// </returns>
        public override string ToString ()
        {
            
            // Starts empty so a null list prints as nothing.
            string matchmakingIdsString = string.Empty;
            if( null != matchmakingIds )
            {
                foreach( string matchmakingId in matchmakingIds )
                {
                    // One id per line; the trailing newline lets the status follow with just an
                    // indent.
                    matchmakingIdsString += matchmakingId + "\n";
                }
            }
            
            string result = "ApplyDeltaToMatchmakingScoresResponse: " +
                            "\n  matchmakingIds: \n" + matchmakingIdsString + 
                            "  " + StatusToString();
            
            return result;
        }

    }
}
