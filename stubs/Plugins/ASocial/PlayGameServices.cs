// Stands in for the Google Play Games services plugin that ASocial sits on: see README.md. Nobody is ever signed in.
using System;

namespace Zenmetor.Plugins.ASocial
{
    public static class PlayGameServices
    {
        public static event EventHandler onConnectedToPGSHandler;
        public static event EventHandler onConnectionToPGSFailed;
        public static event EventHandler onDisconnectedFromPGSHandler;
        public static event EventHandler<RetrievedLeaderboardScoresArgs> onLeaderboardScoresRetrievalCompleteHandler;
        public static event EventHandler<RetrievedLeaderboardScoresArgs> onLeaderboardScoresRetrievalCompleteNoDataHandler;
        public static event EventHandler onLeaderboardScoresRetrievalFailedHandler;

        public static bool IsSignedIn
        {
            get { return false; }
        }

        public static void Init(bool requestAppState, bool requestCloudSave, int maxSnapshots)
        {
        }

        /// <summary>There is no Play Games account to sign in with: the attempt fails.</summary>
        public static void SignIn()
        {
            if (onConnectionToPGSFailed != null)
                onConnectionToPGSFailed(null, EventArgs.Empty);
        }

        public static void SignOut()
        {
        }

        public static void ShowLeaderboards()
        {
        }

        public static void ShowAchievements()
        {
        }

        public static void UpdateProgress(string achievementId, float percentComplete)
        {
        }

        public static void SubmitScore(string leaderboardId, long score)
        {
        }
    }

    public class RetrievedLeaderboardScoresArgs : EventArgs
    {
    }
}
