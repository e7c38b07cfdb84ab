/*
 * Announces a newly born Unit and whether it is in war state, forwarding both through SendAll to
 * each subscriber cast to the nested ISubscriber.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class MessageUnitBorn : Message
    {

        public interface ISubscriber : Message.ISubscriber
        {
            void OnUnitBorn(Unit unit, bool inWarState);
        }

        public void Send(Unit unit, bool inWarState)
        {
            SendAll((m) =>
            {
                (m as ISubscriber).OnUnitBorn(unit, inWarState);
            });
        }
    }
}
