namespace zenmetor.Telbeto
{
    /// <summary>
    /// Model class for the GroupDescriptor message.
    /// </summary>
    public class GroupDescriptor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupDescriptor"/> class.
        /// </summary>
        /// <param name="groupName">Group name.</param>
        /// <param name="groupType">Group type.</param>
        public GroupDescriptor(
            string groupName,
            string groupType)
        {
            // The group ID is not set here; it stays null until assigned separately.
            this.groupName = groupName;
            this.groupType = groupType;
        }

        public GroupDescriptor()
        {
        }

        public string groupName { get; set; }

        public string groupType { get; set; }

        /// <summary>
        /// Gets or sets the unique GUID for this group set by the server.
        /// </summary>
        /// <value>The group identifier.</value>
        /// <remarks>The group name can be reused, which is why the group ID is included.</remarks>
        public string groupId { get; set; }

        /// <summary>
        /// Prints only the name and type, so two descriptors that differ only by group ID log the
        /// same way.
        /// </summary>
        public override string ToString()
        {
            return "    groupName: " + groupName +
                "\n    groupType: " + groupType;
        }
    }
}
