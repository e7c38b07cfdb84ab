namespace zenmetor.Telbeto
{
    /// <summary>
    /// Model class for the SearchForGroupsRequest message.
    /// </summary>
    public class SearchForGroupsRequest : AbstractTelbetoMessage
    {
        /// <summary>
        /// Printed by its member name in ToString, so renaming a member changes the logged text.
        /// </summary>
        public enum SearchType
        {
            STARTS_WITH,
            CONTAINS
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="zenmetor.Telbeto.SearchForGroupsRequest"/> class.
        /// </summary>
        /// <param name="searchType">Search type.</param>
        /// <param name="searchString">Search string.</param>
        /// <param name="groupType">Group type.</param>
        /// <param name="pageSize">Page size.</param>
        /// <param name="pageIndex">Page index.</param>
        public SearchForGroupsRequest(
            SearchType searchType,
            string searchString,
            string groupType,
            int pageSize,
            int pageIndex)
            : base()
        {
            // The page size and page index are stored without range checks; zero or negative
            // values pass through unchanged.
            this.searchType = searchType;
            this.searchString = searchString;
            this.groupType = groupType;
            this.pageSize = pageSize;
            this.pageIndex = pageIndex;
            // Passthrough is null for requests built with this constructor.
            passthrough = null;
        }

        /// <summary>
        /// The same as above, with a passthrough value.
        /// </summary>
        public SearchForGroupsRequest(
            SearchType searchType,
            string searchString,
            string groupType,
            int pageSize,
            int pageIndex,
            string passthrough)
        {
            this.searchType = searchType;
            this.searchString = searchString;
            this.groupType = groupType;
            this.pageSize = pageSize;
            this.pageIndex = pageIndex;
            this.passthrough = passthrough;
        }
        /// <summary>
        /// Gets or sets the type of the search.
        /// Valid search types are enumerated in <see cref="SearchType"/>.
        /// </summary>
        /// <value>The type of the search.</value>
        public SearchType searchType { get; set; }

        /// <summary>
        /// Gets or sets the search string.
        /// </summary>
        /// <value>The search string.</value>
        public string searchString { get; set; }

        /// <summary>
        /// Gets or sets the type of the group.
        /// </summary>
        /// <value>The type of the group.</value>
        public string groupType { get; set; }

        /// <summary>
        /// Gets or sets the size of the page.
        /// </summary>
        /// <value>The size of the page.</value>
        public int pageSize { get; set; }

        /// <summary>
        /// Gets or sets the index of the page.
        /// </summary>
        /// <value>The index of the page.</value>
        public int pageIndex { get; set; }

        /// <summary>
        /// Prints the search type by its enum name, followed by the paging values as plain
        /// integers.
        /// </summary>
        public override string ToString()
        {
            return "SearchForGroupsRequest: " +
                "\n  searchType: " + searchType +
                "\n  searchString: " + searchString +
                "\n  groupType: " + groupType +
                "\n  pageSize: " + pageSize +
                "\n  pageIndex: " + pageIndex +
                "\n  passthrough: " + passthrough;
        }
    }
}
