/*
 * Runs the player's support drone, which picks targets among the active units for its minigun and
 * rocket launcher and heals and shields its owner. As in the enemy version, Activate starts four
 * coroutines on the runner, one per weapon found in the drone's list, and Deactivate stops them
 * and releases the lock. The minigun and rocket loops keep their chosen target in a field until it
 * is null, destroyed or invulnerable, and only then call their finder. During a headshot-the-boss
 * objective, both finders drop bosses and invulnerable units. Each weapon use is announced with a
 * MessageSupportDroneWeaponShooting message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.AI.Humanoid;

namespace Zenmetor.ContractKiller3.SupportDrone
{
    public class ActiveState_Player : SupportDroneState
    {
        /// <summary>
        /// Kept across loop passes and replaced only when null, destroyed or invulnerable; the
        /// rocket target field works the same way.
        /// </summary>
        private DestructibleActor _minigunTarget;
        private DestructibleActor _rocketLauncherTarget;

        public ActiveState_Player(ISupportDroneControllable me) : base(me) { }

        public override void Activate()
        {
            _me.runner.StartCoroutine(MinigunShootingCoroutine());
            _me.runner.StartCoroutine(RocketLauncherShootingCoroutine());
            _me.runner.StartCoroutine(HealgunShootingCoroutine());
            _me.runner.StartCoroutine(ShieldgunShootingCoroutine());
        }

        public override void Deactivate()
        {
            _me.runner.StopAllCoroutines();
            _me.model.LockTarget(null);
        }
        
        /// <summary>
        /// Counts the other units whose aim points lie within radius of the center's aim point; the
        /// center is skipped by reference, so the result ranges from 0 to units.Count - 1.
        /// </summary>
        private int UnitsInRadius(List<Unit> units, Unit center, float radius)
        {
            int res = 0;
            
            units.ForEach(un => 
            {
                if (un != center)
                {
                    if ((un.aimPoint - center.aimPoint).magnitude <= radius)
                    {
                        res++;
                    }
                }
            });
            
            return res;
        }

        private Unit FindRocketLauncherTarget()
        {
            // Starts at 0 and changes only on a strictly larger count, so only a unit with at
            // least one neighbour can win, and among equal counts the earliest in the list stays.
            // With A far away and B and C 6 apart, A scores 0, B scores 1 and is picked, and C's 1
            // does not replace it.
            var  maxDamagedUnits = 0;
            Unit result = null;

            List<Unit> units = _me.unitsController.GetAllActiveUnits();
            
            // For the headshot boss objective, bosses and invulnerable units are removed before
            // any scoring.
            if (GameplayController.ObjectiveController.Objective is ObjectiveKillBossWithHeadshot)
            {
                units.RemoveAll(b => b.IsBoss || b.destructible.IsInvulnerable());
            }

            units.ForEach(un =>
            {
                // Every unit is scored against the whole list, so the search grows with the square
                // of the unit count; 10 is the cluster radius.
                int unitsInRadius = UnitsInRadius(units, un, 10f);
                if (unitsInRadius > maxDamagedUnits)
                {
                    result = un;
                    maxDamagedUnits = unitsInRadius;
                }
            });

            // With no clustered units, falls back to the minigun ordering; an empty list yields no
            // target.
            if (result == null && units.Count > 0)
            {
                units.Sort(new MinigunComparer());
                result = units[0];
            }
            
            return result;
        }

        private Unit FindMinigunTarget()
        {
            List<Unit> units = _me.unitsController.GetAllActiveUnits();
            
            if (GameplayController.ObjectiveController.Objective is ObjectiveKillBossWithHeadshot)
            {
                units.RemoveAll(b => b.IsBoss || b.destructible.IsInvulnerable());
            }

            // After sorting, units out of cover come first, and within each group the lowest hp
            // comes first.
            units.Sort(new MinigunComparer());

            // An empty list, such as when filtering removed every unit, yields no target.
            if (units.Count == 0)
            {
                return null;
            }

            Unit target = units[0];

            // Because uncovered units sort first, a covered unit in first place means every
            // candidate is in cover, and the minigun then takes no target.
            if (target is BaseAIUnit && ((target as BaseAIUnit).model as HumanoidModel).CurrentMode is HumanoidModel_Covered)
            {
                return null;
            }
            
            return units[0];
        }

        /// <summary>
        /// Orders units for the minigun: a unit not in HumanoidModel_Covered mode comes before one
        /// that is, since false sorts before true, and ties go by ascending hp. An uncovered unit
        /// at hp 80 precedes a covered one at hp 10; of two uncovered units at hp 40 and 60, the
        /// one at 40 comes first. Units that are not BaseAIUnit count as uncovered.
        /// </summary>
        class MinigunComparer : IComparer<Unit>
        {
            public int Compare(Unit x, Unit y)
            {
                bool hasCover_x = false;
                bool hasCover_y = false;
                
                if (x is BaseAIUnit)
                {
                    hasCover_x = ((x as BaseAIUnit).model as HumanoidModel).CurrentMode is HumanoidModel_Covered;
                }
                
                if (y is BaseAIUnit)
                {
                    hasCover_y = ((y as BaseAIUnit).model as HumanoidModel).CurrentMode is HumanoidModel_Covered;
                }

                if (hasCover_x != hasCover_y)
                {
                    return hasCover_x.CompareTo(hasCover_y);
                }

                return x.destructible.hp.CompareTo(y.destructible.hp);
            }
        }

        private IEnumerator MinigunShootingCoroutine()
        {
            SupportDroneWeapon_Minigun_Player wep = _me.weapons.Find(w => w is SupportDroneWeapon_Minigun_Player) as SupportDroneWeapon_Minigun_Player;
            
            while (wep != null)
            {
                // No target search happens while no unit is active.
                if (wep.Available && _me.unitsController.GetAllActiveUnits().Count > 0)
                {
                    bool needFindNewTarget = _minigunTarget == null || _minigunTarget.destructible.isDestructed || _minigunTarget.destructible.IsInvulnerable();
                    _minigunTarget = (needFindNewTarget) ? FindMinigunTarget() : _minigunTarget;
                    
                    if (_minigunTarget != null)
                    {
                        // Locks only when the model tracks nothing, leaving a current lock
                        // untouched.
                        if (!_me.model.IsTrackingTarget()) { _me.model.LockTarget(_minigunTarget); }
                        
                        if (isDroneLooksInTargetDirection(wep, _minigunTarget.transform.position))
                        {
                            GameMessenger.Get<MessageSupportDroneWeaponShooting>().Send(wep);

                            // The burst ends early if the target is destroyed between shots;
                            // unlike the enemy drone, the aim point is read again before every
                            // shot, so the burst follows a moving target.
                            for (int i = 0; i < wep.bulletsInBurst; ++i)
                            {
                                if (_minigunTarget == null || _minigunTarget.destructible.isDestructed)
                                {
                                    break;
                                }
                                
                                Vector3 unPos = _minigunTarget.aimPoint;
                                _me.model.StartFiring(() =>
                                {
                                    _me.model.StopFiring();
                                });

                                wep.MakeShotToTarget(unPos);
                                _me.soundModel.ShootMinigun();
                                yield return new WaitForSeconds(wep.shotInterval);
                            }

                            if (_minigunTarget != null)
                            {
                                // Clears the lock after the burst; the next pass locks again
                                // through the IsTrackingTarget check.
                                _me.model.LockTarget(null);
                            }
                        }
                    }
                }

                yield return YieldWaiters.WaitForEndOfFrame;
            }
        }

        private IEnumerator RocketLauncherShootingCoroutine()
        {
            SupportDroneWeapon_RocketLauncher_Player wep = _me.weapons.Find(w => 
                w is SupportDroneWeapon_RocketLauncher_Player) as SupportDroneWeapon_RocketLauncher_Player;
            
            while (wep != null)
            {
                // Same target retention as the minigun, but the target comes from the cluster
                // search, and the rocket fires at once with no aiming delay.
                if (wep.Available && _me.unitsController.GetAllActiveUnits().Count > 0)
                {
                    bool needFindNewTarget = _rocketLauncherTarget == null || _rocketLauncherTarget.destructible.isDestructed ||
                                             _rocketLauncherTarget.destructible.IsInvulnerable();
                    _rocketLauncherTarget = (needFindNewTarget) ? FindRocketLauncherTarget() : _rocketLauncherTarget;
                    
                    if (!_me.model.IsTrackingTarget()) { _me.model.LockTarget(_rocketLauncherTarget); }
                    
                    // Skips shooting if FindRocketLauncherTarget returned null.
                    if (_rocketLauncherTarget != null && isDroneLooksInTargetDirection(wep, _rocketLauncherTarget.transform.position))
                    {
                        GameMessenger.Get<MessageSupportDroneWeaponShooting>().Send(wep);
                        Vector3 unPos = _rocketLauncherTarget.aimPoint;

                        _me.soundModel.ShootRocketLauncher();
                        wep.MakeShotToTarget(unPos);

                        _me.model.StartFiring(() =>
                        {
                            _me.model.StopFiring();
                        }, false);
                        
                        if (_rocketLauncherTarget != null)
                        {
                            // The lock is cleared after each rocket, as for the minigun.
                            _me.model.LockTarget(null);
                        }
                    }
                }

                yield return YieldWaiters.WaitForEndOfFrame;
            }
        }

        private IEnumerator HealgunShootingCoroutine()
        {
            SupportDroneWeapon_Healgun wep = _me.weapons.Find(w => w is SupportDroneWeapon_Healgun) as SupportDroneWeapon_Healgun;
            
            while (wep != null)
            {
                // Same rule as the enemy drone: heal when a full heal fits under maxHP or when hp
                // is under half of it.
                bool shouldBeHealed = _me.owner.destructible.hp + wep.GetHealValue <= _me.owner.destructible.maxHP ||
                                      _me.owner.destructible.hp < _me.owner.destructible.maxHP * 0.5f;
                
                if (wep.Available)
                {
                    if (shouldBeHealed)
                    {
                        GameMessenger.Get<MessageSupportDroneWeaponShooting>().Send(wep);
                        _me.soundModel.ShootHealgun();
                        wep.MakeShotToUnit(_me.owner);
                    }
                }

                yield return YieldWaiters.WaitForEndOfFrame;
            }
        }

        private IEnumerator ShieldgunShootingCoroutine()
        {
            SupportDroneWeapon_Shieldgun wep = _me.weapons.Find(w => w is SupportDroneWeapon_Shieldgun) as SupportDroneWeapon_Shieldgun;
            
            while (wep != null)
            {
                // The owner's destructible is cast to PlayerDestructible to read Shield, which is
                // refilled only once it is at 0 or below.
                if (wep.Available && (_me.owner.destructible as PlayerDestructible).Shield <= 0f)
                {
                    GameMessenger.Get<MessageSupportDroneWeaponShooting>().Send(wep);
                    _me.soundModel.ShootShieldgun();
                    wep.MakeShotToUnit(_me.owner);
                }

                yield return YieldWaiters.WaitForEndOfFrame;
            }
        }

        /// <summary>
        /// The dot product of the unit direction to the target and the drone's forward is the
        /// cosine of the angle between them, and it must reach the weapon's minimum cosine.
        /// </summary>
        private bool isDroneLooksInTargetDirection(ISupportDroneWeapon wep, Vector3 target)
        {
            return Vector3.Dot((target - _me.position).normalized, _me.rotation * Vector3.forward) >= wep.GetMinTargetingAngleCos();
        }
    }
}
