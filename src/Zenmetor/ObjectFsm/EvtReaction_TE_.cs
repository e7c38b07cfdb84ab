/*
 * Event handler given the transition control and the event, so it can move the machine to another
 * state.
 */
namespace Zenmetor.ObjectFsm;

public delegate void EvtReaction<TE>(ITransitionControl transitionControl, TE evt);
