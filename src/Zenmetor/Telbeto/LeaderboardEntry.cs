using System;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Used to hold the information about a leaderboard entry
    /// </summary>
    public class LeaderboardEntry
    {
        
        /// <summary>
        /// Constructor that sets the member variables during initialization
        /// </summary>
        /// <param name='leaderboardName'>
        /// Leaderboard name.
        /// </param>
        /// <param name='ownerId'>
        /// Owner identifier.
        /// </param>
        /// <param name='value'>
        /// Value.
        /// </param>
        public LeaderboardEntry( string leaderboardName, string ownerId, long value )
        {
            // Stores the arguments as given; extraInfo is left null until set separately.
            this.leaderboardName = leaderboardName;
            this.ownerId = ownerId;
            this.value = value;
        }
        
        /// <summary>
        /// Default Constructor
        /// </summary>
        public LeaderboardEntry()
        {
            //do nothing
        }
        
        /// <summary>
        /// Gets or sets the leaderboard name.
        /// </summary>
        /// <value>
        /// The name of the leaderboard.
        /// </value>
        public string leaderboardName
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the owner id.
        /// </summary>
        /// <value>
        /// The owner id.
        /// </value>
        public string ownerId
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public long value
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the extra information.
        /// </summary>
        /// <value>
        /// The extra information.
        /// </value>
        public string extraInfo
        {
            get; set;
        }
        
        /// <summary>
        /// Provides a string representation of this object.  Useful for debugging
        /// and logging.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that contains the string representation of this <see cref="LeaderboardEntry"/>.
        /// </returns>
        public override string ToString ()
        {
            // extraInfo is printed even though no constructor sets it, so it shows as blank unless
            // assigned. A null field concatenates as an empty string rather than throwing.
            string result = "    leaderboardName: " + leaderboardName + "\n    ownerId: " + ownerId + "\n    value: " + value + "\n    extraInfo: " + extraInfo;
            
            return result;
        }

    }
}
