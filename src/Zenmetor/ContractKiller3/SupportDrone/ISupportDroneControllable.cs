/*
 * Gives support drone logic its model, sound, messaging, weapons list, coroutine runner, room
 * nodes, position and rotation, owning unit and the room's unit controller.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Drone;
using Zenmetor.ContractKiller3.StateMachine;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SupportDrone;

public interface ISupportDroneControllable
{
	SupportDroneModel model { get; }

	ISupportDroneSoundModel soundModel { get; }

	IStateMachineEventTriggerer messaging { get; }

	List<ISupportDroneWeapon> weapons { get; }

	ICoroutineRunner runner { get; }

	RoomNodes nodes { get; }

	Vector3 position { get; }

	Quaternion rotation { get; }

	Unit owner { get; }

	RoomUnitController unitsController { get; }
}
