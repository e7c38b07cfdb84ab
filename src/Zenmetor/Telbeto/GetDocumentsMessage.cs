/*
 * Fetches the documents for an owner type and owner id, filtered by tags, and reports completion
 * through onResponse.
 */
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	public class GetDocumentsMessage : TelbetoMessage<GetDocumentsRequest, GetDocumentsResponse>
	{
		public delegate void OnResponse(GetDocumentsMessage getDocumentsMessage);

		public GetDocumentsMessage.OnResponse onResponse;

		public GetDocumentsMessage(DocumentOwnerType ownerType, string ownerId, List<string> tags) : this(new GetDocumentsRequest(ownerType, ownerId, tags))
		{
		}

		public GetDocumentsMessage(GetDocumentsRequest req) : base(req)
		{
		}

		public void Send(GetDocumentsMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			// Stores 35 seconds as this message's timeout before sending.
			base.Send(DEFAULT_DOCUMENT_TIMEOUT);
		}

		public void Send(GetDocumentsMessage.OnResponse deleg, float timeout)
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
			// Always passes: a null ownerId or a null tag list is not rejected here.
			return true;
		}
	}
}
