/*
 * Restore failure callback with an error message and an integer code.
 */
namespace Zenmetor.IAP;

public delegate void finishedRestoringWithErrorDelegate(string errorMessage, int errorCode);
