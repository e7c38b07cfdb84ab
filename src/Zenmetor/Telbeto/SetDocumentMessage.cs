/*
 * Stores a document's bytes with tags, using an ExistingDocumentMode value, and calls onResponse
 * when the message completes.
 */
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	public class SetDocumentMessage : TelbetoMessage<SetDocumentRequest, SetDocumentResponse>
	{
		public delegate void OnResponse(SetDocumentMessage setDocumentMessage);

		public SetDocumentMessage.OnResponse onResponse;

		public SetDocumentMessage(byte[] document, List<string> tags, ExistingDocumentMode mode) : this(new SetDocumentRequest(document, tags, mode))
		{
		}

		public SetDocumentMessage(SetDocumentRequest req) : base(req)
		{
		}

		public void Send(SetDocumentMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			// Sends with the 35 second document timeout.
			base.Send(DEFAULT_DOCUMENT_TIMEOUT);
		}

		public void Send(SetDocumentMessage.OnResponse deleg, float timeout)
		{
			this.onResponse = deleg;
			base.Send(timeout);
		}

		protected override void CompleteRequest()
		{
			base.CompleteRequest();
			if (this.onResponse != null)
			{
				// This runs inside the base's lock, because every completion path holds _mutex.
				this.onResponse(this);
			}
		}

		protected override bool ValidateRequest()
		{
			// No field is checked, so null bytes or null tags reach the client.
			return true;
		}
	}
}
