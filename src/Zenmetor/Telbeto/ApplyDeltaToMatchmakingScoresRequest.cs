using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to ApplyDeltaToMatchmakingScores request messages
    /// </summary>
    public class ApplyDeltaToMatchmakingScoresRequest : AbstractTelbetoMessage
    {
        /// <summary>
        /// Constructor that sets the messageJSON, matchmakingScores and sets passthrough to null
        /// </summary>
        /// <param name='matchmakingScores'>
        /// Matchmaking score deltas.
        /// </param>
        public ApplyDeltaToMatchmakingScoresRequest( List<MatchmakingScoreDelta> matchmakingScores ) : base()
        {
            // The list of deltas is kept by reference, not copied.
            this.matchmakingScores = matchmakingScores;
            this.passthrough = null;
        }
        
        /// <summary>
        /// Constructor that sets the messageJSON, matchmakingScores and passthrough
        /// </summary>
        /// <param name='matchmakingScores'>
        /// Matchmaking scores to apply deltas to.
        /// </param>
        /// <param name='passthrough'>
        /// The passthrough value.
        /// </param>
        public ApplyDeltaToMatchmakingScoresRequest( List<MatchmakingScoreDelta> matchmakingScores, string passthrough ) : base()
        {
            this.matchmakingScores = matchmakingScores;
            this.passthrough = passthrough;
        }
        
        /// <summary>
        /// Gets or sets the matchmaking score deltas.
        /// </summary>
        /// <value>
        /// The matchmaking score deltas.
        /// </value>
        public List<MatchmakingScoreDelta> matchmakingScores
        {
            get; set;
        }
        
        /// <summary>
        /// Provides a string representation of this object.  Useful for debugging
        /// and logging.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that contains the string representation of this <see cref="ApplyDeltaToMatchmakingScoresRequest"/>.
        /// </returns>
        public override string ToString ()
        {
            // Starts empty so a null list prints as nothing.
            string scoresString = string.Empty;
            if( null != matchmakingScores )
            {
                foreach( MatchmakingScoreDelta score in matchmakingScores )
                {
                    // One delta per line. The trailing newline is why passthrough below starts
                    // with only an indent.
                    scoresString += score + "\n";
                }
            }
            
            string result = "ApplyDeltaToMatchmakingScoresRequest: " +
                            "\n  matchmakingScores: \n" + scoresString + 
                            "  passthrough: " + passthrough;
            
            return result;
        }

    }
}
