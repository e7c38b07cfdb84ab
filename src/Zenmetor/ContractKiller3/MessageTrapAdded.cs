/*
 * Announces an added trap by its string item id; Send's callback casts each subscriber SendAll
 * supplies to the nested ISubscriber and forwards that id.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class MessageTrapAdded : Message
    {

        public interface ISubscriber : Message.ISubscriber
        {
            void OnTrapAdded(string itemId);
        }

        public void Send(string itemId)
        {
            SendAll((m) =>
            {
                (m as ISubscriber).OnTrapAdded(itemId);
            });
        }
    }
}
