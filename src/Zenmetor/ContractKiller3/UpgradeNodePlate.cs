/*
 * Node plate for one upgrade in the tree. It swaps between available, earned and locked view
 * prefabs and animates state changes. Init shows the upgrade's gain over its parent upgrade and,
 * if a watchdog entry exists for its store item, counts down that entry's remaining seconds. Going
 * from locked to available plays the unlock animation first. Going from available to earned goes
 * through TryFinishUpgrade, which either restarts the timer or plays the complete animation and
 * sets the earned state when it finishes. Update ticks the timer with real time.
 */
using Zenmetor.UIAnimation;
using Zenmetor.Localization;
using UnityEngine;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public class UpgradeNodePlate : TreeNodePlate
	{
		public GameObject Normal;
		public UISpriteCustom Icon;

		public string availableViewPrefab;
		public string earnedViewPrefab;
		public string lockedViewPrefab;

		public LabelLocalization ValueLabel;

		public Material AtlasWithHighlight;
		public Material IconAtlas;
		public Material IconAtlasGrayScale;

		public GameObject StatsGroup;
		public GameObject TimerGroup;
		public UITimerLabel TimerLabel;

		public GameObject ContentGroup;//Animation Goes Here!

		/// <summary>
		/// Animations with id complete and unlock found on this object; both lists are refilled
		/// whenever a new view prefab is instantiated.
		/// </summary>
		protected UIAnimationList _completeAnims = new UIAnimationList(8);
		protected UIAnimationList _unlockAnims = new UIAnimationList(8);
		protected UIAnimationScaleAbsolute _selectionAnimLooped;

		protected float _timerBeforeUpgradeEnd;
		protected IUpgradableParameterInfoProvider _infoProvider;

		protected UpgradeNodePlateView _currentView;
		protected string _currentViewPrefab;

		protected Transform _tr;

		public GameObject TutorialFocus
		{
			get
			{
				// Returns the selected-state object only for the available prefab in the available
				// state, and null otherwise.
				return (State == TreeNodePlateState.AVAILABLE && _currentViewPrefab == availableViewPrefab) ? _currentView.selectedState : null;
			}
		}

		public static UpgradeNodePlate CreateDefault()
		{
			return Create<UpgradeNodePlate>("GUI/Menu/Prefabs/UpgradeNodePlates/UpgradeNodePlateNew");
		}

		/// <summary>
		/// Clearing _currentViewPrefab makes the next UpdateView build a view again instead of
		/// returning early in InitView.
		/// </summary>
		protected override void OnDeactivate()
		{
			base.OnDeactivate();

			RestoreViewDefaults();
			_currentView = null;
			_currentViewPrefab = null;
		}

		public override void Init(TreeNodesScreen parent, Model.TreeNodeRef nodeRef)
		{
			// The parent is cast to UpgradesScreen, whose infoProvider the overload reads.
			Init(parent as UpgradesScreen, nodeRef, TreeNodePlateState.LOCKED);
		}

		public void Init(UpgradesScreen parent, Model.TreeNodeRef nodeRef, TreeNodePlateState state)
		{
			// Set before SetState, because UpdateView reads the provider to look up a watchdog.
			_infoProvider = parent.infoProvider;

			// This runs before base.Init assigns _ref, which is why UpdateView accepts a null
			// _ref.
			SetState(state);
			base.Init(parent, nodeRef);

			var upgrade = nodeRef as Model.UpgradeRef;

			Icon.spriteName = _infoProvider.GetUpgradeParameterShortName(upgrade.parameter_id);
			Icon.ResizeToSpriteSize();

			// The shown value is the increase over the parent upgrade: a value of 15 with a parent
			// at 10 shows 5, and without a parent the full value is shown.
			double val = upgrade.parameter_value;
			Model.UpgradeRef parent_ref = upgrade is Model.BaseUpgradeRef ? Model.InventoryUtils.GetBaseUpgradeParent(upgrade as Model.BaseUpgradeRef) : Model.InventoryUtils.GetWeaponUpgradeParent(upgrade as Model.WeaponUpgradeRef);
			if (parent_ref != null)
			{
				val -= parent_ref.parameter_value;
			}

			var weaponUpgradable = upgrade as Model.WeaponUpgradeRef;
			if (weaponUpgradable != null)
			{
				var formatter = ParameterPlate.GetFormatterForUpgradeType(weaponUpgradable.parameter_id, true);

				// Robot shield parameters use their own formatter; other weapon parameters use
				// ToShortStringEx with its third flag true, base upgrades with it false.
				ValueLabel.nonLocalizedText = formatter == null ? UIUtil.ToShortStringEx(val, true, true) : formatter((float)val);
			}
			else
			{
				ValueLabel.nonLocalizedText = UIUtil.ToShortStringEx(val, true, false);
			}

			_timerBeforeUpgradeEnd = 0;
			var storeItem = _infoProvider.GetStoreItemForUpgrade(upgrade);
			var watchdog = _infoProvider.GetWatchdogItem(storeItem, upgrade);
			// While a watchdog runs, the stats and the value are hidden and the countdown takes
			// their place.
			if (watchdog != null)
			{
				StatsGroup.SetActive(false);
				ValueLabel.gameObject.SetActive(false);

				StartUpgradeTimer( Env.watchdog.GetSecondsToEndWatchdog( watchdog.Id ) );
			}
			else
			{
				_timerBeforeUpgradeEnd = 0;
				TimerGroup.SetActive(false);
				StatsGroup.SetActive(true);
				ValueLabel.gameObject.SetActive(true);
			}
		}

		public override void SetSelection(bool selected)
		{
			Selected = selected;
			if (_currentView != null)
			{
				_currentView.SetSelected(selected);
			}
		}

		public override void SetState(TreeNodePlateState state)
		{
			SetState(state, false);
		}

		public void SetState(TreeNodePlateState state, bool instant)
		{
			TreeNodePlateState prevState = State;
			base.SetState(state);

			// Unless instant, locked to available defers the view update to the unlock animation's
			// finish handler. That handler calls SetState(AVAILABLE) again, and since the previous
			// state is then AVAILABLE, the call updates the view instead of replaying the
			// animation.
			if (prevState == TreeNodePlateState.LOCKED && state == TreeNodePlateState.AVAILABLE && !instant)
			{
				PlayUnlockedAnimation();
			}
			else
			{
				UpdateView();

				if (prevState == TreeNodePlateState.AVAILABLE && state == TreeNodePlateState.EARNED && !instant)
				{
					PlayEarnedAnimation();
				}
			}
		}

		public void PlayEarnedAnimation()
		{
			TryFinishUpgrade();
		}

		public void PlayUnlockedAnimation()
		{
			// The finish handler is detached before ForcePlay and attached again only after it.
			_unlockAnims.GetLongest().onFinish = null;
			_unlockAnims.ForcePlay();
			_unlockAnims.GetLongest().onFinish = delegate()
			{
				SetState(TreeNodePlateState.AVAILABLE);
				SetSelection(Selected);
			};
		}

		private void UpdateView()
		{
			var storeItemRef = _ref == null ? null : Env.play.rules.GetStoreItemOf(_ref.id);
			var watchdog = _infoProvider == null || storeItemRef == null ? null : _infoProvider.GetWatchdogItem(storeItemRef, _ref as Model.UpgradeRef);
			Icon.overrideMaterial = State != TreeNodePlateState.LOCKED ? IconAtlas : IconAtlasGrayScale;
			string viewPrefab;
			// A running watchdog forces the available view even for an earned node; earned without
			// a watchdog gets the earned view, and every other case, including locked, gets the
			// locked view.
			if (watchdog != null || State == TreeNodePlateState.AVAILABLE)
			{
				viewPrefab = availableViewPrefab;
			}
			else if (State == TreeNodePlateState.EARNED && watchdog == null)
			{
				viewPrefab = earnedViewPrefab;
			}
			else
			{
				viewPrefab = lockedViewPrefab;
			}
			InitView(viewPrefab);
			// Selection is reapplied because InitView may have just replaced the view.
			_currentView.SetSelected(Selected);
		}

		private void RestoreViewDefaults()
		{
			// GetLongest is called only on non-empty lists; the finish handlers are detached
			// before Stop, so no pending SetState or view Init stays attached.
			if (_completeAnims.Count > 0)
			{
				_completeAnims.GetLongest().onFinish = null;
			}
			if (_unlockAnims.Count > 0)
			{
				_unlockAnims.GetLongest().onFinish = null;
			}
			_completeAnims.Stop();
			_unlockAnims.Stop();
			if (_currentView == null)
			{
				return;
			}

			// Alpha is reset to 1 before the view is removed or the plate deactivates.
			var widget = _currentView.GetComponent<UIWidget>();
			if (widget != null)
			{
				widget.alpha = 1f;
			}
		}

		private void InitView(string viewPrefab)
		{
			// With the same prefab, the existing view and its animation lists are kept.
			if (_currentViewPrefab == viewPrefab)
			{
				return;
			}

			if (_currentView != null)
			{
				RestoreViewDefaults();
				_currentView.Remove();
				_currentView = null;
			}

			var view = CreateNGUI<UpgradeNodePlateView>(viewPrefab, _tr );
			view.Init(this);

			AttachElement(view);

			// The lists are rebuilt after the view is attached, so the search over this object can
			// pick up the new view's animations.
			_completeAnims.Clear();
			_unlockAnims.Clear();

			_completeAnims.PopulateFrom(gameObject, true, delegate(Zenmetor.UIAnimation.UIAnimation a)
			{
				return a.id == "complete";
			});
			_unlockAnims.PopulateFrom(gameObject, true, delegate(Zenmetor.UIAnimation.UIAnimation a)
			{
				return a.id == "unlock";
			});

			_currentView = view;
			_currentViewPrefab = viewPrefab;
		}

		private void TryFinishUpgrade()
		{
			// Checks the watchdog again: if one still runs, the countdown restarts with its
			// remaining seconds; otherwise the earned animation plays.
			var storeItemRef = Env.play.rules.GetStoreItemOf(_ref.id);
			var watchdog = _infoProvider == null ? null : _infoProvider.GetWatchdogItem(storeItemRef, _ref as Model.UpgradeRef);
			if (watchdog != null)
			{
				StatsGroup.SetActive(false);
				ValueLabel.gameObject.SetActive(false);

				StartUpgradeTimer( Env.watchdog.GetSecondsToEndWatchdog( watchdog.Id ) );
			}
			else
			{
				StatsGroup.SetActive(true);
				ValueLabel.gameObject.SetActive(true);
				PlayEarned();
			}
		}

		protected virtual void StartUpgradeTimer(float seconds)
		{
			// Timed upgrades are held in the available state, which keeps the available view
			// during the countdown; coming from locked, this also plays the unlock animation.
			SetState(TreeNodePlateState.AVAILABLE);

			// The hours display is turned on only above 3600 seconds, so exactly one hour shows
			// without it.
			TimerLabel.Hours = (seconds > 3600);

			TimerGroup.SetActive(true);
			_timerBeforeUpgradeEnd = seconds;
			TimerLabel.UpdateTimer((int)_timerBeforeUpgradeEnd);
		}

		void PlayEarned()
		{
			_timerBeforeUpgradeEnd = 0;
			SetSelection(Selected);
			TimerGroup.SetActive(false);
			// The state becomes EARNED only when the longest complete animation finishes, and then
			// the view is reinitialized with this plate.
			_completeAnims.GetLongest().onFinish = delegate
			{
				SetState(TreeNodePlateState.EARNED);
				if (!Selected)
				{
					SetSelection(Selected);
				}
				_currentView.Init(this);
			};
			_completeAnims.ForcePlay();
		}

		protected virtual void Awake()
		{
			// Looping scale pulse between 1 and 1.03 on ContentGroup, with sinusoidal easing.
			_selectionAnimLooped = ContentGroup.AddComponent<UIAnimationScaleAbsolute>();
			_selectionAnimLooped.Setup(1f, 1.03f, 0f, 1f, Interpolators.EasingType.SinusoidalInOut);
			_selectionAnimLooped.SetLoopParameters(true, true);

			_completeAnims.PopulateFrom(gameObject, true, delegate(Zenmetor.UIAnimation.UIAnimation a)
			{
				return a.id == "complete";
			});
			_unlockAnims.PopulateFrom(gameObject, true, delegate(Zenmetor.UIAnimation.UIAnimation a)
			{
				return a.id == "unlock";
			});
			_tr = transform;
		}


		protected override void Update()
		{
			base.Update();
			if (_timerBeforeUpgradeEnd > 0)
			{
				// Counts down by the real-time delta. At zero, TryFinishUpgrade checks the
				// watchdog again; otherwise the label shows the whole seconds left, so 12.7 shows
				// as 12.
				_timerBeforeUpgradeEnd -= Env.realTime.Delta;
				if (_timerBeforeUpgradeEnd <= 0)
				{
					TryFinishUpgrade();
				}
				else
				{
					TimerLabel.UpdateTimer((int)_timerBeforeUpgradeEnd);
				}
			}
		}
	}
}
