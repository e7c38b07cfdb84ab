/*
 * Builds and updates the clan-war field in defender-assignment mode. AddToField creates a cell GUI
 * for each non-hole cell ref and marks whether it already has a defender. A defenderUpdated
 * listener, added in Awake and removed in OnDestroy, keeps those marks and the cells' views in
 * step. An optional validator can stop cells from being selected.
 */
using System;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Model.ClanWars;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	public class DefenderFieldController : FieldVisualController
	{
		private Func<CellGui, bool> _selectableValidator;

		/// <summary>
		/// Looked up again from warRules on every access, with no cached copy.
		/// </summary>
		private ClanWarsDefenderRules _defenderRules { get { return Env.clan.warRules.GetDefenderRules(); } }

		public void AddToField(ClanWarFieldCellRef cellRef)
		{
			if (cellRef.type == CellType.Empty)//hole
				return;
			
			var coord = cellRef.ToCoord();

			var cell = CreateCellGui(coord);
			cell.Init(_scrollView, coord, Env.clan.defenderRules);
			cell.defenderAssigned = _defenderRules.HasDefender(cellRef.ToCoord());
		}
		
		public void SetSelectableValidator(Func<CellGui, bool> validator)
		{
			_selectableValidator = validator;
		}
		
		public override Zenmetor.ContractKiller3.Model.ClanWars.HexFieldOrientation GetFieldOrientation()
		{
			return _defenderRules.fieldRef.orientation;
		}

		protected override void Awake()
		{
			base.Awake();
			
			_defenderRules.defenderUpdated.AddListener(OnDefenderUpdated);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			_defenderRules.defenderUpdated.RemoveListener(OnDefenderUpdated);
		}

		/// <summary>
		/// A cell the validator rejects is passed to the base as null.
		/// </summary>
		protected override void UpdateSelection(CellGui cell)
		{
			if (_selectableValidator != null && !_selectableValidator(cell))
				cell = null;

			base.UpdateSelection(cell);
		}

		/// <summary>
		/// Sets the flag only on the changed cell, if it is on the field. When a defender is named,
		/// it also refreshes every cell held by that defender. An empty defenderId skips the
		/// refresh.
		/// </summary>
		private void OnDefenderUpdated(DefenderUpdatedEvent e)
		{
			CellGui cell;
			_cellsGuiByCoord.TryGetValue(e.cellCoord, out cell);
			if (cell != null)
				cell.defenderAssigned = !string.IsNullOrEmpty(e.defenderId);

			if (!string.IsNullOrEmpty(e.defenderId))
			{
				var coords = _defenderRules.GetCoordsOfDefender(e.defenderId);
				for (int i = 0; i < coords.Count; i++)
				{
					if (_cellsGuiByCoord.TryGetValue(coords[i], out cell))
						cell.UpdateView(true);
				}
			}
		}
	}
}
