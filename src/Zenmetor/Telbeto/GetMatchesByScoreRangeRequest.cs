using System;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to GetMatchesByScoreRange request messages
    /// </summary>
    public class GetMatchesByScoreRangeRequest : AbstractTelbetoMessage
    {
        /// <summary>
        /// Constructor that sets the messageJSON, matchmakingId, presenceType, playerId, minScore, maxScore, numMatches 
        /// and sets passthrough to null
        /// </summary>
        /// <param name='matchmakingId'>
        /// Matchmaking id.
        /// </param>
        /// <param name='presenceType'>
        /// Presence type.
        /// </param>
        /// <param name='playerId'>
        /// Player id.
        /// </param>
        /// <param name='minScore'>
        /// Minimum score.
        /// </param>
        /// <param name='maxScore'>
        /// Max score.
        /// </param>
        /// <param name='numMatches'>
        /// Number of matches to retrieve.
        /// </param>
        public GetMatchesByScoreRangeRequest( string matchmakingId, PresenceType presenceType, string playerId, 
            long minScore, long maxScore, int numMatches ) : base()
        {
            // The score bounds are stored as given, with no check that minScore is at most
            // maxScore. numMatches is not checked for range either.
            this.matchmakingId = matchmakingId;
            this.presenceType = presenceType;
            this.playerId = playerId;
            // Both bounds are long, matching the score type used elsewhere.
            this.minScore = minScore;
            this.maxScore = maxScore;
            this.numMatches = numMatches;
            // Passthrough is null so this form matches the seven-argument form called with null.
            this.passthrough = null;
        }
        
        /// <summary>
        /// Constructor that sets the messageJSON, matchmakingId, presenceType, playerId, minScore, maxScore, numMatches 
        /// and passthrough
        /// </summary>
        /// <param name='matchmakingId'>
        /// Matchmaking id.
        /// </param>
        /// <param name='presenceType'>
        /// Presence type.
        /// </param>
        /// <param name='playerId'>
        /// Player id.
        /// </param>
        /// <param name='minScore'>
        /// Minimum score.
        /// </param>
        /// <param name='maxScore'>
        /// Max score.
        /// </param>
        /// <param name='numMatches'>
        /// Number of matches to retrieve.
        /// </param>
        /// <param name='passthrough'>
        /// The passthrough value.
        /// </param>
        public GetMatchesByScoreRangeRequest( string matchmakingId, PresenceType presenceType, string playerId, 
            long minScore, long maxScore, int numMatches, string passthrough ) : base()
        {
            this.matchmakingId = matchmakingId;
            this.presenceType = presenceType;
            this.playerId = playerId;
            this.minScore = minScore;
            this.maxScore = maxScore;
            this.numMatches = numMatches;
            this.passthrough = passthrough;
        }
        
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
        /// Gets or sets the presence type (eg, matchmaking queue or challenge).
        /// </summary>
        /// <value>
        /// The presence type.
        /// </value>
        public PresenceType presenceType
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the player id.
        /// </summary>
        /// <value>
        /// The player id.
        /// </value>
        public string playerId
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the minimum score.
        /// </summary>
        /// <value>
        /// The minimum score.
        /// </value>
        public long minScore
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the max score.
        /// </summary>
        /// <value>
        /// The max score.
        /// </value>
        public long maxScore
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the number of matches to retrieve.
        /// </summary>
        /// <value>
        /// The number of matches.
        /// </value>
        public int numMatches
        {
            get; set;
        }
        
        /// <summary>
        /// Provides a string representation of this object.  Useful for debugging
        /// and logging.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that contains the string representation of this <see cref="GetMatchesByScoreRangeRequest"/>.
        /// </returns>
        public override string ToString ()
        {
            // presenceType prints using the enum's ToString, which is its member name.
            string result = "GetMatchesByScoreRangeRequest: " +
                            "\n  matchmakingId: " + matchmakingId +
                            "\n  presenceType: " + presenceType + 
                            "\n  playerId: " + playerId +
                            "\n  minScore: " + minScore + 
                            "\n  maxScore: " + maxScore +
                            "\n  numMatches: " + numMatches + 
                            "\n  passthrough: " + passthrough;
            
            return result;
        }

    }
}
