/*
 * Convenience overloads that map HasEntryPoint and StartsIn onto the machine's entry-point
 * methods, for both untyped and typed machines, and InSet, which starts a group of states that
 * share reactions. StartsIn creates an entry point and makes it the default in one step, so it can
 * be called once per machine and only before the machine runs. Omitting the child entry point
 * passes null, and the child then uses its own default when entered.
 */
namespace Zenmetor.ObjectFsm
{
    public static class FsmFluidExtension
    {
        /// <summary>
        /// Chosen when the argument's static type is not IFsmControl; a child machine passed as
        /// object is registered as a plain state unless the chart already has an entry for it.
        /// </summary>
        public static IEntryPoint HasEntryPoint(this IFsmFluid fsmFluid, object state)
        {
            return fsmFluid.HasStateEntryPoint(state);
        }

        public static IEntryPoint HasEntryPoint(this IFsmFluid fsmFluid, IFsmControl child)
        {
            return fsmFluid.HasFsmEntryPoint(child, null);
        }

        public static IEntryPoint HasEntryPoint(this IFsmFluid fsmFluid, IFsmControl child, IEntryPoint childEntryPoint)
        {
            return fsmFluid.HasFsmEntryPoint(child, childEntryPoint);
        }

        public static void StartsIn(this IFsmFluid fsmFluid, object state)
        {
            // A second StartsIn throws after the new entry point has already been registered.
            fsmFluid.DefaultEntryPoint(fsmFluid.HasStateEntryPoint(state));
        }

        public static void StartsIn(this IFsmFluid fsmFluid, IFsmControl child)
        {
            fsmFluid.DefaultEntryPoint(fsmFluid.HasFsmEntryPoint(child, null));
        }

        public static void StartsIn(this IFsmFluid fsmFluid, IFsmControl child, IEntryPoint childEntryPoint)
        {
            fsmFluid.DefaultEntryPoint(fsmFluid.HasFsmEntryPoint(child, childEntryPoint));
        }

        public static IEntryPoint HasEntryPoint<TState>(this IFsmFluid<TState> fsmFluid, TState state)
        {
            return fsmFluid.HasStateEntryPoint(state);
        }

        public static IEntryPoint HasEntryPoint<TState>(this IFsmFluid<TState> fsmFluid, IFsmControl<TState> child)
        {
            return fsmFluid.HasFsmEntryPoint(child, null);
        }

        public static IEntryPoint HasEntryPoint<TState>(this IFsmFluid<TState> fsmFluid, IFsmControl<TState> child, IEntryPoint childEntryPoint)
        {
            return fsmFluid.HasFsmEntryPoint(child, childEntryPoint);
        }

        public static void StartsIn<TState>(this IFsmFluid<TState> fsmFluid, TState state)
        {
            fsmFluid.DefaultEntryPoint(fsmFluid.HasStateEntryPoint(state));
        }

        public static void StartsIn<TState>(this IFsmFluid<TState> fsmFluid, IFsmControl<TState> child)
        {
            fsmFluid.DefaultEntryPoint(fsmFluid.HasFsmEntryPoint(child, null));
        }

        public static void StartsIn<TState>(this IFsmFluid<TState> fsmFluid, IFsmControl<TState> child, IEntryPoint childEntryPoint)
        {
            fsmFluid.DefaultEntryPoint(fsmFluid.HasFsmEntryPoint(child, childEntryPoint));
        }

        public static IStateSetFluid InSet(this IFsmFluid fsmFluid)
        {
            // Each call starts an empty set.
            return new StateSetFluid(fsmFluid);
        }

        public static IStateSetFluid<TState> InSet<TState>(this IFsmFluid<TState> fsmFluid)
        {
            return new StateSetFluid<TState>(fsmFluid);
        }
    }
}
