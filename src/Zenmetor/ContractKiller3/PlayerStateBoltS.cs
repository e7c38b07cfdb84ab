/*
 * Runs the bolt cycle while scoped by sending a HUD message. The message lives for one shot
 * interval, and its finish callback queues PlayerStateInScope. Pressing the zoom switch meanwhile
 * leaves the scope by queuing the transition to first person. It also marks the scope as
 * cancelled, so the later HUD callback does nothing.
 */
using System;

using static Zenmetor.ContractKiller3.Message;

namespace Zenmetor.ContractKiller3
{
    public class PlayerStateBoltS : PlayerState, ISubscriber, MessageInput.ISubscriber
    {
        bool _boltFinished;
        bool _scopeCanceled;
        
        protected override void OnEnter(PlayerState prevState)
        {
            base.OnEnter(prevState);
            _boltFinished = false;
            _scopeCanceled = false;
            
            GameMessenger.Get<MessageInput>().Subscribe(this);            

            //show HUD message
            float boltTime = 60f / GetPlayerController().WeaponController.CurrentWeapon.fireRate;
            
            GUIMessage.Message boltMessage = new GUIMessage.Message();
            boltMessage.message = "BOLTING...";
            // Lifetime is one shot interval, 60 / fireRate seconds; for example, fireRate 40 gives
            // 1.5 s.
            boltMessage.lifeTime = boltTime;
            boltMessage.priority = 1;
            // The closure reads _boltFinished live, so the message stops being actual once the
            // bolt completes.
            boltMessage.isActual = () => !_boltFinished;
            boltMessage.onFinished = OnBoltFinished;
            GameMessenger.Get<MessageShowHUDMessage>().Send(boltMessage);            
        }

        protected override void OnExit()
        {
            GameMessenger.Get<MessageInput>().Unsubscribe(this);
            base.OnExit();
        }

        protected override void OnDestroy()
        {
            GameMessenger.Get<MessageInput>().Unsubscribe(this);
            
            base.OnDestroy();
        }

        public override bool IsStateReadyToSwitch()
        {
            // Either outcome lets the machine switch, so a cancelled scope is not held back by the
            // remaining bolt time.
            return _boltFinished || _scopeCanceled;
        }
        
        void OnBoltFinished()
        {
            // After a cancel, the HUD callback neither queues a state nor marks the bolt finished,
            // so the first-person transition stays queued.
            if(_scopeCanceled)
            {
                return;
            }
            if(!NeedToBeChanged)
            {
                StateNeedToBeChangedTo(new Type[]{typeof(PlayerStateInScope)});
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
                    // This overwrites any queued return to the scope, because the input handler
                    // does not check NeedToBeChanged.
                    StateNeedToBeChangedTo(new Type[]{typeof(PlayerStateTransitionTo1), typeof(PlayerStateFirstPerson)});
                    _scopeCanceled = true;
                    break;
                default:
                    break;                   
            }                
        }


    }
}
