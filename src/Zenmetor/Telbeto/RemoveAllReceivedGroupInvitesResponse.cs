namespace zenmetor.Telbeto
{
    /// <summary>
    /// Model class for the RemoveAllReceivedInvitations
    /// MessageResponse message.
    /// </summary>
    public class RemoveAllReceivedGroupInvitesResponse : AbstractTelbetoResponseMessage
    {
        // default constructor
        public RemoveAllReceivedGroupInvitesResponse()
            : base()
        {
        }

        /// <summary>
        /// This response carries only the status from the base class.
        /// </summary>
        public override string ToString()
        {
            return "RemoveAllReceivedGroupInvitesResponse: " +
                "\n  " + this.StatusToString();
        }
    }
}
