/*
 * Validation callback whose listChanged flag tells whether the validated list changed.
 */
namespace Zenmetor.IAP;

public delegate void productsValidatedDelegate(bool listChanged);
