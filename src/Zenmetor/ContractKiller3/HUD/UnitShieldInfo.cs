/*
 * Shield bar for one DestructibleActor in the HUD. Init binds the actor and a position switcher.
 * With no robot shield it hides the bar and selects position 0; otherwise it selects position 1,
 * applies the robot colours and fills the bar. After that, shield-change messages for the same
 * actor refresh the value. The bar hides itself and moves the switcher to 0 whenever the shield
 * reaches zero.
 */
using Zenmetor.Actor;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
    public class UnitShieldInfo : FractionBar, Message.ISubscriber, MessageUnitShieldChanged.ISubscriber
    {
        protected DestructibleActor _actor;
        UIPositionsSwitcher _positionSwitcher;

        public Color robotColor;
        public Color robotLaggingColor;

        protected virtual void Start()
        {
            GameMessenger.Get<MessageUnitShieldChanged>().Subscribe(this);
        }

        protected virtual void OnDestroy()
        {
            GameMessenger.Get<MessageUnitShieldChanged>().Unsubscribe(this);
        }

        /// <summary>
        /// Every subscriber gets every shield message, so only the bound actor's changes are
        /// applied; the delta is unused.
        /// </summary>
        public virtual void OnUnitShieldChanged(DestructibleActor actor, float delta)
        {
            if(actor == _actor)
                UpdateValue();
        }

        public void Init(DestructibleActor actor, UIPositionsSwitcher positionSwitcher)
        {
            _actor              = actor;
            _positionSwitcher   = positionSwitcher;

            // disable shield bar if unit has no shield
            if (!actor.destructible.HasRobotShield)
            {
                gameObject.SetActive(false);
                _positionSwitcher.SetPositionNumber(0);
                return;
            }
            else
            {
                _positionSwitcher.SetPositionNumber(1);
            }

            // if the actor has a shield then set the colours
            if(Bar != null)
            {
                Bar.slider.foregroundWidget.color   = robotColor;
                Bar.laggingBar.color                = robotLaggingColor;
            }

            UpdateValue();
            if(Bar != null)
                Bar.Reset();
        }

        /// <summary>
        /// Negative shield is clamped to 0 before SetValue, so a current of -5 with a max of 100
        /// shows 0/100 and hides the bar. If the value rises above 0 again, the bar is reactivated
        /// and the switcher returns to 1.
        /// </summary>
        public virtual void UpdateValue()
        {
            if(_actor == null)
                return;
            if(_actor.destructible == null)
                return;

            float shield        = Mathf.Max(0, _actor.destructible.RobotShieldCur);
            SetValue(shield, _actor.destructible.RobotShieldMax);

            bool oldActive      = gameObject.activeSelf;
            bool newActive      = shield > 0;
            if(oldActive != newActive)
            {
                gameObject.SetActive(newActive);

                if(_positionSwitcher != null)
                    _positionSwitcher.SetPositionNumber(!newActive ? 0 : 1);
            }
        }
    }
}
