/*
 * Times the switch between third person and first person. Forward reveals the hands and hides the
 * player model after the hands appearance time, then sends the unhide-in-cover event after the
 * player appearance time. Backward starts the weapon disappearance, then shows the model and sends
 * the hide-in-cover event. The transition listens for the weapon stop messages only while a run is
 * active, and its own steps count as done once one of those messages has arrived and the player
 * event has been sent.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ThirdToFirstViewTransition : ViewTransition, Message.ISubscriber, MessageStopWeaponAppearance.ISubscriber,
        MessageStopWeaponDisappearance.ISubscriber
    {
        /// <summary>
        /// The three flags track the steps of one run; OnEnable clears them and OnSetImmediately
        /// sets them all.
        /// </summary>
        bool _handsCallbackSent;
        bool _handsCallbackReceived;
        float _handsAppearanceTime;
        float _handsDisappearanceTime;
        float _playerAppearanceTime;
        float _playerDisappearanceTime;
        bool _playerCallbackSent;

        public ThirdToFirstViewTransition(float handsAppearanceTime,
                                          float handsDisappearanceTime,
                                          float playerAppearanceTime,
                                          float playerDisappearanceTime)
        {
            _handsDisappearanceTime = handsDisappearanceTime;
            _handsAppearanceTime = handsAppearanceTime;
            _playerAppearanceTime = playerAppearanceTime;
            _playerDisappearanceTime = playerDisappearanceTime;
        }

        protected override void OnSetImmediately()
        {
            _handsCallbackSent = true;
            _handsCallbackReceived = true;
            _playerCallbackSent = true;

            // Snapping skips the timed steps, so the HUD state and the weapon start message are
            // sent here at once, using the sync PvP HUD variant when the mission is sync PvP.
            if (PrototypeGame.Mission.IsSyncPVP == true)
            {
                GameMessenger.Get<MessageHUDState>().Send(HUDState.NormalSyncPvP);
            }
            else
            {
                GameMessenger.Get<MessageHUDState>().Send(HUDState.Normal);
            }

            if (_direction == TransitionDirection.Forward)
            {
                GameMessenger.Get<MessageStartWeaponAppearance>().Send();
            }
            else if (_direction == TransitionDirection.Backward)
            {
                GameMessenger.Get<MessageStartWeaponDisappearance>().Send();
            }
        }

        public override ViewType GetTargetView()
        {
            if (_direction == TransitionDirection.Forward)
            {
                return ViewType.FirstPerson;
            }
            else
            {
                return ViewType.ThirdPerson;
            }
        }

        /// <summary>
        /// Subscribes here and unsubscribes in OnDisable, so stop messages count only while a run
        /// is active.
        /// </summary>
        protected override void OnEnable()
        {
            _handsCallbackSent = false;
            _handsCallbackReceived = false;
            _playerCallbackSent = false;

            GameMessenger.Get<MessageStopWeaponAppearance>().Subscribe(this);
            GameMessenger.Get<MessageStopWeaponDisappearance>().Subscribe(this);
        }

        protected override void OnDisable()
        {
            GameMessenger.Get<MessageStopWeaponAppearance>().Unsubscribe(this);
            GameMessenger.Get<MessageStopWeaponDisappearance>().Unsubscribe(this);

            // Leaves the model visible when ending in third person (Backward) and hidden when
            // ending in first person.
            _playerVisibilityCallback(_direction == TransitionDirection.Backward);
        }

        protected override void OnUpdate()
        {
            // The comparisons are strict and _timePassed already includes this frame's delta, so a
            // timing of 0 fires on the first tick.
            if (_handsCallbackSent == false)
            {
                if (_direction == TransitionDirection.Forward && _timePassed > _handsAppearanceTime)
                {
                    GameMessenger.Get<MessageStartWeaponAppearance>().Send();
                    _handsCallbackSent = true;
                    // The model is hidden at the moment the hands start appearing.
                    _playerVisibilityCallback(false);
                }
                else if (_direction == TransitionDirection.Backward && _timePassed > _handsDisappearanceTime)
                { 
                    GameMessenger.Get<MessageStartWeaponDisappearance>().Send();
                    _handsCallbackSent = true;
                }
            }

            if (_playerCallbackSent == false)
            {
                if (_direction == TransitionDirection.Forward && _timePassed > _playerAppearanceTime)
                {
                    GameMessenger.Get<MessageViewTransitionAnimationEvent>().Send(ViewTransitionEvents.ThirdToFirstPlayerUnhideInCover);
                    _playerCallbackSent = true;
                }
                else if (_direction == TransitionDirection.Backward && _timePassed > _playerDisappearanceTime)
                {                
                    _playerVisibilityCallback(true);
                    GameMessenger.Get<MessageViewTransitionAnimationEvent>().Send(ViewTransitionEvents.FirstToThirdPlayerHideInCover);
                    _playerCallbackSent = true;
                }
            }
        }

        public void OnStopWeaponAppearance()
        {
            _handsCallbackReceived = true;
        }

        /// <summary>
        /// Either stop message sets the same flag, whatever the direction.
        /// </summary>
        public void OnStopWeaponDisappearance()
        {
            _handsCallbackReceived = true;
        }

        /// <summary>
        /// The base class also waits for the camera animation to stop before treating the run as
        /// finished.
        /// </summary>
        protected override bool IsFinished()
        {
            return _handsCallbackReceived && _playerCallbackSent;
        }

        /// <summary>
        /// Forward goes from 0 to 1 over the hands appearance time, and Backward goes from 1 to 0
        /// over the player disappearance time; e.g. Backward with 0.4 s and 0.1 s passed gives 1 −
        /// 0.25 = 0.75.
        /// </summary>
        public override float GetFirstViewStateProgress()
        {
            float totalTime =_direction == TransitionDirection.Forward ? _handsAppearanceTime : _playerDisappearanceTime;
            float progress = Mathf.Clamp01(_timePassed / totalTime);
            return _direction == TransitionDirection.Forward ? progress : 1 - progress;
        }
    }
}
