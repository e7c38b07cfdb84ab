namespace zenmetor.Telbeto
{
    /// <summary>
    /// Model class for the LeaveGroup message.
    /// </summary>
    public class LeaveGroupRequest : AbstractTelbetoMessage
    {
        /// <summary>
        /// Passthrough is set to null explicitly, so a request built here carries no passthrough
        /// value.
        /// </summary>
        public LeaveGroupRequest(
            string groupName,
            string groupType)
            : base()
        {
            this.groupName = groupName;
            this.groupType = groupType;
            passthrough = null;
        }

        /// <summary>
        /// Same as the constructor above, but the caller supplies the passthrough value.
        /// </summary>
        public LeaveGroupRequest(
            string groupName,
            string groupType,
            string passthrough)
        {
            this.groupName = groupName;
            this.groupType = groupType;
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
        /// Passthrough is printed last; a null value shows as nothing after its label.
        /// </summary>
        public override string ToString()
        {
            return "LeaveGroupRequest: " +
                "\n  groupName: " + groupName +
                "\n  groupType: " + groupType +
                "\n  passthrough: " + passthrough;
        }
    }
}
