/*
 * Waits for the protagonist's travel into a door cover to finish. It then continues the run toward
 * the node reached by the first link of the target node, which SetTargetNode must have supplied
 * before entry.
 */
using System;
using static Zenmetor.ContractKiller3.Message;
namespace Zenmetor.ContractKiller3
{
    public class PlayerStateArriveToDoorCover : PlayerState, PlayerStateProperty.IMoving
    {
        PlayerNode _targetNode;
        private bool _stateComplete;
        
        public void SetTargetNode(PlayerNode targetNode)
        {
            _targetNode = targetNode;
        }

        protected override void OnEnter(PlayerState prevState)
        {
            base.OnEnter(prevState);           
            _stateComplete = false;
            
            GetPlayerController().Protagonist.travelingBehaviour.travelFinishedEvent += ContinueRunning;
        }

        protected override void OnExit()
        {
            // The null checks let OnExit run from OnDestroy after the controller or protagonist is
            // gone.
            if (GetPlayerController() != null && GetPlayerController().Protagonist != null)
            {
                GetPlayerController().Protagonist.travelingBehaviour.travelFinishedEvent -= ContinueRunning;
            }
            base.OnExit();
        }

        protected override void OnDestroy()
        {
            OnExit();
            base.OnDestroy();
        }
        
        public override bool IsStateReadyToSwitch()
        {
            return _stateComplete;
        }
        
        private void ContinueRunning(UnitNode node)
        {
            _stateComplete = true;
            // Needs _targetNode to have at least one link. The as cast yields null if the linked
            // node is not a PlayerNode.
            GetState<PlayerStateRun>().SetTargetNode(_targetNode.Links[0].LinkedNode as PlayerNode);
            StateNeedToBeChangedTo(new Type[]{typeof(PlayerStateRun)});
        }
        
    }
}
