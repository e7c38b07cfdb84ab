/*
 * Announces that something spotted a GameObject; the spotter is typed as UnityEngine.Object, so
 * any Unity object, not only a Unit, can be passed.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class MessageUnitSpottedObject : Message
    {

        public interface ISubscriber : Message.ISubscriber
        {
            void OnUnitSpottedObject(Object unit, GameObject obj);
        }

        public void Send(Object unit, GameObject obj)
        {
            SendAll((m) =>
            {
                (m as ISubscriber).OnUnitSpottedObject(unit, obj);
            });
        }
    }
}
