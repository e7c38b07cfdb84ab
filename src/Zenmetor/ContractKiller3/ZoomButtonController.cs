/*
 * Shows the zoom button only when the weapon being switched to exists and has a scope. During a
 * tutorial the result is also ANDed with the TutorialElement's visibility, so the object then
 * needs a TutorialElement component.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ZoomButtonController : MonoBehaviour, Message.ISubscriber, MessagePlayerWeaponChangeStarted.ISubscriber
    {
        public void Awake()
        {
            GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Subscribe(this);
        }

        public void OnDestroy()
        {
            GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Unsubscribe(this);
        }

        public void OnPlayerWeaponChangeStarted(PlayerWeapon newWeapon)
        {
            bool visibility          = newWeapon != null && newWeapon.have_scope;

            if (TutorialProps.InProgress)
                visibility          &= GetComponent<TutorialElement>().Visible;

            gameObject.SetActive(visibility);
        }
    }
}
