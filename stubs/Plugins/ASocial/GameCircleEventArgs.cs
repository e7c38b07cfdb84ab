// Stands in for the Amazon GameCircle plugin that ASocial sits on (its update events): see README.md. No update ever comes.
using System;

namespace Zenmetor.Plugins.ASocial
{
    public class AchievementUpdateEventArgs : EventArgs
    {
    }

    public class LeaderboardUpdateArgs : EventArgs
    {
    }
}
