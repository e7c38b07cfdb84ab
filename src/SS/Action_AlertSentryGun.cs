/*
 * Wakes the sentry gun placed on a configured spawn node, searching only the units of the room the
 * protagonist is currently in.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.SentryGun;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SS
{
	public class Action_AlertSentryGun : Action
	{
		public EnemySpawnNode Node;
		public override void Perform()
		{
			SentryGun sentryGunOnNode = Action_AlertSentryGun.GetSentryGunOnNode(this.Node);
			// Null check here, like the drone action, so a missing sentry gun is skipped.
			if (sentryGunOnNode != null)
			{
				sentryGunOnNode.WakeUp();
			}
		}
		private static SentryGun GetSentryGunOnNode(EnemySpawnNode node)
		{
			Zenmetor.ContractKiller3.Room currentRoom = GameplayController.PlayerController.Protagonist.roomBehaviour.CurrentRoom;
			List<SentryGun> list = currentRoom.UnitController.Units.FindAll((Unit unit) => unit is SentryGun).ConvertAll<SentryGun>((Unit unit) => unit as SentryGun);
			foreach (SentryGun current in list)
			{
				// Sentry guns hold their node through placingBehaviour rather than directly, and
				// when several match, the first one in the unit list is returned.
				if (current.placingBehaviour.CurrentNode == node)
				{
					return current;
				}
			}
			return null;
		}
	}
}
