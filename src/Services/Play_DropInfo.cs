/*
 * Lists possible drops for a mission or a PvP duel, and returns an empty list whenever rules say
 * drops are unavailable. A drop qualifies when it is enabled, belongs to the requested drop group,
 * has a store item, and that item can be added to the store.
 */
namespace Services
{
	using Zenmetor.ContractKiller3;
	using Zenmetor.ContractKiller3.Model;
	using System.Collections.Generic;
	using System.Linq;

	public partial class Play
	{
		public IEnumerable<DropRef> GetPossibleDropForMission(MissionRef mission)
		{
			if(rules.IsDropAvailable())
			{
				return GetPossibleDrop(mission.Get_dropGroup_id());
			}
			return new List<DropRef>();
		}

		public IEnumerable<DropRef> GetPossibleDropForDuel()
		{
			if (rules.IsDropAvailable())
			{
				// Duel drops use the PvP drop group for the tier of the equipped base.
				return GetPossibleDrop(rules.GetPVPDropGroup(GetEquippedBaseDescriptor().Tier));
			}
			return new List<DropRef>();
		}

		public IEnumerable<DropRef> GetPossibleDrop(string dropGroup)
		{
			return reference.GetAll<DropRef>().Where(d => d.Get_enabled() && d.Get_dropGroup() == dropGroup
					&& d.storeItem != null && Env.store.CanBeAdded(d.storeItem.item.id));
		}
	}
}
