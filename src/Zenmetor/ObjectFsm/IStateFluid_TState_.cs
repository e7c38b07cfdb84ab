/*
 * Typed per-state builder; the three On overloads take a full reaction, a
 * TransitionReaction<TState> or a plain Action for event type TEvt.
 */
namespace Zenmetor.ObjectFsm;

public interface IStateFluid<TState>
{
	IStateFluid<TState> OnEnter(System.Action onEnter);

	IStateFluid<TState> OnExit(System.Action onExit);

	IStateFluid<TState> On<TEvt>(EvtReaction<TState, TEvt> onEvt);

	IStateFluid<TState> On<TEvt>(TransitionReaction<TState> transitionReaction);

	IStateFluid<TState> On<TEvt>(System.Action reaction);
}
