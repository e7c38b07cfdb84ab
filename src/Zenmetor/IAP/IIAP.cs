/*
 * In-app purchase backend: ValidateProducts before querying validated products, StartTransaction
 * and later FinalizeTransaction by id, and restore of past purchases. Every transaction,
 * validation and restore outcome is reported through the events below. StartProcessing,
 * StopProcessing and IsEnabled control the backend as a whole.
 */
namespace Zenmetor.IAP;

public interface IIAP
{
	event transactionCompletedDelegate onTransactionCompleted;

	event transactionRestoredDelegate onTransactionRestored;

	event transactionFailedDelegate onTransactionFailed;

	event transactionCancelledDelegate onTransactionCancelled;

	event transactionStartedDelegate onTransactionStarted;

	event transactionDeferredDelegate onTransactionDeferred;

	event startedProductsValidationDelegate onStartedProductsValidation;

	event productsValidatedDelegate onProductsValidated;

	event productsValidationFailedDelegate onProductsValidationFailed;

	event System.Action onStartedRestoring;

	event System.Action onFinishedRestoring;

	event finishedRestoringWithErrorDelegate onFinishedRestoringWithError;

	void StartProcessing();

	void StopProcessing();

	void ValidateProducts(string[] products);

	System.Collections.Generic.IEnumerable<IIAPProduct> GetValidatedProducts();

	int GetValidatedProductsCount();

	IIAPProduct GetValidatedProduct(string productId);

	void RefreshUniversalReceipt();

	/// <summary>
	/// quantity defaults to 1 and userID to null.
	/// </summary>
	void StartTransaction(string product, int quantity = 1, string userID = null);

	void RestoreCompletedTransactions(string userID = null);

	/// <summary>
	/// Takes a transactionID such as the one passed to onTransactionCompleted.
	/// </summary>
	void FinalizeTransaction(string transactionID);

	bool IsEnabled();
}
