using System;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to SetLeaderboardEntry response messages
    /// </summary>
    public class SetLeaderboardEntryResponse : AbstractTelbetoResponseMessage
    {
        
        /// <summary>
        /// Constructor for creating a <see cref="SetLeaderboardEntryResponse"/>. 
        /// </summary>
        public SetLeaderboardEntryResponse() : base()
        {}
        
        /// <summary>
        /// Gets or sets the name of the leaderboard.
        /// </summary>
        /// <value>
        /// The name of the leaderboard.
        /// </value>
        public string leaderboardName
        {
            get; set;
        }
        
        /// <summary>
        /// Provides a string representation of this object.  Useful for debugging
        /// and logging.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that contains the string representation of this <see cref="SetLeaderboardEntryResponse"/>.
        /// </returns>
        public override string ToString ()
        {
            // Status text comes from the shared base response.
            string result = "SetLeaderboardEntryResponse: " +
                            "\n  leaderboardName: " + leaderboardName + 
                            "\n  " + StatusToString();
            
            return result;
        }

    }
}
