namespace zenmetor.Telbeto
{
    using System.Collections.Generic;

    /// <summary>
    /// Model class for the GroupAttributesModifiedNotification message.
    /// </summary>
    public class GroupAttributesModifiedNotification : AbstractTelbetoMessage
    {
        // default constructor
        public GroupAttributesModifiedNotification()
        : base()
        {
        }

        /// <summary>
        /// gets or sets the list of groups and their modified attributes.
        /// </summary>
        /// <returns>List of groups and their modified attributes.</returns>
        public List<GroupAndModifiedAttributes> listGroupAndModifiedAttributes { get; set; }

        /// <summary>
        /// Each entry formats itself through GroupAndModifiedAttributes.ToString, which already
        /// carries its own indentation.
        /// </summary>
        public override string ToString()
        {
            // construct string of GroupAndModifiedAttributes
            string groupsAndModifiedAttributesString = string.Empty;
            
            // Without this check a notification that arrived with no list would throw while being
            // logged.
            if (listGroupAndModifiedAttributes != null)
            {
                foreach (GroupAndModifiedAttributes groupsAndModifiedAttributes in listGroupAndModifiedAttributes)
                {
                    groupsAndModifiedAttributesString += groupsAndModifiedAttributes + "\n";
                }
            }

            return "GroupAttributesModifiedNotification: \n" +
                "  listGroupAndModifiedAttributes:\n" + groupsAndModifiedAttributesString;

        }
    }
}
