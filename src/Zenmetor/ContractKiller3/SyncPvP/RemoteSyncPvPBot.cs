/*
 * Drives a RemoteSyncPvPPlayer as a simulated opponent in two phases. Init builds a shared
 * AimingSimulator and a SearchingPhase, which sweeps points of the spawn groups other than the
 * bot's own before settling on the protagonist's position. Init also builds a ShootingPhase that
 * plays a scripted pattern against the local player. Init must run before Start, which enters the
 * searching phase, and the search's finish callback switches to shooting. Update does nothing
 * until Init sets _active; after that, each frame ticks the current phase and then the simulator.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Zenmetor.ContractKiller3.SyncPvP
{
    [RequireComponent(typeof(RemoteSyncPvPPlayer))]
    public class RemoteSyncPvPBot : MonoBehaviour
    {
        public const bool DEBUG_MODE_IN_PROTOTYPE_SCENE = false;
        private RemoteSyncPvPPlayer _remote;
        private AimingSimulator _aimingSim;

        private SimulationPhase _currentPhase;

        private SearchingPhase _searchingPhase;
        private ShootingPhase _shootingPhase;
        
        private bool _active;

        private void Awake()
        {
        }

        public void Init(string botSpawnGroup)
        {
            _remote = GetComponent<RemoteSyncPvPPlayer>();
            _aimingSim = new AimingSimulator(_remote);

            // Except drops the bot's own spawn group from the search and also removes any
            // duplicates.
            var searchTargetGroups = new[]
            {
                "Group2",
                "Group3",
                "Group4",
                "Group5",
                "Group6"
            }.Except(new[] {botSpawnGroup});

            // The protagonist's position is read once here, and the search's final aim uses this
            // value even if the player moves later. Each point takes 3 s within a 10 s budget.
            _searchingPhase = new SearchingPhase(_aimingSim, searchTargetGroups, GameplayController.PlayerController.Protagonist.transform.position, 3f, 10f, HandleSearchFinish);

            _shootingPhase = new ShootingPhase(_remote, GameplayController.PlayerController.GetComponent<LocalSyncPvPPlayer>(), _aimingSim, CreateSamplePattern(), () =>
            {
            });

            _active = true;
        }

        private List<ShootingAction> CreateSamplePattern()
        {
            // The int overload of Random.Range excludes the upper bound, so this yields 0 and the
            // second pattern is returned.
            var rand = Random.Range(0, 1); // customizable randomizer for patterns

            if (rand == 1)
            {
                return new List<ShootingAction>
                {
                    new ShootingAction
                    {
                        type = ShootingAction.Type.Delay,
                        delay = 5f
                    },
                    new ShootingAction(), // miss 1
                    new ShootingAction
                    {
                        type = ShootingAction.Type.Delay,
                        delay = 3f
                    },
                    new ShootingAction
                    {
                        type = ShootingAction.Type.Bodyshot
                    },
                    new ShootingAction
                    {
                        type = ShootingAction.Type.Delay,
                        delay = 2f
                    },
                    new ShootingAction
                    {
                        type = ShootingAction.Type.Headshot
                    },
                };
            }
            else
            {
                return new List<ShootingAction>
                {
                    new ShootingAction
                    {
                        type = ShootingAction.Type.Delay,
                        delay = 4f
                    },
                    new ShootingAction
                    {
                        type = ShootingAction.Type.Headshot
                    },
                };
            }
        }

        private void Start()
        {
            ChangePhase(_searchingPhase);
        }

        private void OnDestroy()
        {
        }

        private void ChangePhase(SimulationPhase phase)
        {
            _currentPhase = phase;
            _currentPhase.Enter();
        }

        private void Update()
        {
            if (!_active)
            {
                return;
            }

            _currentPhase.Update(UnityEngine.Time.deltaTime);
            _aimingSim.Update(UnityEngine.Time.deltaTime);
        }

        private void HandleSearchFinish()
        {
            ChangePhase(_shootingPhase);
        }
    }
}
