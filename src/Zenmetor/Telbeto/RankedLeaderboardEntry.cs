using System;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Used to hold the information about a ranked leaderboard entry
    /// </summary>
    public class RankedLeaderboardEntry : LeaderboardEntry
    {
        
        /// <summary>
        /// Default Constructor
        /// </summary>
        public RankedLeaderboardEntry()
        {
            //do nothing
        }
        
        /// <summary>
        /// Gets or sets the rank of the leaderboard at the highest score
        /// </summary>
        /// <value>
        /// The rank
        /// </value>
        public long entryValueRank
        {
            get; set;
        }
        
        
        /// <summary>
        /// Provides a string representation of this object.  Useful for debugging
        /// and logging.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that contains the string representation of this <see cref="RankedLeaderboardEntry"/>.
        /// </returns>
        public override string ToString ()
        {
            // Appends the rank after the base fields, so the base ToString layout must stay
            // line-based for this to read correctly.
            string result = base.ToString() + "\n    entryValueRank: " + entryValueRank;
            
            return result;
        }

    }
}
