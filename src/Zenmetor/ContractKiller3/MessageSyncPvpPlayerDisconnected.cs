/*
 * Message about a disconnect in synced PvP. SendWin passes enemy as true and SendLose passes false
 * to OnSyncPvpPlayerDisconnected of subscribers.
 */
namespace Zenmetor.ContractKiller3
{
    public class MessageSyncPvpPlayerDisconnected : Message
    {
        public interface ISubscriber : Message.ISubscriber
        {
            void OnSyncPvpPlayerDisconnected(bool enemy);
        }

        public void SendWin()
        {
            SendAll((m) => (m as ISubscriber).OnSyncPvpPlayerDisconnected(true));
        }
        public void SendLose()
        {
            SendAll((m) => (m as ISubscriber).OnSyncPvpPlayerDisconnected(false));
        }
    }
}
