/*
 * Message about a kill in synced PvP. SendWin passes enemy as true and SendLose passes false; both
 * also pass isHeadshot on to OnSyncPvpPlayerKilled.
 */
namespace Zenmetor.ContractKiller3
{
    public class MessageSyncPvpPlayerKilled : Message
    {
        public interface ISubscriber : Message.ISubscriber
        {
            void OnSyncPvpPlayerKilled(bool enemy, bool isHeadshot);
        }

        public void SendWin(bool isHeadshot)
        {
            SendAll((m) => (m as ISubscriber).OnSyncPvpPlayerKilled (true, isHeadshot));
        }
        public void SendLose(bool isHeadshot)
        {
            SendAll((m) => (m as ISubscriber).OnSyncPvpPlayerKilled (false, isHeadshot));
        }
    }
}
