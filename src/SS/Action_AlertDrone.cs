/*
 * Wakes the drone standing on a configured spawn node, searching only the units of the
 * protagonist's current room, and logs a warning naming the node when none matches.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Drone;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SS
{
	public class Action_AlertDrone : Action
	{
		public EnemySpawnNode Node;
		public override void Perform()
		{
			Drone droneOnNode = Action_AlertDrone.GetDroneOnNode(this.Node);
			if (droneOnNode != null)
			{
				droneOnNode.WakeUp();
			}
			else
			{
				Debug.LogWarning("Cannot find Drone placed on node " + this.Node.name);
			}
		}
		private static Drone GetDroneOnNode(EnemySpawnNode node)
		{
			Zenmetor.ContractKiller3.Room currentRoom = GameplayController.PlayerController.Protagonist.roomBehaviour.CurrentRoom;
			// Filters the room's units down to drones, then returns the first whose CurrentNode is
			// the given node by reference, or null if none is.
			List<Drone> list = currentRoom.UnitController.Units.FindAll((Unit unit) => unit is Drone).ConvertAll<Drone>((Unit unit) => unit as Drone);
			foreach (Drone current in list)
			{
				if (current.CurrentNode == node)
				{
					return current;
				}
			}
			return null;
		}
	}
}
