/*
 * Runs one shooting session. After entering a shooting pose and waiting an aiming time, it builds
 * a program in _shootingProgram and plays it through StartFiring callbacks. An entry of 0 is a
 * shot that deals damage, -1 is a shot with no damage, and a positive value is a pause in seconds.
 * Each hit sets _hitTimer to one second, and a second coroutine counts it down; while it runs,
 * shots are held back and the rest of the current burst is skipped in idle. At the end
 * ShootingSequenceFinished is raised, and Deactivate stops both coroutines and returns the ticket
 * once.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
    public class War_ShootingSequence : BaseSubstate, IStateImplementation
    {
        /// <summary>
        /// Reused across activations and cleared before each build; 15 is only the starting
        /// capacity.
        /// </summary>
        private List<float> _shootingProgram;
        private ITicket _ticket;
        private ShootingPoses _requestedPose = ShootingPoses.OpenSpaceStanding;
        private float _hitTimer;

        public War_ShootingSequence(IAIControllable me, ITicket ticket, ShootingPoses requestedPose) : base(me)
        {
            _ticket = ticket;
            _requestedPose = requestedPose;
            _shootingProgram = new List<float>(15);
        }

        public override void OnEvent(object triggeredEvent)
        {
            base.OnEvent(triggeredEvent);
            if(triggeredEvent is DamageReceived)
            {
                // Each hit restarts the timer at one second rather than adding to it.
                _hitTimer = 1f;
            }
        }

        public void Activate()
        {
            me.runner.StartCoroutine(ProcessingCoroutine());
            me.runner.StartCoroutine(HitTimerCoroutine());
            _hitTimer = 0;
        }

        public void Deactivate()
        {
            me.runner.StopAllCoroutines();

            if (_ticket != null)
            {
                _ticket.Return();
                _ticket = null;
            }
        }

        private System.Collections.IEnumerator HitTimerCoroutine()
        {
            while(true)
            {
                if(_hitTimer > Mathf.Epsilon)
                {
                    // Counts down by frame time and is clamped at 0, so one second lasts about 60
                    // frames at 60 fps.
                    _hitTimer = Mathf.Max(_hitTimer - Time.deltaTime, 0);
                }

                yield return null;
            }
        }

        private System.Collections.IEnumerator ProcessingCoroutine()
        {
            IHumanoidShootingModel shootingModel = null;
            me.model.ToShooting(_requestedPose, me.protagonistTargeter, readyModel => shootingModel = readyModel);
            while (shootingModel == null)
            {
                yield return null;
            }

            // The body root turns toward the player only when the current node is not a cover
            // node.
            if(me.placingBehaviour.CurrentNode != null && me.placingBehaviour.CurrentNode.isCover == false)
                shootingModel.rootRotationTargeter = me.protagonistLookAtTargeter;

            var overallTimeLeft = Random.Range(me.settings.shooting_session_min_overall_time, me.settings.shooting_session_max_overall_time);
            var initialAimingTime = Random.Range(me.settings.shooting_session_min_aiming_time, me.settings.shooting_session_max_aiming_time);
            yield return new WaitForSeconds(initialAimingTime);
            // The aiming time comes out of the session budget; for example, 8 s overall and 2 s
            // aiming leave 6 s for the program.
            overallTimeLeft -= initialAimingTime;

            _shootingProgram.Clear();
            var timeLeft = overallTimeLeft;
            var burstTimeLeft = Random.Range(me.settings.shooting_session_min_burst_time, me.settings.shooting_session_max_burst_time);
            int hitsCount = 0;
            // fst picks which shot of a burst deals damage: 0, 1 or 2 means the first, second or
            // third shot. It counts down past 0, so every later shot is -1, and a burst shorter
            // than fst+1 shots has no damaging shot.
            int fst = Random.Range(0, 3);
            // Each shot costs one shotInterval and the last entry may overrun the budget. For
            // example, with a 0.2 s interval, a 0.5 s burst and fst 1, the burst time goes 0.5,
            // 0.3, 0.1, -0.1, giving entries -1, 0, -1 before a pause.
            while(timeLeft > Mathf.Epsilon)
            {                
                if(burstTimeLeft > Mathf.Epsilon)
                {
                    if(fst == 0)
                    {
                        _shootingProgram.Add(0);
                        hitsCount++;
                    }
                    else
                    {
                        _shootingProgram.Add(-1f);
                    }
                    fst--;
                    timeLeft -= me.weapon.shotInterval;
                    burstTimeLeft -= me.weapon.shotInterval;
                }
                else
                {
                    float pauseDuration = Random.Range(me.settings.shooting_session_min_pause_time, me.settings.shooting_session_max_pause_time);
                    // A pause is never shorter than 0.1 s, and being positive it always marks the
                    // end of a burst in the player below.
                    if(pauseDuration < 0.1f)
                        pauseDuration = 0.1f;
                    _shootingProgram.Add(pauseDuration);
                    timeLeft -= pauseDuration;
                    burstTimeLeft = Random.Range(me.settings.shooting_session_min_burst_time, me.settings.shooting_session_max_burst_time);
                    fst = Random.Range(0, 3);
                }
            }

            //Burst, idle, burst, ...

            //execute
            var cmd_index = 0;
            var cmd = _shootingProgram.Count > 0 ? _shootingProgram[cmd_index] : 0f;
            // The one damage unit is split evenly over the damaging shots; for example, 4 hits
            // deal 0.25 each. With no hits the value is 0.
            var damagePortion = hitsCount <= 0 ? 0 : 1f / hitsCount;
            while (cmd_index < _shootingProgram.Count)
            {
                // StartFiring is called once per burst; the callback runs for each shot, fires,
                // and advances through the program.
                shootingModel.StartFiring(me.weapon.shotInterval,
                    () =>
                    {
                        // While the hit timer runs, no shot is fired and the index does not move.
                        if(_hitTimer < Mathf.Epsilon)
                        {
                            // Only a 0 entry carries damagePortion; a -1 entry fires with 0
                            // damage.
                            var old = Mathf.Approximately(cmd, 0);
                            me.weapon.MakeShotToTarget(me.protagonistTargeter(), old ? damagePortion : 0f);
                            cmd_index++;
                            if (cmd_index < _shootingProgram.Count)
                                cmd = _shootingProgram[cmd_index];
                        }
                    }
                );

                //sit down
                var wasHitted = false;
                // Waits while the entry is a shot. After a hit, wasHitted stays true, so the rest
                // of the burst is skipped one entry per frame in idle even once the timer has run
                // out.
                while (cmd <= Mathf.Epsilon && cmd_index < _shootingProgram.Count)
                {
                    if(_hitTimer > Mathf.Epsilon || wasHitted)
                    {
                        shootingModel.StartIdle();
                        wasHitted = true;
                        cmd_index++;
                        if (cmd_index < _shootingProgram.Count)
                            cmd = _shootingProgram[cmd_index];
                    }
                    yield return null;
                }
                // Stops firing when a pause entry or the end of the program is reached.
                shootingModel.StartIdle();
                if(cmd_index < _shootingProgram.Count)
                {
                    // Waits out the pause entry, then moves to the first shot of the next burst.
                    yield return new WaitForSeconds(cmd);
                    cmd_index++;
                    if (cmd_index < _shootingProgram.Count)
                        cmd = _shootingProgram[cmd_index];
                }
            }

            shootingModel.StartIdle();
            me.messaging.TriggerEvent(ShootingSequenceFinished.Instance);
        }

        public override string DebugInfo
        {
            get
            {
                // The " (*)" suffix marks that this state still holds a ticket.
                return _ticket == null ? base.DebugInfo : base.DebugInfo + " (*)";
            }
        }
    }
}
