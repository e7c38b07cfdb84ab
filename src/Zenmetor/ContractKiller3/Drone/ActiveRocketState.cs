/*
 * Runs an active rocket drone that alternates between relocating to a free drone node and firing
 * one aimed rocket at the protagonist. MovingCoroutine and ShootingCoroutine each start the other
 * when done, giving the cycle move, aim, wait spin_up_time, fire, wait a relocation interval, move
 * again. _isAiming tracks whether an aiming-started message is still open, so Deactivate can close
 * it. When no free node qualifies, the drone fires from where it is instead of moving.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using System.Collections;

namespace Zenmetor.ContractKiller3.Drone
{
    public class ActiveRocketState : DroneAIState
    {
        /// <summary>
        /// Set by the first shot; from then on each relocation waits a random interval first.
        /// </summary>
        private bool _shootingStarted;
        /// <summary>
        /// True between the aiming-started and aiming-finished messages.
        /// </summary>
        private bool _isAiming;

        public ActiveRocketState(IDroneAIControllable me) : base(me) { }
        
        public override void Activate()
        {
            _shootingStarted = false;
            _me.soundModel.Activate();
            _me.runner.StartCoroutine(MovingCoroutine());
            _me.model.LockTarget(GameplayController.PlayerController.Protagonist);

            _isAiming = false;
        }

        public override void Deactivate()
        {
            if (_isAiming)
            {
                GameMessenger.Get<MessageRocketeerAimingFinished>().Send(this, false);
            }

            _me.model.LockTarget(null);
        }

        private IEnumerator ShootingCoroutine()
        {
            _shootingStarted = true;

            // The target position is captured when aiming starts, and after the spin-up the rocket
            // goes to that spot, not to where the player has moved since.
            Vector3 playerPos = GameplayController.PlayerController.Protagonist.transform.position;
            GameMessenger.Get<MessageRocketeerAimingStarted>().Send(this, playerPos, false);
            _isAiming = true;

            yield return new WaitForSeconds(_me.droneRef.spin_up_time);
            
            _me.soundModel.Shoot();
            _me.weapon.MakeShotToTarget(playerPos);

            // Closes the aiming signal opened above, and the flag is cleared so Deactivate does
            // not send it a second time.
            GameMessenger.Get<MessageRocketeerAimingFinished>().Send(this, false);
            _isAiming = false;

            // Shooting hands back to movement, which now waits the relocation interval because
            // _shootingStarted is true.
            _me.runner.StartCoroutine(MovingCoroutine());
        }

        private IEnumerator MovingCoroutine()
        {
            if (_shootingStarted)
            {
                yield return new WaitForSeconds(Random.Range(_me.droneRef.relocation_interval_min, _me.droneRef.relocation_interval_max));
            }
            
            UnitNode playerNode = GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode;

            // Same candidate rule as the minigun drone: unclaimed drone nodes in this drone's zone
            // at or ahead of the player's Frontline, minus the current node.
            System.Collections.Generic.List<UnitNode> nodes = _me.nodes.GetAllNodesOfType<EnemyDroneNode>().FindAll(
                nod => !(nod as EnemyDroneNode).IsOccupied &&
                       nod.Frontline >= playerNode.Frontline &&
                       nod.Zone == _me.placingBehaviour.CurrentNode.Zone);
            
            if (nodes.Contains(_me.placingBehaviour.CurrentNode))
            {
                nodes.Remove(_me.placingBehaviour.CurrentNode);
            }

            if (nodes.Count > 0)
            {
                UnitNode targetNode = nodes.GetRandom();

                // The old node is released before the target is claimed.
                if (_me.placingBehaviour.CurrentNode is IOccupiedNode)
                {
                    (_me.placingBehaviour.CurrentNode as IOccupiedNode).IsOccupied = false;
                }

                (targetNode as EnemyDroneNode).IsOccupied = true;
                _me.soundModel.StopIdle();
                _me.soundModel.StartMove();

                _me.model.StartMoveToPosition(targetNode.transform.position, targetNode.transform.rotation, 5f, ()=> 
                {
                    _me.soundModel.StartIdle();
                    _me.soundModel.StopMove();
                    // The target is recorded as the drone's node only after arrival, and shooting
                    // then starts from the new spot.
                    _me.placingBehaviour.PlaceOnNode(targetNode);
                    _me.runner.StartCoroutine(ShootingCoroutine());
                });

            }
            else
            {
                // With no free node the drone shoots from its current position, and relocation is
                // tried again after that shot.
                _me.runner.StartCoroutine(ShootingCoroutine());
            }
        }
        
        public override void OnEvent(object triggeredEvent) { }
    }
}
