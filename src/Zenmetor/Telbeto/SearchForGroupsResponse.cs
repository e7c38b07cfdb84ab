namespace zenmetor.Telbeto
{
    using System.Collections.Generic;

    /// <summary>
    /// Model class for the SearchForGroupsResponse message.
    /// </summary>
    public class SearchForGroupsResponse : AbstractTelbetoResponseMessage
    {
        // default constructor
        public SearchForGroupsResponse()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets the groups.
        /// </summary>
        /// <value>The groups.</value>
        public List<GroupSummary> groups { get; set; }

        /// <summary>
        /// Gets or sets the total groups found on the search.
        /// </summary>
        /// <value>The total groups found.</value>
        public long totalGroupsFound { get; set; }

        /// <summary>
        /// Each summary is printed in full, including its members, so a large page gives a long log
        /// entry.
        /// </summary>
        public override string ToString()
        {
            string groupsString = string.Empty;

            // A null groups list prints as an empty section.
            if (groups != null)
            {
                foreach (GroupSummary group in groups)
                {
                    groupsString += group + "\n";
                }
            }

            // totalGroupsFound is a long; it can be larger than the number of groups in this page.
            return "SearchForGroupsResponse: " +
                "\n  groups: " +
                "\n" + groupsString +
                "\n  totalGroupsFound: " + totalGroupsFound +
                "\n  " + this.StatusToString();
        }
    }
}
