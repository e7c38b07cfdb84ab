/*
 * Typed counterpart of IFsmFluid: states are TState, children are IFsmControl<TState>, and
 * reactions get ITransitionControl<TState>; each On overload returns the builder, so registrations
 * chain.
 */
namespace Zenmetor.ObjectFsm;

public interface IFsmFluid<TState>
{
	void DefaultEntryPoint(IEntryPoint defaultEntryPoint);

	IEntryPoint HasStateEntryPoint(TState state);

	IEntryPoint HasFsmEntryPoint(IFsmControl<TState> child, IEntryPoint childEntryPoint);

	IStateFluid<TState> In(TState state);

	IStateFluid<TState> In(IFsmControl<TState> child);

	IFsmFluid<TState> On<TEvt>(EvtReaction<TState, TEvt> onEvt);

	IFsmFluid<TState> On<TEvt>(TransitionReaction<TState> transitionReaction);

	IFsmFluid<TState> On<TEvt>(System.Action reaction);
}
