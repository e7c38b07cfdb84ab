namespace zenmetor.Telbeto
{
    using System;

    /// <summary>
    /// Model class for the ReceivedGroupInvite message.
    /// </summary>
    public class ReceivedGroupInvite
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="zenmetor.Telbeto.ReceivedGroupInvite"/> class.
        /// </summary>
        /// <param name="invitationId">Invitation ID.</param>
        /// <param name="senderPlayerInfo">Sender player info.</param>
        /// <param name="groupName">Group name.</param>
        /// <param name="groupType">Group type.</param>
        /// <param name="createDate">Create date.</param>
        public ReceivedGroupInvite(
            string invitationId,
            PlayerInfo senderPlayerInfo,
            string groupName,
            string groupType,
            DateTime createDate)
        {
            // With this constructor expirationInMillis stays null, so there is no expiry value to
            // read.
            this.invitationId = invitationId;
            this.senderPlayerInfo = senderPlayerInfo;
            this.groupName = groupName;
            this.groupType = groupType;
            this.createDate = createDate;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReceivedGroupInvite"/> class.
        /// </summary>
        /// <param name="invitationId">Invitation ID.</param>
        /// <param name="senderPlayerInfo">Sender player info.</param>
        /// <param name="groupName">Group name.</param>
        /// <param name="groupType">Group type.</param>
        /// <param name="createDate">Create date.</param>
        /// <param name="expirationInMillis">Expiration in millis.</param>
        public ReceivedGroupInvite(
            string invitationId,
            PlayerInfo senderPlayerInfo,
            string groupName,
            string groupType,
            DateTime createDate,
            long expirationInMillis)
        {
            // The long argument is wrapped into the nullable property, so a value of zero is
            // stored as zero, not as null.
            this.invitationId = invitationId;
            this.senderPlayerInfo = senderPlayerInfo;
            this.groupName = groupName;
            this.groupType = groupType;
            this.createDate = createDate;
            this.expirationInMillis = expirationInMillis;
        }

        // default constructor
        public ReceivedGroupInvite()
        {
        }

        public string invitationId { get; set; }

        public PlayerInfo senderPlayerInfo { get; set; }

        public string groupName { get; set; }

        public string groupType { get; set; }

        public DateTime createDate { get; set; }

        /// <summary>
        /// Null means no expiry was given; check HasValue before reading the number.
        /// </summary>
        public Nullable<long> expirationInMillis { get; set; }

        /// <summary>
        /// A null expiry prints as nothing after its label, because a null Nullable&lt;long&gt;
        /// formats as an empty string.
        /// </summary>
        public override string ToString()
        {
            return "    invitationId: " + invitationId +
                "\n    senderPlayerInfo: " +
                "\n" + senderPlayerInfo +
                "\n    groupName: " + groupName +
                "\n    groupType: " + groupType +
                "\n    createDate: " + createDate +
                "\n    expirationInMillis: " + expirationInMillis;
        }
    }
}
