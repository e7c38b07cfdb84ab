/*
 * Implements the Facebook adapter interface by forwarding every property and call unchanged to the
 * SDK's static FB class, including its defaults. Code written against the interface reaches the
 * SDK directly: nothing is cached, checked or held between calls.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.Facebook
{
    /// <summary>
    /// The adapter FacebookService runs on: hands each call to the Facebook SDK as it is.
    /// </summary>
    public class FacebookAdapter : IFacebookAdapter
    {
        public string AppId { get { return FB.AppId; } }

        public string UserId { get { return FB.UserId; } }

        public string AccessToken { get { return FB.AccessToken; } }

        public bool IsLoggedIn { get { return FB.IsLoggedIn; } }

        public void Init(global::Facebook.InitDelegate onInitComplete, global::Facebook.HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            FB.Init(onInitComplete, onHideUnity, authResponse);
        }

        public void Login(string scope = "", global::Facebook.FacebookDelegate callback = null)
        {
            FB.Login(scope, callback);
        }

        public void Logout()
        {
            FB.Logout();
        }

        /// <summary>
        /// The two API overloads differ only in the type of form data: a string dictionary or a
        /// Unity WWWForm. The optional callback and form data on this overload let a plain query go
        /// with just a method.
        /// </summary>
        public void API(string query, global::Facebook.HttpMethod method, global::Facebook.FacebookDelegate callback = null, Dictionary<string, string> formData = null)
        {
            FB.API(query, method, callback, formData);
        }

        public void API(string query, global::Facebook.HttpMethod method, global::Facebook.FacebookDelegate callback, WWWForm formData)
        {
            FB.API(query, method, callback, formData);
        }

        public void ActivateApp()
        {
            FB.ActivateApp();
        }

        /// <summary>
        /// The three AppRequest overloads mirror the SDK's own. One sends to named recipients with
        /// an action type and object. One takes filters, exclusions and a recipient cap with an
        /// action type and object. The last has no action type at all.
        /// </summary>
        public void AppRequest(string message, global::Facebook.OGActionType actionType, string objectId, string[] to, string data = "", string title = "", global::Facebook.FacebookDelegate callback = null)
        {
            FB.AppRequest(message, actionType, objectId, to, data, title, callback);
        }

        public void AppRequest(string message, global::Facebook.OGActionType actionType, string objectId, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", global::Facebook.FacebookDelegate callback = null)
        {
            FB.AppRequest(message, actionType, objectId, filters, excludeIds, maxRecipients, data, title, callback);
        }

        public void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", global::Facebook.FacebookDelegate callback = null)
        {
            FB.AppRequest(message, to, filters, excludeIds, maxRecipients, data, title, callback);
        }

        /// <summary>
        /// Every Feed field defaults to an empty string and properties defaults to null, and all of
        /// them are passed on unchanged.
        /// </summary>
        public void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null, global::Facebook.FacebookDelegate callback = null)
        {
            FB.Feed(toId, link, linkName, linkCaption, linkDescription, picture, mediaSource, actionName, actionLink, reference, properties, callback);
        }

        /// <summary>
        /// Goes through the SDK's app events rather than a direct FB call; the amount is a float in
        /// the given currency.
        /// </summary>
        public void LogPurchase(float purchaseAmount, string currency)
        {
            FB.AppEvents.LogPurchase(purchaseAmount, currency);
        }
    }
}
