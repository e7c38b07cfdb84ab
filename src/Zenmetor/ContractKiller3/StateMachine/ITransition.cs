using System;

namespace Zenmetor.ContractKiller3.StateMachine;

/// <summary>
/// Transition keyed by its source state and event Type; MessageHandler maps the event object to the
/// next state handle.
/// </summary>
public interface ITransition
{
	IStateHandle FromState { get; }

	Type MessageType { get; }

	Func<object, IStateHandle> MessageHandler { get; }
}
