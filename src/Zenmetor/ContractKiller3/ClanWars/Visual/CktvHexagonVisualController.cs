/*
 * Visual controller for one hex cell in a replay. It records (turn, status) pairs at the end of
 * turns. RestoreStateAtTurn writes the latest status at or before a given turn into the shared
 * cell data, and UpdateStatus then renders it: it swaps the status prefab, toggles the fog, plays
 * filtered animations and orients the bridge from the shared field model. Init must be called
 * first, and turns must be recorded in ascending order for restoring to work.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	public class CktvHexagonVisualController : UIElement
	{
		private const string SCALE_ON_FLT = "ScaleUp";
		private const string TURN_ON_FLT = "Turn";
		private const string TURN_OFF_FLT = "TurnHalf";
		
		public CktvFog fog;
		public AttackerHexCellVisualStatus[] statuses;
		public GameObject bridgesFrame;
		public GameObject bridge;
		public Transform bridgePivot;
		public UIAnimationAutoPlay animations;
		public Transform blinkRoot;
		/// <summary>
		/// Z rotation in degrees for each neighbour index; for example, index 1 gives 30 degrees.
		/// </summary>
		private static readonly int[] _bridgeDirs = { 90, 30, -30, -90, -150, 150 };
		/// <summary>
		/// Indexed by the status value minus one, so the entry order must follow the numeric order
		/// of the four non-Idle statuses.
		/// </summary>
		private static readonly String[] _statusPrefabs = {
			"ClanWars/Prefabs/HexStatuses/AvailableStatus",
			"ClanWars/Prefabs/HexStatuses/FightStatus",
			"ClanWars/Prefabs/HexStatuses/WinStatus",
			"ClanWars/Prefabs/HexStatuses/LoseStatus"
		};

		/// <summary>
		/// Parallel to _turn: entry i is the status recorded at the end of turn _turn[i].
		/// </summary>
		private readonly List<CellStatus> _statusAtTurn = new List<CellStatus>();
		private readonly List<int> _turn = new List<int>();
		private CellStatus _fromStatus;
		private Transform _cachedAnimationsTransform;

		public Coord coord { get; private set; }
		public ClanWarsCellData cell { get; private set; }

		public void Init(ClanWarsCellData cellData, bool entrance)
		{
			cell = cellData;
			coord = cellData.coord;
			_statusAtTurn.Clear();
			_turn.Clear();
			_fromStatus = CellStatus.Idle;
			SetStatus(CellStatus.Idle);
			// The baseline entry at turn -1 makes entrance cells start Available and gives every
			// restore a fallback entry.
			SetStateAtEndOfTurn(-1, entrance ? CellStatus.Available : CellStatus.Idle);
			fog.Init(coord);
			NGUITools.MarkParentAsChanged(gameObject);
		}
		
		public void PlayOrStopLoseAnimation(bool play)
		{
			if (cell.status == CellStatus.Lose)
			{
				// Slot 3 holds the Lose status, matching the last prefab path.
				var status = statuses[3];
				if (status == null)
					return;
				var component = status.GetComponentInChildren<UIAnimationScaleRelative>();
				if (component == null)
					return;
				if (play)
					component.Play();
				else
					component.Stop();
			}
		}

		public void SetStateAtEndOfTurn(int turn, CellStatus status)
		{
			_statusAtTurn.Add(status);
			_turn.Add(turn);
		}
		
		public void RestoreStateAtTurn(int turn)
		{
			// Keeps the last index whose turn is at or before the target and stops at the first
			// later turn. With turns [-1, 2, 5], restoring turn 4 picks index 1 (turn 2). A target
			// before all turns stays on index 0.
			int restorableStatusIndex = 0;
			for (int i = 0; i < _turn.Count; i++)
			{
				if (_turn[i] <= turn)
					restorableStatusIndex = i;
				else
					break;
			}
			SetStatus(_statusAtTurn[restorableStatusIndex]);
		}

		public void UpdateStatus()
		{
			if (cell != null)
			{
				SetVisualStatus(cell.status);
				UpdateBridges();
			}
		}
		
		public void SetStatus(CellStatus status)
		{
			// Only the data changes here; the visuals follow when UpdateStatus runs.
			if (cell != null)
				cell.status = status;
		}

		private void UpdateBridges()
		{
			// The static field model is shared by all cells and queried with this cell's
			// coordinate.
			var model = CktvFieldController.FieldModel;
			int bridgeIndex = -1;
			bool hasBridge = model.DoesCellHasBridge(coord);
			bridgesFrame.SetActive(hasBridge);
			if (hasBridge)
			{
				bridgeIndex = model.GetActiveBridgeIndex(coord);
				if (bridgeIndex >= 0)
					bridgePivot.localRotation = Quaternion.Euler(0f, 0f, _bridgeDirs[bridgeIndex]);
			}
			// The frame shows whenever the defender has any bridges, but the bridge itself appears
			// only when an active direction was found.
			bridge.SetActive(hasBridge && bridgeIndex >= 0);
		}
		
		private void SetVisualStatus(CellStatus status)
		{
			// A repeat of the same status is skipped only when its index is non-negative. A status
			// mapping to a negative index is reprocessed every time, which re-applies the fog.
			int statusIndex = (int)status - 1;
			int prevStatusIndex = (int)_fromStatus - 1;
			if (statusIndex >= 0 && _fromStatus == status)
				return;
			
			animations.Stop();
			UIAnimationList anims;
			switch (status)
			{
				case CellStatus.Idle:
					// The previous prefab is removed only if the previous status had a slot.
					if (prevStatusIndex >= 0)
					{
						RemoveStatusAt(prevStatusIndex);
						anims = UIAnimationAutoPlayUtil.GetAnimationsFiltered(animations, TURN_OFF_FLT);
						anims.Play();
						anims.Clear();
					}
					fog.SetState(CktvFog.FogState.On);
					break;
				case CellStatus.Available:
				case CellStatus.Fight:
				case CellStatus.Win:
				case CellStatus.Lose:
					if(prevStatusIndex >= 0)
						RemoveStatusAt(prevStatusIndex);
					CreateStatusAt(statusIndex);
					// Coming out of Idle, the fog is lifted and the scale-up plays; a change
					// between non-Idle statuses plays the turn animation instead.
					if (_fromStatus == CellStatus.Idle)
					{
						fog.SetState(CktvFog.FogState.Off);
						anims = UIAnimationAutoPlayUtil.GetAnimationsFiltered(animations, SCALE_ON_FLT);
					}
					else
					{
						anims = UIAnimationAutoPlayUtil.GetAnimationsFiltered(animations, TURN_ON_FLT);
					}
					anims.Play();
					anims.Clear();
					break;
			}
			_fromStatus = status;
		}

		private void RemoveStatusAt(int index)
		{
			var prevStatus = statuses[index];
			// The slot is nulled so later lookups, such as PlayOrStopLoseAnimation, see no status
			// there.
			statuses[index] = null;
			prevStatus.Remove();
		}

		private void CreateStatusAt(int index)
		{
			var hexCellVisualStatus = CreateNGUI<AttackerHexCellVisualStatus>(_statusPrefabs[index], _animationsTransform);
			hexCellVisualStatus.InitForCktv(cell);
			hexCellVisualStatus.InitCoord(coord);
			statuses[index] = hexCellVisualStatus;
			NGUITools.MarkParentAsChanged(gameObject);
			hexCellVisualStatus.Enable();
			// This starts the lose animation only when the cell's status is Lose, because of the
			// check inside PlayOrStopLoseAnimation.
			PlayOrStopLoseAnimation(true);
		}

		private Transform _animationsTransform
		{
			// The transform is fetched once and cached; new status prefabs are parented under the
			// animations object.
			get { return _cachedAnimationsTransform ?? (_cachedAnimationsTransform = animations.transform); }
		}
	}
}
