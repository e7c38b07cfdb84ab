/*
 * Wraps Facebook SDK calls behind an interface: app and user identity, login state, init, login
 * and logout, Graph API requests, app requests, feed posts, app activation and purchase logging.
 * Callbacks use the SDK's own delegate types, so results arrive through those callbacks rather
 * than through return values.
 */
using UnityEngine;

namespace Zenmetor.Facebook;

public interface IFacebookAdapter
{
	string AppId { get; }

	string UserId { get; }

	string AccessToken { get; }

	bool IsLoggedIn { get; }

	void Init(global::Facebook.InitDelegate onInitComplete, global::Facebook.HideUnityDelegate onHideUnity = null, string authResponse = null);

	/// <summary>
	/// scope defaults to an empty string and callback to null, so a bare Login() is valid.
	/// </summary>
	void Login(string scope = "", global::Facebook.FacebookDelegate callback = null);

	void Logout();

	void API(string query, global::Facebook.HttpMethod method, global::Facebook.FacebookDelegate callback = null, System.Collections.Generic.Dictionary<string, string> formData = null);

	/// <summary>
	/// A literal null formData matches both this and the Dictionary overload and will not compile,
	/// so cast it to choose one.
	/// </summary>
	void API(string query, global::Facebook.HttpMethod method, global::Facebook.FacebookDelegate callback, WWWForm formData);

	void ActivateApp();

	void AppRequest(string message, global::Facebook.OGActionType actionType, string objectId, string[] to, string data = "", string title = "", global::Facebook.FacebookDelegate callback = null);

	void AppRequest(string message, global::Facebook.OGActionType actionType, string objectId, System.Collections.Generic.List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", global::Facebook.FacebookDelegate callback = null);

	/// <summary>
	/// This overload drops actionType and objectId, and all of its trailing parameters have
	/// defaults.
	/// </summary>
	void AppRequest(string message, string[] to = null, System.Collections.Generic.List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", global::Facebook.FacebookDelegate callback = null);

	void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", System.Collections.Generic.Dictionary<string, string[]> properties = null, global::Facebook.FacebookDelegate callback = null);

	void LogPurchase(float purchaseAmount, string currency);
}
