/*
 * Completion callback with product, quantity, both transaction ids and the receipt string.
 */
namespace Zenmetor.IAP;

public delegate void transactionCompletedDelegate(string productID, int quantity, string transactionID, string originalTransactionID, string receipt);
