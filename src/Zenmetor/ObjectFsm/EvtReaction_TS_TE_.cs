/*
 * Typed variant whose transition control is ITransitionControl<TS>.
 */
namespace Zenmetor.ObjectFsm;

public delegate void EvtReaction<TS, TE>(ITransitionControl<TS> transitionControl, TE evt);
