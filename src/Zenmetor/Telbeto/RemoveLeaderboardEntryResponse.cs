using System;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to RemoveLeaderboardEntry response messages
    /// </summary>
    public class RemoveLeaderboardEntryResponse : AbstractTelbetoResponseMessage
    {
        
        /// <summary>
        /// Constructor for creating a <see cref="RemoveLeaderboardEntryResponse"/>. 
        /// </summary>
        public RemoveLeaderboardEntryResponse() : base()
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
        /// A <see cref="String"/> that contains the string representation of this <see cref="RemoveLeaderboardEntryResponse"/>.
        /// </returns>
        public override string ToString ()
        {
            // StatusToString supplies the shared status text from the base response type.
            string result = "RemoveLeaderboardEntryResponse: " +
                            "\n  leaderboardName: " + leaderboardName + 
                            "\n  " + StatusToString();
            
            return result;
        }

    }
}
