using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Events of the global and the clan chat: the screen opened and a message sent.
    /// </summary>
    public class ChatAnalytics
    {
        public enum Type
        {
            Global,
            Guild,
        }

        public void ChatScreenOpened(Type type)
        {
            LogEvent("CHAT_OPENED", type);
        }

        public void ChatMessageSent(Type type)
        {
            LogEvent("CHAT_MESSAGE_SENT", type);
        }

        private void LogEvent(string name, Type type)
        {
            Env.gameAnalytics.LogEvent("SOC", name, type.ToString(), name, null, null,
                Services.GameAnalytics.Merge(Analytics.Data.GetDataGroupSOC(), Analytics.Data.GetDataGroupNAV()));
        }
    }
}
