namespace zenmetor.Telbeto
{
    using System.Collections.Generic;

    /// <summary>
    /// Model class for the group attributes notification.
    /// </summary>
    public class GroupAttributes
    {
        /// <summary>
        /// Keeps the given group and attribute list by reference; either may be null.
        /// </summary>
        public GroupAttributes(
        GroupDescriptor group,
        List<GroupAttribute> attributes)
        {
            this.group = group;
            this.attributes = attributes;
        }

        // default constructor
        public GroupAttributes()
        {
        }
        /// <summary>
        /// Gets or sets the group descriptor.
        /// </summary>
        /// <returns>The group.</returns>
        public GroupDescriptor group { get; set; }

        /// <summary>
        /// Gets or sets the attributes.
        /// </summary>
        /// <returns>The attributes.</returns>
        public List<GroupAttribute> attributes { get; set; }

        /// <summary>
        /// Lists the group first, then each attribute on its own line.
        /// </summary>
        public override string ToString()
        {
            string attributesInformation = string.Empty;

            // Skipping a null list lets a notification without attributes still be logged.
            if (attributes != null)
            {
                foreach (GroupAttribute attribute in attributes)
                {
                    attributesInformation += attribute + "\n";
                }
            }

            return "   group: \n" + group +
                "\n   attributes: \n" + attributesInformation;

        }
    }
}
