/*
 * Sends a delete request for a single document id and calls onResponse when the base message
 * finishes.
 */
namespace zenmetor.Telbeto
{
	public class DeleteDocumentByIdMessage : TelbetoMessage<DeleteDocumentByIdRequest, DeleteDocumentByIdResponse>
	{
		public delegate void OnResponse(DeleteDocumentByIdMessage deleteDocumentByIdMessage);

		public DeleteDocumentByIdMessage.OnResponse onResponse;

		public DeleteDocumentByIdMessage(string documentId) : this(new DeleteDocumentByIdRequest(documentId))
		{
		}

		public DeleteDocumentByIdMessage(DeleteDocumentByIdRequest req) : base(req)
		{
		}

		public void Send(DeleteDocumentByIdMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			// Uses the general 7.5 second timeout, not the 35 second document timeout that the Get
			// and Set document messages use by default.
			base.Send();
		}

		public void Send(DeleteDocumentByIdMessage.OnResponse deleg, float timeout)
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
			// Only null is rejected; an empty id is sent.
			return this.request.documentId != null;
		}
	}
}
