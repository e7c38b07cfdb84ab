using System;
using System.Collections.Generic;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to SetLeaderboardEntryAsAccumulationRequest request  messages
    /// </summary>
    public class SetLeaderboardEntryAsAccumulationRequest : AbstractTelbetoMessage
    {
        /// <summary>
        /// Constructor that sets the messageJSON, sourceLeaderboardName, sourceOwnerIds, targetLeaderboardName,
        /// targetOwnerId and sets passthrough to null
        /// </summary>
        /// <param name='sourceLeaderboardName'>
        /// Source leaderboard name from which to retrieve the source ids' scores.
        /// </param>
        /// <param name='sourceOwnerIds'>
        /// List of source owner ids.
        /// </param>
        /// <param name='targetLeaderboardName'>
        /// Target leaderboard name to which to set the accumulated score
        /// </param>
        /// <param name='targetOwnerId'>
        /// Target owner id whose entry will be updated with the sum of the scores for the source ids passed.
        /// </param>
        public SetLeaderboardEntryAsAccumulationRequest( string sourceLeaderboardName, List<string> sourceOwnerIds, 
            string targetLeaderboardName, string targetOwnerId ) : base()
        {
            // The source id list is kept by reference, not copied.
            this.sourceLeaderboardName = sourceLeaderboardName;
            this.sourceOwnerIds = sourceOwnerIds;
            this.targetLeaderboardName = targetLeaderboardName;
            // The target entry receives the sum of the sources' scores; for example, sources
            // scoring 10 and 25 give the target 35.
            this.targetOwnerId = targetOwnerId;
            // Passthrough is null here so this form matches the five-argument form called with
            // null.
            this.passthrough = null;
        }
        
        /// <summary>
        /// Constructor that sets the messageJSON, sourceLeaderboardName, sourceOwnerIds, targetLeaderboardName,
        /// targetOwnerId and passthrough
        /// </summary>
        /// <param name='sourceLeaderboardName'>
        /// Source leaderboard name from which to retrieve the source ids' scores.
        /// </param>
        /// <param name='sourceOwnerIds'>
        /// List of source owner ids.
        /// </param>
        /// <param name='targetLeaderboardName'>
        /// Target leaderboard name to which to set the accumulated score
        /// </param>
        /// <param name='targetOwnerId'>
        /// Target owner id whose entry will be updated with the sum of the scores for the source ids passed.
        /// </param>
        /// <param name='passthrough'>
        /// The passthrough value.
        /// </param>
        public SetLeaderboardEntryAsAccumulationRequest( string sourceLeaderboardName, List<string> sourceOwnerIds,
            string targetLeaderboardName, string targetOwnerId, string passthrough ) : base()
        {
            this.sourceLeaderboardName = sourceLeaderboardName;
            this.sourceOwnerIds = sourceOwnerIds;
            this.targetLeaderboardName = targetLeaderboardName;
            this.targetOwnerId = targetOwnerId;
            this.passthrough = passthrough;
        }
        
        /// <summary>
        /// Gets or sets the name of the leaderboard from which to retrieve the source ids' scores.
        /// </summary>
        /// <value>
        /// The source leaderboard name.
        /// </value>
        public string sourceLeaderboardName
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the list of source owner ids.
        /// </summary>
        /// <value>
        /// The source owner ids.
        /// </value>
        public List<string> sourceOwnerIds
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the name of the leaderboard to which to set the accumulated score.
        /// </summary>
        /// <value>
        /// The name of the target leaderboard.
        /// </value>
        public string targetLeaderboardName
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the target owner id whose entry will be updated with the sum of the scores for 
        /// the source ids passed.
        /// </summary>
        /// <value>
        /// The target owner id.
        /// </value>
        public string targetOwnerId
        {
            get; set;
        }
        
        /// <summary>
        /// Provides a string representation of this object.  Useful for debugging
        /// and logging.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that contains the string representation of this <see cref="SetLeaderboardEntryAsAccumulationRequest"/>.
        /// </returns>
        public override string ToString ()
        {
            // Starts empty so a null id list prints as nothing.
            string sourceOwnerIdsString = string.Empty;
            if( null != sourceOwnerIds )
            {
                foreach( string id in sourceOwnerIds )
                {
                    // Ids are separated by two spaces, leaving a trailing separator after the last
                    // one.
                    sourceOwnerIdsString += id + "  ";
                }
            }
            
            string result = "SetLeaderboardEntryAsAccumulationRequest: " +
                            "\n  sourceLeaderboardName: " + sourceLeaderboardName + 
                            "\n  sourceOwnerIds: " + sourceOwnerIdsString + 
                            "\n  targetLeaderboardName: " + targetLeaderboardName + 
                            "\n  targetOwnerId: " + targetOwnerId + 
                            "\n  passthrough: " + passthrough;
            
            return result;
        }

    }
}
