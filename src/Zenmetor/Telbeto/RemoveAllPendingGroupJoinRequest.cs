namespace zenmetor.Telbeto
{
    /// <summary>
    /// Model class for the RemoveAllPendingGroupJoinRequest message.
    /// </summary>
    public class RemoveAllPendingGroupJoinRequest : AbstractTelbetoMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="zenmetor.Telbeto.RemoveAllPendingGroupJoinRequest"/> class.
        /// </summary>
        /// <param name="playerId">Player ID.</param>
        public RemoveAllPendingGroupJoinRequest(string playerId)
            : base()
        {
            // A null group type widens the request to every pending join request of the player, as
            // the property notes say.
            this.playerId = playerId;
            this.groupType = null;
            passthrough = null;
        }

        /// <summary>
        /// Passthrough is left null; the group type narrows the removal to that one type.
        /// </summary>
        public RemoveAllPendingGroupJoinRequest(
            string playerId,
            string groupType)
        {
            this.playerId = playerId;
            this.groupType = groupType;
            passthrough = null;
        }

        public RemoveAllPendingGroupJoinRequest(
            string playerId,
            string groupType,
            string passthrough)
        {
            // All three values are stored as given; a null group type still means every type.
            this.playerId = playerId;
            this.groupType = groupType;
            this.passthrough = passthrough;
        }

        /// <summary>
        /// Gets or sets the player ID.
        /// </summary>
        /// <returns>The player ID.</returns>
        public string playerId { get; set; }

        /// <summary>
        /// Gets or sets the group type.
        /// All pending group join requests of the specified type will be removed.
        /// If null, all pending group join requests for the player will be removed.
        /// </summary>
        /// <returns>The group type.</returns>
        public string groupType { get; set; }

        /// <summary>
        /// A null group type shows as an empty value in the log, which here means all types.
        /// </summary>
        public override string ToString()
        {
            return "RemoveAllPendingGroupJoinRequest: " +
                "\n  playerId: " + playerId +
                "\n  groupType: " + groupType +
                "\n  passthrough: " + passthrough;
        }
    }
}
