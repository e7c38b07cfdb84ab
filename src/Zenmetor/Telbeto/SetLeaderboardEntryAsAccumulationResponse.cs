using System;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to SetLeaderboardEntryAsAccumulation response messages
    /// </summary>
    public class SetLeaderboardEntryAsAccumulationResponse : AbstractTelbetoResponseMessage
    {
        /// <summary>
        /// Constructor for creating a <see cref="SetLeaderboardEntryAsAccumulationResponse"/>. 
        /// </summary>
        public SetLeaderboardEntryAsAccumulationResponse() : base()
        {}
        
        /// <summary>
        /// Gets or sets the name of the target leaderboard.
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
        /// A <see cref="String"/> that contains the string representation of this <see cref="SetLeaderboardEntryAsAccumulationResponse"/>.
        /// </returns>
        public override string ToString ()
        {
            // Only the target leaderboard name is reported back, not the accumulated value.
            string result = "SetLeaderboardEntryAsAccumulationResponse: " +
                            "\n  leaderboardName: " + leaderboardName + 
                            "\n  " + StatusToString();
            
            return result;
        }

    }
}
