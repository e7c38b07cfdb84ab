/*
 * Sends the message as an app request through the service's adapter. When the callback arrives, a
 * reply with no error and non-empty text is parsed as JSON, and each element of its "to" array is
 * added to invitedIds as a string. The action finishes with the result's error in every case, so
 * an error, an empty text or an answer without "to" leaves the list empty.
 */
using System.Collections.Generic;
using LitJson;

namespace Zenmetor.Facebook
{
    /// <summary>
    /// Asks the SDK to send an app request; invitedIds holds the ids that the SDK reports as invited.
    /// </summary>
    public class SendInvitesAction : BaseFacebookAction
    {
        private readonly string _message;

        /// <summary>
        /// Starts empty and is only appended to.
        /// </summary>
        public List<string> invitedIds = new List<string>();

        public SendInvitesAction(FacebookService service, string message) : base(service)
        {
            _message = message;
        }

        protected override void Run()
        {
            service.fbAdapter.AppRequest(_message, callback: result =>
            {
                SDKError err = SDKError.FromResult(result);
                // A successful result with empty text is not parsed, so no id is added.
                if (err == null && !string.IsNullOrEmpty(result.Text))
                {
                    JsonData answer = JsonMapper.ToObject(result.Text);
                    // A JSON array or a value with no "to" key is ignored rather than treated as
                    // an error.
                    if (answer.IsObject && answer.ContainsKey("to"))
                    {
                        foreach (JsonData id in answer["to"])
                        {
                            invitedIds.Add(id.ToString());
                        }
                    }
                }
                Finish(err);
            });
        }
    }
}
