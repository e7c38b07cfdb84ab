/*
 * Robot inventory and slot rules: add robots, check, fill and free slots, list equipped robots,
 * and evolve robots for a price.
 */
using Zenmetor.ContractKiller3.Model;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public interface IRobotRules
	{
		void AddToInventory(string robotId, int count);

		bool IsSlotUnlocked(string slotId);

		bool IsSlotEmpty(string slotId);

		RobotRef GetRobotRefBySlot(string slotId);

		RobotSlotRef GetSlotRefByRobot(string robotId);

		List<RobotRef> GetEquipedRobots();

		bool CanEquipInSlot(string robotId, string slotId);

		bool EquipInSlot(string robotId, string slotId);

		bool IsEquip(string robotId);

		void FreeSlot(string slotId);

		bool CanBeEvolved(string robotId);

		/// <summary>
		/// The caller supplies the price, currency, conversion flag and current time.
		/// </summary>
		void Evolve(string robotId, RobotEvolveRef evolveRef, string currency, long price, bool conversion, DateTime now);

		RobotEvolveRef GetCurEvolveRef(string robotId);
	}
}
