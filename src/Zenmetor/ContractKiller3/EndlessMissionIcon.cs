/*
 * Keeps the endless mission icon's availability current by asking the endless mode rules whether
 * play is allowed at the server's UTC time. It re-checks when enabled, whenever an item is
 * equipped and every 10 seconds, and subscribes to equip messages only while enabled.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Debug = UnityEngine.Debug;

namespace Zenmetor.ContractKiller3
{
    public class EndlessMissionIcon : MissionIcon, Message.ISubscriber, MessageItemEquipped.ISubscriber
    {
        private DoRarely _updateIconDelay = new DoRarely();

        private void OnEnable()
        {
            GameMessenger.Get<MessageItemEquipped>().Subscribe(this);

            SetIcon();
        }

        protected override void Update()
        {
            base.Update();

            // DoEvery limits the re-check to once per 10 seconds, even though Update runs every
            // frame.
            if (_updateIconDelay.DoEvery(10.0f))
            {
                SetIcon();
            }
        }

        private void OnDisable()
        {
            GameMessenger.Get<MessageItemEquipped>().Unsubscribe(this);
        }

        public void OnItemEquipped(string itemId)
        {
            SetIcon();
        }

        public void SetIcon()
        {
            EndlessModeRules endlessModeRules = Env.play.rules.GetEndlessModeRules();

            bool available = endlessModeRules.CanPlayNow(Env.serverTime.UtcNow);

            Debug.Log("Setting availability of Endless mission icon to: " + (available ? "available" : "unavailable"));

            SetAvailability(available);
        }
    }
}
