/*
 * Static factory for weapon instances. Every path first loads and instantiates a prefab and pulls
 * out its weapon component. Player weapons then get their descriptor and owner. Ammo-based player
 * weapons also have their collision mask widened to the opposing team's layers. AI weapons are
 * given a property set built from the guard template and the guard's starting data.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public static class WeaponConfigurator
    {
        public static PlayerWeapon CreatePlayerWeaponInstance(PlayerWeaponDescriptor descriptor, Zenmetor.Actor.DestructibleActor actor)
        {
            // Loads the third-view prefab named by the descriptor.
            PlayerWeapon weapon = LoadModel<PlayerWeapon>(descriptor.prefab_third_view);
            weapon.SetDescriptor(descriptor);
            weapon.owner = actor;

            // This must come after owner is set, because the mask is derived from the actor's
            // team.
            SetupWeaponLayersForActor(weapon, actor);

            return weapon;
        }

        public static AIWeapon CreateAIWeaponInstance(GuardRef guardRef, GuardTemplateRef templateRef, GuardInitialData initialData)
        {
            AIWeapon weapon = LoadModel<AIWeapon>(templateRef.prefab_third_view);
            AIWeaponProperties properties = CreateAIWeaponProperties(weapon, initialData, templateRef);
            weapon.Init(properties);
            return weapon;
        }

        /// <summary>
        /// Uses the given prefab path in place of the template's, while properties still come from
        /// the template.
        /// </summary>
        public static AIWeapon CreateAIWeaponInstance(GuardRef guardRef, GuardTemplateRef templateRef, GuardInitialData initialData, string overrideWeaponPrefab)
        {
            AIWeapon weapon = LoadModel<AIWeapon>(overrideWeaponPrefab);
            AIWeaponProperties properties = CreateAIWeaponProperties(weapon, initialData, templateRef);
            weapon.Init(properties);
            return weapon;
        }

        public static AIWeaponProperties CreateAIWeaponProperties(AIWeapon weapon, GuardInitialData initialData, GuardTemplateRef templateRef)
        {
            // The shot sound is a random tagged optional asset's path when one is available, and
            // otherwise the sound id itself. RPG weapons get projectile speed 20 and always play
            // the hit effect. Other weapons get speed 150 and take the hit-effect chance from the
            // current quality settings. Rocket flight time is fixed at 2.
            AIWeaponProperties weaponProperties = new AIWeaponProperties()
            {
                ammoCapacity = templateRef.clip_size,
                burstSize = templateRef.bullets_in_burst,
                damage = initialData.Damage,
                damageInCover = initialData.DamageThroughCover,
                dispersion = templateRef.dispersion,
                pelletsPerShot = templateRef.pellets_per_shot,
                reloadTime = templateRef.reload_time,
                shotInterval = Utils.GetShotInterval(templateRef.fire_rate),
                shotSound = !Env.play.HasAvailableOptionalAssetsByTag(templateRef.shoot_sound_id) ? 
                                (string)templateRef.shoot_sound_id : 
                                Env.play.GetAvailableOptionalAssetsByTag(templateRef.shoot_sound_id).GetRandom().path,
                projectileVelocity = (weapon is AIRpgWeapon) ? 20f : 150f,
                playHitEffectProbability = ((weapon is AIRpgWeapon)) ? 1f : Env.qualitySettings.Quality.currentQuality.envHitEffectPlayProbability,
                fullDamageRadius = templateRef.explosion_inner_radius,
                reducedDamageRadius = templateRef.explosion_outer_radius,
                reducedDamage = templateRef.outer_damage,
                rocketFlightTime = 2f
            };
            return weaponProperties;
        }

        /// <summary>
        /// The weapon component may sit on a child of the instantiated root. It is found, detached,
        /// and the root is destroyed when the two differ. A prefab with no component of type T
        /// makes this method throw.
        /// </summary>
        public static T LoadModel<T>(string path)
            where T : Weapon
        {
            // instantiate object
            GameObject go = Utils.LoadAndInstantiate(path);
            // get component containing weapon class
            T ret = go.GetComponentInChildren<T>();
            // unparent it
            ret.transform.parent = null;
            // destroy instantiated game object if it is not the weapon itself
            if(go != ret.gameObject)
            {
                // The weapon was detached first, so destroying the root does not destroy it as
                // well.
                GameObject.DestroyImmediate(go);
            }

            return ret;
        }

        public static void SetupWeaponLayersForActor(Weapon weapon, Zenmetor.Actor.DestructibleActor actor)
        {            
            AmmoWeapon ammoWeapon = weapon as AmmoWeapon;

            if (ammoWeapon != null)
            {
                int layermask = Zenmetor.Actor.TeamManager.Instance.GetTeamMask(Zenmetor.Actor.TeamManager.GetOppositeTeam(actor.team));
                // The OR keeps any layers already in the mask and adds the opposing team's layers.
                ammoWeapon.collisionLayerMask |= layermask;
            }
        }
    }
}
