/*
 * Waits out the bolt cycle in first-person view, then queues PlayerStateFirstPerson. Pressing the
 * zoom switch during the wait queues a transition into the scope instead. The wait is a timed
 * operation tied to the protagonist's game object, and exit or destroy cancels it.
 */
using System;
using UnityEngine;

using static Zenmetor.ContractKiller3.Message;

namespace Zenmetor.ContractKiller3
{
    public class PlayerStateBolt1 : PlayerState, ISubscriber, MessageInput.ISubscriber
    {
        bool _boltFinished;
        
        AOps.WaitForSecondsOperation _operation;

        protected override void OnEnter(PlayerState prevState)
        {
            base.OnEnter(prevState);            
            _boltFinished = false;

            GameMessenger.Get<MessageInput>().Subscribe(this);
            
            //calc delay
            float boltDelay = 60f / GetPlayerController().WeaponController.CurrentWeapon.fireRate;
            float toFirstPersonStateTime = 1.7f;
            // The delay is one shot interval, 60 / fireRate seconds, shortened by 1.7 s when
            // entering from PlayerStateTransitionTo1. For example, fireRate 30 gives 2 s, or 0.3 s
            // after that transition.
            float delta = prevState is PlayerStateTransitionTo1 ? toFirstPersonStateTime : 0;
            _operation = new AOps.WaitForSecondsOperation(boltDelay - delta, GetPlayerController().Protagonist.gameObject);
            // Until the operation finishes, IsStateReadyToSwitch stays false, so even a zoom
            // request waits for the bolt.
            _operation.finished += OnBoltFinished;
        }

        protected override void OnExit()
        {
            _operation.Cancel();
           
            GameMessenger.Get<MessageInput>().Unsubscribe(this);
            base.OnExit();
        }

        protected override void OnDestroy()
        {
            if(_operation != null)
                _operation.Cancel();
            GameMessenger.Get<MessageInput>().Unsubscribe(this);
            
            base.OnDestroy();
        }
        
        public override bool IsStateReadyToSwitch()
        {
            return _boltFinished;
        }
                
        void OnBoltFinished()
        {
            // Keeps a switch already requested by input, such as the scope transition, instead of
            // overwriting it.
            if(!NeedToBeChanged)
            {
                StateNeedToBeChangedTo(new Type[]{typeof(PlayerStateFirstPerson)});
            }
            _boltFinished = true;
        }
        
        public void OnInput(MessageInput.Type inputType, bool pressed)
        {            
            if(pressed)
            {
                ProcessPressed(inputType);
            }
        }
        
        public void ProcessPressed(MessageInput.Type inputType)
        {
            switch(inputType)
            {
                case MessageInput.Type.ZoomingSwitch:
                    // Queues two states in order: first the transition into scope, then
                    // PlayerStateInScope.
                    StateNeedToBeChangedTo(new Type[]{typeof(PlayerStateTransitionToS), typeof(PlayerStateInScope)});
                    break;
                default:
                    break;                   
            }                           
        }
    }
}
