/*
 * Login states; Undefined is 0 and the default before any state is set.
 */
namespace Zenmetor.Facebook;

public enum LoginState
{
	Undefined,
	InProgress,
	LoggedOut,
	LoggedInViaSdk,
	LoggedIn,
	Expired
}
