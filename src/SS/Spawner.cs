/*
 * Schedules enemy spawns for a room on a temporary GameObject. Create adds a Spawner, whose Awake
 * subscribes to final-sequence messages. Spawn then matches each unit id to a free spawn node of
 * its enemy class and turns each match into a SpawnRecord with an absolute due time. Update spawns
 * at most one due record per frame through the room's unit controller and destroys the object once
 * no records remain; while a final sequence runs, spawning pauses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3;

namespace SS
{
    /// <summary>
    /// Fixes its due time at construction: created at Time.time 12 with node Delay 3, it becomes
    /// ready at 15.
    /// </summary>
    public class SpawnRecord
    {
        private readonly string _unitId;
        private readonly EnemySpawnNode _spawnNode;
        private readonly Action<string, EnemySpawnNode> _spawnFunction;
        private float _timeToSpawn;

        public SpawnRecord(string unitId, EnemySpawnNode spawnNode, Action<string, EnemySpawnNode> spawnFunction)
        {
            _unitId = unitId;
            _spawnNode = spawnNode;
            _spawnFunction = spawnFunction;
            _timeToSpawn = Time.time + _spawnNode.Delay;
        }

        public bool IsReadyToSpawn()
        {
            return Time.time >= _timeToSpawn;
        }

        public void Spawn()
        {
            _spawnFunction(_unitId, _spawnNode);
        }
    }

    public class Spawner : MonoBehaviour, Message.ISubscriber, MessageFinalSequence.ISubscriber
    {
        private const string SPAWNER_NAME = "Spawner";

        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("SS.Spawner");
            }
        }

        private RoomUnitController _unitController;
        private List<SpawnRecord> _spawns;
        private Action<Unit> _onFinishSpawn;
        private bool _spawnInWarState;
        private bool _overriden = false;
        private bool _canUseAbility = false;
        private bool _elite = false;
        private bool _spawnIsActive = true;

        public static void Create(List<string> unitIds, List<EnemySpawnNode> spawnNodes, Zenmetor.ContractKiller3.Room room, bool spawnInWarState)
        {
            Create(unitIds, spawnNodes, room, spawnInWarState, null);
        }

        /// <summary>
        /// AddComponent runs Awake at once, so the subscription exists before records are built.
        /// </summary>
        public static void Create(List<string> unitIds, List<EnemySpawnNode> spawnNodes, Zenmetor.ContractKiller3.Room room, bool spawnInWarState, Action<Unit> onFinishSpawn)
        {
            Spawner spawner = new GameObject(SPAWNER_NAME).AddComponent<Spawner>();
            spawner.Spawn(unitIds, spawnNodes, room, spawnInWarState, onFinishSpawn);
        }

		/// <summary>
		/// These flags are read later in SpawnFunction, switching each spawn to the longer
		/// SpawnUnitOnNode overload.
		/// </summary>
		public static void Create(List<string> unitIds, List<EnemySpawnNode> spawnNodes, Zenmetor.ContractKiller3.Room room, bool spawnInWarState, bool canUseAbility, bool elite) {
			Spawner spawner = new GameObject(SPAWNER_NAME).AddComponent<Spawner>();
			spawner._overriden = true;
			spawner._canUseAbility = canUseAbility;
			spawner._elite = elite;
			spawner.Spawn(unitIds, spawnNodes, room, spawnInWarState, null);
		}

		private void Awake() 
        {
            _spawnIsActive = true;
            GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
        }

        private void Update()
        {
            if (!_spawnIsActive)
                return;

            if (_spawns != null)
            {
                // Returns right after the first spawn, so due records go out one per frame; with
                // three all due, they spawn over three frames and the object is destroyed on the
                // fourth.
                for (int i = _spawns.Count - 1; i >= 0; i--)
                {
                    SpawnRecord spawnRecord = _spawns[i];
                    if (spawnRecord.IsReadyToSpawn())
                    {
                        spawnRecord.Spawn();
                        _spawns.RemoveAt(i);
                        return;
                    }
                }

                if (_spawns.Count <= 0)
                {
                    DestroySelf();
                }
            }
        }

        /// <summary>
        /// UnsubscribeFromAll drops the subscription taken in Awake.
        /// </summary>
        private void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
            _unitController = null;
            if (_spawns != null)
            {
                _spawns.Clear();
                _spawns = null;
            }
        }

        /// <summary>
        /// Due times are absolute, so records that fall due during a pause spawn one per frame once
        /// Finished arrives.
        /// </summary>
        public void OnFinalSequence(MessageFinalSequence.Type messageType)
        {
            switch (messageType)
            {
                case MessageFinalSequence.Type.Started:
                    _spawnIsActive = false;
                    break;
                case MessageFinalSequence.Type.Finished:
                    _spawnIsActive = true;
                    break;
            }
        }

        private void Spawn(List<string> unitIds, List<EnemySpawnNode> spawnNodes, Zenmetor.ContractKiller3.Room room, bool spawnInWarState, Action<Unit> onFinishSpawn)
        {
            _spawnInWarState = spawnInWarState;
            _unitController = room.UnitController;
            _onFinishSpawn = onFinishSpawn;
            CreateSpawnRecords(unitIds, spawnNodes);
        }

        private void CreateSpawnRecords(List<string> unitIds, List<EnemySpawnNode> spawnNodes)
        {
            _spawns = new List<SpawnRecord>();
            // Copied so that removing used nodes leaves the caller's list intact. Each node serves
            // at most one unit, and a unit with no free matching node is dropped: two class-X
            // units and one X node yield one record.
            List<EnemySpawnNode> nodes = new List<EnemySpawnNode>(spawnNodes);
            foreach (string unitId in unitIds)
            {
                EnemySpawnNode node = FindSpawnNode(unitId, nodes);
                if (node == null)
                    continue;
                _spawns.Add(new SpawnRecord(unitId, node, SpawnFunction));
                nodes.Remove(node);
            }
        }

        private EnemySpawnNode FindSpawnNode(string unitId, List<EnemySpawnNode> spawnNodes)
        {
            // The unit is looked up by id in the reference data. A node qualifies when its
            // comma-separated class list holds this enemyClass, and one qualifying node is picked
            // at random, since the integer Range excludes its maximum.
            var enemyClass = Env.play.reference.Get<Zenmetor.ContractKiller3.Model.DefensiveUnitRef> (unitId).template_ref.enemyClass;
			List<EnemySpawnNode> acceptableNodes = spawnNodes.FindAll(node => CommaSeparatedStringContains(node.EnemyClassesList, enemyClass));
            if (acceptableNodes.Count > 0)
            {
                return acceptableNodes.ElementAt(UnityEngine.Random.Range(0, acceptableNodes.Count));
            }
            // With no matching node it returns null, and the caller skips that unit without
            // creating a record.
            return null;
        }

        /// <summary>
        /// Exact token match without trimming: in "A, B" the second token is " B", which does not
        /// match "B".
        /// </summary>
        private static bool CommaSeparatedStringContains(string sourceString, string stringToFind)
        {
            return sourceString.Split(',').Contains(stringToFind);
        }

        private void SpawnFunction(string unitId, EnemySpawnNode spawnNode)
        {
            Unit unit = null;
			if (_overriden) {
				_unitController.SpawnUnitOnNode(unitId, spawnNode, _spawnInWarState, true, _overriden, _elite, _canUseAbility);
			}
            else {
				_unitController.SpawnUnitOnNode(unitId, spawnNode, _spawnInWarState);
            }
            LangUtils.InvokeEvent<Unit>(_onFinishSpawn, unit);
        }

        private void DestroySelf()
        {
            Destroy(gameObject);
        }
    }
}
