/*
 * Keeps a unit in cover on its node and repeatedly asks the state machine for a war action. The
 * cover pose is fixed at construction. The coroutine enters that covered pose, may do one
 * preparatory action, waits out a random base delay, and then raises ReadyForWarAction at a steady
 * rate. Each ReadyForWarAction carries the time since the coroutine started.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
    /// <summary>
    /// Player is on the level and unit is in defence. Important thing - unit should be visible for player and, thus, it should be on one of predefined nodes.
    /// 
    /// Goal is atomic (process in ~10 seconds): hide and show alive
    /// </summary>
    public class War_HidingLoop : BaseSubstate, IStateImplementation
    {
        private CoveredPoses _selectedPose;
        /// <summary>
        /// When true, the short extra delay and the weapon switch are skipped; the reload and
        /// melee-idle branches can still run.
        /// </summary>
        private bool _firstArrival;
        
        /// <summary>
        /// On a non-cover node the pose is always Crouch. On a cover node the node is cast to
        /// EnemyFiringNode and a random pose is drawn from CoverPosesSupported, so that array needs
        /// at least one entry; the integer Random.Range excludes its upper bound, so 3 poses give
        /// an index of 0 to 2.
        /// </summary>
        public War_HidingLoop(IAIControllable me, bool firstArrival) : base(me)
        {
            _firstArrival = firstArrival;
            if(!me.placingBehaviour.CurrentNode.isCover)
            {
                _selectedPose = CoveredPoses.Crouch;
                return;
            }

            var supportedPoses = (me.placingBehaviour.CurrentNode as EnemyFiringNode).CoverPosesSupported;
            _selectedPose = supportedPoses[Random.Range(0, supportedPoses.Length)];
        }

        /// <summary>
        /// Uses the caller's pose without looking at the node.
        /// </summary>
        public War_HidingLoop(IAIControllable me, CoveredPoses requestedPose, bool firstArrival) : base(me)
        {
            _selectedPose = requestedPose;
            _firstArrival = firstArrival;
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
            IHumanoidCoveredModel coveredModel = null;
            var readyEvt = new ReadyForWarAction();
            var startTimeStamp = Time.time;
            // The callback fills coveredModel when the pose is ready; the loop below polls it each
            // frame.
            me.model.ToCovered(_selectedPose, readyModel => coveredModel = readyModel);
            // The base delay is drawn here and measured from startTimeStamp, so time spent
            // entering cover counts toward it.
            var waitingTime = Random.Range(me.settings.covered_state_min_delay_before_action_attempts, me.settings.covered_state_max_delay_before_action_attempts);
            while(coveredModel == null)
            {
                yield return null;
            }
            //lets wait for a while before do something
            if (_firstArrival == false)
            {
                // The extra delay is up to 30% of the base delay; for example, a 6 s base allows 0
                // to 1.8 s.
                yield return new WaitForSeconds(Random.Range(0, waitingTime * 0.3f));
            }
            // At most one of the three branches runs. A weapon switch takes priority over a
            // reload, and a melee idle happens only when the other two do not apply.
            if (_firstArrival == false && me.isSchizophreniaAvailable)
            {
                bool sczSwitched = false;
                // The first delegate does the switch during the animation; the second reports the
                // end and releases the wait loop.
                coveredModel.DoSwitchWeapon(() => me.TrySwitchingSchizophrenia(), () => sczSwitched = true);
                while (!sczSwitched)
                {
                    yield return null;
                }
            }
            else if(me.weapon.ammo <= 0)
            {
                bool reloaded = false;
                if (!reloaded)
                {
                    coveredModel.DoReload(() =>
                    {
                        me.weapon.FinishReloading();
                        reloaded = true;
                    });
                }
                while (!reloaded)
                {
                    yield return null;
                }
            }
            else if (me.settings.weapon_grip == AIHumanoidWeaponGrip.Melee)
            {
                bool idlePlayed = false;
                coveredModel.DoIdleAnim(() => idlePlayed = true);
                while(!idlePlayed)
                {
                    yield return null;
                }
            }

            // Tops up to the base delay in 0.3 s steps. For example, with a 6 s base and 2.5 s
            // already spent, twelve waits run and the loop ends at about 6.1 s.
            while((Time.time - startTimeStamp) < waitingTime)
            {
                yield return new WaitForSeconds(0.3f);
            }
            while (true)
            {
                // One event object is reused, and inactivityTime keeps growing from activation
                // with each repeat.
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
