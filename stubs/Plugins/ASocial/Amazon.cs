// Stands in for the Amazon GameCircle plugin that ASocial sits on: see README.md. Nobody is ever signed in.
using System;

namespace Zenmetor.Plugins.ASocial
{
    public static class Amazon
    {
        public enum GameCircleFeatures
        {
            AchAndLeaderboards
        }

        public static event EventHandler<AchievementUpdateEventArgs> AchievementUpdateHandler;
        public static event EventHandler<LeaderboardUpdateArgs> LeaderboardUpdateHandler;

        public static bool IsSignedIn()
        {
            return false;
        }

        public static void Init(GameCircleFeatures features, float timeout)
        {
        }

        public static void ShowLeaderBoards()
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
}
