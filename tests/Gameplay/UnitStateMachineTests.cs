/*
 * Runs GenericStateMachine with State implementations that log "+name" on Activate, "-name" on
 * Deactivate and one line for each event they hear, so a single expected log checks the order of
 * every step. Init takes the start handle and the transitions; Start activates the start state,
 * and Stop deactivates the current one.
 */
using System.Collections.Generic;
using Xunit;
using Zenmetor.ContractKiller3.StateMachine;

namespace Tests.Gameplay
{
    // The machine under the drones', sentry guns' and units' AI: handles hold implementations,
    // transitions are keyed by the event's type.
    public class UnitStateMachineTests
    {
        /// <summary>
        /// Alerted and Killed are triggered through their Instance from BaseEvent, while Noise is a
        /// plain class passed as an object.
        /// </summary>
        class Alerted : BaseEvent<Alerted> { }
        class Killed : BaseEvent<Killed> { }
        class Noise { }

        class State : IStateImplementation
        {
            readonly string _name;
            readonly List<string> _log;
            public State(string name, List<string> log) { _name = name; _log = log; }
            public void Activate() { _log.Add("+" + _name); }
            public void Deactivate() { _log.Add("-" + _name); }
            public void OnEvent(object triggeredEvent) { _log.Add(_name + " heard " + triggeredEvent.GetType().Name); }
        }

        [Fact]
        public void EventsFollowTransitionsFromTheCurrentStateOrReachItsImplementation()
        {
            var log = new List<string>();
            var machine = new GenericStateMachine();
            var sleep = machine.CreateHandle(new State("sleep", log));
            var active = machine.CreateHandle(new State("active", log));
            var death = machine.CreateHandle(new State("death", log));
            bool keepShooting = true;
            // The Killed transition picks its target with a function, and a null result leaves the
            // machine where it is.
            machine.Init(sleep, new ITransition[]
            {
                new Transition<Alerted>(sleep, active),
                new Transition<Killed>(active, (Killed e) => keepShooting ? null : death),
            });

            machine.Start();
            machine.TriggerEvent(Killed.Instance);          // no transition from sleep: the state hears it
            machine.TriggerEvent(Alerted.Instance);
            machine.TriggerEvent(Killed.Instance);          // the handler picks no state: stay
            keepShooting = false;
            // With keepShooting false the function returns death, giving "-active" and "+death";
            // the earlier Killed that returned null was taken by the transition, so active never
            // logged hearing it.
            machine.TriggerEvent(Killed.Instance);
            // Noise has no transition from death, so death hears it, and Stop then logs "-death".
            machine.TriggerEvent(new Noise());
            machine.Stop();

            Assert.Equal(new[] { "+sleep", "sleep heard Killed", "-sleep", "+active", "-active", "+death", "death heard Noise", "-death" }, log);
        }

        [Fact]
        public void ANewImplementationOnTheCurrentHandleReplacesTheActiveOne()
        {
            var log = new List<string>();
            var machine = new GenericStateMachine();
            var shooting = machine.CreateHandle(new State("burst", log));
            machine.Init(shooting, new ITransition[]
            {
                new Transition<Alerted>(shooting, (Alerted e) => shooting.SetImplementation(new State("sniper", log))),
            });

            machine.Start();
            machine.TriggerEvent(Alerted.Instance);

            // Setting a new implementation on the current handle deactivates burst and activates
            // sniper, and no state hears the Alerted that caused it.
            Assert.Equal(new[] { "+burst", "-burst", "+sniper" }, log);
        }
    }
}
