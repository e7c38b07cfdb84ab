namespace zenmetor.Telbeto
{
    /// <summary>
    /// Model class for the RemovePlayerFromGroup message.
    /// </summary>
    public class RemovePlayerFromGroupRequest : AbstractTelbetoMessage
    {
        /// <summary>
        /// The player is named by ID; passthrough is left null.
        /// </summary>
        public RemovePlayerFromGroupRequest(
            string groupName,
            string groupType,
            string playerId)
            : base()
        {
            this.groupName = groupName;
            this.groupType = groupType;
            this.playerId = playerId;
            passthrough = null;
        }

        /// <summary>
        /// The same request with a passthrough value supplied by the caller.
        /// </summary>
        public RemovePlayerFromGroupRequest(
            string groupName,
            string groupType,
            string playerId,
            string passthrough)
        {
            this.groupName = groupName;
            this.groupType = groupType;
            this.playerId = playerId;
            this.passthrough = passthrough;
        }

        /// <summary>
        /// Gets or sets the name of the group.
        /// </summary>
        /// <returns>The group name.</returns>
        public string groupName {get; set;}

        /// <summary>
        /// Gets or sets the type of the group.
        /// </summary>
        /// <returns>The group type.</returns>
        public string groupType { get; set; }

        /// <summary>
        /// Gets or sets the player id.
        /// </summary>
        /// <returns>The player id.</returns>
        public string playerId { get; set; }

        /// <summary>
        /// Prints every field of the request; a null passthrough shows as an empty value.
        /// </summary>
        public override string ToString()
        {
            return "RemovePlayerFromGroupRequest: " +
                "\n  groupName: " + groupName +
                "\n  groupType: " + groupType +
                "\n  playerId: " + playerId +
                "\n  passthrough: " + passthrough;
        }
    }
}
