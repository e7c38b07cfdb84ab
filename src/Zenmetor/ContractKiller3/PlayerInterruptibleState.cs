/*
 * Base for player states that a move-to-node message can cut short. Each state listens for
 * MessagePlayerMoveToNode only while it is entered. The first such message marks the state
 * interrupted and runs the subclass hook. It then points the move and run-transition states at the
 * node and queues the subclass's chosen state sequence.
 */
using System.Collections.Generic;
using System;
using static Zenmetor.ContractKiller3.Message;
namespace Zenmetor.ContractKiller3
{
    public abstract class PlayerInterruptibleState : PlayerState, ISubscriber, MessagePlayerMoveToNode.ISubscriber
    {
        protected PlayerState _prevState;
        
        protected override void OnEnter(PlayerState prevState)
        {
            base.OnEnter(prevState);
            _prevState = prevState;
            GameMessenger.Get<MessagePlayerMoveToNode>().Subscribe(this);
        }

        protected override void OnExit()
        {
            GameMessenger.Get<MessagePlayerMoveToNode>().Unsubscribe(this);
            base.OnExit();
        }
        
        #region MessagePlayerMoveToNode

        public virtual void OnPlayerMoveToNode(PlayerNode node)
        {
            // PlayerState.OnEnter resets Interruption to false, so only the first message after
            // each entry is handled.
            if(!Interruption)
            {
                Interruption = true;
                OnPlayerMoveToNodeEvent();
                if (
                    _prevState != null && _prevState is PlayerInterruptibleState 
                    && (_prevState as PlayerInterruptibleState).Interruption
                    )
                {
                    // If the previous state was itself an interrupted interruptible state, no
                    // targets are set and no switch is queued. Interruption is still set here, so
                    // repeat messages are ignored.
                    return;
                }
                GetState<PlayerStateMoveToNode>().SetTargetNode(node);
                GetState<PlayerStateTransitionToRun>().SetTargetNode(node);

                StateNeedToBeChangedTo(GetStatesToSwitchToMoveToNode());     
            }
        }

        #endregion MessagePlayerMoveToNode

        protected abstract IEnumerable<Type> GetStatesToSwitchToMoveToNode();

        protected abstract void OnPlayerMoveToNodeEvent();

    }
}
