/*
 * Drives the campaign map screen: it indexes non-hidden missions by chapter, builds one plate per
 * map location for the selected chapter, and lets the player pick a plate and open a side panel
 * for its mission. On activation it builds the visibility sets and starts
 * MapReorganizationCoroutine, which locks input, animates the last completed mission, hides
 * blocked missions, reveals new ones, chooses a plate to select, then restores control and tries a
 * series of popups. Chapter changes go through ChapterSelectionPanel, whose callback
 * OnChapterSelected clears and repopulates the plates. Map scrolling stays on only while no object
 * has asked to disable it and the screen can be controlled, and auto-scroll moves the map toward
 * the focused plate each LateUpdate.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3
{

	/// <summary>
	/// Subscribes to weapon-upgrade, body-skin and item-equipped messages on each activation and
	/// drops every subscription on deactivation.
	/// </summary>
	public class PVECampaignScreen : TreeNodesScreen, Message.ISubscriber, MessageBodySkinAdded.ISubscriber, MessageItemEquipped.ISubscriber, MessageWeaponUpgradeBought.ISubscriber
	{
		public GameObject		Blocker;
		public CampaignMap		CampaignMap;
		public CampaignSelection CampaignSelection;
		public ChapterSelectionPanel	ChapterSelectionPanel;
		public ChapterInfoOverlayPlate	ChapterInfoOverlayPlate;

		public IntelPlate	  IntelPlate;
		public UIWidget		ArrowRestrictionZone;

		public GameObject		Highlighter;
		public GameObject		DefaultBackground;

		/// <summary>
		/// Static, so it outlives the screen instance; the coroutine copies it at start and clears
		/// it when a completion is animated, so selection then falls back to other rules.
		/// </summary>
		private static string		_lastSelectedMissionId;
		/// <summary>
		/// False from activation until the reorganization ends, so selections made by the animation
		/// do not overwrite the remembered mission id or the per-chapter memory.
		/// </summary>
		private	bool			_shouldUpdateLastSelected;

		/// <summary>
		/// Built only on the first activation and then reused; keyed by chapter_id and holding each
		/// chapter's non-hidden missions ordered by order_number.
		/// </summary>
		private Dictionary<InternedString, List<MissionRef>>	_missionsByChapter;
		/// <summary>
		/// Gates plate clicks, the play button and map presses; ToggleMapCanBeControlled also uses
		/// it to keep scrolling off while it is false.
		/// </summary>
		private bool				_canBeControlled;

		private MissionRef							_lastCompletedMission;
	
		/// <summary>
		/// Filled by UpdateMissionsVisibility and consumed by the coroutine; missions are hidden
		/// before any are shown.
		/// </summary>
		private HashSet<MissionRef>						_missionsToHide = new HashSet<MissionRef>();
		private Dictionary<ChapterRef, HashSet<MissionRef>>	_missionsToShow = new Dictionary<ChapterRef, HashSet<MissionRef>>();
		private bool		  _isAnimatingLastCompletion;

		private ChapterRef _selectedChapter;

		private bool					  _chapterAvailable;
		/// <summary>
		/// Starts true and is cleared only at the very end of the coroutine, after the delayed
		/// action runs, while IsReorganizing drops earlier, before the final selection is made.
		/// </summary>
		private bool					  _reorganizationInProgress = true;
		/// <summary>
		/// Set when a chapter change populated plates outside reorganization; Update then runs
		/// CheckSelection and clears it.
		/// </summary>
		private bool					  _chapterChangedCheckSelection;
		
		private MissionNodePlate			  _selectedPlate;
		private MissionNodePlate			  _focusedPlate;
		private bool					  _autoScroll;
		/// <summary>
		/// Remembers whether the current auto-scroll also disabled manual scrolling; a map press
		/// cancels auto-scroll only when this is false.
		/// </summary>
		private bool					   _autoScrollBlocksScroll;

		/// <summary>
		/// Offset added to the plate's target position: (0, -80, 0) with no side panel, or minus
		/// half the panel width on x so the plate sits beside it.
		/// </summary>
		private Vector3 _autoScrollFocusShift;

		public float	Speed						 = 10f;
		public float	AutoScrollDamping			   = 5;

		private Colorizer _colorizer;

		/// <summary>
		/// Static flag; when it is still true after reorganization the side panel is reopened for
		/// the chosen plate.
		/// </summary>
		public static bool				  LastTimeSidePanelWasShown = false;
		private static Dictionary<ChapterRef, MissionRef> _lastSelectedMissionInChapter = new Dictionary<ChapterRef, MissionRef>();

		private CampaignScreenSidePanel	_currentSidePanel;

		private Action<PVECampaignScreen> _delayedInitAction;
		private MissionRef _missionToSelectAfterReorganization;
		/// <summary>
		/// Each object that has disabled map scrolling; scrolling comes back only once the set is
		/// empty. A HashSet, so repeated disables by one object count once.
		/// </summary>
		private HashSet<UnityEngine.Object> _mapScrollDisablers = new HashSet<UnityEngine.Object>();

		public event Action<ChapterRef> onChapterMissionsAvailable;

		public bool IsChapterAvailable
		{
			// False while a reorganization is running even if the chapter itself is available.
			get { return _chapterAvailable && !_reorganizationInProgress; }
		}

		public bool IsChapterSelectionAvailable
		{
			get { return !_reorganizationInProgress; }
		}

		public bool FinishedInitialization { get; private set; }

		public ChapterRef SelectedChapter
		{
			get
			{
				return _selectedChapter;
			}
		}

		public CampaignScreenSidePanel CurrentSidePanel
		{
			get { return _currentSidePanel; }
		}

		public bool HasSidePanel
		{
			get { return _currentSidePanel != null; }
		}

		public bool IsReorganizing { get; private set; }

		/// <summary>
		/// If a reorganization is running, the action is stored and run at the end of the
		/// coroutine, replacing any earlier stored action; otherwise it runs at once.
		/// </summary>
		public void Init(Action<PVECampaignScreen> delayedInitAction)
		{
			if (IsReorganizing)
			{
				_delayedInitAction = delayedInitAction;
			}
			else
			{
				delayedInitAction.InvokeEvent(this);
			}
		}

		/// <summary>
		/// Overwrites the stored action even when no reorganization is running; it runs only when
		/// the next coroutine finishes.
		/// </summary>
		public void SetReorganizationFinalizer(Action<PVECampaignScreen> delayedInitAction)
		{
			_delayedInitAction = delayedInitAction;
		}

		public void ResetDelayedAction()
		{
			_delayedInitAction = null;
		}
		
		/// <summary>
		/// The plate is looked up in _currentChapterPlates, which OnChapterSelected rebuilds, so
		/// the chapter is selected before GetPlate is called.
		/// </summary>
		public void SelectMission(MissionRef mission)
		{
			if (!Env.play.IsMissionShown(mission.id)) return; // Guard against a mission that is not shown.


			SelectChapter(mission.chapter_ref);

			MissionNodePlate plate = GetPlate(mission);
			
			SetSelection(plate);
		}
		
		/// <summary>
		/// Only plates of the current chapter are searched; the HasMission check is needed because
		/// a plate is found by location and may hold other missions.
		/// </summary>
		public bool SelectMissionInCurrentRegion(MissionRef mission)
		{
			if (!Env.play.IsMissionShown(mission.id)) return false; // Guard against a mission that is not shown.

			var plate = GetPlate(mission);
			if (plate != null && plate.HasMission(mission))
			{
				SetSelection(plate);		
				return true;
			}
			return false;
		}

		private void Awake()
		{
			_colorizer = GetComponent<Colorizer>();
		}

		private void Start()
		{
			CampaignMap.OnPress += OnMapPress;
		}

		/// <summary>
		/// CheckSelection waits for the frame after a chapter change, when the new plates exist. An
		/// external Env.isSidePanel request closes the panel and is then reset.
		/// </summary>
		private void Update()
		{
			if(_chapterChangedCheckSelection)
			{
				CheckSelection();				
				_chapterChangedCheckSelection = false;
			}

			if( Env.isSidePanel )
			{
				HideCurrentSidePanel();
				Env.isSidePanel = false;
			}
		}
		
		public override string	TopPanelTitle
		{
			get { return "LID_CAMPAIGN_SCREEN_TITLE"; }
		}

		public override BottomBoard.Category	BottomBoardCategory
		{
			get { return BottomBoard.Category.Campaign; }
		}

		public override Action	Play
		{
			get { return OnPlayButton; }
		}

		public override bool	IsCached()
		{
			return true;
		}

		/// <summary>
		/// The order matters: the mission index must exist before plates are built, the animation
		/// decision must precede UpdateMissionsVisibility, and the chapter panel must have its
		/// callback before the coroutine selects chapters.
		/// </summary>
		protected override void	OnActivate()
		{
			_shouldUpdateLastSelected = false;

			if (_missionsByChapter == null)
			{
				_missionsByChapter = new Dictionary<InternedString, List<MissionRef>>();

				List<MissionRef> missions = Env.play.reference.GetAll<MissionRef>();
				List<MissionRef> sortedMissions = missions.OrderBy(m => m.order_number).ToList();
				for (int i = 0; i < sortedMissions.Count; i++)
				{
					MissionRef oneMissionRef = sortedMissions[i];
					// Hidden missions never enter the index, so no plate is ever created for them.
					if(oneMissionRef.hidden) continue;				

					List<MissionRef> references = null;
					if (!_missionsByChapter.TryGetValue(oneMissionRef.chapter_id, out references))
					{
						references = new List<MissionRef>();
						_missionsByChapter.Add(oneMissionRef.chapter_id, references);
					}
					references.Add(oneMissionRef);
				}
				foreach (List<MissionRef> references in _missionsByChapter.Values)
				{
					references.Sort((a, b) => a.order_number.CompareTo(b.order_number));
				}
			}

			CampaignMap.OnActivate();
			CampaignSelection.SetTarget(null);
			ToggleHighlighter(false);

			_lastCompletedMission = Env.play.GetLastCompletedMission();

			// A completion is animated only when a last completed mission exists, its completion
			// flag is set and the map changes have not been shown yet; bot missions of
			// PVPWalledGardenBotRef type skip the animation but still reset the remembered
			// selection.
			if (_lastCompletedMission != null && Env.staticData.LastMissionCompleted && !Env.staticData.MapChangesShowed)
			{
				_isAnimatingLastCompletion = !(_lastCompletedMission is PVPWalledGardenBotRef);
				_lastSelectedMissionId = null;
			}
			else
			{
				_isAnimatingLastCompletion = false;
			}
			
			UpdateMissionsVisibility();

			ChapterSelectionPanel.Init(OnChapterSelected);
			// Started after subscriptions are not yet made; the coroutine itself sets
			// MapChangesShowed so the animation plays once.
			StartCoroutine(MapReorganizationCoroutine());

			GameMessenger.Get<MessageWeaponUpgradeBought>().Subscribe(this);
			GameMessenger.Get<MessageBodySkinAdded>().Subscribe(this);
			GameMessenger.Get<MessageItemEquipped>().Subscribe(this);			
		}

		/// <summary>
		/// Only per-activation state is reset; the mission index and the static selection memory
		/// survive for the next activation.
		/// </summary>
		protected override void	OnDeactivate()
		{
			CampaignMap.OnDeactivate();
			_missionsToHide.Clear();
			_missionsToShow.Clear();
			_mapScrollDisablers.Clear();

			_lastCompletedMission = null;
			_isAnimatingLastCompletion = false;

			_selectedChapter = null;

			_selectedPlate = null;
			_focusedPlate = null;

			_autoScroll = false;
			_autoScrollBlocksScroll = false;

			_currentSidePanel = null;

			GameMessenger.UnsubscribeFromAll(this);
		}
		
		public override string	GetScreenName()
		{
			if (_selectedChapter != null)
			{
				// Example: episode_id 3 with a CampaignScreenSidePanelTimer open gives the full
				// type name with the prefix stripped, so the result is "PVEregion3Timer"; with no
				// panel it is "PVEregion3".
				return "PVEregion" + _selectedChapter.episode_id + (_currentSidePanel != null ? _currentSidePanel.GetType().ToString().Replace("Zenmetor.ContractKiller3.CampaignScreenSidePanel", string.Empty) : string.Empty);
			}
			else
			{
				return "PVECampaignScreen";
			}
		}
		
		/// <summary>
		/// Nulling the field makes OnChapterSelected treat the same chapter as a change, so the
		/// overlay, map and plates are rebuilt.
		/// </summary>
		public void	Refresh()
		{
			ChapterSelectionPanel.Refresh();
			ChapterRef chap = _selectedChapter;
			_selectedChapter = null;
			OnChapterSelected(chap);
		}
		
		protected void SetSelection(MissionNodePlate plate)
		{
			SetSelection(plate, true);
		}

		/// <summary>
		/// Selects the plate's chapter first; during animations showSelector is false so the
		/// selection marker stays off. Focusing starts auto-scroll that blocks manual scrolling.
		/// </summary>
		protected void SetSelection(MissionNodePlate plate, bool showSelector)
		{
			SelectChapterWithPlate(plate);

			CampaignSelection.SetTarget(showSelector ? plate : null);

			SetFocusedPlate(plate, true);
			this.CampaignSelection.ToggleFullMode(false);
			
			base.SetSelection(plate);			
		}
		
		protected override void UpdatePlates()
		{
		}

		/// <summary>
		/// While a side panel is open, clicking the already selected plate does nothing; the plate
		/// is assumed to be a MissionNodePlate.
		/// </summary>
		public override void OnPlateClicked(TreeNodePlate plate)
		{
			if (!_canBeControlled) return;

			if (_currentSidePanel != null)
			{
				if (plate == _selectedPlate) return;
			}

			if (!(plate as MissionNodePlate).CanBeSelected) return;
			
			base.OnPlateClicked(plate);

			ShowSidePanelForSelectedPlate();
		}

		public override void OnPlatePressed(TreeNodePlate plate, bool pressed)
		{
			base.OnPlatePressed(plate, pressed);
			
			// Shrinks the selection marker to 85 percent while the plate is held and restores it
			// on release.
			CampaignSelection.SetTargetScale(pressed ? 0.85f : 1f);
		}

		public override IEnumerable<TreeNodeRef> GetRootNodeRefs()
		{
			return null;
		}

		protected override bool IsRefEarned(string id)
		{
			return false;	   
		}
		 
		protected override bool IsRefLocked(string id)
		{
			return false;
		}
		
		/// <summary>
		/// _selectedPlate is always updated, but the remembered ids are written only after the
		/// reorganization has finished.
		/// </summary>
		protected override void OnSelectionChanged(TreeNodePlate selectedPlate)
		{
			_selectedPlate = selectedPlate as MissionNodePlate;

			if (!_shouldUpdateLastSelected) return;

			if (_selectedPlate != null && _selectedPlate.CurrentMission != null)
			{
				_lastSelectedMissionId = _selectedPlate.CurrentMission.id;
			}

			if (_selectedChapter != null && _selectedPlate != null)
			{
				_lastSelectedMissionInChapter[_selectedChapter] = _selectedPlate.CurrentMission;
			}
		}
				
		/// <summary>
		/// The first press opens a side panel for the selected plate; once a panel is open, presses
		/// go to that panel. Nothing happens while the chapter info overlay is shown.
		/// </summary>
		public void OnPlayButton()
		{
			if (!_canBeControlled) return;
			if (ChapterInfoOverlayPlate.IsActive()) return; 
			if (_currentSidePanel == null)
			{
				ShowSidePanelForSelectedPlate();
			}
			else
			{
				_currentSidePanel.OnPlayButton();
			}
		}

		protected override Vector3 GetNodeCoords(TreeNodeRef nodeRef)
		{
			var missionRef = nodeRef as MissionRef;
			// The location's x and y become a Vector2, converted to a Vector3 with z equal to
			// zero.
			return new Vector2(missionRef.location_ref.x, missionRef.location_ref.y);
		}
		
		private void AddMissionToShow(MissionRef mission)
		{
			HashSet<MissionRef> missions = null;
			if (!_missionsToShow.TryGetValue(mission.chapter_ref, out missions))
			{
				missions = new HashSet<MissionRef>();
				_missionsToShow.Add(mission.chapter_ref, missions);
			}

			missions.Add(mission);
		}

		/// <summary>
		/// Example: if the last completed mission blocks two missions, of which one still passes
		/// IsMissionShown with the extra flag, only that one is queued for hiding; its shown
		/// children and the first shown mission of its set are queued for showing by chapter.
		/// </summary>
		private void UpdateMissionsVisibility()
		{
			_missionsToHide.Clear();
			_missionsToShow.Clear();

			// With no completion to animate both sets stay empty and the coroutine has nothing to
			// hide or show.
			if (!_isAnimatingLastCompletion) return;

			for (int i = 0; i < _lastCompletedMission.blocks_missions_if_completed.Count; i++)
			{
				InternedString id = _lastCompletedMission.blocks_missions_if_completed[i];
				bool shown = Env.play.IsMissionShown(id, true);
				if (shown)
				{
					_missionsToHide.Add(Env.play.reference.Get<MissionRef>(id));
				}
			}

			for (int i = 0; i < _lastCompletedMission.Children.Count; i++)
			{
				MissionRef missionRef = _lastCompletedMission.Children[i] as MissionRef;
				bool shown = Env.play.IsMissionShown(missionRef.id);
				if (shown)
				{
					AddMissionToShow(missionRef);
				}
			}
			
			if (_lastCompletedMission.missions_set_ref != null)
			{
				for (int i = 0; i < _lastCompletedMission.missions_set_ref.missions.Count; i++)
				{
					MissionRef missionRef = _lastCompletedMission.missions_set_ref.missions[i];
					bool shown = Env.play.IsMissionShown(missionRef.id);
					if (shown)
					{
						AddMissionToShow(missionRef);
						// Since only one mission from missions_set can be completed. maybe this is not the best solution.
						break;
					}
				}
			}						
		}

		/// <summary>
		/// Selection is cleared before the base removes plates, and the location map is emptied so
		/// GetPlate finds nothing until Populate runs again.
		/// </summary>
		protected override void ClearAll()
		{
			SetSelection(null);
			
			base.ClearAll();

			_currentChapterPlates.Clear();
		}

		/// <summary>
		/// A chapter with no entry in the index yields no plates. Every created plate is then
		/// shown, and each UIRect under the nodes parent is told its parent changed.
		/// </summary>
		protected override void Populate()
		{
			ClearAll();
			if (_selectedChapter == null) return;

			List<MissionRef> missionsInCurrenChapter = null;
			// If the chapter has no entry, an empty list is used so no plates are created.
			if (!_missionsByChapter.TryGetValue(_selectedChapter.id, out missionsInCurrenChapter)) 
			{
				// asset "ChapterRef/" + item.id + ".asset" does not exist...
				missionsInCurrenChapter = new List<MissionRef>();
			}

			CreatePlates(missionsInCurrenChapter.Cast<TreeNodeRef>());
			for(int i = 0; i < _plates.Count; ++i)
				(_plates[i] as MissionNodePlate).SetShown(true);

			var rects = NodesParent.GetComponentsInChildren<UIRect>();
			foreach(var r in rects) r.ParentHasChanged();
		}

		/// <summary>
		/// One plate per location in the current chapter; missions sharing a location share a
		/// plate.
		/// </summary>
		private Dictionary<LocationRef, MissionNodePlate>	_currentChapterPlates = new Dictionary<LocationRef, MissionNodePlate>();

		protected override void CreatePlates(IEnumerable<TreeNodeRef> refs)
		{
			foreach (var r in refs)
			{
				CreatePlate(r);
			}
		}

		/// <summary>
		/// Trace: a shown mission always gets a plate. A mission not shown gets one only while
		/// reorganizing with a completion animation and when IsMissionShown with the extra flag is
		/// true for it; every other case returns null.
		/// </summary>
		protected override TreeNodePlate CreatePlate(TreeNodeRef nodeRef)
		{
			MissionRef mission = nodeRef as MissionRef;

			// Missions of other chapters are skipped, so plates only ever belong to
			// _selectedChapter.
			if (_selectedChapter != mission.chapter_ref) return null;

			bool currentlyInvisible = !Env.play.IsMissionShown(mission.id);
			bool exists = currentlyInvisible;

			if (_isAnimatingLastCompletion)
			{
				exists = !Env.play.IsMissionShown(mission.id, true);
			}

			if ((currentlyInvisible && exists) || (!IsReorganizing && currentlyInvisible && !exists))
				return null;

			// An existing plate at the same location is reused and gets the extra mission added to
			// it.
			MissionNodePlate plate = GetPlate(mission);
			if (plate == null)
			{
				plate = CreateMissionPlate();				
				plate.SetMarkerRestrictionWidget(ArrowRestrictionZone);
				plate.Chapter = mission.chapter_ref;
				plate.SetState(TreeNodePlateState.AVAILABLE);
				plate.transform.localPosition = GetNodeCoords(mission);
				AddPlate(mission.location_ref, plate);
				// New plates start hidden; Populate shows them after all plates are built.
				plate.SetShown(false);
			}

			// True only during an animated reorganization for a shown mission that fails
			// IsMissionShown with the extra flag; such a mission gets a plate but is not added to
			// it.
			bool needHideIcons = IsReorganizing && exists && !currentlyInvisible;

			if (!needHideIcons)
			{
				plate.AddMission(mission);
			}
			
			// Once any mission on a plate is PVP the plate stays marked PVP; this later routes the
			// side panel to the PVP screen.
			if(mission.mission_type == MissionType.pvp)
			{
				plate.IsPVP = true;
			}

			return plate;
		}

		/// <summary>
		/// Registers the plate in _plates only; the caller adds it to the location map.
		/// </summary>
		private MissionNodePlate CreateMissionPlate()
		{
			MissionNodePlate plate = MissionNodePlate.Create();
			
			plate.gameObject.PlaceUnder(NodesParent);
			plate.Init(this, null);
			
			_plates.Add(plate);
			
			return plate;
		}
				
		/// <summary>
		/// Hides and empties the plate before removing it.
		/// </summary>
		protected override void DestroyPlate(TreeNodePlate plate)
		{
			MissionNodePlate missionPlate = plate as MissionNodePlate;

			missionPlate.SetShown(false);
			missionPlate.Clear();	  
			missionPlate.Remove();
		}
		
		/// <summary>
		/// Equipping an item from the endless mode unlock list reopens the side panel so it
		/// reflects the new state.
		/// </summary>
		public void OnItemEquipped(string itemId)
		{
			if(Env.play.rules.GetEndlessModeRules().consts.unlockSkins.Contains(itemId))
			{
				ShowSidePanelForSelectedPlate();
			}
		}

		/// <summary>
		/// Refreshes the panel only when an endless mode panel is open in its purchase-skin state
		/// and the added skin is on the unlock list.
		/// </summary>
		public void OnBodySkinAdded(string itemId)
		{
			if (string.IsNullOrEmpty(itemId)) return;
			if(!Env.play.rules.GetEndlessModeRules().consts.unlockSkins.Contains(itemId)) return;

			var endlessModepanel = _currentSidePanel as CampaignScreenSidePanelEndlessMode;

			if (endlessModepanel == null) return;
			if (endlessModepanel.type != CampaignScreenSidePanelEndlessMode.Type.PURCHASE_SKIN) return;

			ShowSidePanelForSelectedPlate();
		}

		/// <summary>
		/// The comparison is by reference; reselecting the same chapter only recomputes
		/// availability and fires the callback.
		/// </summary>
		private void OnChapterSelected(ChapterRef selectedChapter)
		{
			bool chapterByNewInstance = _selectedChapter != selectedChapter;
			_selectedChapter = selectedChapter;
			if (chapterByNewInstance)
			{
				ChapterInfoOverlayPlate.Init(_selectedChapter, Refresh);

				// With the info overlay active the map is destroyed, the default background shown,
				// play locked and no plates are created.
				if (ChapterInfoOverlayPlate.IsActive())
				{
					ChapterSelectionPanel.EnableModeSwitcher(ChapterInfoOverlayPlate.HasTimer);
					IntelPlate.Hide();

					CampaignSelection.SetTarget(null);
					_selectedPlate = null;

					if (ScreensManager.Instance != null) ScreensManager.Instance.BottomBoard.SetPlayButtonLock(true);

					DefaultBackground.gameObject.SetActive(true);
					CampaignMap.DestroyMap();
				}
				else
				{
					ChapterSelectionPanel.EnableModeSwitcher();
					IntelPlate.Init(_selectedChapter, _isAnimatingLastCompletion ? _lastCompletedMission : null);
					if (ScreensManager.Instance != null) ScreensManager.Instance.BottomBoard.SetPlayButtonLock(false);
					
					DefaultBackground.gameObject.SetActive(false);
					CampaignMap.OnChapterSelected(selectedChapter);
					// Colour set 1 is used for elite chapters, 0 for others.
					if(_colorizer != null) _colorizer.ApplyColors(selectedChapter.elite ? 1 : 0);
				}

				// Since the field was just assigned, this is true whenever the new chapter is
				// non-null.
				bool isNotFirstTime = _selectedChapter != null;
				if (isNotFirstTime)
				{
					Env.gameAnalytics.NAV__NAVIGATION(GetScreenName());
				}

				ClearAll();
				bool showInfo = ChapterInfoOverlayPlate.IsActive();
				if (!showInfo)
				{
					Populate();
				}

				// Deferred to Update, and skipped during reorganization because the coroutine
				// makes its own selection.
				_chapterChangedCheckSelection = !IsReorganizing && !showInfo;

			}

			// A chapter counts as available only when one is selected and the info overlay is not
			// shown.
			_chapterAvailable = _selectedChapter != null && !ChapterInfoOverlayPlate.IsActive();
			CheckRegionAvailabilityCallback();
		}

		/// <summary>
		/// A press stops an auto-scroll that left manual scrolling on; every release closes the
		/// side panel.
		/// </summary>
		private void OnMapPress(bool press)
		{
			if (!_canBeControlled) return;

			if (press && _autoScroll && !_autoScrollBlocksScroll)
			{
				ToggleAutoScroll(false);
			}

			if (!press) HideCurrentSidePanel();

		}

		#region MessageWeaponUpgradeBought callbacks
		
		/// <summary>
		/// Ignored while inactive or reorganizing; otherwise the panel is closed and all plate
		/// icons refreshed.
		/// </summary>
		public void OnWeaponUpgradeBought(PlayerWeaponRef weaponRef, WeaponUpgradeRef upgrade)
		{
			if (isActivated && !IsReorganizing)
			{
				HideCurrentSidePanel();
				_plates.ForEach(p => (p as MissionNodePlate).UpdateIcon());
			}
		}
		
		#endregion

		/// <summary>
		/// Runs once per activation. It disables control, plays completion, hide and show
		/// animations one plate at a time, then picks the plate to select in order: the requested
		/// mission, the remembered mission, the lowest order_number plate of the current chapter,
		/// then the first shown mission of any unlocked, visible chapter by order_number.
		/// </summary>
		private IEnumerator MapReorganizationCoroutine()
		{
			_reorganizationInProgress = true;

			var panelClipRegion = ScrollView.panel.baseClipRegion;
			var viewArea = new Vector2(panelClipRegion.z, 
									   ScrollView.panel.baseClipRegion.w);

			CampaignMap.Init(viewArea);

			IsReorganizing = true;

			string lastSelectedMissionId = _lastSelectedMissionId;

			float selectionDampingBefore = CampaignSelection.Damping;
			float autoScrollDampingBefore = AutoScrollDamping;
			// Damping is raised by 1.6, e.g. an AutoScrollDamping of 5 becomes 8, for faster moves
			// during the animation; both values are restored after control returns.
			CampaignSelection.Damping *= 1.6f;
			AutoScrollDamping *= 1.6f;
		   
			ToggleMapCanBeControlled(false);

			if (_isAnimatingLastCompletion)
			{
				ChapterSelectionPanel.Select(GetCurrentChapter());

				MissionNodePlate lastMissionPlate = GetPlate(_lastCompletedMission);

				if (lastMissionPlate != null)
				{
					SetSelection(lastMissionPlate, false);

					// Waits until auto-scroll has reached the completed plate before playing the
					// completion.
					while (_autoScroll)
					{
						yield return YieldWaiters.WaitForEndOfFrame;
					}

					lastMissionPlate.PlayCompletion();
					IntelPlate.TryPlayAnimation(lastMissionPlate);
					
					bool showHighlight = IntelPlate.IsAnimating();
					if (showHighlight)
					{
						ToggleHighlighter(true);
					}

					while (lastMissionPlate.IsAnimating() || IntelPlate.IsAnimating())
					{
						yield return YieldWaiters.WaitForEndOfFrame;
					}

					if (showHighlight)
					{
						ToggleHighlighter(false);
					}

					// The completed mission is taken off its plate only after both animations
					// finish.
					lastMissionPlate.RemoveMission(_lastCompletedMission);
				}

				yield return YieldWaiters.WaitForEndOfFrame;

				// Each hidden mission's chapter is selected first so its plate is in the location
				// map.
				foreach (MissionRef missionToHide in _missionsToHide)
				{
					SelectChapter(missionToHide.chapter_ref);

					MissionNodePlate oldPlate = GetPlate(missionToHide);

					if (oldPlate != null)
					{
						SetSelection(oldPlate, false);

						// Waits for the camera while the plate is shown, so a hidden plate does
						// not stall the loop.
						while (_autoScroll && oldPlate.IsShown)
						{
							yield return YieldWaiters.WaitForEndOfFrame;
						}

						oldPlate.PlayDisappear();

						while (oldPlate.IsAnimating())
						{
							yield return YieldWaiters.WaitForEndOfFrame;
						}

						oldPlate.RemoveMission(missionToHide);
					}
				}

				yield return YieldWaiters.WaitForEndOfFrame;

				// Chapters are visited by their order value; hidden or locked chapters are skipped
				// entirely.
				foreach (var kvp in _missionsToShow.OrderBy(kv => kv.Key.order))
				{
					if (kvp.Key.Get_hidden() || Env.play.IsChapterLocked(kvp.Key)) continue;

					SelectChapter(kvp.Key);

					foreach (MissionRef missionToShow in kvp.Value)
					{
						MissionNodePlate newPlate = GetPlate(missionToShow);

						if (newPlate != null)
						{
							SetSelection(newPlate, false);

							while (_autoScroll && newPlate.IsShown)
							{
								yield return YieldWaiters.WaitForEndOfFrame;
							}

							// The mission is added just before its appear animation, since
							// CreatePlate held it back.
							newPlate.AddMission(missionToShow);
							newPlate.PlayAppear();

							if (newPlate.IsKeyMission)
							{
								ToggleHighlighter(true);
							}

							while (newPlate.IsAnimating())
							{
								yield return YieldWaiters.WaitForEndOfFrame;
							}

							if (newPlate.IsKeyMission)
							{
								ToggleHighlighter(false);
							}
						}
					}
				}
			}

			Env.staticData.MapChangesShowed = true;

			yield return YieldWaiters.WaitForEndOfFrame;
			
			_isAnimatingLastCompletion = false;
			// Cleared before the final selection, so plates built from here use the normal
			// CreatePlate rules.
			IsReorganizing = false;

			MissionNodePlate plateToSelect = null;

			if (_missionToSelectAfterReorganization != null)
			{
				// An explicit request always reopens the side panel for that mission.
				LastTimeSidePanelWasShown = true;

				SelectChapter(_missionToSelectAfterReorganization.chapter_ref);
				plateToSelect = GetPlate(_missionToSelectAfterReorganization);

				_missionToSelectAfterReorganization = null;
			}
			else
			{
				if (!string.IsNullOrEmpty(lastSelectedMissionId))
				{
					MissionRef lastMission = Env.play.reference.Get<MissionRef>(lastSelectedMissionId);
					SelectChapter(lastMission.chapter_ref);
					plateToSelect = GetPlate(lastMission);
				}

				// Falls back when the remembered mission has no plate, its plate is empty or has
				// no current mission.
				if (plateToSelect == null || !plateToSelect.Missions.Any() || plateToSelect.CurrentMission == null)
				{
					SelectChapter(GetCurrentChapter());
					MissionNodePlate activePlate = null;
					for (int i = 0; i < _plates.Count; i++)
					{
						var plate = (MissionNodePlate)_plates[i];

						if (plate == null || plate.CurrentMission == null)
						{
							continue;
						}
						activePlate = CheckAndStoreLowerOrderMissionPlate(activePlate, plate);
					}
					plateToSelect = activePlate;
				}

				if (plateToSelect == null)
				{
					// Remembered so the chapter can be restored if no mission anywhere yields a
					// plate.
					ChapterRef lastAvailableChapter = _selectedChapter;

					foreach (MissionRef missionFromAnotherChapter in Env.play.reference.GetAll<MissionRef>().OrderBy(m => m.order_number))
					{
						if (missionFromAnotherChapter is PVPWalledGardenBotRef || missionFromAnotherChapter.hidden || missionFromAnotherChapter.chapter_ref == null || missionFromAnotherChapter.chapter_ref.Get_hidden() || Env.play.IsChapterLocked(missionFromAnotherChapter.chapter_ref)) continue;

						if (!Env.play.IsMissionShown(missionFromAnotherChapter.id)) continue;

						SelectChapter(missionFromAnotherChapter.chapter_ref);

						// A chapter showing the info overlay has no plates, so the search
						// continues.
						if (ChapterInfoOverlayPlate.IsActive()) continue;

						plateToSelect = GetPlate(missionFromAnotherChapter);

						if (plateToSelect != null)
						{
							break;
						}

					}

					if (plateToSelect == null && lastAvailableChapter != null)
					{
						SelectChapter(lastAvailableChapter);
					}
				}
			}
			
			if (plateToSelect != null)
			{
				SetSelection(plateToSelect);

				if (LastTimeSidePanelWasShown)
				{
					ShowSidePanelForSelectedPlate();
				}

				// Control returns only after the selection marker reaches its target, auto-scroll
				// stops and any panel animation ends.
				while (!CampaignSelection.IsTargetSelected || _autoScroll)
				{
					yield return YieldWaiters.WaitForEndOfFrame;
				}

				while (_currentSidePanel != null && _currentSidePanel.IsAnimating())
				{
					yield return YieldWaiters.WaitForEndOfFrame;
				}

			}
			else
			{
				SelectChapter(GetCurrentChapter());
			}

			ToggleMapCanBeControlled(true);

			CampaignSelection.Damping = selectionDampingBefore;
			AutoScrollDamping = autoScrollDampingBefore;

			Env.clan.TryToShowClanSeasonStart();
			Env.clan.TryToShowClanWarTrophiesReward();

			Env.rateMe.TryToShow();

			Env.play.TryToShowOneTimeOffer();

			Env.offers.TryShowLimitedTimeOfferPopup();
			Env.play.TryToShowCVAOffer();
			
			Env.play.TryToShowPVPEventRewardDialogs();

			Env.play.TryToShowClanWarsRewardDialog();
			
			Env.notifications.TryShowEnableAnyNotificationsPopup();
			Env.play.TryToShowStoryDialog(Env.play.GetLastCompletedMissionId(), StoryDialogPlacement.AfterMission);

			_shouldUpdateLastSelected = true;

			Env.events.TryShowNewVIPEventPopup();
			Env.play.TryToShowPresentationEarlyUnlockPopup();			

			Env.play.TryToShowSDExplanationDialog();

			Env.rewardEvents.TryToShowAlert();
			Env.rewardEvents.TryToShowRewards();

			// Runs the action stored by Init or SetReorganizationFinalizer, before chapter
			// availability is reported.
			_delayedInitAction.InvokeEvent(this);

			_reorganizationInProgress = false;

			CheckRegionAvailabilityCallback();
		}

		private MissionNodePlate GetPlate(string missionId)
		{
			return !string.IsNullOrEmpty(missionId) ? GetPlate(Env.play.reference.Get<MissionRef>(missionId)) : null;
		}

		/// <summary>
		/// Lookup is by location in the current chapter only, so the returned plate may not hold
		/// this mission; missions of other chapters give null.
		/// </summary>
		private MissionNodePlate GetPlate(MissionRef mission)
		{
			MissionNodePlate value = null;
			if (_currentChapterPlates.TryGetValue(mission.location_ref, out value))
			{
				return value;
			}

			return null;
		}
		
		private void AddPlate(LocationRef location, MissionNodePlate plate)
		{
			_currentChapterPlates.Add(location, plate);
		}

		private void ToggleHighlighter(bool highlighterEnabled)
		{
			Highlighter.SetActive(highlighterEnabled);
		}
	
		private void ToggleMapCanBeControlled(bool toggle)
		{
			_canBeControlled = toggle;
			Blocker.gameObject.SetActive(!toggle);
			ToggleMapScroll(toggle);
		}

		private void ToggleMapScroll(bool scrollEnabled)
		{
			ToggleMapScroll(scrollEnabled, this);
		}


		#region MapScroll
			
		/// <summary>
		/// Example: while a side panel and the screen itself both disable scrolling, re-enabling
		/// for the panel leaves it off until the screen also re-enables. On a real change momentum
		/// is cleared, a press and release is simulated when enabling, and the spring is turned
		/// off.
		/// </summary>
		public void ToggleMapScroll(bool scrollEnabled, UnityEngine.Object commander)
		{
			bool oldScrollState = ScrollView.enabled;
			if (scrollEnabled)
				_mapScrollDisablers.Remove(commander);
			else
				_mapScrollDisablers.Add(commander);
			
			var newScrollState = _mapScrollDisablers.Count == 0 && _canBeControlled;

			if(newScrollState == oldScrollState) return;
			ScrollView.enabled = newScrollState;
			ScrollView.currentMomentum = Vector3.zero;
			if (newScrollState)
			{
				ScrollView.Press(true);
				ScrollView.Press(false);
			}
			ScrollView.DisableSpring();
		}

		#endregion

		/// <summary>
		/// Missions with order_number -1 are ignored. Example: previous 12, current 7 returns
		/// current; on a tie the previous plate is kept.
		/// </summary>
		private MissionNodePlate CheckAndStoreLowerOrderMissionPlate(MissionNodePlate previous, MissionNodePlate current)
		{
			var storedMission = current.CurrentMission;

			if (storedMission.order_number != -1)
			{
				if (previous == null || storedMission.order_number < previous.CurrentMission.order_number)
				{
					return current;
				}
			}

			return previous;
		}

		/// <summary>
		/// Picks the first non-elite chapter by order that is neither completed nor locked, then
		/// the first such elite chapter, else the last non-hidden chapter; at least one non-hidden
		/// chapter must exist, as Last throws on an empty sequence.
		/// </summary>
		private ChapterRef GetLastAvailableChapter()
		{
			var chapter = Env.play.reference.GetAll<ChapterRef>().Where(c => !c.Get_hidden()).OrderBy(c => c.order).FirstOrDefault(c => !c.elite && !Env.play.IsChapterCompleted(c) && !Env.play.IsChapterLocked(c));

			if (chapter == null)
			{
				chapter = Env.play.reference.GetAll<ChapterRef>().Where(c => !c.Get_hidden()).OrderBy(c => c.order).FirstOrDefault(c => c.elite && !Env.play.IsChapterCompleted(c) && !Env.play.IsChapterLocked(c));
			}

			return chapter ?? Env.play.reference.GetAll<ChapterRef>().Where(c => !c.Get_hidden()).OrderBy(c => c.order).Last();
		}

		// An actually available current chapter.
		private ChapterRef GetCurrentChapter()
		{
			// Outside an animation, a last completed boss mission does not pin the chapter, so the
			// search for an unfinished chapter is used.
			if (!_isAnimatingLastCompletion)
			{
				MissionRef last = Env.play.GetLastCompletedMission();
				if (last != null && last.mission_type != MissionType.boss  ) 
					return last.chapter_ref; 
			}
			else if (_lastCompletedMission != null && _lastCompletedMission.chapter_ref != null)
			{
				return _lastCompletedMission.chapter_ref;
			}

			return GetLastAvailableChapter();
		}

		/// <summary>
		/// A null plate, or one with no current mission, leads to SelectChapter(null).
		/// </summary>
		private void SelectChapterWithPlate(TreeNodePlate plate)
		{
			MissionRef mr = plate == null ? null : (plate as MissionNodePlate).CurrentMission;
			SelectChapter( mr == null ? null : mr.chapter_ref);
		
		}
		
		
		/// <summary>
		/// If the selected plate is missing or belongs to another chapter, the plate of the mission
		/// remembered for this chapter wins; otherwise the first shown, selectable plate found in
		/// the map is used, or none.
		/// </summary>
		private void CheckSelection()
		{
			if(_selectedPlate == null ||_selectedPlate.Chapter != _selectedChapter)
			{	
				MissionRef last = null;
				
				_lastSelectedMissionInChapter.TryGetValue (_selectedChapter, out last);

				MissionNodePlate plate = null;
				
				if(_currentChapterPlates != null)
				foreach (var p in _currentChapterPlates.Values)
				{
					if (p.IsShown && p.CanBeSelected)
					{
						if( (last != null && p.CurrentMission == last) || (plate == null))
							plate = p;
					}
				}
				
				if (_selectedPlate != plate)
					SetSelection(plate);
			}
		}
		
		#region AutoScroll
		/// <summary>
		/// Runs after Update, so the scroll uses positions changed earlier in the same frame.
		/// </summary>
		private void LateUpdate()
		{
			if (_autoScroll)
			{
				AutoScrollToFocusedMission();
			}
		}
		
		private void ToggleAutoScroll(bool scrollEnabled)
		{
			ToggleAutoScroll(scrollEnabled, true);
		}

		/// <summary>
		/// The blocking choice is stored only when enabling; disabling always gives manual
		/// scrolling back.
		/// </summary>
		private void ToggleAutoScroll(bool scrollEnabled, bool blockMapScroll)
		{
			_autoScroll = scrollEnabled;
			if (scrollEnabled)
				_autoScrollBlocksScroll = blockMapScroll;

			if (_autoScroll)
			{
				ToggleMapScroll(!_autoScrollBlocksScroll);
			}
			else
			{
				ToggleMapScroll(true);
			}
		}

		public void SelectMissionAfterReorganization(MissionRef mRef)
		{
			_missionToSelectAfterReorganization = mRef;
		}

		/// <summary>
		/// The focus shift is taken from the panel present at call time, which is why
		/// ShowSidePanelForSelectedPlate focuses again after the panel is created.
		/// </summary>
		public void SetFocusedPlate(MissionNodePlate plate, bool blockScroll)
		{
			_focusedPlate = plate;
			ToggleAutoScroll(true, blockScroll);
			_autoScrollFocusShift = _currentSidePanel == null ? new Vector3(0, -80, 0) : new Vector3(-_currentSidePanel.GetSize().x / 2, 0, 0);
		}

		/// <summary>
		/// Nulling the field makes OnChapterSelected treat any chapter, even the current one, as a
		/// change.
		/// </summary>
		public void ForceSelectChapter(ChapterRef chapter)
		{
			_selectedChapter = null;
			SelectChapter(chapter);
		}

		public void SelectChapter(ChapterRef chapter)
		{
			SelectChapter(chapter, false);
		}

		public void SelectChapter(ChapterRef chapter, bool needHideSidePanel)
		{
			// Stays false until OnChapterSelected recomputes it.
			_chapterAvailable = false;

			if (needHideSidePanel)
				HideCurrentSidePanel();

			ChapterSelectionPanel.Select(chapter);
		}

		private void AutoScrollToFocusedMission()
		{
			if (_focusedPlate == null)
			{
				ToggleAutoScroll(false);
				return;
			}

			// Target scroll offset: the negated plate position plus the focus shift.
			var goalShift = -_focusedPlate.transform.localPosition + _autoScrollFocusShift;
			var colliders = ScrollView.GetComponentsInChildren<BoxCollider>(true);
			var panel = ScrollView.GetComponent<UIPanel>();

			// Example: a first collider 2000 wide, a view 1000 wide and MapSpeed 1 allow x shifts
			// within plus or minus 500; the y limits also subtract the top and bottom anchor
			// offsets.
			float halfPosibleXShift = (colliders[0].size.x - panel.GetViewSize().x) / 2 * CampaignMap.MapSpeed;
			float halfPosibleYShift = ((colliders[0].size.y - panel.GetViewSize().y)/2 - panel.topAnchor.relative) * CampaignMap.MapSpeed;
			float downPosibleYShift = ((colliders[0].size.y - panel.GetViewSize().y)/2 - panel.bottomAnchor.relative) * CampaignMap.MapSpeed;

			goalShift.x = Mathf.Clamp(goalShift.x, -halfPosibleXShift, halfPosibleXShift);
			goalShift.y = Mathf.Clamp(goalShift.y, -halfPosibleYShift, downPosibleYShift);
			// Subtracting the current scroll position turns the target into the remaining
			// distance.
			goalShift -= ScrollView.transform.localPosition * CampaignMap.MapSpeed;

			var distance = goalShift.magnitude;

			// The spring moves only part of the remaining distance each frame; auto-scroll stops
			// once under half a unit remains.
			goalShift = NGUIMath.SpringLerp(Vector3.zero, goalShift, AutoScrollDamping, RealTime.deltaTime);
			ScrollView.MoveRelative(goalShift);

			if (distance < 0.5f)
			{
				ToggleAutoScroll(false);
			}
		}
		
		#endregion

		/// <summary>
		/// A PVP plate opens the PVP landing screen instead of a panel; otherwise the panel is
		/// shown, then the marker goes into full mode and focus is recomputed for the new panel.
		/// </summary>
		public void ShowSidePanelForSelectedPlate()
		{
			if (ChapterInfoOverlayPlate.IsActive())	return;

			if (_selectedPlate == null)	return;

			MissionRef mission = _selectedPlate.CurrentMission;

			if (_selectedPlate.IsPVP)
			{
				ScreensManager.Instance.SwitchTo<PVPLandingScreen>();
				return;
			}
			else
			{
				ShowSidePanelForMission(mission);
			}
			
			CampaignSelection.SetTarget(_selectedPlate);

			SetFocusedPlate(_selectedPlate, true);
			this.CampaignSelection.ToggleFullMode(true);
			CampaignMap.ResetScale();
		}

		private void ShowSidePanelForMission(MissionRef mission)
		{
			ShowSidePanelForMission(mission, false);
		}

		/// <summary>
		/// Checks in order: endless missions, unmet requirements, timer locks, then briefing; the
		/// cheat flag reaches only the briefing panel.
		/// </summary>
		public void ShowSidePanelForMission(MissionRef mission, bool cheat)
		{
			ChapterSelectionPanel.ModeSwitcher.Activate(false);

			if (mission.mission_type == MissionType.endless)
			{
				ShowEndlessModePanel(mission);
			}
			else if (!Env.play.rules.IsMissionRequirementsMet(mission.id, Env.serverTime.UtcNow))
			{
				ShowLockedPanel(mission);
			}
			else if (Env.play.rules.IsMissionLockedByTimer(mission.id, Env.serverTime.UtcNow))
			{
				ShowTimerPanel(mission);
			}
			else { 
				ShowBriefingPanel(mission, cheat);
			}
		}

		private void ShowTimerPanel(MissionRef mission)
		{
			ShowSidePanel<CampaignScreenSidePanelTimer>(mission, () => CampaignScreenSidePanelTimer.Create(this));
		}

		private void ShowBriefingPanel(MissionRef mission, bool cheat)
		{
			ShowSidePanel<CampaignScreenSidePanel>(mission, cheat, () => CampaignScreenSidePanelBriefing.Create(this));
		}

		/// <summary>
		/// Example: with the mode unavailable and no unlock skin owned, the type is PURCHASE_SKIN
		/// unless IsEndlessMode is true; when available but CanPlayNow is false it is
		/// WAIT_FOR_COOLDOWN.
		/// </summary>
		private void ShowEndlessModePanel(MissionRef mission)
		{
			CampaignScreenSidePanelEndlessMode.Type type = CampaignScreenSidePanelEndlessMode.Type.READY_TO_PLAY;

			if (!Env.play.rules.GetEndlessModeRules().IsModeAvailable(Env.serverTime.UtcNow))
			{
				type = Env.play.rules.gameState.Inventory.HasAnyOfBodySkins(Env.play.rules.GetEndlessModeRules().consts.unlockSkins) ? CampaignScreenSidePanelEndlessMode.Type.READY_TO_PLAY : CampaignScreenSidePanelEndlessMode.Type.PURCHASE_SKIN;

				if (Env.play.rules.IsEndlessMode())
				{
					type = CampaignScreenSidePanelEndlessMode.Type.READY_TO_PLAY;
				}
			}
			else if (!Env.play.rules.GetEndlessModeRules().CanPlayNow(Env.serverTime.UtcNow))
			{
				type = CampaignScreenSidePanelEndlessMode.Type.WAIT_FOR_COOLDOWN;
			}

			ShowSidePanel<CampaignScreenSidePanelEndlessMode>(mission, () => CampaignScreenSidePanelEndlessMode.Create(this, type));
		}

		private void ShowLockedPanel(MissionRef mission)
		{
			ShowSidePanel<CampaignScreenSidePanelWeaponLock>(mission, () => CampaignScreenSidePanelWeaponLock.Create(this, mission.IsElite));
		}


		private T ShowSidePanel<T>(MissionRef mission, Func<CampaignScreenSidePanel> creationAction) where T : CampaignScreenSidePanel
		{
			return ShowSidePanel<T>(mission, false, creationAction);
		}

		/// <summary>
		/// Replacing an open panel hides it first and delays the new one by 0.4 seconds; the
		/// created panel must be a T, since the cast result is used directly.
		/// </summary>
		private T ShowSidePanel<T>(MissionRef mission, bool cheat, Func<CampaignScreenSidePanel> creationAction) where T : CampaignScreenSidePanel
		{
			float showDelay = _currentSidePanel == null ? 0f : 0.4f;
			if (_currentSidePanel != null)
			{
				_currentSidePanel.Hide();
				// The old panel's scroll disable is removed so it does not block scrolling after
				// it is gone.
				ToggleMapScroll(true, _currentSidePanel);
				_currentSidePanel = null;

				Env.gameAnalytics.NAV__NAVIGATION(GetScreenName());
			}
			ChapterSelectionPanel.Hide();
			IntelPlate.Hide();

			// The back button is routed to close the panel; HideCurrentSidePanel clears it again.
			if (ScreensManager.Instance != null) ScreensManager.Instance.TopBoard.SetBackAction(HideCurrentSidePanel);

			var panel = creationAction() as T;
			_currentSidePanel = panel;
			ToggleMapScroll(false, _currentSidePanel);
			panel.Init(mission, cheat);
			panel.Show(showDelay);

			LastTimeSidePanelWasShown = true;
			
			GameMessenger.Get<MessageBriefingSidePanelShowed>().Send(_currentSidePanel);

			Env.gameAnalytics.NAV__NAVIGATION(GetScreenName());

			return panel;
		}

		/// <summary>
		/// Clears the back action and the static shown flag even when no panel is open.
		/// </summary>
		public void HideCurrentSidePanel()
		{
			ChapterSelectionPanel.ModeSwitcher.Activate(true);

			if (ScreensManager.Instance != null) ScreensManager.Instance.TopBoard.SetBackAction(null);


			if (_currentSidePanel != null)
			{
				ChapterSelectionPanel.Show();
				IntelPlate.Show();
				ToggleMapScroll(true, _currentSidePanel);
				_currentSidePanel.Hide();
				_currentSidePanel = null;
				GameMessenger.Get<MessageBriefingSidePanelHided>().Send();
				if (_selectedPlate != null)
				{
					CampaignSelection.SetTarget(_selectedPlate);
					// Refocuses without blocking manual scrolling.
					SetFocusedPlate(_selectedPlate, false);
					this.CampaignSelection.ToggleFullMode(false);
				}
				Env.gameAnalytics.NAV__NAVIGATION(GetScreenName());
			}

			LastTimeSidePanelWasShown = false;
		}

		/// <summary>
		/// Fires only when a chapter is available and the reorganization has fully finished.
		/// </summary>
		private void CheckRegionAvailabilityCallback()
		{
			if (_chapterAvailable && !_reorganizationInProgress && onChapterMissionsAvailable != null)
			{
				onChapterMissionsAvailable(_selectedChapter);
			}
		}

	}
}
