/*
 * Transit overloads for both transition-control kinds. The target kind follows from the argument's
 * static type: an IFsmControl goes to TransitToFsm, and anything else goes to TransitToState.
 */
namespace Zenmetor.ObjectFsm
{
    public static class TransitionControlExtension
    {
        public static void Transit(this ITransitionControl transtionControl, object state)
        {
            // With Fsm behind the control, a child machine typed as object is looked up by key, so
            // it reaches a child entry only if one was already registered for it.
            transtionControl.TransitToState(state);
        }

        public static void Transit(this ITransitionControl transtionControl, IFsmControl child)
        {
            // A null entry point makes the child enter through its own default.
            transtionControl.TransitToFsm(child, null);
        }

        public static void Transit(this ITransitionControl transtionControl, IFsmControl child, IEntryPoint entryPoint)
        {
            transtionControl.TransitToFsm(child, entryPoint);
        }

        public static void Transit<TState>(this ITransitionControl<TState> transtionControl, TState state)
        {
            // The typed state is boxed by the untyped control that runs underneath.
            transtionControl.TransitToState(state);
        }

        public static void Transit<TState>(this ITransitionControl<TState> transtionControl, IFsmControl<TState> child)
        {
            transtionControl.TransitToFsm(child, null);
        }

        public static void Transit<TState>(this ITransitionControl<TState> transtionControl, IFsmControl<TState> child, IEntryPoint entryPoint)
        {
            transtionControl.TransitToFsm(child, entryPoint);
        }
    }
}
