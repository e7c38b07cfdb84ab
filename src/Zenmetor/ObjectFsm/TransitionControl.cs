/*
 * Lets reaction delegates move a state machine to a state, or into a child machine at an entry
 * point.
 */
namespace Zenmetor.ObjectFsm {
    public interface ITransitionControl<TState> {
        void TransitToState(TState state);
        void TransitToFsm(IFsmControl<TState> child, IEntryPoint entryPoint);
    }

    public delegate void TransitionReaction(ITransitionControl transitionControl);

    public delegate void TransitionReaction<TS>(ITransitionControl<TS> fsmControl);
}
