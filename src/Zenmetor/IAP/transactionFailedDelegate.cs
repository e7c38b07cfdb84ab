/*
 * Failure callback with the product id, a message and an integer code.
 */
namespace Zenmetor.IAP;

public delegate void transactionFailedDelegate(string productID, string errorMessage, int errorCode);
