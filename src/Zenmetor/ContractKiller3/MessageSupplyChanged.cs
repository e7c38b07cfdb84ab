/*
 * Signals a supply change with no payload; Send gives SendAll a callback that casts each
 * subscriber to the nested ISubscriber and calls OnSupplyChanged.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class MessageSupplyChanged : Message
    {
        

        public interface ISubscriber : Message.ISubscriber
        {
            void OnSupplyChanged();
        }

        public void Send()
        {
            SendAll((m) =>
            {
                (m as ISubscriber).OnSupplyChanged();
            });
        }
    }
}
