using System;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to RemoveLeaderboardEntry request messages
    /// </summary>
    public class RemoveLeaderboardEntryRequest : AbstractTelbetoMessage
    {
        
        /// <summary>
        /// Constructor that sets the messageJSON, leaderboardName and ownerId and sets passthrough to null
        /// </summary>
        /// <param name='leaderboardName'>
        /// Leaderboard name.
        /// </param>
        /// <param name='ownerId'>
        /// Owner identifier.
        /// </param>
        public RemoveLeaderboardEntryRequest( string leaderboardName, string ownerId ) : base()
        {
            // Passthrough is set to null explicitly so the one-argument form matches the
            // three-argument form called with null.
            this.leaderboardName = leaderboardName;
            // A null ownerId is stored as is; the property documents null as meaning all entries
            // of the leaderboard.
            this.ownerId = ownerId;
            this.passthrough = null;
        }
        
        /// <summary>
        /// Constructor that sets the messageJSON, leaderboardName, ownerId and passthrough
        /// </summary>
        /// <param name='leaderboardName'>
        /// Leaderboard name.
        /// </param>
        /// <param name='ownerId'>
        /// Owner identifier.
        /// </param>
        /// <param name='passthrough'>
        /// The passthrough value.
        /// </param>
        public RemoveLeaderboardEntryRequest( string leaderboardName, string ownerId, string passthrough ) : base()
        {
            this.leaderboardName = leaderboardName;
            this.ownerId = ownerId;
            this.passthrough = passthrough;
        }
        
        /// <summary>
        /// Gets or sets the name of the leaderboard from which to remove the specified entry.
        /// </summary>
        /// <value>
        /// The name of the leaderboard.
        /// </value>
        public string leaderboardName
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the id of the player for whom to remove the leaderboard entry. Can be null to delete all entries.
        /// </summary>
        /// <value>
        /// The owner id.
        /// </value>
        public string ownerId
        {
            get; set;
        }
        
        /// <summary>
        /// Provides a string representation of this object.  Useful for debugging
        /// and logging.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that contains the string representation of this <see cref="RemoveLeaderboardEntryRequest"/>.
        /// </returns>
        public override string ToString ()
        {
            // A null ownerId or passthrough prints as an empty value, not the word null.
            string result = "RemoveLeaderboardEntryRequest: " +
                            "\n  leaderboardName: " + leaderboardName + 
                            "\n  ownerId: " + ownerId + 
                            "\n  passthrough: " + passthrough;
            
            return result;
        }

    }
}
