using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Model.ClanWars;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	/// <summary>
	/// A cell of a clan base map in the store's preview; an entrance shows its mark.
	/// </summary>
	public class MapPreviewHex : UIElement
	{
		public GameObject entranceMark;

		public ClanWarFieldCellRef cell { get; private set; }

		public void Init(ClanWarFieldCellRef cell)
		{
			this.cell = cell;
			if (entranceMark != null)
				entranceMark.SetActive(cell.type == CellType.Entrance);
		}
	}
}
