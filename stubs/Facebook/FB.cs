// Stands in for the Facebook SDK for Unity (FB and its loaders): see README.md. Nobody is ever
// logged in: a login, and every call that needs a session, answers with an error.
using System.Collections.Generic;
using Facebook;
using UnityEngine;

public sealed class FB
{
    const string NotLoggedIn = "The user is not logged in";

    public static string AppId { get { return ""; } }

    public static string UserId { get { return ""; } }

    public static string AccessToken { get { return ""; } }

    public static bool IsLoggedIn { get { return false; } }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        if (onInitComplete != null) onInitComplete();
    }

    public static void Login(string scope = "", FacebookDelegate callback = null) { Refuse(callback); }

    public static void Logout() { }

    public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null) { Refuse(callback); }

    public static void API(string query, HttpMethod method, FacebookDelegate callback, WWWForm formData) { Refuse(callback); }

    public static void ActivateApp() { }

    public static void AppRequest(string message, OGActionType actionType, string objectId, string[] to, string data = "", string title = "", FacebookDelegate callback = null) { Refuse(callback); }

    public static void AppRequest(string message, OGActionType actionType, string objectId, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null) { Refuse(callback); }

    public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null) { Refuse(callback); }

    public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null, FacebookDelegate callback = null) { Refuse(callback); }

    public sealed class AppEvents
    {
        public static void LogPurchase(float logPurchase, string currency = null) { }
    }

    static void Refuse(FacebookDelegate callback)
    {
        if (callback != null) callback(new FBResult(null, NotLoggedIn));
    }

    /// <summary>A loader for an implementation compiled into the game.</summary>
    public abstract class CompiledFacebookLoader : MonoBehaviour
    {
        protected abstract IFacebook fb { get; }
    }

    /// <summary>A loader for an implementation fetched by class name; here none is fetched.</summary>
    public abstract class RemoteFacebookLoader : MonoBehaviour
    {
        protected abstract string className { get; }
    }
}
