using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// Receives notifications from the play rules when inventory, equipment, currency, experience,
	/// power or trap levels change; each callback carries the item id or the new or added amount.
	/// </summary>
	public interface IPlayRulesCallbackReceiver
	{
		void OnAddCountable(string itemId);
		void OnAddWeapon(string itemId);
		void OnAddBodySkin(string itemId);
		void OnAddTrap(string itemId);
		void OnSetSupportDrone(string itemId);
		void OnAddSupportDroneWeapon(string itemId);
		void OnEquipItem(string itemId);
		void OnCurrencyAmountChanged(string currency, long newAmount);
		void OnAddWatchdogItem(string itemId);
		void OnExperienceChanged(int expAdded);
		void OnPVPWinPointsChanged(int vpAdded);
		void OnAttackPowerChanged(long power);
		/// <summary>
		/// Base power is reported together with the room set type it belongs to.
		/// </summary>
		void OnBasePowerChanged(long power, RoomWaveSetRef.RoomSetType roomSetType);
		void OnDronePowerChanged();
		void OnTrapLevelsChanged(Dictionary<string, int> newTrapLevels);
	}
}
