/*
 * Plays a cutscene described by a GlobalCutsceneSettings asset on the player's game object. Create
 * attaches the component and builds its CutsceneSequence. StartSequence then runs four ordered
 * steps through it: fade to black, wait for that fade, build the scene (decorations, actions,
 * sound, camera, end time) and fade back in, then wait until the configured length has passed.
 * While the cutscene runs, a coroutine drives Time.timeScale and a coloured overlay from curves in
 * the settings, coordinated by the _wasStarted and _wasFinished flags. The completion callback
 * stops coroutines, optionally tears the scene down, pops the time scale and unfades before
 * calling FinishSequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Zenmetor.SoundManager;
using static Zenmetor.ContractKiller3.Utils;

namespace Zenmetor.ContractKiller3
{
	#region Generic Cutscene Sequence
	public class GlobalCutsceneSequence : FinalSequence
	{
		#region Own
		/// <summary>
		/// Becomes true only in the fade-in callback after scene setup;
		/// ActionsDuringCutsceneCoroutine skips overlay updates until then.
		/// </summary>
		private bool _wasStarted = false;
		/// <summary>
		/// Set by the completion callback; it ends the loop in ActionsDuringCutsceneCoroutine.
		/// </summary>
		private bool _wasFinished = false;
		/// <summary>
		/// Last fade-curve value sent to the overlay, so PlayFadeWithColor is called only when the
		/// value changes.
		/// </summary>
		private float _lastFadeValue = 0.0f;
		private Transform _sceneCenter = null;
		private GlobalCutsceneSettings _globalSettings = null;
		private ISoundEffectInstance _sound = null;

		public GlobalCutsceneSequence()
		{
		}

		public bool IsSceneAvailaibleForPlaying()
		{
			return CutSceneHelper.CutSceneIsAvailaible(_globalSettings);
		}

		/// <summary>
		/// Use this instead of the constructor: StartSequence reads both the settings and
		/// _cutscene, and both are assigned only here.
		/// </summary>
		public static GlobalCutsceneSequence Create(GlobalCutsceneSettings settings)
		{
			PlayerController gameplayController = GameplayController.PlayerController;
			GlobalCutsceneSequence finalSquence = gameplayController.gameObject.AddComponent<GlobalCutsceneSequence>();
			finalSquence._globalSettings = settings;
			finalSquence._cutscene = new CutsceneSequence(GameplayController.PlayerController.gameObject);
			return finalSquence;
		}

		public CutsceneSequence GetSequence()
		{
			return _cutscene;
		}
		#endregion

		#region Implementation of FinalSequence
		public override void StartSequence()
		{
			StartSequence(false);
		}

		/// <summary>
		/// With startWithBlackScreen true, the first step skips the fade-out and runs its end
		/// action at once.
		/// </summary>
		public void StartSequence(bool startWithBlackScreen)
		{
			base.StartSequence();

			GameMessenger.Get<MessageFinalSequence>().Send(MessageFinalSequence.Type.Started);
			GameMessenger.Get<MessageMissionTagVisibility>().Send(false);

			// Change time scale
			Env.playTime.ResetTimeScale();
			if (_globalSettings.pauseMusicOnCutscene)
			{
				SoundManager.SoundManager.Instance.PauseSoundSystem(0.5f, AudioType.All_Music);
			}

			// Stops and disposes the cutscene sound once the sequence completes, then nulls the
			// field so the handle is not used again.
			onComplete += status =>
            {
                if (_sound != null)
                {
                    _sound.Stop();
                    _sound.Dispose();
                    _sound = null;
                }
            };

			// endFade is shared between steps: each ActionCall resets it and starts a fade whose
			// callback sets it true, and the following ActionTrigger waits on it.
			bool endFade = false;
			_wasStarted = false;
			_wasFinished = false;
			_lastFadeValue = 0.0f;

			// Filled in the setup step and read by the completion callback. It stays null if
			// completion comes before setup, hence the null checks there.
			List<ICutSceneObject> activeObjects = null;
			List<GameObject> decorationObjects = new List<GameObject>();


			// Set in the setup step; the last trigger compares Time.time against it.
			float endTime = 0;

			_cutscene.StartSequence(new GameAction[]
			{
				// Start fade out
				new ActionCall(delegate
				{
					Action endFadeAction = delegate {
						endFade = true;

						GameMessenger.Get<MessageHUDState>().Send(HUDState.FinalSequence);
					};

					if (!startWithBlackScreen)
					{
						endFade = false;
						_cutscene.fadeToBlack.Fade(endFadeAction, true, 0.5f);
					}
					else
					{
						endFadeAction.InvokeEvent();
					}
				}),
				// Wait for fade out end
				new ActionTrigger(delegate {
					return endFade;
				}),
				// Start cutscene
				new ActionCall(delegate
				{
					
					// The scene centre must be found before the decorations and actions below,
					// because both are positioned relative to it.
					_sceneCenter = CutSceneHelper.GetCutSceneCenter(_globalSettings);

					GameplayController.PlayerController.WeaponController.CurrentWeapon.StopFiring();

					PlayerUnit player = GameplayController.PlayerController.Protagonist;
					(player.weaponBehaviour.weapon as PlayerWeapon).Show();
					(player.weaponBehaviour as PlayerWeaponBehaviour).ReattachWeaponToThirdPerson();
					player.throwingBehaviour.DestroyThrowableObject();

					if (_globalSettings.needHideSpawnedEnemiesDuringCutscene)
					{
						foreach (Unit unit in player.roomBehaviour.CurrentRoom.UnitController.GetAllActiveUnits())
						{
							unit.gameObject.SetActive(false);
						}
					}

					for (int i = 0; i < _globalSettings.decorationObjects.Count; i++)
					{
						GameObject decorationObject = Utils.Instantiate(_globalSettings.decorationObjects[i].objectPrefab);
						// Decorations are offset from the scene centre and kept in
						// decorationObjects, so the completion callback can destroy them.
						decorationObject.PlaceUnder(_sceneCenter);
						CutSceneHelper.PlaceUnderSceneCenter(decorationObject.transform, _sceneCenter, _globalSettings.decorationObjects[i].objectOffset, Vector3.zero);
						decorationObjects.Add(decorationObject);
					}

					List<ICutSceneAction> actions = CutSceneHelper.GetAllCutsceneActions(_globalSettings, _sceneCenter, out activeObjects);

					foreach (ICutSceneAction action in actions)
					{
						// Actions with a positive delay go through ActionCoroutine; zero or
						// negative delays run immediately. For example, timeForAction 2 fires
						// about two scaled seconds later.
						if (action.timeForAction > 0.0f)
						{
							StartCoroutine(ActionCoroutine(action));
						}
						else
						{
							action.DoAction();
						}
					}

					if (!string.IsNullOrEmpty(_globalSettings.soundId))
					{
						_sound = SoundManager.SoundManager.Instance.GetEffectInstance(_globalSettings.soundId);
						_sound.Play();
					}

					CutSceneHelper.SetCutSceneCamera(_globalSettings, _cutscene.cameraController, activeObjects);
					_cutscene.cameraController.SetDummyCamera();

					if (_globalSettings.needHidePlayerDuringCutscene)
					{
						// Clears the "Ally" layer bit from the first-person camera's culling mask.
						// The completion callback sets it back only when needClearAfterFinish is
						// set.
						GameplayController.PlayerController.PlayerCameraController.FirstPersonCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("Ally"));
					}

					// Measured in scaled time, so timeScaleCurve stretches or shrinks the real
					// duration. For example, Time.time 100 with cutSceneLength 8 passes the final
					// trigger after 108.
					endTime = Time.time + _globalSettings.cutSceneLength;

					StartCoroutine(ActionsDuringCutsceneCoroutine());

					endFade = false;
					// Start Fade in
					_cutscene.fadeToBlack.Fade(delegate {
						endFade = true;
						_wasStarted = true;
					}, false, 0.5f);
				}),
				// Wait for the end of effect
				new ActionTrigger(delegate {
					return (Time.time > endTime);
				}),
			},
			
			status =>
			{
				// Setting _wasFinished stops the curve coroutine. StopAllCoroutines also cancels
				// delayed actions that have not fired yet.
				_wasFinished = true;
				StopAllCoroutines();
				// With needClearAfterFinish unset, only the sounds of the active objects are
				// cleared. Camera, music, HUD, decorations and the culling mask are left as they
				// are.
				if (_globalSettings.needClearAfterFinish)
				{
					if (activeObjects != null)
					{
						foreach (ICutSceneObject cutsceneObject in activeObjects)
						{
							if (cutsceneObject != null)
							{
								cutsceneObject.EndCutScene();
							}
						}
					}
					if (_globalSettings.needRemoveDecorationsOnFinish)
					{
						foreach (GameObject decorationObject in decorationObjects)
						{
							UnityEngine.Object.Destroy(decorationObject);
						}
					}

					if (_globalSettings.needHidePlayerDuringCutscene)
					{
						GameplayController.PlayerController.PlayerCameraController.FirstPersonCamera.cullingMask |= 1 << LayerMask.NameToLayer("Ally");
					}
					if (_globalSettings.pauseMusicOnCutscene)
					{
						SoundManager.SoundManager.Instance.ResumeSoundSystem(0.5f, AudioType.All_Music);
					}
					_cutscene.cameraController.SetStandardCamera(true);

					HUDState newHUDState = HUDState.Normal;
					if (PrototypeGame.Mission.IsSyncPVP)
					{
						newHUDState = HUDState.NormalSyncPvP;
					}
					GameMessenger.Get<MessageHUDState>().Send(newHUDState);
					GameMessenger.Get<MessageClearAfterCutscene>().Send();
					GameMessenger.Get<MessageMissionTagVisibility>().Send(true);
				}
				else
				{
					if (activeObjects != null)
					{
						foreach (ICutSceneObject cutsceneObject in activeObjects)
						{
							if (cutsceneObject != null)
							{
								cutsceneObject.ClearSounds();
							}
						}
					}
				}

				// Pops the time scale, cancels the coloured overlay, then fades in over
				// finishUnfadeLength before handing the status to FinishSequence.
				Env.playTime.PopTimeScale();
				_cutscene.fadeToBlack.StopFadeWithColor();
				_cutscene.fadeToBlack.Fade(null, false, _globalSettings.finishUnfadeLength);
				FinishSequence(status);
			});
		}
		#endregion

		#region Helpers
		private IEnumerator ActionCoroutine(ICutSceneAction action)
		{
			// Fires on the first frame after timeForAction scaled seconds have passed, since the
			// check runs once per frame.
			float currentTime = Time.time + action.timeForAction;
			while (currentTime > Time.time)
			{
				yield return null;
			}

			action.DoAction();
		}

		/// <summary>
		/// Both curves are evaluated at scaled seconds since this coroutine started. A negative
		/// fade value picks the inverted colour with alpha set to its absolute value, so -0.4 gives
		/// fadeEffectColorInverted at alpha 0.4.
		/// </summary>
		private IEnumerator ActionsDuringCutsceneCoroutine()
		{
			float startTime = Time.time;
			while (!_wasFinished)
			{
				float cutsceneTime = Time.time - startTime;

				if (!_wasFinished)
				{
					AnimationCurve curve = _globalSettings.timeScaleCurve;
					Time.timeScale = curve.Evaluate(cutsceneTime);
				}

				if (!_wasFinished && _wasStarted)
				{
					// Lerp Fade
					AnimationCurve fadeCurve = _globalSettings.fadeCurve;
					float newValue = fadeCurve.Evaluate(cutsceneTime);
					Color fadeColor = newValue >= 0 ? _globalSettings.fadeEffectColor : _globalSettings.fadeEffectColorInverted;

					if (_lastFadeValue != newValue)
					{
						fadeColor.a = Mathf.Abs(newValue);
						_cutscene.fadeToBlack.PlayFadeWithColor(fadeColor);
						_lastFadeValue = newValue;
					}
				}

				yield return null;
			}
		}
		#endregion
	}
	#endregion
}
