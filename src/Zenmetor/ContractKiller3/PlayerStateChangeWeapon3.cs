/*
 * Runs a third-person weapon change as a player state. Entering subscribes to bomb planting and
 * starts the controller's third-person switch with OnWeaponChangeFinished as its callback. It also
 * lets animation drive horizontal root motion while physics drives vertical motion. The state is
 * ready to leave once that callback, or a move-to-node event that switches instantly, sets
 * _switchComplete. Leaving pins the protagonist to the current node's position and facing.
 */
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.Model;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    public class PlayerStateChangeWeapon3 : PlayerInterruptibleState,
        Message.ISubscriber,
        MessageBombPlantingStarted.ISubscriber
    {
        /// <summary>
        /// Reset on entry, then set by the switch callback or by an instant switch on a move.
        /// IsStateReadyToSwitch returns it.
        /// </summary>
        private bool _switchComplete;
        public PlayerStateChangeWeapon3()
        {
            
        }

        protected override void OnEnter(PlayerState prevState)
        {
            base.OnEnter(prevState);
            _switchComplete = false;

            GameMessenger.Get<MessageBombPlantingStarted>().Subscribe(this);
            GetPlayerController().SwitchWeaponInThirdPersonView( OnWeaponChangeFinished);
            // XZ follows the change animation only while this state is active. OnExit puts it back
            // to a fixed point.
            GetPlayerController().Protagonist.rootMotion.SetXZModeAnimation();
            GetPlayerController().Protagonist.rootMotion.SetYModePhysics();
        }

        protected override void OnExit()
        {
            GameMessenger.Get<MessageBombPlantingStarted>().Unsubscribe(this);

            // The root-motion reset is skipped when there is no controller or protagonist. The
            // current node is cast to PlayerNode.
            if (GetPlayerController() != null && GetPlayerController().Protagonist != null)
            {
                // Pins XZ to the current node's position and forward rotation, so movement from
                // the animation doesn't leave the player off the node.
                GetPlayerController().Protagonist.rootMotion.SetXZModeFixedPoint(((PlayerNode)GetPlayerController().Protagonist.travelingBehaviour.CurrentNode).transform.position, ((PlayerNode)GetPlayerController().Protagonist.travelingBehaviour.CurrentNode).NodeForwardRotation);
                GetPlayerController().Protagonist.rootMotion.SetYModePhysics();
            }

            base.OnExit();
        }
        
        protected override void OnDestroy()
        {
            GameMessenger.Get<MessageBombPlantingStarted>().Unsubscribe(this);
            base.OnDestroy();
        }

        public override bool IsStateReadyToSwitch()
        {
            return _switchComplete;
        }

        public void OnWeaponChangeFinished()
        {
            _switchComplete = true;
        }

        public void OnBombPlantingStarted()
        {
            Interruption = true;
            // The switch is finished instantly before planting is requested. Unlike the
            // first-person change, no base state is set on the planting state here.
            GetPlayerController().InstantSwitchWeaponInThirdPersonView();
            StateNeedToBeChangedTo(typeof(PlayerStatePlantingBomb));
        }

        protected override IEnumerable<Type> GetStatesToSwitchToMoveToNode()
        {
            // The state queue requested when the player is sent to a node during the change: third
            // person, then move to node.
            return new Type[] { typeof(PlayerStateThirdPerson), typeof(PlayerStateMoveToNode) };
        }

        protected override void OnPlayerMoveToNodeEvent()
        {
            // The instant switch means no callback is awaited, so the state is marked ready at
            // once.
            GetPlayerController().InstantSwitchWeaponInThirdPersonView();
            _switchComplete = true;
        }
    }
}
