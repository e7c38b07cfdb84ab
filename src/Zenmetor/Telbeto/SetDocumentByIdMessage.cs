/*
 * Stores a document's bytes with tags under a given document id, and calls onResponse when the
 * message completes.
 */
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	public class SetDocumentByIdMessage : TelbetoMessage<SetDocumentByIdRequest, SetDocumentByIdResponse>
	{
		public delegate void OnResponse(SetDocumentByIdMessage setDocumentByIdMessage);

		public SetDocumentByIdMessage.OnResponse onResponse;

		public SetDocumentByIdMessage(byte[] document, List<string> tags, string documentId) : this(new SetDocumentByIdRequest(document, tags, documentId))
		{
		}

		public SetDocumentByIdMessage(SetDocumentByIdRequest req) : base(req)
		{
		}

		public void Send(SetDocumentByIdMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			// Defaults to the 35 second document timeout, which stays stored for any later Resend.
			base.Send(DEFAULT_DOCUMENT_TIMEOUT);
		}

		public void Send(SetDocumentByIdMessage.OnResponse deleg, float timeout)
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
			// Only documentId is checked; a null document or a null tag list is still sent.
			return this.request.documentId != null;
		}
	}
}
