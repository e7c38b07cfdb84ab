namespace zenmetor.Telbeto
{
    /// <summary>
    /// Model class for the SendJoinGroupInviteResponse message.
    /// </summary>
    public class SendJoinGroupInviteResponse : AbstractTelbetoResponseMessage
    {
        // default constructor
        public SendJoinGroupInviteResponse()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets the invitation ID.
        /// </summary>
        /// <returns>The invitation ID.</returns>
        public string invitationId { get; set; }

        /// <summary>
        /// The invitation ID is printed before the status line.
        /// </summary>
        public override string ToString()
        {
            return "SendJoinGroupInviteResponse: " +
                "\n  invitationId: " + invitationId +
                "\n  " + this.StatusToString();
        }
    }
}
