/*
 * Runs an active minigun drone that hops between free drone nodes near the player and fires timed
 * bursts at the protagonist. MovingCoroutine picks a node, moves there, and on arrival starts
 * itself again, so relocation runs as a chain of coroutines rather than a loop. The first arrival
 * also starts ShootingCoroutine, guarded by _shootingStarted, and from then on each relocation
 * first waits a random interval while shooting runs alongside. Node IsOccupied flags are released
 * and claimed here, and the candidate filter skips claimed nodes.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using System.Collections;

namespace Zenmetor.ContractKiller3.Drone
{
    public class ActiveMinigunState : DroneAIState
    {
        /// <summary>
        /// False until the first arrival; after that it blocks a second shooting coroutine and adds
        /// the relocation wait before each move.
        /// </summary>
        private bool _shootingStarted;

        public ActiveMinigunState(IDroneAIControllable me) : base(me) { }
        
        public override void Activate()
        {
            _me.soundModel.Activate();
            // Reset on each activation, so the first move happens without the relocation wait and
            // shooting starts again on arrival.
            _shootingStarted = false;
            _me.runner.StartCoroutine(MovingCoroutine());
            _me.model.LockTarget(GameplayController.PlayerController.Protagonist);
        }
        
        public override void Deactivate() { _me.model.LockTarget(null); }

        private IEnumerator ShootingCoroutine()
        {
            float shootingDuration = Random.Range(_me.droneRef.shooting_duration_min, _me.droneRef.shooting_duration_max);
            // fire_rate is shots per minute, as the 60 / fire_rate delay below shows: 3 seconds at
            // 600 gives 30 shots, 0.1 seconds apart.
            int count = Mathf.RoundToInt(shootingDuration * _me.droneRef.fire_rate / 60);

            while (true)
            {
                for (int i = 0; i < count; i++)
                {
                    _me.soundModel.Shoot();
                    _me.weapon.MakeShotToTarget(GameplayController.PlayerController.Protagonist.transform.position);
                    yield return new WaitForSeconds(60 / _me.droneRef.fire_rate);
                }
                // Pause between bursts; the burst length is drawn once, so every burst fires the
                // same count.
                yield return new WaitForSeconds(Random.Range(_me.droneRef.shooting_interval_min, _me.droneRef.shooting_interval_max));
            }
        }

        private IEnumerator MovingCoroutine()
        {
            if (_shootingStarted)
            {
                yield return new WaitForSeconds(Random.Range(_me.droneRef.relocation_interval_min, _me.droneRef.relocation_interval_max));
            }
            
            UnitNode playerNode = GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode;

            // Candidates are unclaimed drone nodes in the drone's own zone whose Frontline is at
            // least that of the player's node.
            System.Collections.Generic.List<UnitNode> nodes = _me.nodes.GetAllNodesOfType<EnemyDroneNode>().FindAll(
                nod => !(nod as EnemyDroneNode).IsOccupied &&
                       nod.Frontline >= playerNode.Frontline &&
                       nod.Zone == _me.placingBehaviour.CurrentNode.Zone);

            // The current node is excluded, so a relocation always changes node.
            if (nodes.Contains(_me.placingBehaviour.CurrentNode))
            {
                nodes.Remove(_me.placingBehaviour.CurrentNode);
            }

            if (nodes.Count > 0)
            {
                UnitNode targetNode = nodes.GetRandom();

                // The node being left is freed before the new one is claimed, so other drones can
                // pick it at once.
                if (_me.placingBehaviour.CurrentNode is IOccupiedNode)
                {
                    (_me.placingBehaviour.CurrentNode as IOccupiedNode).IsOccupied = false;
                }

                (targetNode as EnemyDroneNode).IsOccupied = true;
                
                _me.soundModel.StopIdle();
                _me.soundModel.StartMove();

                // Fixed move speed of 5; the callback runs on arrival and is where the chain
                // continues.
                _me.model.StartMoveToPosition(targetNode.transform.position, targetNode.transform.rotation, 5f, ()=> 
                {
                    _me.soundModel.StopMove();
                    _me.soundModel.StartIdle();
                    if (!_shootingStarted)
                    {
                        _me.runner.StartCoroutine(ShootingCoroutine());
                        _shootingStarted = true;
                    }
                    // Placement is recorded only on arrival, so during the flight CurrentNode is
                    // still the old, already freed node.
                    _me.placingBehaviour.PlaceOnNode(targetNode);
                    _me.runner.StartCoroutine(MovingCoroutine());
                });

            }
            else
            {
                // With no candidate, the drone retries one frame later by starting a fresh
                // coroutine, keeping the chained shape.
                yield return null;
                _me.runner.StartCoroutine(MovingCoroutine());
            }
        }
        
        public override void OnEvent(object triggeredEvent) { }
    }
}
