/*
 * Fetches one document by id and calls onResponse when done. Its single-argument Send waits longer
 * than most messages do.
 */
namespace zenmetor.Telbeto
{
	public class GetDocumentByIdMessage : TelbetoMessage<GetDocumentByIdRequest, GetDocumentByIdResponse>
	{
		public delegate void OnResponse(GetDocumentByIdMessage getDocumentByIdMessage);

		public GetDocumentByIdMessage.OnResponse onResponse;

		public GetDocumentByIdMessage(string documentId) : this(new GetDocumentByIdRequest(documentId))
		{
		}

		public GetDocumentByIdMessage(GetDocumentByIdRequest req) : base(req)
		{
		}

		public void Send(GetDocumentByIdMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			// Uses the 35 second document timeout instead of 7.5 seconds. The value is stored, so
			// Resend keeps it.
			base.Send(DEFAULT_DOCUMENT_TIMEOUT);
		}

		public void Send(GetDocumentByIdMessage.OnResponse deleg, float timeout)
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
			// An empty id passes; only null fails.
			return this.request.documentId != null;
		}
	}
}
