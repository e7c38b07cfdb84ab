/*
 * Shows or hides its GameObject whenever a weapon-switch-button visibility message arrives, and
 * keeps the last value in Visible, which Awake sets to false. The subscription is made in Awake
 * and removed in OnDestroy, so it is not tied to the object's active state.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class WeaponSwitchButtonVisibility : MonoBehaviour, Message.ISubscriber, MessageWeaponSwitchButtonVisibility.ISubscriber
    {
        bool _visible;
        public bool Visible
        {
            get { return _visible; }
        }

        private void Awake()
        {
            _visible = false;
            GameMessenger.Get<MessageWeaponSwitchButtonVisibility>().Subscribe(this);
        }

        private void OnDestroy()
        {
            GameMessenger.Get<MessageWeaponSwitchButtonVisibility>().Unsubscribe(this);
        }

        public void OnWeaponSwitchButtonVisibility(bool visible)
        {
            _visible                  = visible;
            gameObject.SetActive(visible);
        }
    }
}
