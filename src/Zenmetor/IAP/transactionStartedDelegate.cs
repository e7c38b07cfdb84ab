/*
 * Callback naming the product whose transaction started.
 */
namespace Zenmetor.IAP;

public delegate void transactionStartedDelegate(string productID);
