/*
 * Sends a delete request for the documents selected by a list of tags and calls onResponse on
 * completion.
 */
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	public class DeleteDocumentsMessage : TelbetoMessage<DeleteDocumentsRequest, DeleteDocumentsResponse>
	{
		public delegate void OnResponse(DeleteDocumentsMessage deleteDocumentsMessage);

		public DeleteDocumentsMessage.OnResponse onResponse;

		public DeleteDocumentsMessage(List<string> tags) : this(new DeleteDocumentsRequest(tags))
		{
		}

		public DeleteDocumentsMessage(DeleteDocumentsRequest req) : base(req)
		{
		}

		public void Send(DeleteDocumentsMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			// Waits for the base timeout, which is 7.5 seconds unless changed, even though this is
			// a document operation.
			base.Send();
		}

		public void Send(DeleteDocumentsMessage.OnResponse deleg, float timeout)
		{
			this.onResponse = deleg;
			base.Send(timeout);
		}

		protected override void CompleteRequest()
		{
			base.CompleteRequest();
			if (this.onResponse != null)
			{
				this.onResponse(this);
			}
		}

		protected override bool ValidateRequest()
		{
			// Nothing is checked, so a null or empty tag list is passed to the client unchanged.
			return true;
		}
	}
}
