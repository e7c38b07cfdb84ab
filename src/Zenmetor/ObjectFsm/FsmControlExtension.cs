/*
 * Shorthands that enter through the default entry point by passing null, and that dispatch an
 * event type with its default value.
 */
namespace Zenmetor.ObjectFsm
{
    public static class FsmControlExtension
    {
        public static void Enter(this IFsmControl fsmControl)
        {
            fsmControl.Enter(null);
        }

        public static void Dispatch<TEvt>(this IFsmControl fsmControl)
        {
            // For a reference type the event is null; only TEvt selects the reaction.
            fsmControl.Dispatch(default(TEvt));
        }
    }
}
