// Stands in for the maker's native plugin wrapper ASocial (its Facebook part): see README.md. A login ends with nobody logged in.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.Plugins.ASocial
{
    /// <summary>
    /// With no Facebook app on the device nobody is logged in: a login ends on a later frame
    /// (FacebookLoginHandler) with still nobody logged in, the ids are null, the invited friends
    /// none, and no other handler is raised.
    /// </summary>
    public static class Facebook
    {
        public enum AppRequestType
        {
            Message,
            Data
        }

        public enum FeedType
        {
            Description,
            Title,
            UrlObj,
            UrlAct,
            ImgUrl
        }

        public static event EventHandler<FacebookEventArgs> FacebookLoginHandler;
        public static event EventHandler<FacebookFeedEventArgs> FacebookFeedPostCompleteHandler;
        public static event EventHandler<FacebookRequestEventArgs> FacebookRequestCompleteHandler;
        public static event EventHandler FacebookUserInfoRetrievalSuccessHandler;

        public static bool IsLoggedIn()
        {
            return false;
        }

        public static void Login()
        {
            new GameObject("FacebookLogin").AddComponent<LoginEnd>();
        }

        public static string GetID()
        {
            return null;
        }

        public static string GetName()
        {
            return null;
        }

        public static string GetAccessToken()
        {
            return null;
        }

        public static List<string> GetInvitedFriendIds()
        {
            return new List<string>();
        }

        public static void Request(Dictionary<AppRequestType, string> formData)
        {
        }

        public static void Post(Dictionary<FeedType, string> parameters, bool showDialog)
        {
        }

        public static void LogPurchase(double amount, string currencyCode)
        {
        }

        // Ends a login on the frame after it was asked for, as the device answers, then goes.
        private class LoginEnd : MonoBehaviour
        {
            private void Update()
            {
                Destroy(gameObject);
                if (FacebookLoginHandler != null)
                    FacebookLoginHandler(null, new FacebookEventArgs());
            }
        }
    }

    public class FacebookEventArgs : EventArgs
    {
    }

    public class FacebookFeedEventArgs : EventArgs
    {
        public enum FacebookFeedStatus
        {
            COMPLETE
        }

        private readonly FacebookFeedStatus _status;

        public FacebookFeedEventArgs(FacebookFeedStatus status)
        {
            _status = status;
        }

        public FacebookFeedStatus GetStatus()
        {
            return _status;
        }
    }

    public class FacebookRequestEventArgs : EventArgs
    {
        public enum FacebookRequestStatus
        {
            COMPLETE
        }

        private readonly FacebookRequestStatus _status;

        public FacebookRequestEventArgs(FacebookRequestStatus status)
        {
            _status = status;
        }

        public FacebookRequestStatus GetStatus()
        {
            return _status;
        }
    }
}
