/*
 * Fluent builder for an untyped machine: set the default entry point, make entry points for states
 * or child machines, open a state with In, and register event reactions with On.
 */
namespace Zenmetor.ObjectFsm;

public interface IFsmFluid
{
	void DefaultEntryPoint(IEntryPoint defaultEntryPoint);

	IEntryPoint HasStateEntryPoint(object state);

	IEntryPoint HasFsmEntryPoint(IFsmControl child, IEntryPoint childEntryPoint);

	IStateFluid In(object state);

	IStateFluid In(IFsmControl child);

	IFsmFluid On<TEvt>(EvtReaction<TEvt> onEvt);

	IFsmFluid On<TEvt>(TransitionReaction transitionReaction);

	IFsmFluid On<TEvt>(System.Action reaction);
}
