namespace zenmetor.Telbeto
{
    /// <summary>
    /// Model class for the RemoveAllPendingGroupJoinResponse message.
    /// </summary>
    public class RemoveAllPendingGroupJoinResponse : AbstractTelbetoResponseMessage
    {
        // default constructor
        public RemoveAllPendingGroupJoinResponse()
            : base()
        {
        }

        /// <summary>
        /// This response carries only the status from the base class.
        /// </summary>
        public override string ToString()
        {
            return "RemoveAllPendingGroupJoinResponse: " +
                "\n  " + this.StatusToString();
        }
    }
}
