/*
 * Times the switch between third person and the scoped view, without waiting on weapon messages to
 * finish. Forward sends the player-disappearance event after the player disappearance time and the
 * zoomed HUD state after the scope appearance time. Backward restarts the weapon appearance at
 * once, shows the model and sends the player-appearance event after the player appearance time,
 * and switches the HUD back to normal after the scope disappearance time. The subclass side of the
 * run is done when both steps have fired.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ThirdToScopedViewTransition : ViewTransition
    {
        bool _scopeMessageSent;
        float _scopeAppearanceTime;
        float _scopeDisappearanceTime;
        float _playerAppearanceTime;
        float _playerDisappearanceTime;
        /// <summary>
        /// Marks the player step as done in both directions.
        /// </summary>
        bool _playerAppearanceSent;

        /// <summary>
        /// Parameter order is player appearance, player disappearance, scope appearance, scope
        /// disappearance, which differs from the field order above.
        /// </summary>
        public ThirdToScopedViewTransition(float playerAppearanceTime,
                                           float playerDisappearanceTime,
                                           float scopeAppearanceTime,
                                           float scopeDisappearanceTime)
        {
            _scopeAppearanceTime = scopeAppearanceTime;
            _scopeDisappearanceTime = scopeDisappearanceTime;
            _playerAppearanceTime = playerAppearanceTime;
            _playerDisappearanceTime = playerDisappearanceTime;
        }

        /// <summary>
        /// Snapping only sets the HUD state for the end view, zoomed for Forward and normal for
        /// Backward, each with its sync PvP variant. No weapon message is sent here, but OnEnable
        /// runs first and has already sent the appearance start when Backward.
        /// </summary>
        protected override void OnSetImmediately()
        {
            _scopeMessageSent = true;
            _playerAppearanceSent = true;
            if (_direction == TransitionDirection.Forward)
            {
                if (PrototypeGame.Mission.IsSyncPVP == true)
                {
                    GameMessenger.Get<MessageHUDState>().Send(HUDState.ZoomedSyncPvP);
                }
                else
                {
                    GameMessenger.Get<MessageHUDState>().Send(HUDState.Zoomed);
                }
            }
            else if (_direction == TransitionDirection.Backward)
            {
                if (PrototypeGame.Mission.IsSyncPVP == true)
                {
                    GameMessenger.Get<MessageHUDState>().Send(HUDState.NormalSyncPvP);
                }
                else
                {
                    GameMessenger.Get<MessageHUDState>().Send(HUDState.Normal);
                }
            }
        }

        public override ViewType GetTargetView()
        {
            if (_direction == TransitionDirection.Forward)
            {
                return ViewType.FirstPersonZooming;
            }
            else
            {
                return ViewType.ThirdPerson;
            }
        }

        protected override void OnEnable()
        {
            _scopeMessageSent = false;
            _playerAppearanceSent = false;
            // Leaving the scope brings the weapon back at the start of the run rather than at a
            // timed point.
            if (_direction != TransitionDirection.Forward)
            {
                GameMessenger.Get<MessageStartWeaponAppearance>().Send();
            }
        }

        /// <summary>
        /// Ends with the model visible in third person (Backward) and hidden in the scoped view
        /// (Forward); the Forward steps do not hide it themselves.
        /// </summary>
        protected override void OnDisable()
        {
            _playerVisibilityCallback(_direction == TransitionDirection.Backward);
        }

        protected override void OnUpdate()
        {
            if (_playerAppearanceSent == false)
            {
                // Forward keys on the disappearance time and Backward on the appearance time, each
                // matching the event for its direction.
                if (_direction == TransitionDirection.Forward && _timePassed > _playerDisappearanceTime)
                {
                    GameMessenger.Get<MessageViewTransitionAnimationEvent>().Send(ViewTransitionEvents.ThirdToScopePlayerDisappearance);
                    _playerAppearanceSent = true;
                }
                else if (_direction == TransitionDirection.Backward && _timePassed > _playerAppearanceTime)
                {
                    _playerVisibilityCallback(true);
                    GameMessenger.Get<MessageViewTransitionAnimationEvent>().Send(ViewTransitionEvents.ScopeToThirdPlayerAppearance);
                    _playerAppearanceSent = true;
                }
            }

            if (_scopeMessageSent == false)
            {
                if (_direction == TransitionDirection.Forward && _timePassed > _scopeAppearanceTime)
                {
                    if (PrototypeGame.Mission.IsSyncPVP == true)
                    {
                        GameMessenger.Get<MessageHUDState>().Send(HUDState.ZoomedSyncPvP);
                    }
                    else
                    {
                        GameMessenger.Get<MessageHUDState>().Send(HUDState.Zoomed);
                    }
                    _scopeMessageSent = true;
                }
                else if (_direction == TransitionDirection.Backward && _timePassed > _scopeDisappearanceTime)
                {
                    if (PrototypeGame.Mission.IsSyncPVP == true)
                    {
                        GameMessenger.Get<MessageHUDState>().Send(HUDState.NormalSyncPvP);
                    }
                    else
                    {
                        GameMessenger.Get<MessageHUDState>().Send(HUDState.Normal);
                    }
                    _scopeMessageSent = true;
                }
            }
        }

        protected override bool IsFinished()
        {
            return _scopeMessageSent && _playerAppearanceSent;
        }

        /// <summary>
        /// Forward goes from 0 to 1 over the scope appearance time, and Backward goes from 1 to 0
        /// over the player appearance time; e.g. Forward with 0.5 s and 0.2 s passed gives 0.4.
        /// </summary>
        public override float GetFirstViewStateProgress()
        {
            float totalTime =_direction == TransitionDirection.Forward ? _scopeAppearanceTime : _playerAppearanceTime;
            float progress = Mathf.Clamp01(_timePassed / totalTime);
            return _direction == TransitionDirection.Forward ? progress : 1 - progress;
        }
    }
}
