namespace zenmetor.Telbeto
{
    using System.Collections.Generic;

    /// <summary>
    /// Model class for the GroupAndModifiedAttributes message.
    /// </summary>
    public class GroupAndModifiedAttributes
    {
        /// <summary>
        /// Stores the arguments as given; the list is kept by reference, so later changes by the
        /// caller show up here.
        /// </summary>
        public GroupAndModifiedAttributes(
        GroupDescriptor group,
        int currentMemberCount,
        int maxMemberLimit,
        List<ModifiedGroupAttribute> modifiedAttributes)
        {
            this.group = group;
            this.currentMemberCount = currentMemberCount;
            this.maxMemberLimit = maxMemberLimit;
            this.modifiedAttributes = modifiedAttributes;
        }

        // default constructor
        public GroupAndModifiedAttributes()
        {
        }

        /// <summary>
        /// Gets or sets the group.
        /// </summary>
        /// <returns>The group.</returns>
        public GroupDescriptor group {get; set; }

        /// <summary>
        /// Gets or sets the current member count.
        /// </summary>
        /// <returns>The current member count.</returns>
        public int currentMemberCount {get; set;}

        /// <summary>
        /// Gets or sets the max member limit.
        /// </summary>
        /// <returns>The max member limit.</returns>
        public int maxMemberLimit { get; set; }

        /// <summary>
        /// Gets or sets the modified attributes.
        /// </summary>
        /// <returns>The attributes.</returns>
        public List<ModifiedGroupAttribute> modifiedAttributes { get; set; }

        /// <summary>
        /// Formats the group, both counts and each modified attribute on its own line, indented to
        /// sit under a notification header.
        /// </summary>
        public override string ToString()
        {
            string attributesInformation = string.Empty;

            // A null attribute list prints as an empty section instead of throwing.
            if (modifiedAttributes != null)
            {
                foreach (ModifiedGroupAttribute attribute in modifiedAttributes)
                {
                    attributesInformation += attribute + "\n";
                }
            }

            // The group's own ToString supplies its indented lines, so this block nests one level
            // below the notification text.
            return "    group:\n" + group +
                "\n    currentMemberCount: " + currentMemberCount +
                "\n    maxMemberLimit: " + maxMemberLimit +
                "\n    modifiedAttributes:\n" + attributesInformation;
        }
    }
}
