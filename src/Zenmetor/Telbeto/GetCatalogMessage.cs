/*
 * Wraps a GetCatalogRequest that names a base catalog, variant catalogs, sort rules and a page
 * position. It records the callback given to Send and invokes it from CompleteRequest after the
 * base completion step.
 */
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Get catalog message.
	/// </summary>
	public class GetCatalogMessage : TelbetoMessage<GetCatalogRequest, GetCatalogResponse>
	{
		public OnResponse onResponse;

		public GetCatalogMessage(string baseCatalogName, List<string> variantCatalogNames, List<CatalogSort> sorting, int pageIndex, int productsPerPage) 
			: this(new GetCatalogRequest(baseCatalogName, variantCatalogNames, sorting, pageIndex, productsPerPage)) {}

		public GetCatalogMessage() : this(new GetCatalogRequest()) {}

		public GetCatalogMessage(GetCatalogRequest req) : base(req)
		{
		}

		public void Send(OnResponse deleg)
		{
			onResponse = deleg;
			Send();
		}

		public void Send(OnResponse deleg, float timeout)
		{
			onResponse = deleg;
			Send(timeout);
		}

		protected override void CompleteRequest ()
		{
			base.CompleteRequest();
			if (onResponse != null)
				onResponse(this);
		}

		protected override bool ValidateRequest()
		{
			if (request.baseCatalogName == null) return false;
			if (request.variantCatalogNames == null) return false;
			// Each of the three references must be non-null. pageIndex and productsPerPage pass
			// through unchecked, so zero or negative values reach the request as given.
			if (request.sorting == null) return false;
			
			return true;
		}
		public delegate void OnResponse(GetCatalogMessage getCatalogMessage);
	}
}
