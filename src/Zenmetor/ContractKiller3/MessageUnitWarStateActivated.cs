/*
 * Signals that war state was activated, with no payload; Send's callback casts each subscriber
 * SendAll supplies to the nested ISubscriber and calls it.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class MessageUnitWarStateActivated : Message
    {
        

        public interface ISubscriber : Message.ISubscriber
        {
            void OnUnitWarStateActivated();
        }

        public void Send()
        {
            SendAll((m) =>
            {
                (m as ISubscriber).OnUnitWarStateActivated();
            });
        }
    }
}
