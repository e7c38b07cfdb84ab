/*
 * Serves as the base for destructible, targetable actors that sit in a room. It keeps the unit's
 * config reference and optional metadata, which together decide its level and boss status. It also
 * turns damage and shield events from its destructible into game messages. Awake fetches the
 * message channels and sets up the room and targetable helpers, Activate subscribes to the
 * destructible, and Deactivate unsubscribes. Death takes two steps: ReadyToDestruct marks the unit
 * and broadcasts, and Destruct proceeds only after that mark is set.
 */
using System;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Actor;
using Zenmetor.ContractKiller3;
using UnityEngine;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    public abstract class Unit : DestructibleActor, IActorWithLevel, IActorInRoom, ITargetable, IUnitFromConfig, IUnit
    {
        private MessageUnitHealthChanged _messageUnitHealthChanged;
        private MessageUnitShieldChanged _messageUnitShieldChanged;
        private MessageUnitDamaged _messageUnitDamaged;
        /// <summary>
        /// Set only by ReadyToDestruct and never cleared here; Destruct checks it before passing
        /// destruction to the base class.
        /// </summary>
        protected bool _isReadyToDie;

        public Transform SupportDroneMountPoint;

        public event Action NodeChangeStartedEvent;

        public RoomBehaviour roomBehaviour { get { return _roomBehaviour; } }

        private RoomBehaviour _roomBehaviour;

        protected UnitMetaData _meta;

        public TargetableBehaviour targetableBehaviour { get { return _targetableBehaviour; } }
        [SerializeField]
        private TargetableBehaviour _targetableBehaviour;

        private DefensiveUnitRef _unitRef;
        private DefensiveUnitTemplateRef _unitTemplateRef;

        public virtual Boolean IsCountedForFrontlinePopulation { get { return true; } }
        public virtual Boolean IsHuman { get { return true; } }
        public virtual bool IsAcceptingStickyGrenade { get { return true; } }

        public bool IsElite { get; private set; }
        public AbilityRef ActiveAbilityRef { get; protected set; }

        public bool IsBoss
        {
            get
            {
                bool result = false;
                // Returns false when no config ref has been set or no mission is running.
                // Otherwise the template type must equal "Boss" or "BossPVP" exactly, as an
                // ordinal, case-sensitive comparison.
                if (_unitRef != null && PrototypeGame.Mission != null)
                {
                    var templateRef = GetConfigTemplateRef();
                    if (templateRef.type != null)
                    {
                        result = templateRef.type.Equals("Boss") ||
                                 templateRef.type.Equals("BossPVP");
                    }
                }
                return result;
            }
        }

        public virtual Vector3 GetDroneTargetPosition()
        {
            return transform.position;
        }

        public virtual Quaternion GetDroneTargetRotation()
        {
            return transform.rotation;
        }

        public void RiseNodeChangeStartedEvent()
        {
            if (NodeChangeStartedEvent != null)
            {
                NodeChangeStartedEvent();
            }
        }

        public override Vector3 aimPoint
        {
            // Aims at the targetable behaviour's aim transform rather than the unit's own
            // transform position.
            get { return _targetableBehaviour.AimPointTransform.position; }
        }

        protected override void Awake()
        {
            // The serialized _targetableBehaviour must be assigned in the inspector before Awake,
            // because it is initialised here with this unit.
            base.Awake();

            _messageUnitHealthChanged = GameMessenger.Get<MessageUnitHealthChanged>();
            _messageUnitShieldChanged = GameMessenger.Get<MessageUnitShieldChanged>();
            _messageUnitDamaged = GameMessenger.Get<MessageUnitDamaged>();

            _roomBehaviour = new RoomBehaviour();
            _roomBehaviour.Init(this);

            _targetableBehaviour.Init(this);
        }

        public override void Activate()
        {
            base.Activate();
            destructible.receiveDamageEvent += UnitRecievedDamage;
            destructible.receiveShieldDamageEvent += UnitShieldChanged;
        }

        public override void Deactivate()
        {
            // Unsubscribes the same two handlers that Activate added, so a unit that is
            // reactivated does not receive each event twice.
            destructible.receiveShieldDamageEvent -= UnitShieldChanged;
            destructible.receiveDamageEvent -= UnitRecievedDamage;
            base.Deactivate();
        }

        protected virtual void OnDestroy()
        {
            // Releases both helpers and drops every NodeChangeStartedEvent subscriber, so the
            // destroyed unit keeps no listeners attached.
            _roomBehaviour.Cleanup();
            _roomBehaviour = null;
            _targetableBehaviour.Cleanup();
            NodeChangeStartedEvent = null;
        }

        public virtual void InitByRef(DefensiveUnitRef unitRef, bool elite)
        {
            _unitRef = unitRef;
            IsElite = elite;
            // Needs a running mission, which picks the template for the elite flag. Clearing _meta
            // stops metadata from an earlier init from overriding the new config level.
            _unitTemplateRef = PrototypeGame.Mission.GetTemplateRef(unitRef, elite);
            _meta = null;
        }

        public virtual void InitMetadata(UnitMetaData meta)
        {
            _meta = meta;            
        }

        public DefensiveUnitRef GetConfigRef()
        {
            return _unitRef;
        }

        public DefensiveUnitTemplateRef GetConfigTemplateRef()
        {
            return _unitTemplateRef;
        }

        /// <summary>
        /// These weapon and ability hooks do nothing here; subclasses override the ones they
        /// support.
        /// </summary>
        public virtual void ModifyWeaponsDamage(float multiplier)
        { }

        public virtual void ModifyWeaponsEffects(string newEffectsPath)
        {}

        public virtual void ModifyWeaponsEffects(List<string> newEffectsPathes)
        {}

        public virtual int Level
        {
            get
            {
                // Positive metadata wins: a meta level of 5 gives 5, while null meta or a level of
                // 0 falls back to the config ref's level. That fallback requires InitByRef to have
                // run.
                return _meta != null && _meta.Level > 0 ? _meta.Level : GetConfigRef().level;
            }
        }

        public virtual void UpdateAbility()
        {}

        protected virtual void UnitRecievedDamage(Destructible.Destructible destructible, IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            // A call without a damage description sends no health or damage messages.
            if (damage == null)
            {
                return;
            }
            
            _messageUnitHealthChanged.Send(this);
            _messageUnitDamaged.Send(this, weapon, damage, hitable);            
        }        

        protected virtual void UnitShieldChanged(float delta)
        {
            _messageUnitShieldChanged.Send(this, delta);
        }

        public override void ReadyToDestruct(IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            _isReadyToDie = true;
            // Does not call the base class, so the unit stays alive until Destruct is called after
            // this.
            GameMessenger.Get<MessageUnitReadyToDie>().Send(this, weapon, damage, hitable);
            ProcessAchievement(weapon, hitable);
        }

        public override void Destruct(IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            if (_isReadyToDie)
            {
                base.Destruct(weapon, damage, hitable);
            }
        }

        private void ProcessAchievement(IWeapon weapon, Hitable hitable)
        {
            // An achievement counts only when the hit landed on an AIDestructible's head hitable
            // and the weapon is a PlayerWeapon.
            if (hitable == null || !(hitable.destructible is AIDestructible))
            {
                return;
            }

            if ((weapon is PlayerWeapon) && ((hitable.destructible as AIDestructible).HeadHitable == hitable))
            {
                Env.achievements.Process(AchievementType.KillWithHeadshot);
            }
        }
    }
}
