namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Tells the open logs and lists that a player's chat filter was set, and from which log.
    /// </summary>
    public class ChatFilterMessage : Message
    {
        public enum KindOfLog
        {
            Chat,
            BattleLog,
            ChallengeLog,
            BlackList
        }

        public interface ISubscriber : Message.ISubscriber
        {
            void OnFilterSet(string playerId, string playerName, ChatPlayerFilter.ViewType type, KindOfLog log);
        }

        public void Send(string playerId, string playerName, ChatPlayerFilter.ViewType type, KindOfLog log)
        {
            SendAll((m) =>
            {
                (m as ISubscriber).OnFilterSet(playerId, playerName, type, log);
            });
        }
    }
}
