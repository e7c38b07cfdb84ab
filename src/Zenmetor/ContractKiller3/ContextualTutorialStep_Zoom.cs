/*
 * Runs the contextual zoom tutorial in the mission whose id matches a reference string. It
 * activates only when the player has a sniper weapon and that mission is not yet completed. A
 * story dialog is shown first, and closing it starts an action sequence. The sequence hides the
 * visible HUD elements and points at the zoom button, then waits for a zoom switch press or an
 * active scope. Next it points at the scope's telescopic slider and waits for it to pass a
 * configured value. Finally it restores the HUD and ends itself. Input messages are received from
 * the first call until the last call or StopTutorialSequence.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class ContextualTutorialStep_Zoom : ContextualTutorialStep, Message.ISubscriber, MessageInput.ISubscriber
	{
		private const string TUTORIAL_ZOOM_MISSION = "tutorial_zoom_mission";
		private const string TUTORIAL_ZOOM_SLIDER_PERCENT = "tutorial_zoom_slider_percent";

		/// <summary>
		/// Set to NotSet on activation so that a press made before the tutorial cannot satisfy the
		/// zoom trigger.
		/// </summary>
		private MessageInput.Type _lastPressedButton;

		public override void TryToActivate(object obj, TutorialHUD thud)
		{
			base.TryToActivate(obj, thud);

			if (CanShowMissionContextualTutorial() && string.Equals((string)PrototypeGame.Mission.Ref.id, GetStringReferenceValue(TUTORIAL_ZOOM_MISSION)))
			{
				if (GameplayController.PlayerController.WeaponController.Weapons.Find(w => w.type == WeaponType.Sniper) != null && !Env.play.rules.IsMissionCompleted((string)PrototypeGame.Mission.Ref.id))
				{
					isTutorialActive = true;
					_lastPressedButton = MessageInput.Type.NotSet;
					var storyDialog = StoryDialog.Create(Strings.GetString("LID_TM_TITLE_MISSION_ZOOM_TUTORIAL"), Strings.GetString("LID_TM_MISSION_ZOOM_TUTORIAL_INFO"));
					storyDialog.SetOnCloseAction(() => StartTutorialSequence(obj));
				}
			}
		}

		override protected void StartTutorialSequence(object obj)
		{
			base.StartTutorialSequence(obj);

			// Read once when the sequence is built. The slider trigger needs a scroll value
			// strictly greater than this, so with 0.5 a scroll value of exactly 0.5 keeps waiting.
			float zoom_slider_percent = GetReferenceValue(TUTORIAL_ZOOM_SLIDER_PERCENT);

			// Set by the second call. It stays null when the current weapon has no scope or the
			// scope has no telescopic slider, and then the slider trigger passes at once.
			HUDTelescopicSlider slider = null;

			// Taken before anything is hidden; the final call makes exactly these elements visible
			// again.
			List<TutorialElement> visibleElements = _thud.Elements.GetAllVisible();
			_tutorialSequence = new ActionSequence
				(
					new ActionCall(() => {
							SendGUIMessage("LID_TAP_TO_ZOOM_IN", 0.0f, () => isTutorialActive);
							if (_thud != null)
							{
								for (int i = 0; i < visibleElements.Count; i++)
								{
									visibleElements[i].SetVisible(false);
								}
								// When the scope is already up there is nothing to point at, and
								// the following trigger passes immediately.
								if (!IsHUDScopeActive())
								{
									_thud.Elements.SetVisible(TutorialElements.ItemType.ZoomButton, true);
									_thud.Elements.SetLocked(TutorialElements.ItemType.ZoomButton, false);
									_thud.Focus.FocusOn(TutorialElements.ItemType.ZoomButton);
									_thud.Arrow.PointAt(_thud.Elements.GetFirst(TutorialElements.ItemType.ZoomButton), UIWidget.Pivot.TopRight);
								}
							}
							GameMessenger.Get<MessageInput>().Subscribe(this);
						}),
					new ActionTrigger(() => _lastPressedButton == MessageInput.Type.ZoomingSwitch || IsHUDScopeActive()),
					new ActionCall(() => {
							// Reached after a zoom switch press or an active scope. If runtime
							// analytics are not disabled, the zoom event is reported at once and
							// the flag is cleared. Otherwise the flag stays set until
							// FinalizeSequence or StopTutorialSequence.
							_zoomSwithced = true;
							if (!Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
							{
								FinalizeSequence();
								_zoomSwithced = false;
							}
							if (_thud != null)
							{
								_thud.Elements.SetAllLocked(true);
								for (int i = 0; i < visibleElements.Count; i++)
								{
									visibleElements[i].SetVisible(false);
								}
								PlayerWeapon currentWeapon = GameplayController.PlayerController.WeaponController.CurrentWeapon;
								if (currentWeapon != null && currentWeapon.HudScope != null)
								{
									var allSlider = currentWeapon.HudScope.GetComponentsInChildren<HUDTelescopicSlider>(true);
									slider = (allSlider != null && allSlider.Length > 0) ? allSlider[0] : null;
									if (slider != null)
									{
										_thud.Focus.ClearFocus();
										SendGUIMessage("LID_USE_SLIDER_TAB_TO_INCREASE_ZOOM_LEVEL", 0.0f, () => isTutorialActive);
										_thud.Arrow.PointAt(slider.sprite, UIWidget.Pivot.BottomRight);
									}
								}
							}
						}),
					new ActionTrigger(() => slider == null || slider.GetScrollValue() > zoom_slider_percent),
					new ActionCall(() => {
							_zoomUsed = true;
							if (!Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
							{
								FinalizeSequence();
								_zoomUsed = false;
							}
							GameMessenger.Get<MessageInput>().Unsubscribe(this);
							isTutorialActive = false;
							if (_thud != null)
							{
								for (int i = 0; i < visibleElements.Count; i++)
								{
									visibleElements[i].SetVisible(true);
								}
								_thud.Focus.ClearFocus();
								_thud.Elements.SetAllLocked(false);
								_thud.Arrow.Hide();
							}
							_tutorialSequence.Terminate();
							_tutorialSequence = null;
						})
				);

			_tutorialSequence.Start();
		}

		public bool IsHUDScopeActive()
		{
			PlayerWeapon w = GameplayController.PlayerController.WeaponController.CurrentWeapon;
			return w != null && w.HudScope != null && w.HudScope.activeInHierarchy;
		}

		public override void StopTutorialSequence()
		{
			if(isTutorialActive)
			{
				GameMessenger.Get<MessageInput>().Unsubscribe(this);
			}

			// Clears both flags so that a stopped sequence reports nothing later.
			_zoomSwithced = _zoomUsed = false;

			base.StopTutorialSequence();
		}

		#region Analytics

		private bool _zoomSwithced = false;
		private bool _zoomUsed = false;

		public override void FinalizeSequence()
		{
			if(_zoomSwithced)
			{
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT3_ZOOM);
			}
			if(_zoomUsed)
			{
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT3_ZOOM_USED);
			}
		}

		#endregion

		#region MessageInput.ISubscriber
		public void OnInput(MessageInput.Type inputType, bool pressed)
		{
			if (pressed)
			{
				_lastPressedButton = inputType;
			}
		}
		#endregion
	}
}
