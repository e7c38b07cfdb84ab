namespace zenmetor.Telbeto
{
    using System.Collections.Generic;

    /// <summary>
    /// Model class for the RemoveAllReceivedGroupInvitesRequest message.
    /// </summary>
    public class RemoveAllReceivedGroupInvitesRequest : AbstractTelbetoMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="zenmetor.Telbeto.RemoveAllReceivedGroupInvitesRequest"/> class.
        /// </summary>
        /// <param name="playerId">Player ID.</param>
        /// <param name="groupIds">If non-empty, group ID's to use as a filter for which invitations to remove.</param>
        public RemoveAllReceivedGroupInvitesRequest(string playerId, List<string> groupIds)
            : base()
        {
            // The group ID list is kept by reference; when it is empty, no filter is applied.
            this.playerId = playerId;
            this.groupIds = groupIds;
            passthrough = null;
        }

        /// <summary>
        /// Same as above, with a passthrough value.
        /// </summary>
        public RemoveAllReceivedGroupInvitesRequest(
            string playerId,
            List<string> groupIds,
            string passthrough)
        {
            this.playerId = playerId;
            this.groupIds = groupIds;
            this.passthrough = passthrough;
        }

        /// <summary>
        /// Gets or sets the player ID.
        /// </summary>
        /// <returns>The player ID.</returns>
        public string playerId {get; set;}

        /// <summary>
        /// Gets or sets group ID's.
        /// If non-empty, group ID's to use as a filter for which invitations to remove.
        /// </summary>
        /// <returns>The group ID's.</returns>
        public List<string> groupIds {get; set;}

        public override string ToString()
        {
            string groupIdsString = string.Empty;

            // Skipping a null list keeps string.Join from being called on nothing.
            if (groupIds != null)
            {
                // Joined with commas and no spaces; for example, the IDs "a" and "b" print as
                // "a,b".
                groupIdsString = string.Join(",", groupIds.ToArray());
            }
            return "RemoveAllReceivedGroupInvitesRequest: " +
                "\n  playerId: " + playerId +
                "\n  groupIds: " + groupIdsString +
                "\n  passthrough: " + passthrough;
        }
    }
}
