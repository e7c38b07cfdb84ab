namespace Zenmetor.IAP;

/// <summary>
/// The store of a build with no in-app purchases: products validate at once with none found,
/// nothing can be bought, and nothing was ever bought before.
/// </summary>
public class IAPDummy : IIAP
{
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
		if (onStartedProductsValidation != null)
			onStartedProductsValidation(products);
		if (onProductsValidated != null)
			onProductsValidated(false);
	}

	public System.Collections.Generic.IEnumerable<IIAPProduct> GetValidatedProducts()
	{
		return new IIAPProduct[0];
	}

	public int GetValidatedProductsCount()
	{
		return 0;
	}

	public IIAPProduct GetValidatedProduct(string productId)
	{
		return null;
	}

	public void RefreshUniversalReceipt()
	{
	}

	public void StartTransaction(string product, int quantity = 1, string userID = null)
	{
		if (onTransactionFailed != null)
			onTransactionFailed(product, "In-app purchases are not available", 0);
	}

	public void RestoreCompletedTransactions(string userID = null)
	{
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
}
