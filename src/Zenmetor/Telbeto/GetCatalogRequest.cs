/*
 * Asks for one page of products from a base catalog plus any variant catalogs. The CatalogSort
 * list is sent as the sort order, and pageIndex and productsPerPage choose the page.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request for a page of a catalog and its variants, sorted as given.
	/// </summary>
	public class GetCatalogRequest : AbstractTelbetoMessage
	{
		/// <summary>
		/// All five arguments are stored as given. The lists are held by reference, so later edits
		/// by the caller show up in what is sent.
		/// </summary>
		public GetCatalogRequest(string baseCatalogName, List<string> variantCatalogNames, List<CatalogSort> sorting, int pageIndex, int productsPerPage)
		{
			this.baseCatalogName = baseCatalogName;
			this.variantCatalogNames = variantCatalogNames;
			this.sorting = sorting;
			this.pageIndex = pageIndex;
			this.productsPerPage = productsPerPage;
			this.passthrough = null;
		}

		public GetCatalogRequest()
		{
		}

		public string baseCatalogName
		{
			get;
			set;
		}

		public List<string> variantCatalogNames
		{
			get;
			set;
		}

		public List<CatalogSort> sorting
		{
			get;
			set;
		}

		public int pageIndex
		{
			get;
			set;
		}

		public int productsPerPage
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "GetCatalogRequest: " +
				"\n  baseCatalogName: " + baseCatalogName +
				"\n  variantCatalogNames: " + variantCatalogNames +
				"\n  sorting: " + sorting +
				"\n  pageIndex: " + pageIndex +
				"\n  productsPerPage: " + productsPerPage +
				"\n  passthrough: " + passthrough;
		}
	}
}
