using Zenmetor.ContractKiller3.StateMachine;

/// <summary>
/// Singleton events that are sent to the drone state machines.
/// </summary>
public class DroneEvents
{
	public class Alerted : BaseEvent<Alerted>
	{
	}

	public class Killed : BaseEvent<Killed>
	{
	}

	public class FinalSequenceState : BaseEvent<FinalSequenceState>
	{
	}
}
