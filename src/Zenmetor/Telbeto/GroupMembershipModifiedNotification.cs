namespace zenmetor.Telbeto
{
    /// <summary>
    /// Indicates player from being added or removed from a group.
    /// </summary>
    public class GroupMembershipModifiedNotification : AbstractTelbetoMessage
    {
        /// <summary>
        /// Printed by its member name in ToString, so renaming a member changes the logged text.
        /// </summary>
        public enum ModificationType
        {
            ADDED_TO_GROUP,
            REMOVED_FROM_GROUP,
            GROUP_DELETED,
            PROMOTED_TO_OWNER,
            DEMOTED_FROM_OWNER,
        }

        // default not parameterized constructor
        public GroupMembershipModifiedNotification()
        {
        }

        /// <summary>
        /// Gets or sets the group.
        /// </summary>
        /// <value>The group.</value>
        public GroupSummary group { get; set; }

        /// <summary>
        /// Get or sets the modification type.
        /// </summary>
        /// <value>The modification type.</value>
        public ModificationType modificationType { get; set; }

        /// <summary>
        /// The group block is printed through GroupSummary.ToString, below its label.
        /// </summary>
        public override string ToString()
        {
            return "GroupMembershipModifiedNotification: " +
                "\n  group: " +
                "\n" + group +
                "\n  modificationType: " + modificationType;
        }
    }
}
