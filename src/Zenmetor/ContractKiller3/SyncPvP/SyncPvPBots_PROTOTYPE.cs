/*
 * Holds the bot's two phases and the action type the shooting phase plays. SearchingPhase chains
 * aims through random points of the given spawn groups and ends on the target position. Its Update
 * does nothing, because each step starts from the AimingSimulator's completion callback.
 * ShootingPhase handles one action per Update, firing the remote player and taking health from the
 * local one directly. When the list runs out, it loops back to the start.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Zenmetor.ContractKiller3.SyncPvP
{
    public class SearchingPhase : SimulationPhase
    {
        private const float FINAL_POINT_TIME_RATIO = 0.75f; // searching group points will be processed in 75% time, remainder - for final point

        private AimingSimulator _aimingSim;
        private List<string> _groupsToTraverse;
        private Vector3 _targetPosition;
        private float _pointTime;
        private float _totalTime;

        private System.Action _finishHandler;
        private float _timeInvested;

        public SearchingPhase(AimingSimulator aimingSim, IEnumerable<string> searchingGroups, Vector3 targetPosition, float pointTime, float totalTime, System.Action onSearchFinished)
        {
            _aimingSim = aimingSim;
            _groupsToTraverse = new List<string>(searchingGroups);
            _targetPosition = targetPosition;
            _pointTime = pointTime;
            _totalTime = totalTime;

            _finishHandler = onSearchFinished;
        }

        public override void Enter()
        {
            AimToNextSeekPoint();
        }

        public override void Update(float deltaTime)
        {
        }

        private void AimToNextSeekPoint()
        {
            // Group points are sampled while groups remain and less than 75% of the total time is
            // spent. With 3 s per point and 10 s total the limit is 7.5 s, so points start at 0, 3
            // and 6 s and the final aim starts at 9 s.
            if (_groupsToTraverse.Count > 0 && _timeInvested < _totalTime * FINAL_POINT_TIME_RATIO)
            {
                // With ints the upper bound is exclusive, so the last group in the list is chosen
                // only once it is the only one left; the same holds for nodes below.
                var groupIndex = Random.Range(0, _groupsToTraverse.Count - 1);
                var groupName = _groupsToTraverse[groupIndex];
                _groupsToTraverse.Remove(groupName);

                var pointForGroup = GetRandomPointForGroup(groupName);
                _aimingSim.AimTo(pointForGroup, new AimByTime {time = _pointTime}, () =>
                {
                    _timeInvested += _pointTime;
                    AimToNextSeekPoint();
                });
            }
            else
            {
                _aimingSim.AimTo(_targetPosition, new AimByTime {time = _pointTime}, () =>
                {
                    if (_finishHandler != null) _finishHandler();
                });
            }
        }

        private Vector3 GetRandomPointForGroup(string group)
        {
            // Points come from nodes of the first room that match a SyncPvpSpawnSpecification for
            // the group name.
            var nodes = Level.Instance.Rooms[0].Nodes.GetAll(new SyncPvpSpawnSpecification(group));
            var node = nodes[Random.Range(0, nodes.Count - 1)];
            return node.transform.position;
        }
    }

    public class ShootingAction
    {
        public enum Type
        {
            Miss,
            Bodyshot,
            Headshot,
            Delay
        }
        
        /// <summary>
        /// A default-constructed action has type Miss, the first enum value; delay is read only for
        /// Delay.
        /// </summary>
        public Type type;
        public float delay;
    }

    public class ShootingPhase : SimulationPhase
    {
        private AimingSimulator _aimingSim;
        private System.Action _finishHandler;
        private IRemoteSyncPvPPlayer _me;
        private ILocalSyncPvPPlayer _target;
        private List<ShootingAction> _scenario;
        private int _sceario_index;
        private bool _waiting;
        private float _waitingTimer;
        private bool _active;

        public ShootingPhase(IRemoteSyncPvPPlayer me, ILocalSyncPvPPlayer target, AimingSimulator aimingSim, IEnumerable<ShootingAction> scenario, System.Action onShootingFinished)
        {
            _aimingSim = aimingSim;
            _finishHandler = onShootingFinished;

            _me = me;
            _target = target;

            _scenario = new List<ShootingAction>(scenario);
            _sceario_index = 0;
        }

        public override void Enter()
        {
            // Update does nothing until Enter has run, so the pattern starts only after the search
            // hands over.
            _active = true;
        }

        public override void Update(float deltaTime)
        {
            if (!_active)
            {
                return;
            }
            
            // When the delay runs out, the same Update goes on to the next action, so that action
            // runs in the frame the timer reaches zero.
            if (_waiting)
            {
                _waitingTimer -= deltaTime;
                if (_waitingTimer <= 0)
                {
                    _waiting = false;
                }
                else
                {
                    return;
                }
            }
            
            // The scenario must hold at least one action, because an empty list throws here.
            var action = _scenario[_sceario_index];
            switch (action.type)
            {
                case ShootingAction.Type.Miss:
                    _me.Fire();
                    break;
                case ShootingAction.Type.Bodyshot:
                    _me.Fire();
                    // Damage goes straight to the local player's health as raw points: 2 for a
                    // body shot and 5 for a head shot. It does not depend on whether the fired
                    // shot hits anything.
                    ReduceHealthForTarget(2);
                    break;
                case ShootingAction.Type.Headshot:
                    _me.Fire();
                    ReduceHealthForTarget(5);
                    break;
                case ShootingAction.Type.Delay:
                    _waiting = true;
                    _waitingTimer = action.delay;
                    break;
            }
            
            _sceario_index++;
            // Wrapping to 0 repeats the pattern. With a 4 s delay followed by a headshot, the
            // target loses 5 health about every 4 s, and health is clamped at 0.
            if (_sceario_index == _scenario.Count)
            {
                _sceario_index = 0;
            }
        }

        private void ReduceHealthForTarget(int value)
        {
            var health = Mathf.Clamp(_target.health - value, 0, float.MaxValue);
            _target.SetHealth(health);
        }
    }
}
