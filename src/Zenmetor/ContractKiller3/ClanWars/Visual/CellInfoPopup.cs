/*
 * Shows a modal popup for one clan-war cell and lifts that cell's on-map GUI object into the popup
 * while it is open. CreateForCell picks one of three builders from the cell status, and each
 * builder runs the base Init, then Init(cell, condition), then fills or hides the enemy details.
 * TakeCellGui and ReturnCellGui move the cell under the popup and back, saving and restoring its
 * local position, scale and depth. While the cell is held, a cellUpdated listener closes the popup
 * if the cell's status changes. Update refreshes the attack button and timer through a DoRarely
 * ticker.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model.ClanWars;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	public class CellInfoPopup : ModalDialogContent
	{
		private const string CELL_INFO_POPUP_PREFAB_BLUE = "ClanWars/Prefabs/CellInfoPopupBlue";
		private const string CELL_INFO_POPUP_PREFAB_RED = "ClanWars/Prefabs/CellInfoPopupRed";
		
		/// <summary>
		/// Invoked from OnConfirmedImpl, after the player has passed the best-weapon check.
		/// </summary>
		public Action confirmed;
		/// <summary>
		/// Invoked once from DestroyContent, then cleared so it cannot fire a second time.
		/// </summary>
		public Action closed;
		public GameObject classifiedPlate;
		
		public LabelLocalization clanName;
		public LabelLocalization cellName;
		
		public GameObject attackButton;
		
		public LabelLocalization timerLabel;
		public GameObject timerBlock;
		
		public List<GameObject> knownEnemyLabels;
		public LabelLocalization enemyName;
		public LabelLocalization enemyPower;
		public LabelLocalization enemyVP;
		public GameObject enemyInfoButton;
		public LabelLocalization dronePower;
		public GameObject droneIcon;
		public GameObject droneImage;
		public GameObject dummyValues;
		
		public ItemStarsPlate stars;

		/// <summary>
		/// The four fields below hold the cell GUI's original parent and its local position and
		/// scale, so ReturnCellGui can put it back where it was.
		/// </summary>
		private Transform _transform;
		private Transform _cellGuiParent;
		private Transform _cellGuiTransform;
		private Vector3 _cellGuiPosition;
		private Vector3 _cellGuiScale;
		private CellGui _cell;
		/// <summary>
		/// The status when the popup opened; any later cellUpdated event for this coordinate with a
		/// different status closes the popup.
		/// </summary>
		private CellStatus _startupCellStatus;
		private AttackerHexCellVisualStatus _visualStatus;
		private ClanWarsCellData.DefenderInfo _defender;
		private Func<bool> _attackButtonCondition;
		/// <summary>
		/// True only for Available or Lose cells; it decides whether the cooldown timer may show
		/// when the attack button is hidden.
		/// </summary>
		private bool _cellCanBeAttacked;
		private DoRarely _timerTicker = new DoRarely();

		/// <summary>
		/// Chooses the builder from the cell status. A Fight cell gets the red builder as soon as
		/// any fight at its coordinate is finished, and the blue builder while none is. For
		/// example, fights [unfinished, finished] break out of the loop on the second one and use
		/// CreateForSecondAttack. Any status other than Fight, Available, Lose or Win throws
		/// InvalidOperationException.
		/// </summary>
		public static CellInfoPopup CreateForCell (CellGui cell, Func<bool> attackButtonCondition)
		{
			switch(cell.cell.status)
			{
			case CellStatus.Fight:
				var fights = Env.clan.warRules.GetFightsAt(cell.coord);
				var doFirstAttack = false;
				foreach (var fight in fights)
				{
					doFirstAttack |= fight.finished;
					if (doFirstAttack)
						break;
				}
				if (!doFirstAttack)
					return CreateForFirstAttack(cell, attackButtonCondition);
				else
					return CreateForSecondAttack(cell, attackButtonCondition);
					
			case CellStatus.Available:
				return CreateForFirstAttack(cell,  attackButtonCondition);
			case CellStatus.Lose:
				return CreateForSecondAttack(cell, attackButtonCondition);
			case CellStatus.Win:
				return CreateForInfo(cell);
			default:
				throw new InvalidOperationException(string.Format("Cell info popup hasn't been designed for cell status {0}", cell.cell.status));
			}
		}
		
		/// <summary>
		/// Blue popup for a cell whose defender is not yet known. It shows the enemy clan id and
		/// the readable cell name, and hides every enemy, drone, star and known-enemy element.
		/// Background taps close it.
		/// </summary>
		private static CellInfoPopup CreateForFirstAttack(CellGui cell, Func<bool> attackButtonCondition)
		{
			var popup = ModalDialog.CreateFrom(CELL_INFO_POPUP_PREFAB_BLUE) as CellInfoPopup;
			
			popup.Init();
			
			popup.Init(cell, attackButtonCondition );
			
			popup.clanName.nonLocalizedText = Env.clan.warRules.GetWar().enemyClanId;
			var coord = cell.cell.ToCoord();
			popup.cellName.nonLocalizedText = CellGuiUtils.ToReadableName(coord);
			
			popup.enemyName.gameObject.SetActive(false);
			popup.enemyPower.gameObject.SetActive(false);
			popup.enemyVP.gameObject.SetActive(false);
			popup.droneIcon.SetActive(false);
			popup.droneImage.SetActive(false);
			popup.stars.gameObject.SetActive(false);
			popup.enemyInfoButton.SetActive(false);
			
			if (popup.Parent != null)
				popup.Parent.CloseOnBackgroundTap = true;
			
			if (popup.knownEnemyLabels != null)
				foreach (var label in popup.knownEnemyLabels)
					label.SetActive(false);
			
			return popup;
		}
		
		/// <summary>
		/// Red popup with the defender's details filled in from the field rules.
		/// </summary>
		private static CellInfoPopup CreateForSecondAttack(CellGui cell, Func<bool> attackButtonCondition)
		{
			var popup = ModalDialog.CreateFrom(CELL_INFO_POPUP_PREFAB_RED) as CellInfoPopup;
			
			popup.Init();
			
			popup.Init(cell, attackButtonCondition );
			
			popup.FillEnemyInfo();
			
			if (popup.Parent != null)
				popup.Parent.CloseOnBackgroundTap = true;
			
			return popup;
		}
		
		/// <summary>
		/// Read-only popup for a won cell. The null condition keeps the attack button hidden, and
		/// because Win is not attackable the timer stays hidden too. The classified plate is turned
		/// off so the defender details can be seen.
		/// </summary>
		private static CellInfoPopup CreateForInfo(CellGui cell)
		{
			var popup = ModalDialog.CreateFrom(CELL_INFO_POPUP_PREFAB_BLUE) as CellInfoPopup;
			
			popup.Init();
			
			popup.Init(cell, null );
			
			popup.FillEnemyInfo();
			
			popup.classifiedPlate.SetActive(false);
			
			if (popup.Parent != null)
				popup.Parent.CloseOnBackgroundTap = true;
			
			return popup;
		}

		/// <summary>
		/// ReturnCellGui checks the cell's parent first, so calling it again after DestroyContent
		/// does not re-parent the cell a second time.
		/// </summary>
		public void OnDestroy()
		{
			ReturnCellGui(true);
		}

		private void Update()
		{
			if (_timerTicker.DoEvery(1))
				UpdateAttackButtonState();
		}

		public override bool IsScaleAnimationEnabled()
		{
			return false;
		}

		/// <summary>
		/// Fires closed first, then hands the cell back with a view refresh, before the base
		/// teardown runs.
		/// </summary>
		public override void DestroyContent()
		{
			LangUtils.InvokeEvent(closed);
			closed = null;
			
			ReturnCellGui(true);
			base.DestroyContent();
		}
		
		public void OnInfoButtonClicked()
		{
			PlayerProfileDialog.Create(new zenmetor.Telbeto.PlayerInfo(_defender.playerId, _defender.nickName));
		}

		/// <summary>
		/// Ignores updates for other coordinates and closes the popup only when this cell's status
		/// differs from the status it opened with.
		/// </summary>
		private void OnCellStateUpdated(ClanWarsCellData cell)
		{
			if (_cell == null || !_cell.cell.ToCoord().Equals(cell.ToCoord()))
                return;

            if (cell.status != _startupCellStatus)
                Destroy();
        }

		public void OnConfirmed()
		{
			EquipBestWeaponDialog.CheckAndShow(OnConfirmedImpl, null);
		}

		/// <summary>
		/// Returns the cell without refreshing its view before destroying. Later teardown calls
		/// then find the cell already re-parented and skip the refresh.
		/// </summary>
		private void OnConfirmedImpl()
		{
			LangUtils.InvokeEvent(confirmed);
			ReturnCellGui(false);
			Destroy();
		}

		/// <summary>
		/// Reads the defender at this cell's coordinate from the field rules and keeps it for
		/// OnInfoButtonClicked. The drone icon shows when drone power is 0 or less, and the drone
		/// image shows when it is above 0.
		/// </summary>
		private void FillEnemyInfo()
		{
			var cell = Env.clan.warRules.GetFieldRules()[_cell.cell.ToCoord()];
			_defender = cell.defender;
			enemyName.nonLocalizedText = cell.defender.nickName;
			enemyPower.nonLocalizedText = cell.defender.power.ToShortString();
			dronePower.nonLocalizedText = cell.defender.dronePower.ToShortString();
			var hasDrone = cell.defender.dronePower > 0;
			droneIcon.SetActive(!hasDrone);
			droneImage.SetActive(hasDrone);
			stars.SetCount(cell.defender.tier);
			if (dummyValues != null)
				dummyValues.SetActive(false);
		}
		
		/// <summary>
		/// Acts only if the cell is still parented to the popup. It puts the cell back under its
		/// saved parent, restores its local transform, undoes the +50 depth shift and restores its
		/// bridges. The cellUpdated listener is removed in every case.
		/// </summary>
		private void ReturnCellGui(bool updateCell)
		{
			if (_cellGuiTransform.parent == _transform)
			{
				Utils.PlaceUnderAndApplyLayer(_cell.gameObject, _cellGuiParent);
				RestoreCellPosition();
				
				NGUITools.AdjustDepth(_cell.gameObject, -50);
				NGUITools.MarkParentAsChanged(_cell.gameObject);
				
				_cell.RestoreBridges();
				if (updateCell)
					_cell.UpdateView(true);
			}
			Env.clan.warRules.GetFieldRules().cellUpdated.RemoveListener(OnCellStateUpdated);
		}

		/// <summary>
		/// Moves the popup to the cell's world position before TakeCellGui runs, because
		/// TakeCellGui then snaps the cell to that same position under its new parent.
		/// </summary>
		private void Init(CellGui cell, Func<bool> attackButtonCondition)
		{
			_transform = transform;
			
			_cell = cell;
			_startupCellStatus = _cell.cell.status;
			_cellGuiTransform = _cell.transform;
			_cellGuiParent = _cellGuiTransform.parent;
			
			var position = _cellGuiTransform.position;
			_transform.position = position;
			_cellCanBeAttacked = cell.cell.status == CellStatus.Available || cell.cell.status == CellStatus.Lose;
			_attackButtonCondition = attackButtonCondition;
			
			TakeCellGui();
		}

		/// <summary>
		/// Saves the local position and scale first, because re-parenting may change them, and
		/// re-applies them under the popup. Then it hides the cell's bridges, aligns the world
		/// position and raises the depth by 50 so the cell draws above the popup. If the cell is
		/// already a child of the popup, it only registers the listener.
		/// </summary>
		private void TakeCellGui()
		{
			if (_cellGuiTransform != null && _cellGuiTransform.parent != _transform)
			{
				_cellGuiPosition = _cellGuiTransform.localPosition;
				_cellGuiScale = _cellGuiTransform.localScale;
				
				Utils.PlaceUnderAndApplyLayer(_cell.gameObject, _transform);
				RestoreCellPosition();
				
				_cell.SuppressBridges();
				
				_cellGuiTransform.position = _transform.position;
				
				NGUITools.AdjustDepth(_cell.gameObject, 50);
				NGUITools.MarkParentAsChanged(_cell.gameObject);
			}
			Env.clan.warRules.GetFieldRules().cellUpdated.AddListener(OnCellStateUpdated);
		}
		/// <summary>
		/// Runs TakeCellGui again on the frame after each enable. If the cell is still under the
		/// popup, only the listener registration is repeated.
		/// </summary>
		private void OnEnable()
		{
			DelayedCall.ExecuteOnNextFrame(TakeCellGui);
		}
		
		private void RestoreCellPosition()
		{
			_cellGuiTransform.localPosition = _cellGuiPosition;
			_cellGuiTransform.localScale = _cellGuiScale;
			NGUITools.MarkParentAsChanged(_cell.gameObject);
		}

		/// <summary>
		/// With no condition the button is always hidden. For example, on a Lose cell whose
		/// condition returns false, the button hides and the timer shows the current member's time
		/// until the next attack.
		/// </summary>
		private void UpdateAttackButtonState()
		{
			var canAttack = _attackButtonCondition != null && _attackButtonCondition();
			var showTimer = !canAttack && _cellCanBeAttacked;
			attackButton.SetActive(canAttack);
			timerBlock.SetActive(showTimer);
			if (showTimer)
			{
				var timeSpan = Env.clan.warRules.GetTimeTillNextAttack(Env.clan.rules.GetCurrentMember().player_info.playerId, Env.serverTime.UtcNow);
				timerLabel.nonLocalizedText = timeSpan.ToStringStyle1();
			}
		}
	}
}
