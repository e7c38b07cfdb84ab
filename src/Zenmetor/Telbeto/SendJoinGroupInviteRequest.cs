namespace zenmetor.Telbeto
{
    using System;

    /// <summary>
    /// Model class for the SendJoinGroupInviteRequest message.
    /// </summary>
    public class SendJoinGroupInviteRequest : AbstractTelbetoMessage
    {
        /// <summary>
        /// Without an expiry argument, expirationInMillis stays null, so the request carries no
        /// expiry value.
        /// </summary>
        public SendJoinGroupInviteRequest(
            string groupName,
            string groupType,
            string playerId)
            : base()
        {
			this.groupName = groupName;
			this.groupType = groupType;
			this.playerId = playerId;
			// Null here differs from zero: zero is a real value, null means none was given.
			this.expirationInMillis = null;
			passthrough = null;
        }

        /// <summary>
        /// No expiry; passthrough comes from the caller.
        /// </summary>
        public SendJoinGroupInviteRequest(
            string groupName,
            string groupType,
            string playerId,
            string passthrough)
        {
            this.groupName = groupName;
            this.groupType = groupType;
            this.playerId = playerId;
            this.expirationInMillis = null;
            this.passthrough = passthrough;
        }

        /// <summary>
        /// The long is stored in the nullable property, so a value of 0 is still sent as a value.
        /// </summary>
        public SendJoinGroupInviteRequest(
            string groupName,
            string groupType,
            string playerId,
            long expirationInMillis)
        {
            this.groupName = groupName;
            this.groupType = groupType;
            this.playerId = playerId;
            this.expirationInMillis = expirationInMillis;
            passthrough = null;
        }

        /// <summary>
        /// Sets both the expiry and the passthrough.
        /// </summary>
        public SendJoinGroupInviteRequest(
            string groupName,
            string groupType,
            string playerId,
            long expirationInMillis,
            string passthrough)
        {
            this.groupName = groupName;
            this.groupType = groupType;
            this.playerId = playerId;
            this.expirationInMillis = expirationInMillis;
            this.passthrough = passthrough;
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
        /// Gets or sets the player id.
        /// </summary>
        /// <returns>the player id.</returns>
        public string playerId { get; set; }

        /// <summary>
        /// Gets or sets the expiration in millis.
        /// </summary>
        /// <returns>The expiration in millis.</returns>
        public Nullable<long> expirationInMillis {get; set; }

        /// <summary>
        /// A null expiry prints as an empty value after its label.
        /// </summary>
        public override string ToString()
        {
            return "SendJoinGroupInviteRequest: " +
                "\n  groupName: " + groupName +
                "\n  groupType: " + groupType +
                "\n  playerId: " + playerId +
                "\n  expirationInMillis: " + expirationInMillis +
                "\n  passthrough: " + passthrough;
        }
    }
}
