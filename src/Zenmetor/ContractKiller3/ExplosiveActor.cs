/*
 * Makes a scene object explode. Destruction, a cutscene trigger or a direct MakeExplosion call can
 * each show a pooled visual effect, spawn a physical effect and play a type-specific sound. Each
 * explosion also deals area damage to every Destructible found in a sphere around the object.
 * Awake sets default damage settings, and InitFromRef replaces them from a data reference. A
 * static counter shared by all instances caps how many explosions show effects at once, while
 * damage is always applied, and Activate restores an actor that exploded but was not deleted.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
    public class ExplosiveActor : Zenmetor.Actor.DestructibleActor, IActorWithName
    {
        public VisualEffect VisualEffect;
        public AutoDestroyObject PhysicalEffect;
        public string Type;
        public bool HideAfterExlosion;
        public bool DeleteAfterExlosion = true;
        public LayerMask LayerMask;
		public int Frontline;
        public Transform	AimPoint;
        public List<UnitNodesSet> Sets;
        public ActorExplosionController ExplosionController;

        CutSceneObject _cutsceneObject;
        /// <summary>
        /// Guards Explode and the cutscene callback so each actor explodes once until Activate
        /// clears it.
        /// </summary>
        bool _exploded;
        float _affectedRadius;
        DamageDescription _damage;
        string _nameLid;
        /// <summary>
        /// One pre-instantiated visual effect per actor, kept inactive until ShowVisualEffect turns
        /// it on.
        /// </summary>
        GameObject _cachedExplosion;

        public bool Exploded
        {
            get { return _exploded; }
        }

        public int Price
        {
            get; private set;
        }

        public bool killedWithPlayerBullet
        {
            get;
            private set;
        }

        public bool wasDestroyed
        {
            get;
            private set;
        }

        protected override void Awake()
        {
            base.Awake();
            _explosionsCount = 0;
            _exploded = false;
            // These defaults (100 damage, radius 5) hold until InitFromRef replaces them.
            _damage = new DamageDescription(100, 1, 1, 1, false, false);
            _affectedRadius = 5;

            _cutsceneObject = NGUITools.AddMissingComponent<CutSceneObject>( gameObject );
            // Only the second callback acts: a cutscene target triggers MakeExplosion directly,
            // skipping Explode's messages and objective check.
            _cutsceneObject.Init(
                () => {
                    // ignore slow motion
                },
                (target) => {
                    if( !_exploded )
                    {
                        _exploded = true;
                        MakeExplosion();
                    }
                },
                () => {
                    // ignore blind
                }
            );

            CacheEffectIfNeeded();
        }

        protected void Start()
        {
            // Paired with the removal in OnDestroy so the handler is detached when the actor goes
            // away.
            destructible.receiveDamageEvent += OnDamage;
        }

        protected void OnDestroy()
        {
            destructible.receiveDamageEvent -= OnDamage;
        }

        public void InitFromRef( Model.ExplosiveObjectRef reference )
        {
            // Shield damage comes from the reference, with no bleed-through, distortion or
            // critical flag.
            var robotShield = new DamageDescription.RobotShieldDesc();
            robotShield.damage = reference.robot_shield_basic_damage;
            robotShield.bleedThrough = 0;
            robotShield.isCritical = false;
            robotShield.distortion = 0;
            
            _affectedRadius = reference.radius;
            _damage = new DamageDescription(reference.damage_value, 
                                            reference.human_multiplier, 
                                            reference.turrets_multiplier,
                                            reference.explosives_multiplier, 
                                            reference.damage_value,
                                            reference.is_stun, false, robotShield );
            _nameLid = reference.lid;
            Type = reference.type;
            Price = reference.price;
            destructible.totalHP = reference.health;
            destructible.Reset();
        }

        public override void Activate()
        {
            if( destructible is DestructibleCar )
            {
                (destructible as DestructibleCar).Activate();
            }

            CacheEffectIfNeeded();

            if(ExplosionController != null)
            {
                // Keeps the controller's destroy setting in step with DeleteAfterExlosion on each
                // activation.
                ExplosionController.destroyAfterExplode = DeleteAfterExlosion;
            }

            // This restore path can only matter when DeleteAfterExlosion is false, since otherwise
            // MakeExplosion destroyed the GameObject.
            if( wasDestroyed )
            {
                if(ExplosionController != null)
                {
                    ExplosionController.Reset();
                }
                gameObject.SetActive(true);
                wasDestroyed = false;
                _explosionsCount = 0;
                _exploded = false;
            }
        }

        public void MakeExplosion()
        {
            // optimisation. Dont spawning more than collection. Wait few seconds and spawn others
            if (_explosionsCount < Env.qualitySettings.Quality.currentQuality.simultaneousExplosionsCount)
            {
                _explosionsCount++;
    
                ShowVisualEffect();
                CreatePhysicalEffect();

                if(ExplosionController != null)
                {
                    ExplosionController.Explode();
                }

                var sound = GameplaySoundManager.Sound.Explosion;

                // Types other than Barrel and the three car types keep the generic explosion
                // sound.
                switch(Type)
                {
                    case "Barrel":
                        sound = GameplaySoundManager.Sound.BarrelExplosion;
                        break;
                    case "Minivan":
                    case "Pickup":
                    case "Sedan":
                        sound = GameplaySoundManager.Sound.CarExplosion;
                        break;
                }

                GameMessenger.Get<GameplaySoundMessage>().Send( sound, transform.position );

                DelayedCall.ExecuteAfterSeconds(() => { _explosionsCount--; }, 3);
            }

            // Area damage runs even when the cap skipped effects and sound.
            var affectedObject = GetAffectedObjects();
            var destructibles = GetAffectedDestructibles(affectedObject);

            foreach(var destr in destructibles)
            {
                if(destr != null )
                {
                    ActivateOn( destr );
                }
            }

            // Marks the actor for Activate's restore path.
            wasDestroyed = true;

            if( HideAfterExlosion )
            {
                gameObject.SetActive(false);
            }

            if( DeleteAfterExlosion )
            {
                Object.Destroy(gameObject);
            }
        }

        public override void Destruct( IWeapon weapon, DamageDescription damage, Hitable hitable )
        {
            // Counts only direct player fire: rocket launcher, energy and grenade launcher weapons
            // leave it false, as do non-player weapons.
            killedWithPlayerBullet = weapon is PlayerWeapon &&
                (weapon as PlayerWeapon).type != Model.WeaponType.LawRocketLauncher &&
                (weapon as PlayerWeapon).type != Model.WeaponType.Energy &&
                !(weapon is GrenadeLauncherPlayerWeapon);

            base.Destruct( weapon, damage, hitable );
            Explode();
        }

        public override Vector3 aimPoint
        {
            get
            {
                return AimPoint == null ? base.aimPoint : AimPoint.position;
            }
        }

        private void OnDamage(Destructible.Destructible destr, IWeapon weapon, DamageDescription damageDesc, Hitable hitable)
        {
            if( damageDesc == null )
            {
                return;
            }

            // Same rule as in Destruct, reapplied on every non-null hit so the latest damaging
            // weapon decides the flag.
            killedWithPlayerBullet = weapon is PlayerWeapon &&
                (weapon as PlayerWeapon).type != Model.WeaponType.LawRocketLauncher &&
                (weapon as PlayerWeapon).type != Model.WeaponType.Energy && 
                !(weapon is GrenadeLauncherPlayerWeapon);

            GameMessenger.Get<MessageUnitHealthChanged>().Send( this );
        }

        public string NameLid { get { return _nameLid; } }

        void Explode()
        {
            if(_exploded)
            {
                return;
            }
            _exploded = true;
            GameMessenger.Get<MessageExplosionOccured>().Send();
            GameMessenger.Get<MessageTargetExplosionOccured>().Send( this );

            // Under a destroy-object objective the messages are still sent, but no effects or area
            // damage happen.
            if(!(GameplayController.ObjectiveController.Objective is ObjectiveDestroyObject))
            {
                MakeExplosion();
            }
        }

        ExplosiveActor[] GetAffectedExplosive( IEnumerable<GameObject> objects )
        {
            return objects
                .Select( obj => obj.transform.GetComponent<Hitable>() )
                .Where( actor => actor != null )
                .Select( actor => actor.destructible.transform.GetComponent<ExplosiveActor>() )
                .Where( actor => actor != null )
                .ToArray();
        }

        IEnumerable<Destructible.Destructible> GetAffectedDestructibles( IEnumerable<GameObject> objects )
        {
            // Distinct makes a Destructible with several Hitable colliders in the sphere, such as
            // a car with four, take the blast once instead of four times.
            return objects
            .Select(obj => obj.transform.GetComponent<Hitable>() )
            .Where(hitable => hitable != null )
            .Select(hitable => hitable.destructible)
            .Distinct();
        }

        GameObject[] GetAffectedObjects()
        {
            // The sphere can include this actor's own colliders if they are on LayerMask.
            var colliders = Physics.OverlapSphere ( transform.position, _affectedRadius, LayerMask );
            return colliders
            .Select(col => col.gameObject)
            .ToArray();
        }

        void ActivateOn( Destructible.Destructible destr )
        {
            // Built per target, with this actor's position as the blast origin.
            var finalDamage = new ExplosiveDamageDescription(
                _damage.damage, 
                _damage.human_multiplier,
                _damage.turrets_multiplier, 
                _damage.explosives_multiplier, 
                _damage.stun, transform.position);

            if( _damage.robot_shield_desc != null )
            {
                finalDamage.robot_shield_desc = _damage.robot_shield_desc;
            }

            // ExplosiveWeapon reports the protagonist as owner, so blast damage is credited to the
            // player.
            destr.ReceiveDamage( new ExplosiveWeapon(), finalDamage, destr);
        }

        void ShowVisualEffect()
        {
            if( VisualEffect == null )
            {
                return;
            }

            // The cached effect sits where the actor was at the last Awake or Activate, not
            // necessarily where it is now.
            _cachedExplosion.SetActive(true);
        }

        void CreatePhysicalEffect()
        {
            if( PhysicalEffect == null )
            {
                return;
            }

            // Simplified quality skips only this spawned effect; the cached visual effect still
            // shows.
            if( Env.qualitySettings.Quality.currentQuality.simplifiedExplosions )
            {
                return;
            }

            // A fresh instance per explosion, unlike the single reused visual effect.
            GameObject explosion = Object.Instantiate(PhysicalEffect.gameObject) as GameObject;
            explosion.transform.position = transform.position;
        }

        /// <summary>
        /// Shared by all instances; every Awake sets it back to zero.
        /// </summary>
        static int _explosionsCount = 0;

        void CacheEffectIfNeeded()
        {
            if (VisualEffect != null )
            {
                if (_cachedExplosion == null)
                {
                    _cachedExplosion = Object.Instantiate(VisualEffect.gameObject) as GameObject;
                    // Material warm-up happens once per actor, when the instance is first created.
                    WarmUp.WarmUpAllMaterialsIn(_cachedExplosion);
                }

                // Later calls from Activate hide the effect again and move it to the actor's
                // current position.
                _cachedExplosion.SetActive(false);
                _cachedExplosion.transform.position = transform.position;
            }
        }

        /// <summary>
        /// Weapon passed with blast damage: it has no transform, ignores setters and reports a
        /// fixed impact factor of 1.
        /// </summary>
        public class ExplosiveWeapon: IWeapon
        {
            public Transform transform
            {
                get{ return null; }
                set{}
            }

            public object owner
            {
                get { return GameplayController.PlayerController.Protagonist; }
                set{}
            }

			[System.Obsolete("Will be replaced by the one in the DamageDescription.")]
            public float impactForceFactor
            {
                get { return 1.0f; }
            }

            public bool isCorpseGenerated
            {
                get { return true; }
            }
        }
    }
}
