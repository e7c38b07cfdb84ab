/*
 * Broadcasts the interned id of a purchased subscription: Send hands SendAll a callback that casts
 * each subscriber it receives to the nested ISubscriber and forwards the id.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class MessageSubscriptionsPurchased : Message
    {



        public interface ISubscriber : Message.ISubscriber
        {
            void OnSubscriptionPurchased(StringInterning.InternedString newId);
        }

        public void Send(StringInterning.InternedString newId)
        {
            SendAll((m) =>
            {
                (m as ISubscriber).OnSubscriptionPurchased(newId);
            });
        }
    }
}
