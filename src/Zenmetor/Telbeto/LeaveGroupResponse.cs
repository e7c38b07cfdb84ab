namespace zenmetor.Telbeto
{
    /// <summary>
    /// Model class for the LeaveGroupMessageResponse message.
    /// </summary>
    public class LeaveGroupResponse : AbstractTelbetoResponseMessage
    {
        // default constructor
        public LeaveGroupResponse()
            : base()
        {
        }

        //GroupName of the group the player is leaving.
        public string groupName { get; set; }

        // GroupType of the group the player is leaving.
        public string groupType { get; set; }
        /// <summary>
        /// The status line from the base response comes after the group fields.
        /// </summary>
        public override string ToString()
        {
            return "LeaveGroupResponse: " +
                "\n  groupName: " + groupName +
                "\n  groupType: " + groupType +
                "\n  " + this.StatusToString();
        }
    }
}
