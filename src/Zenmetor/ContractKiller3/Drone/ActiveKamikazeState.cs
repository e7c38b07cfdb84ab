/*
 * Drives an active kamikaze drone: it flies at the protagonist every frame and blows up on
 * reaching close range or on being killed. Activate starts two coroutines on the runner, one
 * steering and one checking distance, and locks the model onto the protagonist. The _isExploded
 * flag links the distance check to OnEvent, so OnEvent skips its Explode call when the proximity
 * check has already fired. Deactivate closes the aiming signal that the steering coroutine opens
 * and releases the target lock.
 */
using Zenmetor.ContractKiller3.StateMachine;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Drone
{
    public class ActiveKamikazeState : DroneAIState
    {
        /// <summary>
        /// Set by the proximity check and read in OnEvent, so a Killed event after a proximity
        /// blast does not call Explode again.
        /// </summary>
        private bool _isExploded;
        
        public ActiveKamikazeState(IDroneAIControllable me) : base(me) { }
        
        public override void Activate()
        {
            _me.soundModel.Activate();
            _me.runner.StartCoroutine(MovingCoroutine());
            _me.runner.StartCoroutine(DestructionCoroutine());
            _me.model.LockTarget(GameplayController.PlayerController.Protagonist);
        }

        public override void Deactivate()
        {
            GameMessenger.Get<MessageRocketeerAimingFinished>().Send(this, false);
            _me.model.LockTarget(null);
        }
        
        System.Collections.IEnumerator DestructionCoroutine()
        {
            // Compared as a squared distance below, so no square root is taken each frame; with a
            // radius of 3 the drone explodes once the squared distance drops under 9.
            float explosionDistance = _me.droneRef.full_dmg_radius;
            
            while (true)
            {
                yield return YieldWaiters.WaitForEndOfFrame;
                if ((_me.position - GameplayController.PlayerController.Protagonist.transform.position).sqrMagnitude < explosionDistance * explosionDistance)
                {
                    _isExploded = true;
                    (_me.weapon as DroneWeapon_Kamikaze).Explode(GameplayController.PlayerController.Protagonist);
                }
            }
        }

        System.Collections.IEnumerator MovingCoroutine()
        {
            Vector3 playerPos = GameplayController.PlayerController.Protagonist.transform.position;
            GameMessenger.Get<MessageRocketeerAimingStarted>().Send(this, playerPos, false);
            // Speed is fixed once from the starting gap, so that gap would be covered in
            // relocation_interval_min seconds: 20 units away with a value of 4 gives 5 units per
            // second, kept even as the player moves.
            float speed = DistanceToPlayer() / _me.droneRef.relocation_interval_min;
            
            _me.model.SetSmoothStop(false);

            while (true)
            {
                yield return YieldWaiters.WaitForEndOfFrame;

                playerPos = GameplayController.PlayerController.Protagonist.transform.position;
                // The drone re-aims at the player's current position every frame; the empty
                // callback means arrival starts nothing, and the loop simply issues a new move on
                // the next frame.
                Quaternion targetRot = Quaternion.LookRotation((playerPos - _me.position).normalized, Vector3.up);

                _me.model.StartMoveToPosition(playerPos, targetRot, speed, () => { } );
            }
        }
        
        float DistanceToPlayer()
        {
            return (GameplayController.PlayerController.Protagonist.transform.position - _me.position).magnitude;
        }
        
        public override void OnEvent(object triggeredEvent)
        {
            // A drone killed before reaching the player still detonates, unless the proximity
            // check already did.
            if (triggeredEvent is DroneEvents.Killed)
            {
                if (!_isExploded)
                {
                    (_me.weapon as DroneWeapon_Kamikaze).Explode(GameplayController.PlayerController.Protagonist);
                }
            }
        }
    }
}
