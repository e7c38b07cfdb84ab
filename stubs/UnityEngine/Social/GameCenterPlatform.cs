// Stands in for the Unity engine (UnityEngine): see README.md.
using System;

namespace UnityEngine.SocialPlatforms.GameCenter
{
    // The iOS Game Center: never signed in, so it resets nothing.
    public class GameCenterPlatform
    {
        public static void ShowDefaultAchievementCompletionBanner(bool value) { }

        public static void ResetAllAchievements(Action<bool> callback)
        {
            if (callback != null) callback(false);
        }
    }
}
