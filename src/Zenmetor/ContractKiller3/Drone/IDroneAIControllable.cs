/*
 * Everything a drone AI needs from its drone: animation and sound models, event messaging, weapon,
 * drone data, a coroutine runner, room nodes, placing and frontline helpers, and the current
 * position.
 */
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.StateMachine;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Drone
{
	public interface IDroneAIControllable
	{
		IDroneModel model { get; }
		IDroneSoundModel soundModel { get; }
		IStateMachineEventTriggerer messaging { get; }

		IDroneWeapon weapon { get; }
		DroneRef droneRef { get; }
		ICoroutineRunner runner { get; }
		RoomNodes nodes { get; }

		INodePlacingBehaviour placingBehaviour { get; }

		RoomFrontlineController frontlineController { get; }

		Vector3 position { get; }
	}
}
