/*
 * Shows one upgradable item at the tier its UpgradesScreen currently displays: name and tier
 * labels, stars, an icon, up to four parameter rows, power values, a tier-upgrade plate, a weapon
 * upgrade-all plate and a lock line marking the first locked level. Init stores the screen and
 * info provider, builds the plates, starts the icon load and fills the parameter rows, then
 * UpdateView refreshes the labels and moves the lock line after a short delay. The screen's
 * selection reaches OnSelectionChanged, which highlights the matching row, previews extra power
 * and fills the buy info plate. During Init the lock line is moved under the screen's NodesParent,
 * and OnDeactivate moves it back under this view.
 */
namespace Zenmetor.ContractKiller3 {
	using System;
	using System.Linq;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using Model;
	using Zenmetor.AOps;
	using Env = global::Env;
	using Game.Server;
	using UIAnimation;
	using static Zenmetor.UIAnimation.Interpolators;
	using Zenmetor.ContractKiller3.AOps;
	using UIUtil = Zenmetor.ContractKiller3.UIUtil;

	public class TierUpgradesView : UIElement {

		/// <summary>
		/// Size of the parameter row pool; only the first four distinct parameter types of a tier
		/// get a row, and any further types are not shown.
		/// </summary>
		private const int MAX_PARAMETERS = 4;

		public UIButton NextTierButton;
		public UIButton PrevTierButton;

		public LabelLocalization Name;
		public LabelLocalization CategoryLabel;
		public LabelLocalization TierLabel;
		public ItemStarsPlate Stars;
		public Transform IconParent;
		public LabelLocalization MainPowerLabel;
		public LabelLocalization MainPowerTitleLabel;
		public LabelLocalization SecondaryPowerLabel;
		public LabelLocalization SecondaryPowerTitleLabel;
		public LabelLocalization AdditionalPowerLabel;
		public LabelLocalization UpgradeTitleLabel;
		public Transform LockLine;
		public Transform ParametersRoot;
		public UpgradeInfoPlate UpgradeInfoPlate;

		public ITierUpgradePlate TierUpgradePlate;
		public ITierUpgradePlate UpgradeAllPlate;
		public float XOffset;
		public float XPadding;
		/// <summary>
		/// Horizontal distance per level; GetLevelX(level) = XOffset + XStep * level, so with
		/// XOffset 0 level 3 lands at 675.
		/// </summary>
		public float XStep = 225;
		public float YOffset = 4;
		public string UpgradeParameterPlatePrefab;
		public string BaseTierUpgradePlate;
		public string WeaponTierUpgradePlate;
		public string WeaponUpgradeAllPlate;
		public string UpgradeNodePlatePrefab;
		public bool allowSwitchTier;

		/// <summary>
		/// Created on the first InitParameters call and reused by every later Init; rows that are
		/// not needed are deactivated rather than destroyed.
		/// </summary>
		private UpgradeParameterPlate[] _parameters;

		/// <summary>
		/// One-based level from which upgrades are locked; 0 means nothing is locked, and
		/// IsLevelLocked then returns false for every level.
		/// </summary>
		private int _firstLockedLevel;
		/// <summary>
		/// Highest level among all upgrade refs of the visible tier, hidden ones included; the lock
		/// line is shown only when this level is locked.
		/// </summary>
		private int _maxLevel;
		private UIAnimationList _lockLineAnimations = new UIAnimationList(8);
		private IOperation _iconLoadingOp;
		private UpgradesIcon _icon;
		private IUpgradableParameterInfoProvider _infoProvider;
		private UpgradesScreen _upgradesScreen;
		private string _tierUpgradePlatePrefab;

		/// <summary>
		/// Parameter types whose rows get true as the third argument of the plate's Init.
		/// </summary>
		private List<UpgradeType> _shortViewIds = new List<UpgradeType>()
		{
			UpgradeType.base_parameter_player_health,
			UpgradeType.weapon_parameter_damage,
			UpgradeType.weapon_parameter_damage_per_charge
		};

		void Awake() {
			// Collects the lock line's animations that have the id "change"; LockLine must be
			// assigned before Awake runs.
			_lockLineAnimations.PopulateFrom(LockLine.gameObject, true, a => a.id == "change");
		}

		protected override void OnDeactivate() {
			// Cancels an icon load still running so it does not go on after the view is
			// deactivated.
			if(_iconLoadingOp != null) {
				_iconLoadingOp.Cancel();
				_iconLoadingOp = null;
			}
			
			// Undoes the reparenting done in Init, which puts the lock line under the screen's
			// NodesParent.
			Utils.PlaceUnderAndApplyLayer(LockLine.gameObject, this.transform);
			
			if (_lockLineAnimations != null) {
				_lockLineAnimations.Stop();
			}
		}

		/// <summary>
		/// Hides the plate unless every check passes: the provider is a PlayerWeaponDescriptor, its
		/// weapon ref exists, an upgrade-all exists for the provider's tier and matches the visible
		/// tier, its store item exists and is not hidden, no watchdog item id starts with the
		/// weapon id, and the tutorial has reached BuyUpgradeAll.
		/// </summary>
		private void InitUpgradeAllPlate() {

			bool toShow = true;
			UpgradeRef upgradeAll = null;

			var weaponDescriptor = _infoProvider as PlayerWeaponDescriptor;
			if (weaponDescriptor == null) {
				toShow = false;
			}
			
			PlayerWeaponRef weaponRef = null;
			if (toShow == true) {
				weaponRef = Env.play.reference.Get<PlayerWeaponRef>(weaponDescriptor.Id);
				if (weaponRef == null) {
					toShow = false;
				}
			}
			
			if (toShow == true) {
				upgradeAll = InventoryUtils.GetWeaponTierUpgradeAll(weaponRef, _infoProvider.UpgradeTier);
				if (upgradeAll == null) {
					toShow = false;
				} else if (upgradeAll.tier != _upgradesScreen.GetVisibleTier()) {
					toShow = false;
				}
			}
			
			if (toShow == true) {
				StoreItemRef si = Env.play.rules.GetStoreItemOf(upgradeAll.id);
				if (si == null || si.Get_hidden() == true) {
					toShow = false;
				}
			}
			
			if (toShow == true) {
				// Hide upgrading weapon
				bool tierUpgradeInProgress = Env.play.rules.gameState.WatchdogItems.Any(wd => wd.Id.StartsWith(weaponDescriptor.Id, StringComparison.Ordinal)); // StartsWith for cases when tier is upgraded but evolve is not started yet
				if (tierUpgradeInProgress == true) {
					toShow = false;
				}
			}
			
			// Tutorial
			if (toShow == true) {
				if (TutorialProps.CurrentStep < TutorialStep.BuyUpgradeAll) {
					toShow = false;
				}
			}
			
			if (toShow == false) {
				if (UpgradeAllPlate != null) {
					UpgradeAllPlate.gameObject.SetActive(false);
				}
				return;
			}

			// The plate is instantiated only on first need; an empty prefab path leaves it null,
			// and nothing is shown.
			if (UpgradeAllPlate == null) {
				if (string.IsNullOrEmpty(WeaponUpgradeAllPlate) == false) {
					UpgradeAllPlate = Utils.LoadAndInstantiate(WeaponUpgradeAllPlate).GetComponent<ITierUpgradePlate>();
					Utils.PlaceUnderAndApplyLayer(UpgradeAllPlate.gameObject, this.transform);
				}
			}
			
			if (UpgradeAllPlate == null) {
				return;
			}

			UpgradeAllPlate.Init(_upgradesScreen, upgradeAll);
			UpgradeAllPlate.gameObject.SetActive(true);
		}

		// Special case - weapons 'Evolve' and 'UpgradeAll' could be at the same place, so we need to place them so there's a place for two widgets
		private void CheckPlatePositions() {

			// With both plates active, the buttons are placed at plus and minus 55% of the
			// upgrade-all focus widget width (width 200 gives +110 for evolve and −110 for
			// upgrade-all); with only one active, its button is put back at 0, and the 0.001 test
			// skips setting a position that is already centred.
			bool isWeaponUpgradeAll = (UpgradeAllPlate != null
			                          && UpgradeAllPlate.gameObject.activeInHierarchy == true
			                          && (UpgradeAllPlate as WeaponUpgradeAllPlate) != null);
			bool isWeaponEvolve = (TierUpgradePlate != null && TierUpgradePlate.gameObject.activeInHierarchy == true
			                       && TierUpgradePlate is WeaponEvolvePlate);

			if (isWeaponUpgradeAll == true && isWeaponEvolve == true) {
				var upgradeAllWidth = Mathf.RoundToInt((UpgradeAllPlate as WeaponUpgradeAllPlate).GetFocusWidget().width * 0.55f);
				(TierUpgradePlate as WeaponEvolvePlate).buyButton.SetLocalX(upgradeAllWidth);
				(UpgradeAllPlate as WeaponUpgradeAllPlate).buyButton.SetLocalX(-upgradeAllWidth);
			} else if (isWeaponUpgradeAll == true) {
				var buyButton = (UpgradeAllPlate as WeaponUpgradeAllPlate).buyButton;
				if (Mathf.Abs(buyButton.localPosition.x) > 0.001f) {
					buyButton.SetLocalX(0);
				}
			} else if (isWeaponEvolve == true) {
				var buyButton = (TierUpgradePlate as WeaponEvolvePlate).buyButton;
				if (Mathf.Abs(buyButton.localPosition.x) > 0.001f) {
					buyButton.SetLocalX(0);
				}
			}
		}

		/// <summary>
		/// Evolution-tier refs use the weapon plate prefab and all other refs use the base one.
		/// With no tier upgrade ref, an existing plate is initialised with null and left as it is.
		/// With an empty prefab path the method returns without touching the plate.
		/// </summary>
		private void InitTierUpgradePlate() {
			var tierUpgradeRef = _infoProvider.GetTierUpgradeRef();
			if (tierUpgradeRef == null) {
				if (TierUpgradePlate != null) {
					TierUpgradePlate.Init(_upgradesScreen, null);
				}
				return;
			}

			string prefab;
			if (tierUpgradeRef.parameter_id == UpgradeType.weapon_parameter_evolution_tier) {
				prefab = WeaponTierUpgradePlate;
			} else {
				prefab = BaseTierUpgradePlate;
			}
			
			if (string.IsNullOrEmpty(prefab)) {
				return;
			}
			
			// An existing plate or a changed prefab path both lead to destroying the old plate and
			// instantiating a new one, so once a plate exists every call rebuilds it; the path is
			// remembered for the next comparison.
			if (TierUpgradePlate != null || _tierUpgradePlatePrefab != prefab) {
				if (TierUpgradePlate != null) {
					UnityEngine.Object.Destroy(TierUpgradePlate.gameObject);
				}
				TierUpgradePlate = Utils.LoadAndInstantiate(prefab).GetComponent<ITierUpgradePlate>();
				
				Utils.PlaceUnderAndApplyLayer(TierUpgradePlate.gameObject, this.transform);
				_tierUpgradePlatePrefab = prefab;
			}
			
			TierUpgradePlate.gameObject.SetActive(true);
			TierUpgradePlate.Init(_upgradesScreen, tierUpgradeRef);
		}

		/// <summary>
		/// The two fields must be set first because every Init step reads them, and InitParameters
		/// must set _maxLevel before UpdateView places the lock line.
		/// </summary>
		public void Init(UpgradesScreen upgradesScreen, IUpgradableParameterInfoProvider infoProvider) {
			_infoProvider = infoProvider;
			_upgradesScreen = upgradesScreen;
			
			InitTierUpgradePlate();
			InitUpgradeAllPlate();
			InitItemIcon();
			InitParameters();
			
			_lockLineAnimations.Stop();
			Utils.PlaceUnderAndApplyLayer(LockLine.gameObject, _upgradesScreen.NodesParent);
			// Parks the line at x 10000, so the first delayed UpdateLockLine callback finds it
			// more than 1 unit from the target and animates it in from there.
			LockLine.gameObject.transform.SetLocalX(10000);
			
			UpdateView(null);
			UpgradeInfoPlate.Init( _upgradesScreen.OnBuyButtonPressed );
			// Kept hidden until the delayed callback in UpdateLockLine decides whether the max
			// level is locked.
			LockLine.gameObject.SetActive(false);
			
			// Init tier switch arrows
			if (upgradesScreen.allowSwitchTier == false) {
				PrevTierButton.gameObject.SetActive(false);
				NextTierButton.gameObject.SetActive(false);
			} else {
				// Handle state of tier switch arrows
				var arrowLeftState = upgradesScreen.CanChangeTier(-1);
				var arrowRightState = upgradesScreen.CanChangeTier(1);
				
				// Every UIButton component on each arrow object is enabled or disabled according
				// to whether the screen can move one tier in that direction.
				var prevButton = PrevTierButton.gameObject.GetComponents<UIButton>();
				foreach (var button in prevButton) {
					button.SetButtonEnabled(arrowLeftState);
				}
				
				var nextButton = NextTierButton.gameObject.GetComponents<UIButton>();
				foreach (var button in nextButton) {
					button.SetButtonEnabled(arrowRightState);
				}
			}
		}

		public void CheatUpgradeAll() {
		}

		/// <summary>
		/// Name is always written, and the other labels only when assigned. onComplete is handed to
		/// UpdateLockLine, which calls it from its delayed callback and not before this method
		/// returns.
		/// </summary>
		public void UpdateView(Action onComplete = null) {
			Name.nonLocalizedText = _infoProvider.GetLocalizedName();
			if(CategoryLabel != null) {
				CategoryLabel.nonLocalizedText = _infoProvider.GetCategoryName();
			}
			if(TierLabel != null) {
				TierLabel.nonLocalizedText = _infoProvider.GetTierName();
			}
			if(UpgradeTitleLabel != null) {
				UpgradeTitleLabel.nonLocalizedText = _infoProvider.GetUpgradeScreenName();
			}
			if(Stars != null) {
				Stars.SetCount(_infoProvider.Tier);
			}
			if(TierUpgradePlate != null) {
				TierUpgradePlate.UpdateView();
			}
			if(UpgradeAllPlate != null) {
				UpgradeAllPlate.UpdateView();
			}
			CheckPlatePositions();
			UpdateLockLine(onComplete);
			UpdatePower();
		}
		
		/// <summary>
		/// Returns the local y of the first row whose type matches, or 0 when none does; inactive
		/// rows are searched too. Rows sit at −YOffset × index, so the third row with YOffset 4 is
		/// at −8. Init must have run first, because _parameters is null until then.
		/// </summary>
		public float GetParameterY(UpgradeType type) {
			for (int i = 0; i < _parameters.Length; ++i) {
				var parameter = _parameters[i];
				if (parameter.Type == type) {
					return parameter.transform.localPosition.y;
				}
			}
			return 0;
		}
		
		public float GetLevelX(int level) {
			return XOffset + XStep * level;
		}
		
		/// <summary>
		/// With no selection, every row is unselected, the extra-power preview is cleared, the buy
		/// info is hidden and the icon selects the base tier parameter. A plate counts as available
		/// if it is AVAILABLE or the provider returns a watchdog item for it, and only an available
		/// selection previews its value and power.
		/// </summary>
		public void OnSelectionChanged(TreeNodePlate selectedPlate) {
			UpgradeRef upgradeRef = null;
			bool available = false;
			StoreItemRef storeItem = null;
			var parameterType = UpgradeType.base_parameter_tier;
			if(selectedPlate != null) {
				// The selected plate must hold an UpgradeRef, because parameter_id is read from
				// the cast result without a null check.
				upgradeRef = selectedPlate.Ref as UpgradeRef;
				storeItem = _infoProvider.GetStoreItemForUpgrade(upgradeRef);
				available = selectedPlate.State == TreeNodePlateState.AVAILABLE || _infoProvider.GetWatchdogItem(storeItem, upgradeRef) != null;
				parameterType = upgradeRef.parameter_id;
			}
			UpdateParameters(upgradeRef, available);
			UpdatePower(available ? upgradeRef : null);
			UpdateBuyButtons(storeItem, selectedPlate);
			
			if(_icon != null) {
				_icon.Select(_infoProvider.GetUpgradeParameterShortName(parameterType));
			}
		}
		
		/// <summary>
		/// Destroys the previous icon first. When asset bundles are used and the item's pack is not
		/// UpToDate, it shows a loading indicator at 0.4 scale and checks once per end of frame
		/// until the Load callback sets the flag. It then instantiates the icon, fades IconParent
		/// in over 0.5 s if UI animations are enabled, and lets the provider adjust the icon.
		/// </summary>
		private IEnumerator IconLoadingCoroutine() {
			if(_icon != null) {
				Destroy(_icon.gameObject);
			}
			
			// Get pack id
			string packId = null;
			if (_infoProvider.Ref is IPackRef) {
				packId = (_infoProvider.Ref as IPackRef).pack_id;
			}
			// If pack is specified, load it before showing the icon
			if (Env.props.UseAssetBundles && string.IsNullOrEmpty(packId) == false) {
				var dlcStatus = Env.dlc.dlc.GetPackStatus(packId);
				if (dlcStatus != DLC.AssetBundlePack.Status.UpToDate) {
					// Show loading wheel
					var loadingIndicator = Utils.LoadAndInstantiate("GUI/Common/Prefabs/LoadingIndicator");
					Utils.PlaceUnderAndApplyLayer(loadingIndicator, IconParent);
					loadingIndicator.transform.SetLocalScale(0.4f);

					var loaded = false;
					Env.dlc.dlc.Load(packId, () => loaded = true, false, false, false);
					while (loaded == false) {
						yield return YieldWaiters.WaitForEndOfFrame;
					}

					Destroy(loadingIndicator);
				}
			}

			var path = _infoProvider.GetUpgradeIconPath();
			
			if(!string.IsNullOrEmpty(path)) {
				_icon = Utils.LoadAndInstantiate(path).GetComponent<UpgradesIcon>();
				Utils.PlaceUnder(_icon.gameObject, IconParent);
				_icon.CorrectTransform();

				if (Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0) {
					IconParent.gameObject.AddComponent<UIAnimationAlphaPanel>().Setup(0f, 1f, 0f, 0.5f, EasingType.Linear).Play();
				}

				_infoProvider.ModifyUpgradeIcon(_icon.gameObject);
			}
		}
		
		/// <summary>
		/// Cancels an unfinished earlier load before starting a new one, so a fast re-Init does not
		/// leave two loads running. The routine runs on Env.coroutineStarter rather than on this
		/// component.
		/// </summary>
		private IOperation InitItemIcon() {
			if(_iconLoadingOp != null && !_iconLoadingOp.isFinished) {
				_iconLoadingOp.Cancel();
				_iconLoadingOp = null;
			}
			
			_iconLoadingOp = UnityOperations.FromRoutine(IconLoadingCoroutine(), Env.coroutineStarter);
			return _iconLoadingOp;
		}
		
		private bool IsLevelLocked(int level) {
			// With _firstLockedLevel 3, levels 3 and above are locked and levels 1 and 2 are not.
			return _firstLockedLevel > 0 && level >=_firstLockedLevel;
		}
		
		/// <summary>
		/// The first requirement count that exceeds the item's upgrade count decides the lock: for
		/// counts [0, 2, 5] and 3 upgrades, index 2 is the first that exceeds, giving level 3. If
		/// no count exceeds it, the value stays 0.
		/// </summary>
		private void CalculateLockLevel() {
			var upgradesNumber = Env.play.rules.GetUpgradesNumber(_infoProvider.Id);
			var upgradeRequirements = _infoProvider.GetUpgradeRequirementsForTier(_upgradesScreen.GetVisibleTier());
			
			_firstLockedLevel = 0;
			for (int i = 0; i < upgradeRequirements.UpgradeCounts.Count; ++i) {
				var upgradeCount = upgradeRequirements.UpgradeCounts[i];
				if (upgradeCount > upgradesNumber) {
					_firstLockedLevel = i + 1;
					break;
				}
			}
		}
		
		private void UpdateBuyButtons(StoreItemRef storeItem, TreeNodePlate selectedPlate) {
			if (storeItem != null) {
				var unP = selectedPlate as UpgradeNodePlate;

				UpgradeInfoPlate.ShowItemInfo( storeItem, unP, _infoProvider ); 
			} else {
				UpgradeInfoPlate.Hide();
			}
		}
		
		/// <summary>
		/// Midway between the last unlocked and first locked level: with XOffset 0, XPadding 0,
		/// XStep 225 and first locked level 3, this is 450 + 112.5 = 562.5.
		/// </summary>
		private float GetLockX() {
			return XOffset + XPadding + XStep * (_firstLockedLevel - 1) + XStep / 2;
		}
		
		/// <summary>
		/// The lock level is computed at once, but the line is placed after a 0.5 s wait tied to
		/// this gameObject. If the screen is inactive by then, nothing happens and onComplete is
		/// not called. If the line is already within 1 unit of its target, onComplete is called at
		/// once. Otherwise a 0.4 s move starts, and onComplete is called only when nothing is
		/// selected or the selection is EARNED.
		/// </summary>
		private void UpdateLockLine(Action onComplete) {
			CalculateLockLevel();
			_lockLineAnimations.Stop();
			
			WaitForSecondsOperation waitOp = new WaitForSecondsOperation(0.5f, this.gameObject);
			waitOp.Do((_)=>{
				if (!_upgradesScreen.gameObject.activeInHierarchy) return;
				LockLine.gameObject.SetActive(IsLevelLocked(_maxLevel));
				
				_lockLineAnimations.Stop();
				var lockX = GetLockX();
				if (Mathf.Abs(LockLine.localPosition.x - lockX) < 1) {
					onComplete.InvokeEvent();
					return;
				}
				var moveAnimation = _lockLineAnimations.Find(g => g is UIAnimationMoveAbsolute) as UIAnimationMoveAbsolute;
				moveAnimation.Setup( LockLine.localPosition, new Vector2(lockX, LockLine.localPosition.y), 0.4f, 0.4f, EasingType.CircularOut );
				_lockLineAnimations.Play();
				
				var selection = _upgradesScreen.GetSelection();
				if (selection == null || selection.State == TreeNodePlateState.EARNED) {
					onComplete.InvokeEvent();
				}
			});
		}
		
		/// <summary>
		/// Rows show the distinct parameter types of the visible tier's non-hidden upgrades, in
		/// order; _maxLevel counts hidden ones as well.
		/// </summary>
		private void InitParameters() {
			if (_parameters == null) {
				_parameters = new UpgradeParameterPlate[MAX_PARAMETERS];
				for (int i = 0; i < MAX_PARAMETERS; ++i) {
					_parameters[i] = Utils.LoadAndInstantiate(UpgradeParameterPlatePrefab).GetComponent<UpgradeParameterPlate>();
					Utils.PlaceUnderAndApplyLayer(_parameters[i].gameObject, ParametersRoot);
					_parameters[i].transform.localPosition = new Vector3(0, -YOffset * i, 0);
				}
			}
			_maxLevel = 0;
			// The query is lazy, so each enumeration filters again and calls GetVisibleTier again.
			var upgradeRefsForCurrentTier = _infoProvider.GetRefs().Where(u => u.tier == _upgradesScreen.GetVisibleTier());
			foreach (var upgradeRef in upgradeRefsForCurrentTier) {
				if (upgradeRef.level > _maxLevel) {
					_maxLevel = upgradeRef.level;
				}
			}
			{
				var sortedUpgradesForTier = upgradeRefsForCurrentTier.Where(u => !Env.play.IsUpgradeHidden(u)).OrderBy(u => u.order);
				
				// Distinct keeps the first occurrence of each type, so rows follow the smallest
				// order value of each parameter type.
				var upgradeTypes = sortedUpgradesForTier.Select(u => u.parameter_id).Distinct().ToList();
				for (int i = 0; i < _parameters.Length; ++i) {
					var plate = _parameters[i];
					var isActive = i < upgradeTypes.Count;
					plate.gameObject.SetActive(isActive);
					if (isActive) {
						plate.Init(_infoProvider, upgradeTypes[i], _shortViewIds.Contains(upgradeTypes[i]));
					}
				}
			}
		}
		
		public void UpdateParameters() {
			UpdateParameters(null, false);
		}
		
		/// <summary>
		/// Only active rows change. The matching row is selected with the upgrade's value when
		/// available, or with 0 otherwise; every other row is unselected; each active row then
		/// refreshes its value.
		/// </summary>
		private void UpdateParameters(UpgradeRef upgradeRef, bool available) {
			foreach (var parameter in _parameters) {
				if (parameter.gameObject.activeSelf) {
					if (upgradeRef != null && parameter.Type == upgradeRef.parameter_id) {
						parameter.Select(available ? upgradeRef.parameter_value : 0);
					} else {
						parameter.Unselect();
					}
					parameter.UpdateValue();
				}
			}
		}
		
		/// <summary>
		/// When the provider can show last-tier upgrades and the visible tier is above 1, the main
		/// slot shows evolve power and the secondary slot shows base power under the weapon power
		/// title. Otherwise they are swapped and the main title uses the provider's power name. The
		/// secondary slot is visible only when last-tier upgrades can be shown, and evolve power is
		/// 0 otherwise.
		/// </summary>
		private void UpdatePower(UpgradeRef upgradeRef = null) {

			bool isLastTierUpgradesShown = _infoProvider.CanShowLastTierUpgrades() && _upgradesScreen.GetVisibleTier() > 1;

			// BASE
			var basePower = Env.play.GetPower(_infoProvider); // Main value
			// EVOLVE
			var evolvePower = _infoProvider.CanShowLastTierUpgrades() ?  Env.play.GetEvolvePower(_infoProvider) : 0L; // Secondary value
			var isSecondaryValueVisible = _infoProvider.CanShowLastTierUpgrades();

			if(upgradeRef != null) {
				// Shows the previewed upgrade's extra power with a leading "+", and shows nothing
				// when no available upgrade is selected.
				var additionalPower = _infoProvider.GetAdditionalUpgradePower(upgradeRef);
				AdditionalPowerLabel.nonLocalizedText = string.Format("+{0}", additionalPower.ToShortString());
			} else {
				AdditionalPowerLabel.nonLocalizedText = string.Empty;
			}

			// Main value
			MainPowerTitleLabel.nonLocalizedText = !isLastTierUpgradesShown ? _infoProvider.GetPowerName() : Zenmetor.Localization.Strings.GetString("LID_EVOLVE_POWER");  
			MainPowerLabel.nonLocalizedText = !isLastTierUpgradesShown ? basePower.ToShortString() : evolvePower.ToShortString();

			// Secondary value
			if (SecondaryPowerLabel != null) {
				SecondaryPowerLabel.gameObject.SetActive(isSecondaryValueVisible);
				SecondaryPowerLabel.nonLocalizedText = !isLastTierUpgradesShown ? evolvePower.ToShortString() : basePower.ToShortString();
			}

			if (SecondaryPowerTitleLabel != null) {
				SecondaryPowerTitleLabel.gameObject.SetActive(isSecondaryValueVisible);
				SecondaryPowerTitleLabel.nonLocalizedText = !isLastTierUpgradesShown ? Zenmetor.Localization.Strings.GetString("LID_EVOLVE_POWER"): Zenmetor.Localization.Strings.GetString("LID_WEAPON_POWER");
			}

			// AddMissingComponent reuses animation components that are already attached, so
			// repeated updates replay the same animations.
			if (Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0) {
				
				// Main
				UIAnimationPresets.SetupPresetSmallBlink( NGUITools.AddMissingComponent<UIAnimationShaderDistortionTextureLabel>( MainPowerLabel.gameObject ) ).ForcePlay();
				
				NGUITools.AddMissingComponent<UIAnimationAlpha>( MainPowerTitleLabel.gameObject ).Setup( 1, 0.7f, 0f, 0.25f, EasingType.Linear ).SetLoopParameters( true, false ).ForcePlay();
				
				// Secondary
				if (SecondaryPowerLabel != null) {
					UIAnimationPresets.SetupPresetSmallBlink( NGUITools.AddMissingComponent<UIAnimationShaderDistortionTextureLabel>( SecondaryPowerLabel.gameObject ) ).ForcePlay();
				}
				
				if (SecondaryPowerTitleLabel != null) {
					NGUITools.AddMissingComponent<UIAnimationAlpha>( SecondaryPowerTitleLabel.gameObject ).Setup( 1, 0.7f, 0f, 0.25f, EasingType.Linear ).SetLoopParameters( true, false ).ForcePlay();
				}
			}
		}
	}
}
