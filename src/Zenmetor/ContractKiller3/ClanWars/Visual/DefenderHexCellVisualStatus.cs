/*
 * Draws a defender's hex cell in the clan wars base view. It shows an entrance icon read from the
 * equipped base map. It shows either a rank layer filled with the assigned defender's nick, power
 * and rank, or a placeholder empty layer. While selected, the cell is scaled up and its NGUI depth
 * is raised. UpdateCell refreshes these parts and then lets the base class write the readable
 * coordinate into whichever label the current layer provides. Select keeps a net depth offset,
 * which UpdateRankLayer strips before rebuilding layers and restores afterwards.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Model.ClanWars;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	public class DefenderHexCellVisualStatus : HexCellVisualStatus
	{
		#region Constants

		private const string EMPTY_LAYER_PREFAB = "ClanWars/Prefabs/HexStatuses/EditModeStatusDecorations/EmptyLayer";
		private const string BRIDGES_CONTROLLER_PREFAB = "ClanWars/Prefabs/DefenderBridges";

		#endregion // Constants

		#region Public members

		/// <summary>
		/// Optional second transform that gets the same scale as this status each time Select runs.
		/// </summary>
		public Transform additionalScalePivot;
		public GameObject entranceIcon;

		public float selectedScaleCoeff = 1;

		public override void Remove()
		{
			HideRankLayers();
			RemoveEmptyLayer();
			base.Remove();
		}

		public override void Select(bool select)
		{
			this.transform.localScale = Vector3.one * (select ? selectedScaleCoeff : 1);
			if (additionalScalePivot != null) additionalScalePivot.localScale = this.transform.localScale;
			base.Select(false);

			int depth = 0;
			// _depthChanged makes each shift apply once per state change, so selecting twice
			// raises depth by 10, not 20.
			if (select && !_depthChanged)
			{
				_depthChanged = true;
				depth = 10;
			}
			else if (!select && _depthChanged)
			{
				_depthChanged = false;
				depth = -10;
			}

			_depthAdjustment += depth;
			if (depth != 0) NGUITools.AdjustDepth(this.gameObject, depth);
		}

		#endregion // Public members

		#region Private members

		private bool _depthChanged;
		private int _depthAdjustment;

		private ClanRules _clanRules { get { return Env.clan.rules; } }
		private ClanWarsDefenderRules _defenderRules { get { return Env.clan.warRules.GetDefenderRules(); } }

		protected override void UpdateCell()
		{
			var walker = Env.play.reference.Get<ClanWarFieldRef>(Env.clan.rules.state.clanInventory.GetEquippedBaseMap()).GetWalker();
			walker.SetCurrentCoord(_coord);
			var isEntrance = walker.currentCell != null && walker.currentCell.type == CellType.Entrance;
			entranceIcon.SetActive(isEntrance);

			// Rank layers are only built once InitGui has supplied the owning CellGui.
			if (_gui != null) UpdateRankLayer();

			// Runs last because UpdateRankLayer may point cellNumberLabel at a new layer's label,
			// which the base then fills with the readable coordinate.
			base.UpdateCell();
		}

		DefenderRankLayerView _currentLayer;
		ClanBaseManagementPageContent.ViewMode _viewMode;

		void UpdateRank()
		{
			var name = Env.clan.defenderRules.GetDefender(_coord);
			// Outside a clan no member is looked up, and a missing member falls back to the plain
			// Member rank icon.
			var member = !Env.clan.rules.IsInClan() ? null : Env.clan.rules.GetMember(name);

			_currentLayer.rankIcon.Init(member == null ? ClanMemberState.Rank.Member : member.rank);
		}

		#endregion

		private UIElement emptyLayer;

		private void RemoveEmptyLayer()
		{
			if (emptyLayer == null) return;
			emptyLayer.Remove();
			emptyLayer = null;
		}

		private void UpdateRankLayer()
		{
			// The selection depth offset is removed before layers are created and reapplied at the
			// end, so new widgets get the same offset as existing ones.
			if (_depthAdjustment != 0) NGUITools.AdjustDepth(this.gameObject, -_depthAdjustment);

			var member = _clanRules.GetMember(_defenderRules.GetDefender(_coord));
			if (member != null)
			{
				_currentLayer = (DefenderRankLayerView) UpdateRankLayer(member.rank);
				RemoveEmptyLayer();
				UpdateDefenderNick();
				UpdateDefenderPower();
				UpdateRank();

				this.cellNumberLabel = _currentLayer.cellName;
			}
			else
			{
				HideRankLayers();

				// The empty layer is built once and reused while the cell has no defender, and its
				// localized label becomes the cell number label.
				if (this.emptyLayer == null)
				{
					this.cellNumberLabel = null;
					this.emptyLayer = UIElement.CreateNGUI<UIElement>(EMPTY_LAYER_PREFAB, this.gameObject.transform);
					UIUtil.ExecuteAll<UIRect>(this.emptyLayer.gameObject, "ParentHasChanged", null);
					AttachElement(this.emptyLayer);
					this.cellNumberLabel = this.emptyLayer.GetComponentInChildren<LabelLocalization>();
				}
			}

			if (_depthAdjustment != 0) NGUITools.AdjustDepth(this.gameObject, _depthAdjustment);
		}

		private void UpdateDefenderNick()
		{
			if (_currentLayer.defenderName != null)
			{
				var member = _clanRules.GetMember(_defenderRules.GetDefender(_coord));
				_currentLayer.defenderName.nonLocalizedText = member == null ? string.Empty : member.player_info.nickName;
			}
		}

		private void UpdateDefenderPower()
		{
			if (_currentLayer.defenderPower != null)
			{
				var member = _clanRules.GetMember(_defenderRules.GetDefender(_coord));
				// An unassigned cell gets empty text; otherwise basePower in short form goes
				// through the LID_DEPLOY_CELL_PW format.
				_currentLayer.defenderPower.nonLocalizedText = member == null ? string.Empty : Strings.GetStringFormat("LID_DEPLOY_CELL_PW", member.basePower.ToShortString());
			}
		}

		protected override string GetBridgesControllerPrefab()
		{
			return BRIDGES_CONTROLLER_PREFAB;
		}
	}
}
