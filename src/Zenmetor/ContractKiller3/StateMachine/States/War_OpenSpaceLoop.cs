/*
 * Holds a unit in a shooting pose out of cover and repeatedly asks for a war action. The coroutine
 * enters the given pose aimed through protagonistTargeter and turns the body root toward
 * protagonistLookAtTargeter. It reloads if the magazine is empty and waits a random delay taken
 * from the covered-state settings. It then raises ReadyForWarAction at the repeat rate, with the
 * time since the coroutine started.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
    /// <summary>
    /// Player is on the level and unit is out of cover. Means that unit is moving around to do some cool stuff.
    /// </summary>
    public class War_OpenSpaceLoop : BaseSubstate, IStateImplementation
    {
        /// <summary>
        /// The constructor always replaces this initial value with its argument.
        /// </summary>
        private ShootingPoses _requestedPose = ShootingPoses.OpenSpaceStanding;

        public War_OpenSpaceLoop(IAIControllable me, ShootingPoses requestedPose) : base(me)
        {
            _requestedPose = requestedPose;
        }

        public void Activate()
        {
            me.runner.StartCoroutine(ProcessingCoroutine());
        }

        public void Deactivate()
        {
            me.runner.StopAllCoroutines();
        }

        private System.Collections.IEnumerator ProcessingCoroutine()
        {
            IHumanoidShootingModel shootingModel = null;
            var readyEvt = new ReadyForWarAction();
            var startTimeStamp = Time.time;
            me.model.ToShooting(_requestedPose, me.protagonistTargeter, readyModel => shootingModel = readyModel);
            while (shootingModel == null)
            {
                yield return null;
            }
            // Set only after the model exists, since the targeter is a property of the shooting
            // model.
            shootingModel.rootRotationTargeter = me.protagonistLookAtTargeter;

            // Starting as true when ammo remains means DoReload runs only on an empty weapon, with
            // reload_time as its duration.
            bool reloaded = me.weapon.ammo > 0;
            if (!reloaded)
            {
                shootingModel.DoReload(me.settings.reload_time, () =>
                {
                    me.weapon.FinishReloading();
                    reloaded = true;
                });
            }
            while (!reloaded)
            {
                yield return null;
            }

            //lets wait for a while before do something
            var waitingTime = Random.Range(me.settings.covered_state_min_delay_before_action_attempts, me.settings.covered_state_max_delay_before_action_attempts);
            // This delay starts after entry and any reload, so the first request comes at pose
            // time plus reload time plus this draw.
            yield return new WaitForSeconds(waitingTime);

            while (true)
            {
                readyEvt.inactivityTime = Time.time - startTimeStamp;
                me.messaging.TriggerEvent(readyEvt);

                // One frame passes before the repeat wait, then every later request comes at
                // repeat_rate_for_action_attempts.
                yield return null;
                waitingTime = me.settings.repeat_rate_for_action_attempts;
                yield return new WaitForSeconds(waitingTime);
            }
        }
    }
}
