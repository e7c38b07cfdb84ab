/*
 * Modal dialog shown before an attack that lists traps and their state from a mission descriptor.
 * It plays an appearing animation, then the trap animations, then counts down and closes itself.
 * The onDestroy callback runs when the content is destroyed. While speed-up is held, animation
 * speed rises along a curve, and it ramps back down after release.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class TrapsAnimationDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/Traps/TrapsAnimationDialog";

		public List<TrapGameplayPlate> trapPlates = new List<TrapGameplayPlate>();

		public UIAnimation.UIAnimation appearingAnimation;
		public UIAnimationAutoPlay trapsAnimation;
		public LabelLocalization infoLabel;

		public AnimationCurve speedUpCurve;
		public float additionalAnimationSpeed;

		/// <summary>
		/// This default is replaced in Init by a reference value that uses the same fallback.
		/// </summary>
		private float _secondsBeforeAttack = 20f;
		private System.Action _onDestroyAction;
		private bool _timerBeforeAttackActivated;
		private bool _speedUPEnabled;
		private float _speedUpTime;

		public static TrapsAnimationDialog Create(MissionDescriptor md, System.Action onDestroy)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as TrapsAnimationDialog;
			dialog.Init(md);
			dialog._onDestroyAction = onDestroy;
			return dialog;
		}

		public override void Show()
		{
			// The trap animations are rescanned and started only after the appearing animation
			// completes. The countdown starts only when the longest of them finishes.
			appearingAnimation.onComplete += delegate
			{
				trapsAnimation.Rescan();
				var longestAnimation = trapsAnimation.collectedAnimations.GetLongest();
				longestAnimation.onComplete += delegate
				{
					_timerBeforeAttackActivated = true;
				};
					
				trapsAnimation.collectedAnimations.SetupSpeed(additionalAnimationSpeed);
				trapsAnimation.Play();
			};

			appearingAnimation.Play();
		}

		public override void DestroyContent()
		{
			base.DestroyContent();
			LangUtils.InvokeEvent(_onDestroyAction);
		}

		public void SpeedUp()
		{
			_speedUPEnabled = true;
		}

		public void SpeedDown()
		{
			_speedUPEnabled = false;
		}
		
		private void Update()
		{
			if (_timerBeforeAttackActivated)
			{
				_secondsBeforeAttack -= Env.realTime.Delta;

				// On reaching zero the timer is clamped and the dialog destroyed; the label is
				// still refreshed this frame.
				if (_secondsBeforeAttack <= 0)
				{
					_secondsBeforeAttack = 0;
					Destroy();
				}

				UpdateTimer();
			}

			if (_speedUPEnabled)
			{
				// The ramp length is the time of the curve's last key. _speedUpTime grows up to
				// it, and the speed is the base speed plus the curve value. With a last key at 0.5
				// s, holding for 0.2 s gives additionalAnimationSpeed + curve(0.2).
				float frameDuration = speedUpCurve.keys[speedUpCurve.length - 1].time;
				if (_speedUpTime < frameDuration)
				{
					_speedUpTime = Mathf.Clamp(_speedUpTime + Env.realTime.Delta, 0, frameDuration);
					trapsAnimation.collectedAnimations.SetupSpeed(additionalAnimationSpeed + speedUpCurve.Evaluate(_speedUpTime));
				}
			}
			else
			{
				// After release the ramp time shrinks at the same rate, replaying the curve
				// backwards until it reaches 0.
				if (_speedUpTime > 0)
				{
					_speedUpTime -= Env.realTime.Delta;
					if(_speedUpTime < 0)
					{
						_speedUpTime = 0;
					}

					trapsAnimation.collectedAnimations.SetupSpeed(additionalAnimationSpeed + speedUpCurve.Evaluate(_speedUpTime));
				}
			}
		}

		private void Init(MissionDescriptor md)
		{
			base.Init();

			List<TrapRef> traps = Env.play.reference.GetAll<TrapRef>();
			List<StoreItemRef> sortedStoreItems = new List<StoreItemRef>();

			for(int i = 0; i < traps.Count; i++)
			{
				StoreItemRef storeItem = Env.play.GetStoreItemFor(traps[i]);

				if (storeItem != null)
				{
					sortedStoreItems.Add(storeItem);
				}
			}

			// Descending by store order, so the highest order fills the first plate.
			sortedStoreItems.Sort(delegate (StoreItemRef p1, StoreItemRef p2) {
				return p2.order.CompareTo (p1.order);
			});

			// Only the first min(items, plates) pairs are set; extra plates keep their prefab
			// state and extra traps are not shown.
			for(int i = 0, length = Mathf.Min(sortedStoreItems.Count, trapPlates.Count); i < length; i++)
			{
				var plate = trapPlates[i];
				TrapRef trap = sortedStoreItems[i].item as TrapRef;
				var field = trap.id;
				int trapLevel = 0;
				TrapGameplayPlate.State plateState = TrapGameplayPlate.State.DISABLED;

				// State precedence is ACTIVATED, then DEACTIVATED, then AVOIDED, then DISABLED.
				// The level comes only from enemyTrapsLevels, so an activated trap missing there
				// shows level 0.
				if (md.enemyTrapsLevels.ContainsKey(field))
				{
					plateState = TrapGameplayPlate.State.AVOIDED;
					trapLevel = md.enemyTrapsLevels[field];
				}

				if (md.activatedTraps.Contains(field))
				{
					plateState = TrapGameplayPlate.State.ACTIVATED;
				} 
				else if (md.deactivatedTraps.Contains(field))
				{
					plateState = TrapGameplayPlate.State.DEACTIVATED;
				}

				plate.SetState(plateState, sortedStoreItems[i], trap, trapLevel);
			}

			_secondsBeforeAttack = RefUtils.GetFloatOrDefault(Env.play.reference, "time_before_closed_traps_animation_dialog", 20f);
			UpdateTimer();
		}

		private void UpdateTimer()
		{
			// Seconds are rounded to the nearest whole number, so 12.6 shows as 13.
			infoLabel.nonLocalizedText = Strings.GetStringFormat("LID_ATTACK_WILL_BE_STARTED_AFTER_X_SEC", Mathf.RoundToInt(_secondsBeforeAttack));
		}
	}
}
