/*
 * Runs the unit to a given firing node and reports what it reached. A cover node yields
 * FirePointWithCoverReached with a random supported cover pose; any other node yields
 * FirePointOpenSpaceReached. The unit is placed on the destination before it moves, and the ticket
 * passed in is kept for the whole run and returned in Deactivate.
 */
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;
using UnityEngine;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
    /// <summary>
    /// Move unit from one firing node to another firing node
    /// </summary>
    public class War_RelocateToFiringPoints : BaseSubstate, IStateImplementation
    {   
        private EnemyFiringNode _destinationNode;
        private ITicket _ticket;
        
        public War_RelocateToFiringPoints(IAIControllable me, EnemyFiringNode toNode, ITicket ticket) : base(me)
        {
            _destinationNode = toNode;
            _ticket = ticket;
        }

        public void Activate()
        {
            // The destination becomes the current node at the start of the run, not on arrival.
            me.placingBehaviour.PlaceOnNode(this._destinationNode);
            //calc path
            Vector3[] path = me.navigation.CalculatePath(new Vector3[] { me.model.position, _destinationNode.transform.position }, true, 0f);

            //Idle or Covered
            if (_destinationNode.isCover)
            {
                var supportedPoses = _destinationNode.CoverPosesSupported;
                // A uniform pick from CoverPosesSupported, which needs at least one entry; the
                // same pose goes both to the model and to the event.
                var selectedCoveredPose = supportedPoses[Random.Range(0, supportedPoses.Length)];
                // In cover the unit ends facing the node's forward axis.
                me.model.RelocateToCovered(
                    MotionPoses.Run, path, this._destinationNode.transform.forward, selectedCoveredPose, null,
                    (IHumanoidCoveredModel mm) => me.messaging.TriggerEvent(new FirePointWithCoverReached(selectedCoveredPose)));
                return;
            }
            // On open ground the final direction points from the node toward the look-at point,
            // with y zeroed so the turn is only about the vertical axis.
            var nodeLookDirection = me.protagonistLookAtTargeter() - _destinationNode.transform.position;
            nodeLookDirection.y = 0;
            me.model.RelocateToIdle(
                motionPose: MotionPoses.Run, trajectory: path, finalDirection: nodeLookDirection, idlePose: IdlePoses.Standing, onMotionStarted: null,
                onReady: (IHumanoidIdleModel mm) => me.messaging.TriggerEvent(new FirePointOpenSpaceReached()));
        }

        public void Deactivate()
        {
            // A null ticket is allowed and is simply skipped.
            if(_ticket != null)
            {
                _ticket.Return();
            }
            me.runner.StopAllCoroutines();
        }
    }
}
