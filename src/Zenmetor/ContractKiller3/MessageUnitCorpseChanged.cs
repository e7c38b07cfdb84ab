/*
 * Reports a corpse GameObject appearing or disappearing: Send forwards it with a CorpseState
 * through SendAll to each subscriber cast to the nested ISubscriber.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class MessageUnitCorpseChanged : Message
    {
        /// <summary>
        /// Backed by int with Appeared at 0, so Disappeared is 1.
        /// </summary>
        public enum CorpseState : int
        {
            Appeared = 0,
            Disappeared,
        }



        public interface ISubscriber : Message.ISubscriber
        {
            void OnUnitCorpseChanged(GameObject corpse, CorpseState state);
        }

        public void Send(GameObject corpse, CorpseState state)
        {
            SendAll((m) =>
            {
                (m as ISubscriber).OnUnitCorpseChanged(corpse, state);
            });
        }
    }
}
