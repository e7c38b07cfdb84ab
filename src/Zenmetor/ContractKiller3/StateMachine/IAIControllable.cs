/*
 * Gives AI logic one handle to a controlled unit's model, behaviour settings, room nodes,
 * coroutine runner, event messaging, navigation, weapon and combat helpers.
 */
using System;
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine;
using UnityEngine;

namespace Zenmetor.ContractKiller3.StateMachine;

public interface IAIControllable
{
	string debugID { get; }

	IHumanoidModel model { get; }

	Zenmetor.ContractKiller3.Model.AIBehaviourRef settings { get; }

	RoomNodes nodes { get; }

	ICoroutineRunner runner { get; }

	INodePlacingBehaviour placingBehaviour { get; }

	IStateMachineEventTriggerer messaging { get; }

	Zenmetor.Actor.INavigation navigation { get; }

	AIWeapon weapon { get; }

	SniperAiming sniperAiming { get; }

	RoomFrontlineController frontlineController { get; }

	TicketSystem ticketSystem { get; }

	Zenmetor.Destructible.Destructible destructible { get; }

	Unit unit { get; }

	bool isSchizophreniaAvailable { get; }

	/// <summary>
	/// Check isSchizophreniaAvailable first; the bool result is the outcome of the attempt.
	/// </summary>
	bool TrySwitchingSchizophrenia();

	/// <summary>
	/// Both targeters are Func delegates, so invoke them each time a position is needed rather than
	/// keeping one result.
	/// </summary>
	Func<Vector3> protagonistTargeter { get; }

	Func<Vector3> protagonistLookAtTargeter { get; }

	Vector3 lastPlayerCoverPosition { get; }
}
