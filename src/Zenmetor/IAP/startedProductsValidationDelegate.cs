/*
 * Raised with the product ids about to be validated.
 */
namespace Zenmetor.IAP;

public delegate void startedProductsValidationDelegate(string[] productsToValidate);
