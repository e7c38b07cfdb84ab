// Stands in for the Facebook SDK for Unity (FB and its loaders): see README.md.
using System.Collections.Generic;
using Facebook;
using UnityEngine;

/// <summary>
/// The SDK's entry point. It initializes, but there is no Facebook app on this machine: nobody is
/// ever logged in, a login ends with nobody logged in, and calls that need a user answer with an
/// error.
/// </summary>
public sealed class FB
{
    private const string NotLoggedIn = "Not logged in to Facebook";

    public static string AppId
    {
        get { return string.Empty; }
    }

    public static bool IsLoggedIn
    {
        get { return false; }
    }

    public static string UserId
    {
        get { return string.Empty; }
    }

    public static string AccessToken
    {
        get { return string.Empty; }
    }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        if (onInitComplete != null)
            onInitComplete();
    }

    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        Answer(callback, NotLoggedIn);
    }

    public static void Logout()
    {
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
    {
        Answer(callback, NotLoggedIn);
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback, WWWForm formData)
    {
        Answer(callback, NotLoggedIn);
    }

    public static void ActivateApp()
    {
    }

    public static void AppRequest(string message, OGActionType actionType, string objectId, string[] to, string data = "", string title = "", FacebookDelegate callback = null)
    {
        Answer(callback, NotLoggedIn);
    }

    public static void AppRequest(string message, OGActionType actionType, string objectId, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
    {
        Answer(callback, NotLoggedIn);
    }

    public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
    {
        Answer(callback, NotLoggedIn);
    }

    public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null, FacebookDelegate callback = null)
    {
        Answer(callback, NotLoggedIn);
    }

    private static void Answer(FacebookDelegate callback, string error)
    {
        if (callback != null)
            callback(new FBResult(string.Empty, error));
    }

    public static class AppEvents
    {
        public static void LogPurchase(float logPurchase, string currency = "USD", Dictionary<string, object> parameters = null)
        {
        }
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
