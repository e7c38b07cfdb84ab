/*
 * Validation failure callback with a message and an integer error code.
 */
namespace Zenmetor.IAP;

public delegate void productsValidationFailedDelegate(string errorMessage, int errorCode);
