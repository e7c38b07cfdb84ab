/*
 * Runs several machines side by side as a single child: Enter and Dispatch go to each in array
 * order, and Exit runs in reverse. Neither class accepts an entry point. The typed subclass holds
 * no machines and reports its state through GetStateImpl; the untyped class reports itself.
 */
namespace Zenmetor.ObjectFsm
{
    public abstract class MultiState<TState> : MultiState, IFsmControl<TState>
    {
        /// <summary>
        /// With an empty array, Enter, Exit and Dispatch do nothing.
        /// </summary>
        protected MultiState() : base(new IFsmControl[0])
        {
        }

        TState IFsmControl<TState>.GetState()
        {
            return GetStateImpl();
        }

        public override object GetState()
        {
            // Routes the object-typed call through the typed one, so a parent Fsm reports the
            // TState value.
            return ((IFsmControl<TState>)this).GetState();
        }

        protected abstract TState GetStateImpl();
    }

    public class MultiState : IFsmControl
    {
        private readonly IFsmControl[] _fsms;


        public MultiState(params IFsmControl[] fsms)
        {
            _fsms = fsms;
        }

        public void Enter(IEntryPoint entryPoint)
        {
            if (entryPoint == null)
            {
                for (var i = 0; i < _fsms.Length; ++i)
                    _fsms[i].Enter(null);
            }
            else
            {
                throw new MultiStateCantHaveEntryPointsException();
            }
        }

        public void Exit()
        {
            // Example: members A, B, C are entered as A, B, C and exited as C, B, A.
            for (var i = _fsms.Length - 1; i >= 0; --i)
                _fsms[i].Exit();
        }

        public void Dispatch<TEvt>(TEvt evt)
        {
            for (var i = 0; i < _fsms.Length; ++i)
                _fsms[i].Dispatch(evt);
        }

        public virtual object GetState()
        {
            return this;
        }
    }
}
