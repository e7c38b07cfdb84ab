/*
 * Signals that the unread mail count changed without sending the count; each subscriber is cast to
 * the nested ISubscriber in the callback given to SendAll.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class MessageUnreadMailCountChanged : Message
    {
        

        public interface ISubscriber : Message.ISubscriber
        {
            void OnUnreadMailCountChanged();
        }

        public void Send()
        {
            SendAll((m) =>
            {
                (m as ISubscriber).OnUnreadMailCountChanged();
            });
        }
    }
}
