/*
 * Walks the unit from its current node to the node in that node's first link, then places the unit
 * on that node and raises PeaceNodeArrival. A node whose Links are null or empty raises arrival at
 * once and the unit does not move.
 */
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;
using UnityEngine;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
    /// <summary>
    /// Move unit from one node to another node
    /// </summary>
    public class Peace_ToNextNode : BaseSubstate, IStateImplementation
    {
        public Peace_ToNextNode(IAIControllable me) : base(me)
        {
        }

        public void Activate()
        {
            var links = me.placingBehaviour.CurrentNode.Links;
            // With nowhere to go, arrival is still raised so the peace cycle goes on from the same
            // node.
            if (links == null || links.Count == 0)
            {
                me.messaging.TriggerEvent(PeaceNodeArrival.Instance);
                return;
            }

            // Only the first link is used, so the route through linked nodes is fixed.
            var nextNode = links[0].LinkedNode;
            // Only the current position and the target position are passed; the trajectory the
            // model follows is the one returned by navigation.
            var path = new Vector3[2] { me.model.position, nextNode.transform.position };
            path = me.navigation.CalculatePath(path, true, 0f);
            this.me.model.RelocateToIdle(MotionPoses.Walk, path, Vector3.zero, IdlePoses.Standing, null, obj =>
            {
                // The unit's current node changes only in the ready callback, after the walk ends
                // in a standing idle.
                this.me.placingBehaviour.PlaceOnNode(nextNode);
                me.messaging.TriggerEvent(PeaceNodeArrival.Instance);
            });
        }

        public void Deactivate()
        {
            
        }
    }
}
