namespace zenmetor.Telbeto
{
    /// <summary>
    /// Indicates group state modification by changing the name of a group or adding/removing
    /// open/closed attribute.
    /// </summary>
    public class GroupStateModifiedNotification : AbstractTelbetoMessage
    {
        /// <summary>
        /// Printed by its member name in ToString, so renaming a member changes the logged text.
        /// </summary>
        public enum ModificationType
        {
            NAME_CHANGED,
            ATTRIBUTE_CHANGED,
            STATE_CHANGED,
            MEMBER_LIST_CHANGED,
        };

        // default not parameterized constructor
        public GroupStateModifiedNotification()
        {
        }

        /// <summary>
        /// Metadata key indicating the current value that was modified.
        /// </summary>
        /// <value>The current value.</value>
        public string currentValue {get; set;}

        /// <summary>
        /// Metadata key indicating the old value that was modified.
        /// </summary>
        /// <value>The old value.</value>
        public string oldValue {get; set;}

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
        /// Prints the old and current values as they are, so a null value shows as nothing after
        /// its label.
        /// </summary>
        public override string ToString()
        {
            return "GroupStateModifiedNotification: " +
                "\n  currentValue: " + currentValue +
                "\n  oldValue: " + oldValue +
                "\n  group: " +
                "\n" + group +
                "\n  modificationType: " + modificationType;
        }
    }
}
