/*
 * Runs an enemy-owned support drone that uses all of its weapons at once while active. Activate
 * starts four independent coroutines on the runner, one per weapon type; each looks up its weapon
 * in the drone's list, and a failed lookup ends that coroutine at once. Minigun and rocket aim at
 * the protagonist and fire only when the drone faces the target closely enough, while the heal and
 * shield guns act on the owner. Deactivate stops the coroutines on the runner and clears aiming
 * and the target lock.
 */
using Zenmetor.Actor;
using UnityEngine;
using System.Collections;

namespace Zenmetor.ContractKiller3.SupportDrone
{
    public class ActiveState_Enemy : SupportDroneState
    {
        private bool _firingRocket;

        public ActiveState_Enemy(ISupportDroneControllable me) : base(me) { }
        
        public override void Activate()
        {
            _me.runner.StartCoroutine(MinigunShootingCoroutine());
            _me.runner.StartCoroutine(RocketLauncherShootingCoroutine());
            _me.runner.StartCoroutine(HealgunShootingCoroutine());
            _me.runner.StartCoroutine(ShieldgunShootingCoroutine());
        }

        public override void Deactivate()
        {
            // Sent unconditionally, which covers a deactivation that interrupts the rocket's aim
            // wait before its own finished message runs.
            GameMessenger.Get<MessageRocketeerAimingFinished>().Send(this, false);
            _me.runner.StopAllCoroutines();
            _me.model.LockTarget(null);
        }

        private IEnumerator MinigunShootingCoroutine()
        {
            SupportDroneWeapon_Minigun_Enemy wep = _me.weapons.Find(w => w is SupportDroneWeapon_Minigun_Enemy) as SupportDroneWeapon_Minigun_Enemy;
            
            while (wep != null)
            {
                if (wep.Available)
                {
                    Unit un = FindMinigunTarget();
                    
                    if (un != null)
                    {
                        // Locks only when the model is tracking nothing, so an existing lock is
                        // left in place.
                        if (!_me.model.IsTrackingTarget()) { _me.model.LockTarget(un); }
                        
                        if (isDroneLooksInTargetDirection(wep, un.transform.position))
                        {
                            // The aim point is read once per burst, so every bullet in the burst
                            // goes to where the target was when the burst began.
                            Vector3 unPos = un.aimPoint;

                            // The counter advances only after each shot's wait; each shot starts
                            // the firing animation, whose callback stops it.
                            for (int i = 0; i < wep.bulletsInBurst;)
                            {
                                _me.model.StartFiring(() =>
                                {
                                    _me.model.StopFiring();
                                });

                                wep.MakeShotToTarget(unPos);
                                _me.soundModel.ShootMinigun();
                                yield return new WaitForSeconds(wep.shotInterval);

                                i++;
                            }
                        }
                    }
                }

                yield return YieldWaiters.WaitForEndOfFrame;
            }
        }

        private Unit FindMinigunTarget()
        {
            return GameplayController.PlayerController.Protagonist;
        }

        private IEnumerator RocketLauncherShootingCoroutine()
        {
            SupportDroneWeapon_RocketLauncher_Enemy wep = _me.weapons.Find(w => 
                w is SupportDroneWeapon_RocketLauncher_Enemy) as SupportDroneWeapon_RocketLauncher_Enemy;
            
            while (wep != null)
            {
                if (wep.Available)
                {
                    Unit un = FindRocketLauncherTarget();
                    
                    if (!_me.model.IsTrackingTarget()) { _me.model.LockTarget(un); }
                    
                    if (isDroneLooksInTargetDirection(wep, un.transform.position))
                    {
                        // Announces the shot with the target's current position, waits
                        // AimDuration, then fires at the target's aim point read after the wait.
                        GameMessenger.Get<MessageRocketeerAimingStarted>().Send(this, un.transform.position, false);

                        yield return new WaitForSeconds(wep.AimDuration);

                        GameMessenger.Get<MessageRocketeerAimingFinished>().Send(this, false);

                        Vector3 unPos = un.aimPoint;

                        _me.soundModel.ShootRocketLauncher();
                        wep.MakeShotToTarget(unPos);

                        _me.model.StartFiring(() =>
                        {
                            _me.model.StopFiring();
                        }, false);
                    }
                }

                yield return YieldWaiters.WaitForEndOfFrame;
            }
        }

        private Unit FindRocketLauncherTarget()
        {
            return GameplayController.PlayerController.Protagonist;
        }

        private IEnumerator HealgunShootingCoroutine()
        {
            SupportDroneWeapon_Healgun wep = _me.weapons.Find(w => w is SupportDroneWeapon_Healgun) as SupportDroneWeapon_Healgun;
            
            while (wep != null)
            {
                // Heals when a full heal fits under maxHP, or whenever hp is below half. With
                // maxHP 100 and a heal of 30, hp 70 heals (100 is not above 100), hp 75 does not
                // (105 exceeds 100 and 75 is not under 50), and hp 40 heals by the half rule.
                bool shouldBeHealed = _me.owner.destructible.hp + wep.GetHealValue <= _me.owner.destructible.maxHP ||
                                      _me.owner.destructible.hp < _me.owner.destructible.maxHP * 0.5f;
                
                if (wep.Available)
                {
                    if (shouldBeHealed)
                    {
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
                // The owner's shield is recharged only once it is fully used up.
                if (wep.Available && _me.owner.destructible.Shield <= 0f)
                {
                    _me.soundModel.ShootShieldgun();
                    wep.MakeShotToUnit(_me.owner);
                }

                yield return YieldWaiters.WaitForEndOfFrame;
            }
        }

        /// <summary>
        /// Compares the cosine of the angle between the drone's forward and the target direction
        /// with the weapon's minimum; a threshold of 0.9 accepts targets within roughly 26 degrees
        /// of forward.
        /// </summary>
        private bool isDroneLooksInTargetDirection(ISupportDroneWeapon wep, Vector3 target)
        {
            return Vector3.Dot((target - _me.position).normalized, _me.rotation * Vector3.forward) >= wep.GetMinTargetingAngleCos();
        }
    }
}
