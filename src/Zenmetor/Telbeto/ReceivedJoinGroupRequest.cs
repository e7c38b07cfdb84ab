namespace zenmetor.Telbeto
{
    using System;

	/// <summary>
	/// Model class for the ReceivedJoinGroupRequest message.
	/// </summary>
    public class ReceivedJoinGroupRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReceivedJoinGroupRequest"/> class.
        /// </summary>
        /// <param name="requestId">Request ID.</param>
        /// <param name="playerInfo">Player info.</param>
        /// <param name="groupName">Group name.</param>
        /// <param name="groupType">Group type.</param>
        /// <param name="createDate">Create date.</param>
        public ReceivedJoinGroupRequest(
            string requestId,
            PlayerInfo playerInfo,
            string groupName,
            string groupType,
            DateTime createDate)
        {
            // Leaves expirationInMillis null; use the constructor with the extra argument to set
            // one.
            this.requestId = requestId;
            this.playerInfo = playerInfo;
            this.groupName = groupName;
            this.groupType = groupType;
            this.createDate = createDate;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReceivedJoinGroupRequest"/> class.
        /// </summary>
        /// <param name="requestId">Request ID.</param>
        /// <param name="playerInfo">Player info.</param>
        /// <param name="groupName">Group name.</param>
        /// <param name="groupType">Group type.</param>
        /// <param name="createDate">Create date.</param>
        /// <param name="expirationInMillis">Expiration in millis.</param>
        public ReceivedJoinGroupRequest(
            string requestId,
            PlayerInfo playerInfo,
            string groupName,
            string groupType,
            DateTime createDate,
            long expirationInMillis)
        {
            // The expiry is stored as a nullable long; zero stays zero and is not the same as no
            // value.
            this.requestId = requestId;
            this.playerInfo = playerInfo;
            this.groupName = groupName;
            this.groupType = groupType;
            this.createDate = createDate;
            this.expirationInMillis = expirationInMillis;
        }

        // default constructor
        public ReceivedJoinGroupRequest()
        {
        }

        public string requestId { get; set; }

        public PlayerInfo playerInfo { get; set; }

        public string groupName { get; set; }

        public string groupType { get; set; }

        public DateTime createDate { get; set; }

        /// <summary>
        /// Null means the request carries no expiry; a real value is a count in milliseconds.
        /// </summary>
        public Nullable<long> expirationInMillis { get; set; }

        /// <summary>
        /// A missing expiry prints as an empty value after its label.
        /// </summary>
        public override string ToString()
        {
            return "    requestId: " + requestId +
                "\n    playerInfo: " +
                "\n" + playerInfo +
                "\n    groupName: " + groupName +
                "\n    groupType: " + groupType +
                "\n    createDate: " + createDate +
                "\n    expirationInMillis: " + expirationInMillis;
        }
    }
}
