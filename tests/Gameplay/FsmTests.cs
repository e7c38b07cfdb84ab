/*
 * Builds the kind of state machines the sync PvP match uses and checks several things: transits
 * into a child machine, the order of exit, enter and a queued event, reactions set for the whole
 * machine, and that a running machine refuses to be set up or entered again.
 */
using System.Collections.Generic;
using Xunit;
using Zenmetor.ObjectFsm;

namespace Tests.Gameplay
{
    public class FsmTests
    {
        enum State { Idle, Loading, LoadingConnected, LoadingDisconnected, Playing }

        class EventStart { }
        class EventLoaded { }
        class EventInterrupt { }

        // The sync PvP match builds its machine this way: a queued outer machine with a child machine
        // entered through one of its entry points.
        [Fact]
        public void ReactionsTransitThroughChildMachinesAndQueuedEventsWaitTheirTurn()
        {
            var log = new List<string>();
            // Only the outer machine gets an ActionQueue, so the EventLoaded dispatched inside the
            // EventStart handler waits until that handler has finished.
            var fsm = new Fsm<State>(new ActionQueue());
            var loading = new Fsm<State>();
            var disconnected = loading.HasEntryPoint(State.LoadingDisconnected);
            loading.HasEntryPoint(State.LoadingConnected);

            fsm.StartsIn(State.Idle);
            fsm.In(State.Idle)
                .OnExit(() => log.Add("exit idle"))
                .On<EventStart>(tc =>
                {
                    // Transit runs idle's exit and the child machine's enter at once, before the
                    // handler's own log line; the queued EventLoaded then moves the machine to
                    // Playing.
                    tc.Transit(loading, disconnected);
                    fsm.Dispatch(new EventLoaded());
                    log.Add("start handled");
                });
            fsm.In(loading)
                .OnEnter(() => log.Add("enter loading"))
                .On<EventLoaded>(tc => tc.Transit(State.Playing));
            // A reaction set on the machine itself rather than in a state is taken from any state,
            // here from Playing.
            fsm.On<EventInterrupt>(tc => tc.Transit(State.Idle));

            fsm.Enter();
            fsm.Dispatch(new EventStart());

            Assert.Equal(State.Playing, fsm.GetState());
            Assert.Equal(new[] { "exit idle", "enter loading", "start handled" }, log);

            fsm.Dispatch(new EventInterrupt());
            Assert.Equal(State.Idle, fsm.GetState());
        }

        [Fact]
        public void ConfiguringARunningMachineOrEnteringTwiceThrows()
        {
            var fsm = new Fsm<State>();
            fsm.StartsIn(State.Idle);
            fsm.Enter();

            Assert.Throws<FsmAlreadyRunningException>(() => fsm.In(State.Loading));
            Assert.Throws<AlreadyEnteredException>(() => fsm.Enter());
        }
    }
}
