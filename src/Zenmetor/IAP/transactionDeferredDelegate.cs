/*
 * Callback naming the product whose transaction was deferred.
 */
namespace Zenmetor.IAP;

public delegate void transactionDeferredDelegate(string productID);
