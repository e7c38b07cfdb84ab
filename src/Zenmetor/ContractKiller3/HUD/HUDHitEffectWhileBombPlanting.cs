/*
 * Flashes a hit effect when the player is hit by a projectile, but only between the start of bomb
 * planting and its interruption or completion. Planting start arms the flag and hides the effect
 * at once. Each hit then snaps the effect fully visible and fades it out through
 * HUDElementVisibility.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
    [RequireComponent(typeof(HUDElementVisibility))]
    public class HUDHitEffectWhileBombPlanting : MonoBehaviour,
        MessagePlayerHitByProjectile.ISubscriber, MessageBombPlantingStarted.ISubscriber, MessageBombPlantingInterrupted.ISubscriber, MessageBombPlanted.ISubscriber
    {
        private HUDElementVisibility _visibility;
        private bool _canBeShown;

        #region MonoBehaviour

        void Awake()
        {
            _visibility = GetComponent<HUDElementVisibility>();
            _canBeShown = false;

            GameMessenger.Get<MessagePlayerHitByProjectile>().Subscribe(this);
            GameMessenger.Get<MessageBombPlantingStarted>().Subscribe(this);
            GameMessenger.Get<MessageBombPlantingInterrupted>().Subscribe(this);
            GameMessenger.Get<MessageBombPlanted>().Subscribe(this);
        }

        void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        #endregion

        public void OnPlayerHittedByProjectile(Vector3 sourcePos)
        {
            if (!_canBeShown) return;

            // Setting Visible first resets alpha to 1. Every hit therefore restarts the fade from
            // full, even while an earlier fade is still running.
            _visibility.SetStatus(HUDElementVisibility.VisibilityStatus.Visible);
            _visibility.SetStatus(HUDElementVisibility.VisibilityStatus.Disappearing);
        }

        public void OnBombPlantingStarted()
        {
            _canBeShown = true;
            _visibility.SetStatus(HUDElementVisibility.VisibilityStatus.Invisible);
        }

        public void OnBombPlantingInterrupted()
        {
            // Disarming does not hide an effect that is already fading; that fade finishes on its
            // own.
            _canBeShown = false;
        }

        public void OnBombPlanted()
        {
            _canBeShown = false;
        }
    }
}
