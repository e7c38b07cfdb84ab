/*
 * Higher-level Facebook service configured by Init with a namespace, permissions and optional user
 * fields, and run with Start and Stop. It tracks login state and credentials, raises initialized,
 * loginStateChanged and errorReported, and offers login, invites and sharing that report back
 * through SDKError callbacks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Zenmetor.Facebook;

public interface IFacebookService
{
	event Action initialized;

	event Action<LoginState> loginStateChanged;

	event Action<SDKError> errorReported;

	ReadOnlyCollection<string> readPermissions { get; }

	ReadOnlyCollection<string> writePermissions { get; }

	ReadOnlyCollection<string> userFields { get; }

	IFacebookAdapter fbAdapter { get; }

	bool isFullyLoggedIn { get; }

	bool loggedIn { get; }

	Credentials credentials { get; }

	LoginState loginState { get; }

	void Login(Action<SDKError> onComplete);

	void Logout();

	/// <summary>
	/// onComplete receives an SDKError together with a list of strings.
	/// </summary>
	void SendInvites(string message, Action<SDKError, List<string>> onComplete);

	void SetLoginStateBasedOnSDKInfo();

	void Share(Story story, Action<SDKError> onComplete);

	void Init(string appNamespace, List<string> readPermissions, List<string> writePermissions, List<string> userFields = null);

	void Start();

	void Stop();

	void ReportError(SDKError err);

	void ResetCredentials();
}
