/*
 * Per-state builder for enter and exit actions and event reactions, each call returning a builder
 * so calls chain.
 */
namespace Zenmetor.ObjectFsm;

public interface IStateFluid
{
	IStateFluid OnEnter(System.Action onEnter);

	IStateFluid OnExit(System.Action onExit);

	IStateFluid On<TEvt>(EvtReaction<TEvt> onEvt);

	IStateFluid On<TEvt>(TransitionReaction transitionReaction);

	IStateFluid On<TEvt>(System.Action reaction);
}
