/*
 * Same signature as completion: product, quantity, both transaction ids and the receipt.
 */
namespace Zenmetor.IAP;

public delegate void transactionRestoredDelegate(string productID, int quantity, string transactionID, string originalTransactionID, string receipt);
