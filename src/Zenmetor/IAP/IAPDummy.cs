/*
 * Implements IIAP with no real store behind it. ValidateProducts matches the asked ids against the
 * IAPRef rows from Env.play.reference and keeps one Product per match, priced at the row's default
 * price; GetValidatedProducts, GetValidatedProductsCount and GetValidatedProduct all read that one
 * list. Every transaction fails at once through onTransactionFailed, and a restore raises its
 * start and finish events back to back. Processing, refresh and finalize calls do nothing, and
 * IsEnabled is always false.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.IAP;

/// <summary>
/// The store of a build with no in-app purchases: the products asked for validate at once at the
/// default prices of their IAP rows, nothing can be bought, and nothing was ever bought before.
/// </summary>
public class IAPDummy : IIAP
{
	/// <summary>
	/// Empty until ValidateProducts runs, so the getters return nothing before then. Each
	/// validation replaces the list rather than adding to it.
	/// </summary>
	private List<IIAPProduct> _validated = new List<IIAPProduct>();

	public event transactionCompletedDelegate onTransactionCompleted;

	public event transactionRestoredDelegate onTransactionRestored;

	public event transactionFailedDelegate onTransactionFailed;

	public event transactionCancelledDelegate onTransactionCancelled;

	public event transactionStartedDelegate onTransactionStarted;

	public event transactionDeferredDelegate onTransactionDeferred;

	public event startedProductsValidationDelegate onStartedProductsValidation;

	public event productsValidatedDelegate onProductsValidated;

	public event productsValidationFailedDelegate onProductsValidationFailed;

	public event System.Action onStartedRestoring;

	public event System.Action onFinishedRestoring;

	public event finishedRestoringWithErrorDelegate onFinishedRestoringWithError;

	public void StartProcessing()
	{
	}

	public void StopProcessing()
	{
	}

	public void ValidateProducts(string[] products)
	{
		// The events are raised synchronously inside the call, so handlers run before
		// ValidateProducts returns.
		if (onStartedProductsValidation != null)
			onStartedProductsValidation(products);
		List<IAPRef> rows = Env.play.reference.GetAll<IAPRef>();
		// Output follows the order of products. Ids with no row are dropped, an id given twice
		// yields two Products, and Find takes the first row whose product id matches. With
		// products {"a", "x"} and a row only for "a", the list holds one Product "a".
		_validated = products.Select(id => rows.Find(iap => iap.Get_product_id() == id)).Where(iap => iap != null)
			.Select(iap => (IIAPProduct)new Product(iap.Get_product_id(), (decimal)iap.Get_default_price())).ToList();
		// Reports success even when no id matched.
		if (onProductsValidated != null)
			onProductsValidated(true);
	}

	public System.Collections.Generic.IEnumerable<IIAPProduct> GetValidatedProducts()
	{
		return _validated;
	}

	public int GetValidatedProductsCount()
	{
		return _validated.Count;
	}

	public IIAPProduct GetValidatedProduct(string productId)
	{
		// Returns null when no validated product has that id.
		return _validated.Find(p => p.productIdentifier == productId);
	}

	public void RefreshUniversalReceipt()
	{
	}

	public void StartTransaction(string product, int quantity = 1, string userID = null)
	{
		// The failure event is raised before StartTransaction returns. The quantity and userID
		// arguments play no part.
		if (onTransactionFailed != null)
			onTransactionFailed(product, "In-app purchases are not available", 0);
	}

	public void RestoreCompletedTransactions(string userID = null)
	{
		// Nothing is restored, so a listener sees the start event immediately followed by the
		// finish event.
		if (onStartedRestoring != null)
			onStartedRestoring();
		if (onFinishedRestoring != null)
			onFinishedRestoring();
	}

	public void FinalizeTransaction(string transactionID)
	{
	}

	public bool IsEnabled()
	{
		return false;
	}

	/// <summary>
	/// A product as the store lists it: its id and its price in dollars.
	/// </summary>
	private class Product : IIAPProduct
	{
		public Product(string id, decimal price)
		{
			productIdentifier = id;
			this.price = price;
		}

		public string title { get { return productIdentifier; } }

		public string description { get { return productIdentifier; } }

		public string productIdentifier { get; private set; }

		public decimal price { get; private set; }

		/// <summary>
		/// With a price of 1.5 this gives "$1.50". The invariant culture keeps the dot separator
		/// whatever the device locale is.
		/// </summary>
		public string priceAsString { get { return currencySymbol + price.ToString("0.00", CultureInfo.InvariantCulture); } }

		public string currencySymbol { get { return "$"; } }

		public string currencyCode { get { return "USD"; } }

		public string localeIdentifier { get { return "en_US"; } }

		public string countryCode { get { return "US"; } }
	}
}
