/*
 * Runs a unit's stay on a peace node. Activate looks up a PeaceNodeProcessing component on the
 * current node. If that component is set to DoNothing, Activate raises PeaceNodeProcessed at once.
 * Otherwise it puts the model into a standing idle, and once the idle model is ready it starts a
 * coroutine on the shared runner. Each pass of the coroutine waits a random pause, may play a
 * random idle animation if a ticket is free, may change pose, pads the stay to a random total and
 * then raises PeaceNodeProcessed. Deactivate stops every coroutine on the runner, not only this
 * one.
 */
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;
using UnityEngine;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
    /// <summary>
    /// Holds state in stand-by mode - unit will be playing idling animations after activation. When complete fires singal that travel to next node is required.
    /// </summary>
    public class Peace_ProcessNode : BaseSubstate, IStateImplementation
    {
        /// <summary>
        /// Null until Activate finds the component, and null again if the current node has none.
        /// </summary>
        private PeaceNodeProcessing _processingInstructions;

        public Peace_ProcessNode(IAIControllable me) : base(me)
        {
        }

        public void Activate()
        {
            // Cleared first so a component from a node visited earlier is never reused when the
            // current node is null or has no component.
            _processingInstructions = null;
            if (me.placingBehaviour.CurrentNode != null)
            {
                _processingInstructions = me.placingBehaviour.CurrentNode.GetComponent<PeaceNodeProcessing>();
            }

            // DoNothing skips the idle pose and the coroutine, so the next-node signal comes in
            // the same call.
            if(_processingInstructions != null && _processingInstructions.DoNothing)
            {
                me.messaging.TriggerEvent(PeaceNodeProcessed.Instance);
                return;
            }
            // The coroutine is started only from the ToIdle callback, once the standing idle model
            // exists, and it receives that model.
            me.model.ToIdle(IdlePoses.Standing, idleModel => me.runner.StartCoroutine(ProcessingCoroutine(idleModel)));
        }

        public void Deactivate()
        {
            _processingInstructions = null;
            // StopAllCoroutines ends every coroutine on the runner, which covers the one started
            // in Activate.
            me.runner.StopAllCoroutines();
        }

        private System.Collections.IEnumerator ProcessingCoroutine(IHumanoidIdleModel idleModel)
        {
            // The loop does not stop after raising the event; if the state is left active, another
            // cycle starts.
            while (true)
            {
                var startTimeStamp = Time.time;
                var actionFinished = false;
                // This is a float Random.Range, so any value between the two settings can come
                // out.
                var waitPeriod = Random.Range(me.settings.peace_min_pause_before_action, me.settings.peace_max_pause_before_action);
                yield return new WaitForSeconds(waitPeriod);
                //check for idle actions
                ITicket ticket = null;
                // Compares a uniform draw with the probability setting; for example, 0.25 plays an
                // animation on about a quarter of the cycles.
                if (Random.Range(0f, 1f) < me.settings.peace_default_random_animation_probability)
                {
                    ticket = me.ticketSystem.randomIdleAnimationTickets.GetTicket();
                    if (ticket != null)
                    {
                        // The ticket number selects the idle action, and the callback sets the
                        // flag that the loop below polls each frame. The ticket is handed back as
                        // soon as the action has been started.
                        idleModel.DoAction(new SimpleIdleActionDesc(ticket.number), () => actionFinished = true);
                        ticket.Return();
                        while (!actionFinished)
                        {
                            yield return null;
                        }
                    }
                }

                IdlePoses pose = IdlePoses.Standing;
                // A pose change is tried only when no animation ticket was obtained. The integer
                // Random.Range(0, 3) yields 0, 1 or 2, which is cast to IdlePoses.
                if (ticket == null && Random.Range(0f, 1f) < me.settings.peace_default_switch_pose_probability)
                {
                    pose = (IdlePoses)Random.Range(0, 3);
                }
                me.model.ToIdle(pose, null);

                // Time already spent on the pause and the animation counts toward the stay. For
                // example, a 10 s draw after 6 s spent leaves a 4 s wait; if the time spent is
                // more than the draw, there is no extra wait.
                var timePassed = Time.time - startTimeStamp;
                waitPeriod = Random.Range(me.settings.peace_min_time_on_node, me.settings.peace_max_time_on_node) - timePassed;
                if (waitPeriod > Mathf.Epsilon)
                {
                    yield return new WaitForSeconds(waitPeriod);
                }
                me.messaging.TriggerEvent(PeaceNodeProcessed.Instance);
                // A one-frame yield after the event gives its handlers a chance to deactivate this
                // state before the loop begins again.
                yield return null;
            }
        }
    }
}
