/*
 * Callback naming the product whose transaction was cancelled.
 */
namespace Zenmetor.IAP;

public delegate void transactionCancelledDelegate(string productID);
