using System;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Used to hold the information for the leaderboard name and the corresponding size
    /// </summary>
    public class LeaderboardNameAndSize
    {
        
        /// <summary>
        /// Constructor that sets the member variables during initialization
        /// </summary>
        /// <param name='leaderboardName'>
        /// Leaderboard name.
        /// </param>
        /// <param name='size'>
        /// Size.
        /// </param>
        public LeaderboardNameAndSize( string leaderboardName, long size )
        {
            // Both values are stored unchanged; size is not checked for range.
            this.leaderboardName = leaderboardName;
            this.size = size;
        }
        
        /// <summary>
        /// Default Constructor
        /// </summary>
        public LeaderboardNameAndSize()
        {
            //do nothing
        }
        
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
        /// Gets or sets the size.
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
        public long size
        {
            get; set;
        }
        
        /// <summary>
        /// Provides a string representation of this object.  Useful for debugging
        /// and logging.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that contains the string representation of this <see cref="LeaderboardNameAndSize"/>.
        /// </returns>
        public override string ToString ()
        {
            // Indented four spaces so it lines up when nested inside an enclosing message's text.
            string result = "    leaderboardName: " + leaderboardName + "\n    size: " + size;
            
            return result;
        }

    }
}
