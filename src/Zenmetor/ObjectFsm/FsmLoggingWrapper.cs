/*
 * Wraps another IFsmControl and forwards every call to it, writing an Info line through
 * LoggerSingleton<TLogger>.Instance for Enter, Exit and Dispatch. GetState is passed through
 * without logging.
 */
namespace Zenmetor.ObjectFsm
{
    /// <summary>
    /// Runs a machine and writes to TLogger's log each event it is given and each state it comes
    /// to.
    /// </summary>
    public class FsmLoggingWrapper<TLogger, TState> : IFsmControl<TState>
        where TLogger : LoggerSingleton<TLogger>, new()
    {
        private readonly IFsmControl<TState> _fsm;

        public FsmLoggingWrapper(IFsmControl<TState> fsm)
        {
            _fsm = fsm;
        }

        public void Enter(IEntryPoint entryPoint)
        {
            _fsm.Enter(entryPoint);
            // The log is written after Enter, so it names the state that was entered.
            LoggerSingleton<TLogger>.Instance.Info("enter -> {0}", _fsm.GetState());
        }

        public void Exit()
        {
            // The log is written before Exit, while the state being left can still be read.
            LoggerSingleton<TLogger>.Instance.Info("exit from {0}", _fsm.GetState());
            _fsm.Exit();
        }

        public void Dispatch<TEvt>(TEvt evt)
        {
            // The state before the dispatch is captured so the log can show the transition, for
            // example "Tap: Idle -> Running". The name is the static type argument TEvt, not the
            // runtime type of evt.
            var before = _fsm.GetState();
            _fsm.Dispatch(evt);
            LoggerSingleton<TLogger>.Instance.Info("{0}: {1} -> {2}", typeof(TEvt).Name, before, _fsm.GetState());
        }

        public TState GetState()
        {
            return _fsm.GetState();
        }

        /// <summary>
        /// The non-generic interface member returns the same state as an object.
        /// </summary>
        object IFsmControl.GetState()
        {
            return _fsm.GetState();
        }
    }
}
