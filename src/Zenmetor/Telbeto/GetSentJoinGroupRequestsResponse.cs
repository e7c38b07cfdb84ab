/*
 * Holds the list of join-group requests that a player has sent, and renders it, together with the
 * inherited status, as indented text.
 */
namespace zenmetor.Telbeto
{
    using System.Collections.Generic;

    /// <summary>
    /// Model class for the GetSentJoinGroupRequestsMessageResponse message.
    /// </summary>
    public class GetSentJoinGroupRequestsResponse : AbstractTelbetoResponseMessage
    {
        // default constructor
        public GetSentJoinGroupRequestsResponse()
            : base()
        {
        }

        /// <summary>
        /// List of SentJoinGroupRequests
        /// </summary>
        /// <returns>The requests.</returns>
        public List<SentJoinGroupRequest> requests {get; set;}

        public override string ToString()
        {
            string requestsString = string.Empty;

            // A null list leaves the section empty instead of throwing. A null element prints as a
            // blank line, because concatenation treats null as an empty string.
            if (requests != null)
            {
                foreach (SentJoinGroupRequest request in requests)
                {
                    requestsString += request + "\n";
                }
            }

            // The requests appear one per line under the label, followed by the status text from
            // the base class.
            return "GetSentJoinGroupRequestsResponse: " +
                "\n  requests: " +
                "\n" + requestsString +
                "\n  " + this.StatusToString();
        }
    }
}
