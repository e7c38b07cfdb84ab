/*
 * Performs one sniper shot through sniperAiming and the rifle's laser sight. Activate takes a
 * random shooting pose that tracks sniperAiming.TargetPosition and starts aiming at the
 * protagonist. When the pose is ready the laser is switched on and follows the aim target. When
 * aiming ends, the laser plays a flash, its ray is switched off, and SniperReadyToShoot is raised.
 * At the peak of the flash the shot is made at full damage, aiming and laser are shut down, and
 * ShootingSequenceFinished follows 0.5 s later. Taking damage tears down the laser and aiming
 * instead and finishes after one second.
 */
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;
using UnityEngine;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
    public class War_SniperShootingSequence : BaseSubstate, IStateImplementation
    {
        private AISniperRifleWeapon _weapon;
        private ITicket _ticket;

        public War_SniperShootingSequence(IAIControllable me, ITicket ticket) : base(me)
        {
            // Throws unless the weapon is an AISniperRifleWeapon; a null weapon is reported as
            // "<null>".
            if (!(me.weapon is AISniperRifleWeapon))
                throw new System.ArgumentException(string.Format("Weapon must be a {0} but it is a {1}.", typeof(AISniperRifleWeapon).Name, me.weapon == null ? "<null>" : me.weapon.GetType().Name));
            _weapon = me.weapon as AISniperRifleWeapon;
            _ticket = ticket;
        }

        public override void OnEvent(object triggeredEvent)
        {
            base.OnEvent(triggeredEvent);
            if (triggeredEvent is DamageReceived)
            {
                // The teardown on a hit is the same as after a shot, but the finish comes after
                // one second.
                _weapon.LaserSight.TargeterOverride = null;
                me.sniperAiming.StopAiming();
                _weapon.LaserSight.Switch(false);
                me.runner.StartCoroutine(CoroutineUtils.WaitFor(1f, WeAreDoneHere));
            }
        }

        public void Activate()
        {
            me.model.ToShooting(SelectRandomShootingPose(), () => me.sniperAiming.TargetPosition, OnTookShootingPose);
            // 0.2 s is added to the random aiming time; settings of 1 to 2 s give 1.2 to 2.2 s.
            var realAimingTime = 0.2f + Random.Range(me.settings.shooting_session_min_aiming_time, me.settings.shooting_session_max_aiming_time);
            me.sniperAiming.StartAiming(me.protagonistTargeter, realAimingTime, OnAimingComplete);
        }

        private void OnTookShootingPose(IHumanoidShootingModel obj)
        {
            // The laser follows the moving aim point only from the moment the pose is ready.
            _weapon.LaserSight.TargeterOverride = () => me.sniperAiming.TargetPosition;
            _weapon.LaserSight.Switch(true);
        }

        private void OnAimingComplete()
        {
            // The flash lasts a random time between the sniper flash settings, and the shot
            // happens in its callback.
            _weapon.LaserSight.PlayBoost(Random.Range(me.settings.sniper_min_flash_time, me.settings.sniper_max_flash_time), OnFlashAtMax);
            _weapon.LaserSight.SwitchRay(false);
            me.messaging.TriggerEvent(SniperReadyToShoot.Instance);
        }

        private void OnFlashAtMax()
        {
            // Fires at the protagonist's current position, not at the aim point.
            _weapon.MakeShotToTarget(me.protagonistTargeter(), 1f);
            me.sniperAiming.StopAiming();
            _weapon.LaserSight.Switch(false);
            _weapon.LaserSight.TargeterOverride = null;
            me.runner.StartCoroutine(CoroutineUtils.WaitFor(0.5f, WeAreDoneHere));
        }

        private void WeAreDoneHere()
        {
            me.messaging.TriggerEvent(ShootingSequenceFinished.Instance);
        }

        public void Deactivate()
        {
            // Repeats the laser and aiming shutdown so that leaving mid-sequence does not keep the
            // laser on; the ticket is returned once.
            me.runner.StopAllCoroutines();
            _weapon.LaserSight.TargeterOverride = null;
            me.sniperAiming.StopAiming();
            _weapon.LaserSight.Switch(false);
            if (_ticket != null)
            {
                _ticket.Return();
                _ticket = null;
            }
        }

        private ShootingPoses SelectRandomShootingPose()
        {
            // Assumes the current node is an EnemyFiringNode with at least one supported shooting
            // pose.
            var supportedPoses = (me.placingBehaviour.CurrentNode as EnemyFiringNode).ShootingPosesSupported;
            var selectedPose = supportedPoses[Random.Range(0, supportedPoses.Length)];
            return selectedPose;
        }
    }
}
