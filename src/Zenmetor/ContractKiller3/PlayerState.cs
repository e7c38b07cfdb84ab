/*
 * Abstract base for the player's state-machine states. Init binds the machine and controller, then
 * calls OnCreate. Enter clears any queued switch and runs OnEnter. Update runs OnUpdate only while
 * no switch is queued. A state asks for a transition by storing a list of state types, which the
 * machine reads through TargetStatesQueue and NeedToBeChanged; IsStateReadyToSwitch lets a
 * subclass hold that switch back. While entered, every state rotates the player from drag
 * messages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Zenmetor.ContractKiller3.Message;
namespace Zenmetor.ContractKiller3
{
    public abstract class PlayerState : ISubscriber, MessageDrag.ISubscriber
    {
        private PlayerStateMachine _stateMachine;
        private List<Type> _targetStatesQueue;
        private PlayerController _playerController;
        private MessageDrag _messageDrag;

        public List<Type> TargetStatesQueue
        {
            get
            {
                return _targetStatesQueue;
            }
        }

        public bool NeedToBeChanged
        {
            get
            {
                // Any non-null queue counts as a pending change, even an empty one.
                return TargetStatesQueue != null;
            }
        }

        public bool Interruption
        {
            get;
            protected set;
        }

        public void Init(PlayerStateMachine stateMachine)
        {
            _stateMachine = stateMachine;
            _playerController = GameplayController.PlayerController;
            OnCreate();
        }

        public void Enter(PlayerState prevState)
        {
            // Clearing here keeps a switch requested during an earlier visit to this state from
            // carrying over into this one.
            _targetStatesQueue = null;
            OnEnter(prevState);
        }

        public void Exit()
        {
            OnExit();
        }

        public void Update()
        {
            if (!NeedToBeChanged)
            {
                OnUpdate();
            }
        }

        public void Destroy()
        {
            OnDestroy();
        }

        public virtual bool IsStateReadyToSwitch()
        {
            return true;
        }

        protected virtual void OnCreate()
        {
            // OnEnter, OnExit and OnDestroy use this cached messenger, so Init must run before
            // Enter.
            _messageDrag = GameMessenger.Get<MessageDrag>();
        }

        protected virtual void OnEnter(PlayerState prevState)
        {
            _messageDrag.Subscribe(this);
            Interruption = false;
        }

        protected virtual void OnExit()
        {
            _messageDrag.Unsubscribe(this);
        }

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnDestroy()
        {
            _messageDrag.Unsubscribe(this);
        }

        public virtual void OnDrag(Vector2 delta)
        {
            _playerController.Rotate(delta);
        }

        protected void StateNeedToBeChangedTo(params IEnumerable<Type> queue)
        {
            // Copies the sequence into a new list. A second call replaces any earlier request
            // instead of appending to it.
            _targetStatesQueue = new List<Type>(queue);
        }

        protected PlayerState GetState(Type stateType)
        {
            return _stateMachine.GetState(stateType);
        }

        protected T GetState<T>() where T : PlayerState
        {
            return _stateMachine.GetState<T>();
        }

        protected bool InputMessageActive(MessageInput.Type inputType)
        {
            return _stateMachine.InputMessageActive(inputType);
        }

        protected PlayerController GetPlayerController()
        {
            return _playerController;
        }

        protected class Logger : LoggerSingleton<PlayerState.Logger>
        {
            public Logger()
            {
                SetLoggerName("Zenmetor.ContractKiller3.PlayerState");
            }
        }
    }
}
