namespace zenmetor.Telbeto
{
    /// <summary>
    /// Model class for the RemovePlayerFromGroupResponse message.
    /// </summary>
    public class RemovePlayerFromGroupResponse : AbstractTelbetoResponseMessage
    {
        // default constructor
        public RemovePlayerFromGroupResponse()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets the name of the group.
        /// </summary>
        /// <returns>The group name.</returns>
        public string groupName { get; set; }

        /// <summary>
        /// Gets or sets the type of the group.
        /// </summary>
        /// <returns>The group type.</returns>
        public string groupType { get; set; }

        /// <summary>
        /// Gets or sets the player info of the removed player.
        /// </summary>
        /// <returns>The player info.</returns>
        public PlayerInfo playerInfo { get; set; }

        /// <summary>
        /// The removed player's info prints through PlayerInfo.ToString on its own line, before the
        /// status.
        /// </summary>
        public override string ToString()
        {
            return "RemovePlayerFromGroupResponse: " +
                "\n  groupName: " + groupName +
                "\n  groupType: " + groupType +
                "\n  playerInfo: " +
                "\n" + playerInfo +
                "\n  " + this.StatusToString();
        }
    }
}
