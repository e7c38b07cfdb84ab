/*
 * A support drone unit that accompanies an owner unit and is built from reference and save data.
 * Create instantiates the prefab for the player or enemy variant and loads level and HP from XP.
 * It puts each weapon into the model slot that matches its type. Awake hides the drone. Activate
 * shows it, builds the state machine and subscribes to game messages. Deactivate undoes that, and
 * it runs once per activation. Stop and Resume swap the state machine out and back in. Events that
 * arrive meanwhile are kept as flags and replayed later.
 */
using System;
using Zenmetor.ContractKiller3.Drone;
using Zenmetor.ContractKiller3.Game.Server;
using static Zenmetor.ContractKiller3.Message;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.StateMachine;
using UnityEngine;
using UnityEngine.Assertions;

namespace Zenmetor.ContractKiller3.SupportDrone
{
    /// <summary>
    /// Turns game messages, owner movement and its own death into events on its state machine. It
    /// also supplies the machine with positions, weapons, room data and a coroutine runner.
    /// </summary>
    public class SupportDrone : Unit, ISupportDroneControllable,
        Message.ISubscriber,
        MessageUnitAlertStateActivated.ISubscriber,
        MessageFinalSequence.ISubscriber,
        MessageUnitBorn.ISubscriber,
        MessageUnitDied.ISubscriber,
        MessageUnitReadyToDie.ISubscriber,
        MessageUnitWarStateActivated.ISubscriber,
        IActorWithName,
        ICoroutineRunner
    {
        // Типы :

        /* types_start */

        public enum Type
        {
            /// <summary>
            /// Neither prefab helper has a path for this value, and InitStateMachine creates no
            /// machine for it.
            /// </summary>
            INVALID,
            PLAYER_DRONE,
            ENEMY_DRONE
        }

        /* types_end */

        //--------------------------------------------------------------
        // Поля :
        
        /* fields_start */

        void ICoroutineRunner.StopAllCoroutines()
        {
            // Explicit interface forwards let the state machine start and stop coroutines on this
            // MonoBehaviour through the runner property.
            base.StopAllCoroutines();
        }
        UnityEngine.Coroutine ICoroutineRunner.StartCoroutine(System.Collections.IEnumerator coroutine)
        {
            return base.StartCoroutine(coroutine);
        }
        private IStateMachine _stateMachine;
        private ISupportDroneSoundModel _soundModel;
        /// <summary>
        /// Weapon slots are matched by index: WeaponTypes[i] names the weapon type that belongs in
        /// WeaponSlots[i].
        /// </summary>
        public SupportDroneModel Model;
        private Type _droneType;
        private int _level;
        private string _name;
        /// <summary>
        /// Latched to true by any alert and never cleared here. Activate and Resume replay it so a
        /// drone that was inactive or stopped still wakes up.
        /// </summary>
        private bool _aggro;
        /// <summary>
        /// Makes Deactivate run once per activation. Activate resets it.
        /// </summary>
        private bool _isDeactivated;
        /// <summary>
        /// Set by Stop and cleared by Resume. While it is set the state machine is null, and
        /// handlers return early or store a flag instead.
        /// </summary>
        private bool _isStopped;
        /// <summary>
        /// A move by the owner that happened while the drone was stopped. Resume sends it as a
        /// single UnitMoved event.
        /// </summary>
        private bool _needMoveByPlayer;
        private System.Collections.Generic.List<ISupportDroneWeapon> _droneWeapons =
                new System.Collections.Generic.List<ISupportDroneWeapon>();

        /* fields_end */

        //--------------------------------------------------------------
        // Свойства :

        /* prop_start */

        public override bool IsHuman
        {
            get { return false; }
        }
        public string NameLid
        {
            get { return this._name; }
        }
        public override int Level
        {
            get { return this._level; }
        }
        public RoomNodes nodes
        {
            get { return this.roomBehaviour.CurrentRoom.Nodes; }
        }
        public RoomFrontlineController frontlineController
        {
            get { return this.roomBehaviour.CurrentRoom.FrontlineController; }
        }
        public ICoroutineRunner runner
        {
            get { return this; }
        }
        public IStateMachineEventTriggerer messaging
        {
            // Returns whatever machine is current, which is null while the drone is stopped or
            // deactivated.
            get { return this._stateMachine; }
        }
        public System.Collections.Generic.List<ISupportDroneWeapon> weapons
        {
            get { return this._droneWeapons; }
        }
        public SupportDroneModel model
        {
            get { return this.Model; }
        }
        public ISupportDroneSoundModel soundModel
        {
            get { return this._soundModel; }
        }
        public Vector3 position
        {
            get { return gameObject.transform.position; }
        }
        public Quaternion rotation
        {
            get { return gameObject.transform.rotation; }
        }
        public Unit owner
        {
            get;
            private set;
        }
        public RoomUnitController unitsController
        {
            // Resolved through the owner's room rather than the drone's own roomBehaviour.
            get { return owner.roomBehaviour.CurrentRoom.UnitController; }
        }

        /* prop_end */

        //--------------------------------------------------------------
        // Методы :

        /* methods_start */

        public static SupportDrone Create(Type droneType, Unit droneOwner, SupportDroneData64 droneData, System.Collections.Generic.List<SupportDroneWeaponData64> weaponsData)
        {
			// Instantiation runs Awake, which hides the drone. It stays inactive until Activate is
			// called.
			SupportDroneRef droneRef = Env.play.reference.Get<SupportDroneRef>(droneData.Id);
            string prefabPath = GetDronePrefabPath(droneRef, droneType);
            SupportDrone drone = Utils.LoadAndInstantiate(prefabPath).GetComponent<SupportDrone>();
            drone.Init(droneType, droneOwner, droneRef, droneData, weaponsData);
            return drone;
        }

        private void Init(Type droneType, Unit droneOwner, SupportDroneRef droneRef, SupportDroneData64 droneData, System.Collections.Generic.List<SupportDroneWeaponData64> weaponsData)
        {
            _droneType = droneType;
            owner = droneOwner;
            // Level and HP are set before the weapons are created. The sound model comes last,
            // which is safe because Update cannot run while Awake keeps the object inactive.
            SetDroneProps(droneRef, droneData);
            CreateDroneWeapons(weaponsData);
            _soundModel = new SupportDroneSoundModel(droneRef);
        }

        private void CreateDroneWeapons(System.Collections.Generic.List<SupportDroneWeaponData64> weaponsData)
        {
            var runtimeReference = Env.play.reference;
            foreach (var weaponData in weaponsData)
				if (weaponData != null)
			    {
					var weaponRef = runtimeReference.Get<SupportDroneWeaponRef>(weaponData.Id);
			        // Each weapon gets its own level from its XP, separate from the drone's level.
			        SupportDroneWeaponLevelRef weaponLevelRef = Env.play.rules.GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>
					        (weaponRef, weaponData.Xp);
			        string weaponPrefabPath = GetDroneWeaponPrefabPath(weaponRef, _droneType);

			        GameObject weaponModel = Utils.LoadAndInstantiate(weaponPrefabPath);
			        weaponModel.transform.localPosition = Vector3.zero;
			        weaponModel.transform.localRotation = Quaternion.identity;
					
			        // FindIndex takes the first matching slot. A weapon whose type has no slot has
			        // its instance destroyed and is skipped. Two weapons of the same type would
			        // both go into the first such slot.
			        int weaponSlotIndex = Model.WeaponTypes.FindIndex(wepType => wepType == weaponRef.weapon_type);
			        if (weaponSlotIndex < 0)
			        {
			            Destroy(weaponModel);
			            continue;
			        }
			        Utils.PlaceUnderAndApplyLayer(weaponModel, Model.WeaponSlots[weaponSlotIndex]);
			        ISupportDroneWeapon droneWeapon = weaponModel.GetComponent<ISupportDroneWeapon>();
			        droneWeapon.Init(weaponRef, weaponLevelRef);
			        // Weapons report the drone as their owner, not the drone's owner unit.
			        droneWeapon.owner = this.gameObject;
			        _droneWeapons.Add(droneWeapon);
			    }
        }

        private void SetDroneProps(SupportDroneRef droneRef, SupportDroneData64 droneData)
        {
            var lvlRef = Env.play.rules.GetUpgradableLevelForXP<SupportDroneLevelRef>(droneRef, droneData.Xp);
            _level = lvlRef.level;
            _name = Zenmetor.Localization.Strings.GetString(droneRef.lid);
            destructible.totalHP = lvlRef.health;
            // Reset runs after totalHP is set.
            destructible.Reset();
        }

        protected override void Awake()
        {
            base.Awake();
            // The war and alert subscriptions are made here rather than in Activate. An alert
            // while the drone is inactive therefore still latches _aggro, and Deactivate never
            // removes them.
            gameObject.SetActive(false);
            GameMessenger.Get<MessageUnitWarStateActivated>().Subscribe(this);
            GameMessenger.Get<MessageUnitAlertStateActivated>().Subscribe(this);
        }

        protected override void Update()
        {
            // Keeps the sound model at the visual model's position before it updates.
            _soundModel.Position = model.transform.position;
            _soundModel.Update();
            base.Update();
        }

        /// <summary>
        /// Deactivate runs only if a state machine exists or the drone is stopped, so destroying a
        /// drone that was never activated does not touch _soundModel teardown.
        /// </summary>
        protected override void OnDestroy()
        {
            if (_stateMachine != null || _isStopped)
            {
                Deactivate();
            }
            // Also drops the war and alert subscriptions that Deactivate leaves in place.
            GameMessenger.UnsubscribeFromAll(this);
            base.OnDestroy();
        }

        /// <summary>
        /// The machine is built before _aggro is replayed, because Aggro sends its event to
        /// _stateMachine.
        /// </summary>
        public override void Activate()
        {
            gameObject.SetActive(true);
            base.Activate();
            InitStateMachine();
            // Starts at the owner's mount point and joins the owner's current room.
            gameObject.transform.position = owner.SupportDroneMountPoint.position;
            owner.NodeChangeStartedEvent += OnNodeChangeStarted;
            GameMessenger.Get<MessageUnitDied>().Subscribe(this);
            GameMessenger.Get<MessageUnitReadyToDie>().Subscribe(this);
            GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
            GameMessenger.Get<MessageUnitBorn>().Subscribe(this);
            roomBehaviour.SetRoom(owner.roomBehaviour.CurrentRoom);
            destructedEvent += OnDestructed;
            // Each activation restarts every weapon's initial cooldown.
            weapons.ForEach(we => we.SetInitialColdown());
            
            if (_aggro)
            {
                OnUnitWarStateActivated();
            }
            _isDeactivated = false;
        }

        public override void Deactivate()
        {
            // This guard makes repeated calls, such as OnFinalSequence followed by OnDestroy,
            // harmless.
            if (_isDeactivated)
                return;
            
            GameMessenger.Get<MessageUnitDied>().Unsubscribe(this);
            GameMessenger.Get<MessageUnitReadyToDie>().Unsubscribe(this);
            GameMessenger.Get<MessageFinalSequence>().Unsubscribe(this);
            GameMessenger.Get<MessageUnitBorn>().Unsubscribe(this);
            destructedEvent -= OnDestructed;
            // The machine is stopped before base.Deactivate, and the reference is dropped so
            // OnDestroy sees no machine left.
            if (_stateMachine != null)
            {
                _stateMachine.Stop();
                _stateMachine = null;
            }
            base.Deactivate();
            _soundModel.Dispose(); 
 
            if (owner != null)
            {
                owner.NodeChangeStartedEvent -= OnNodeChangeStarted;
            }

            gameObject.SetActive(false);
            _isDeactivated = true;
        }

        /// <summary>
        /// The death sound starts before the base destruction runs. Every drone kill is counted
        /// under the same "drone" key.
        /// </summary>
        public override void Destruct(IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            _soundModel.Die();
            base.Destruct(weapon, damage, hitable);
            GameplayController.CurrentMissionStats.OnDied("drone");
        }

        public void OnUnitBorn(Unit unit, bool inWarState)
        {
            // Reacts to any unit born in war state, not only to enemies of this drone.
            if (inWarState)
            {
                Aggro();
            }
        }

        public void OnFinalSequence(MessageFinalSequence.Type messageType)
        {
            if (_isStopped)
                return;
            
            // The event has to be sent before Deactivate, because Deactivate stops the machine and
            // nulls it. On a defeat nothing happens here.
            if (ObjectiveController.IsVictory(GameplayController.ObjectiveController.Objective.Result) && 
                this.Model != null)
            {
                _stateMachine.TriggerEvent(BaseEvent<SupportDroneEvents.FinalSequenceState>.Instance);
                Deactivate();
            }
        }

        public void OnNodeChangeStarted()
        {
            if (_isStopped)
            {
                // While the drone is stopped there is no machine, so the move is only recorded for
                // Resume.
                _needMoveByPlayer = true;
                return;
            }
            _stateMachine.TriggerEvent(BaseEvent<SupportDroneEvents.UnitMoved>.Instance);
        }

        public void OnUnitAlertStateActivated(Unit unit)
        {
            Aggro();
        }

        public void OnUnitWarStateActivated()
        {
            Aggro();
        }

        public void OnUnitReadyToDie(Unit unit, IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            // The message is broadcast for every unit, so only this drone's own death becomes a
            // Killed event.
            if (Equals(unit, this))
            {
                if (_isStopped)
                    return;
                _stateMachine.TriggerEvent(BaseEvent<SupportDroneEvents.Killed>.Instance);
            }
        }

        public void OnUnitDied(Unit unit, IWeapon weapon, Hitable hitable)
        {
            // Runs on any unit death. AllEnemiesKilled fires once the owner's room has no units
            // left.
            if (unitsController.Units.Count == 0 && !_isStopped)
            {
                _stateMachine.TriggerEvent(BaseEvent<SupportDroneEvents.AllEnemiesKilled>.Instance);
            }
        }

        private void OnDestructed(Actor.DestructibleActor actor, IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            
            if(!_isStopped)
            {
                // An enemy drone removes itself from the room's unit list before the death message
                // goes out. Listeners that count Units, such as OnUnitDied, then no longer include
                // it.
                if (_stateMachine is SupportDroneStateMachine_Enemy)
                {
                    roomBehaviour.CurrentRoom.UnitController.Units.Remove(this);
                }
            }

        	GameMessenger.Get<MessageUnitDied>().Send(this, weapon, hitable);

        }
        
        public bool CanBeStopped()
        {
            return !_isDeactivated && !_isStopped;
        }

        /// <summary>
        /// The machine is thrown away, not paused. Resume builds a new one, which starts again from
        /// its initial state.
        /// </summary>
        public void Stop()
        {
            if (!CanBeStopped())
                return;
            
            if (_stateMachine != null)
            {
                _stateMachine.Stop();
            }
            _stateMachine = null;
            _isStopped = true;
        }

        public void Resume()
        {
            if (!_isStopped)
                return;
            
            // _isStopped is cleared before the aggro replay. Aggro returns early while the drone
            // is stopped, so reversing these steps would lose the alert.
            InitStateMachine();
            _isStopped = false;
            if (_aggro)
            {
                OnUnitWarStateActivated();
            }
            if (_needMoveByPlayer)
            {
                _needMoveByPlayer = false;
                _stateMachine.TriggerEvent(BaseEvent<SupportDroneEvents.UnitMoved>.Instance);
            }
        }

        private void Aggro()
        {
            _aggro = true;
            // While the drone is hidden or stopped only the flag is kept. Activate or Resume
            // replays it later.
            if (!gameObject.activeSelf || _isStopped)
                return;
            _stateMachine.TriggerEvent(BaseEvent<SupportDroneEvents.EnemyAlerted>.Instance);
        }

        /// <summary>
        /// Returns null for INVALID or any other unlisted type.
        /// </summary>
        private static string GetDronePrefabPath(SupportDroneRef droneRef, Type droneType)
        {
            string prefabPath = null;
            switch (droneType)
            {
                case Type.PLAYER_DRONE:
                    prefabPath = droneRef.prefab_player;
                    break;
                case Type.ENEMY_DRONE:
                    prefabPath = droneRef.prefab_enemy;
                    break;
            }
            return prefabPath;
        }

        private static string GetDroneWeaponPrefabPath(SupportDroneWeaponRef droneWeaponRef, Type droneType)
        {
            string prefabPath = null;
            switch (droneType)
            {
                case Type.PLAYER_DRONE:
                    prefabPath = droneWeaponRef.prefab_player;
                    break;
                case Type.ENEMY_DRONE:
                    prefabPath = droneWeaponRef.prefab_enemy;
                    break;
            }
            return prefabPath;
        }

        private void InitStateMachine()
        {
            // Builds a new machine each time, picked by drone type, and starts it right away.
            // Callers stop the previous machine through Stop or Deactivate first.
            _stateMachine = null;
            switch (_droneType)
            {
                case Type.PLAYER_DRONE:
                    _stateMachine = new SupportDroneStateMachine_Player(this);
                    break;
                case Type.ENEMY_DRONE:
                    _stateMachine = new SupportDroneStateMachine_Enemy(this);
                    break;
            }

            _stateMachine.Start();
        }
        
        /* methods_end */

    }
}

/// <summary>
/// Event types for the support-drone state machines. Each is raised as its BaseEvent singleton
/// instance, so the type itself acts as the transition key.
/// </summary>
public class SupportDroneEvents
{
    public class EnemyAlerted : Zenmetor.ContractKiller3.StateMachine.BaseEvent<SupportDroneEvents.EnemyAlerted>
    {
    }

    public class AllEnemiesKilled : Zenmetor.ContractKiller3.StateMachine.BaseEvent<SupportDroneEvents.AllEnemiesKilled>
    {
    }

    public class FinalSequenceState : Zenmetor.ContractKiller3.StateMachine.BaseEvent<SupportDroneEvents.FinalSequenceState>
    {
    }

    public class UnitMoved : Zenmetor.ContractKiller3.StateMachine.BaseEvent<SupportDroneEvents.UnitMoved>
    {
    }

    public class Killed : Zenmetor.ContractKiller3.StateMachine.BaseEvent<SupportDroneEvents.Killed>
    {
    }
}
