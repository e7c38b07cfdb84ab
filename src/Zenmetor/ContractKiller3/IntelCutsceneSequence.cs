/*
 * Plays an intel-pickup cutscene. The protagonist, and up to one AI unit per configured clip, are
 * moved under the room's Intel objective node and driven by legacy Animation clips instead of
 * their Animators. Create attaches the component and stores the settings. StartSequence first
 * prepares at once (registers clips, spawns an optional hidden flash card, picks and hides units,
 * pushes a time scale). It then runs a CutsceneSequence: fade out, wait, set up the scene and fade
 * in, and wait for the player's clip to stop. OnUpdate reads that clip's normalized time each
 * frame to reveal the flash card, set Time.timeScale and drive the coloured overlay.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{
	#region Intel Cutscene Sequence
	public class IntelCutsceneSequence : FinalSequence
	{
		#region Own
		private AnimationState _animState;
		private Animation _playerAnimation;

		private ISoundEffectInstance _sound = null;

		private bool _wasFullyStarted = false; // Flag set after fade in
		/// <summary>
		/// Set in the completion callback; it stops OnUpdate from changing the overlay.
		/// </summary>
		private bool _wasFinished = false;
		/// <summary>
		/// Last fade-curve value applied, so the overlay is updated only on change.
		/// </summary>
		private float _lastFadeValue = 0.0f;
		/// <summary>
		/// Flash card prop; stays null when flashDummyName is empty, and OnUpdate checks for that.
		/// </summary>
		private GameObject _flashDisk;

		/// <summary>
		/// Reset to false on every start. When true, it ends the final wait trigger and stops
		/// OnUpdate from setting Time.timeScale.
		/// </summary>
		private bool _cutsceneWasFinished = false; // Flag that can change if needed

		public IntelCutsceneSequence()
		{
		}

		/// <summary>
		/// StartSequence casts the stored settings to IntelCutsceneSettings and uses its fields
		/// directly, so an IntelCutsceneSettings instance is expected here.
		/// </summary>
		public static IntelCutsceneSequence Create(DefaultCutsceneSettings settings)
		{
			IntelCutsceneSequence finalSquence = GameplayController.PlayerController.gameObject.AddComponent<IntelCutsceneSequence>();
			finalSquence.SetSettings(settings);
			return finalSquence;
		}
		#endregion

		#region Implementation of FinalSequence

		public override void StartSequence()
		{
			base.StartSequence();
			GameMessenger.Get<MessageFinalSequence>().Send(MessageFinalSequence.Type.Started);

			PlayerUnit protagonist = GameplayController.PlayerController.Protagonist;

			bool endFade = false;
			_wasFullyStarted = false;
			_wasFinished = false;
			_lastFadeValue = 0.0f;
			_cutsceneWasFinished = false;

			Animator playerAnimator = protagonist.animationBehaviour.animator;
			// The Animation component sits beside the player's Animator. The cutscene clip plays
			// through it while the Animator is disabled in the setup step.
			_playerAnimation = playerAnimator.GetComponent<Animation>();

			GameplayController.PlayerController.WeaponController.CurrentWeapon.StopFiring();

			// Add our animation to player cutscene animation
			_playerAnimation.AddClip(_cutsceneSettings.cutsceneAnimation, _cutsceneSettings.cutsceneAnimation.name);

			// Prepare objects for decoration
			IntelCutsceneSettings settings = _cutsceneSettings as IntelCutsceneSettings;

			// The flash card is created now under the named child of the protagonist but kept
			// inactive until OnUpdate reveals it.
			if (!string.IsNullOrEmpty(settings.flashDummyName))
			{
				_flashDisk = Utils.Instantiate(settings.flashCard);
				_flashDisk.PlaceUnder(protagonist.transform.FindChildTransform(settings.flashDummyName));
				_flashDisk.SetActive(false);
			}


			Env.playTime.ResetTimeScale();
            
			
			// After the reset, 1.0 is pushed; the completion callback pops it again.
			Env.playTime.PushTimeScale(1.0f);
			// Find objective node
			List<PlayerNode> trueNodes = new List<PlayerNode>(GameplayController.CurrentRoom.GetComponentsInChildren<PlayerNode>(true));
			PlayerNode objectiveNode = trueNodes.Find(n => n.Type == PlayerNode.NodeType.Objective && n.NodeObjectiveType == PlayerNode.ObjectiveType.Intel);

			// Find boss+extra units with custom animation
			Dictionary<BaseAIUnit, string> targetUnits = new Dictionary<BaseAIUnit, string>();
			// Unit selection: the boss goes first, then the remaining units in list order until
			// there is one unit per clip. For example, with 3 clips and a boss plus 5 others, the
			// boss and the first two others are picked; without a boss, the first three.
			if (settings.aiAnimations.Count > 0)
			{
				List<BaseAIUnit> unitToMove = new List<BaseAIUnit>();

                // FindObjectsOfTypeAll also returns inactive objects. Units without a config ref,
                // and juggernauts, are excluded.
                List<BaseAIUnit> aiUnits = new List<BaseAIUnit>(Resources.FindObjectsOfTypeAll<BaseAIUnit>().Where(u => u.GetConfigRef() != null && !IsJuggernaut(u)));

				BaseAIUnit boss = aiUnits.Find(u => u.GetConfigRef().template_ref.type.ToLower().Equals("boss"));
                
                if(boss != null)
                {
                    unitToMove.Add(boss);
                    aiUnits.Remove(boss);
                }

				while (aiUnits.Count > 0 && unitToMove.Count < settings.aiAnimations.Count)
				{
					unitToMove.Add(aiUnits[0]);
					aiUnits.Remove(aiUnits[0]);
				}


				foreach (BaseAIUnit bu in unitToMove)
				{
					// The unit's position in unitToMove pairs it with the clip at the same index,
					// so a boss, when present, gets clip 0.
					int index = unitToMove.IndexOf(bu);

					Animator buAnimator = bu.GetComponent<Animator>();
                    // Uses the first Animation found among the children, inactive ones included.
                    Animation buAnimation = bu.GetComponentsInChildren<Animation>(true)[0];

					// Add clips to unit
					buAnimation.AddClip(settings.aiAnimations[index], settings.aiAnimations[index].name);
				
					// Disable FSM animator and enable animation comp
					buAnimator.enabled = false;
					buAnimation.enabled = true;
					targetUnits.Add(bu, settings.aiAnimations[index].name);
				}

				// Disable Other Units
				foreach (Unit u in protagonist.roomBehaviour.CurrentRoom.UnitController.Units)
				{
					// Every non-player unit in the current room is deactivated. The selected units
					// are reactivated in the setup step.
					if (!(u is PlayerUnit))
					{
						u.gameObject.SetActive(false);
					}
				}
			}

			if (_cutsceneSettings.pauseMusicOnCutscene)
			{
				SoundManager.SoundManager.Instance.PauseSoundSystem(0.5f, AudioType.All_Music);
			}
			onComplete += status =>
            {
                if (_sound != null)
                {
                    _sound.Stop();
                    _sound.Dispose();
                    _sound = null;
                }
            };

			// A fresh CutsceneSequence is built on every start.
			_cutscene = new CutsceneSequence(GameplayController.PlayerController.gameObject);
			_cutscene.StartSequence(new GameAction[]
			{
				// Start Fade out
				new ActionCall(delegate
				{
					endFade = false;
					_cutscene.fadeToBlack.Fade(delegate {
						endFade = true;
						GameMessenger.Get<MessageHUDState>().Send(HUDState.FinalSequence);
						
					}, true, 0.5f);
				}),
				// Wait for complete fade out
				new ActionTrigger(delegate {
					return endFade;
				}),
				// Start animation
				new ActionCall(delegate
				{
					// Prepare Scene
					for (int i = 0; i < settings.decorationObjects.Count; i++)
					{
						GameObject decorationObject = Utils.Instantiate(settings.decorationObjects[i].objectPrefab);
						
                        // Decorations are parented to the objective node at their configured local
                        // offset with no rotation. Unlike the player and units, they are not
                        // tracked afterwards.
                        decorationObject.PlaceUnder(objectiveNode.transform);
						decorationObject.transform.localPosition = settings.decorationObjects[i].objectOffset;
						decorationObject.transform.localRotation = Quaternion.identity;
					}

					// Disable transparency
					TransparencyController transparencyController = protagonist.GetComponent<TransparencyController>();
					// Turns off and clears the transparency effect and enables every collider on
					// the protagonist before it is shown.
					transparencyController.enabled = false;
					transparencyController.ClearEffect();

					foreach(Collider c in protagonist.gameObject.GetComponentsInChildren<Collider>())
					{
						c.enabled = true;
					}

                    // Kinematic, so physics does not move the body while the clip positions it.
                    protagonist.rigidbody.isKinematic = true;
					// Protagonist Transform
					protagonist.gameObject.PlaceUnder(objectiveNode.transform);
					// The protagonist and every target unit get the same sceneCenterOffset and
					// identity rotation under the objective node.
					protagonist.transform.localPosition = settings.sceneCenterOffset;
					protagonist.transform.localRotation = Quaternion.identity;

					playerAnimator.enabled = false;
					_playerAnimation.enabled = true;
                    //only play requested animation (and don't try to freeze all our shared animations!)
                    _playerAnimation.Play(_cutsceneSettings.cutsceneAnimation.name);
					// Once _animState is set, OnUpdate starts acting on the clip's progress.
					_animState = _playerAnimation[_cutsceneSettings.cutsceneAnimation.name];

					// Target unit movement
					foreach (var kv in targetUnits)
					{
                        kv.Key.rigidbody.isKinematic = true;

						kv.Key.gameObject.PlaceUnder(objectiveNode.transform);
						kv.Key.transform.localPosition = settings.sceneCenterOffset;
						kv.Key.transform.localRotation = Quaternion.identity;

						kv.Key.gameObject.SetActive(true);

                        Animation buAnimation = kv.Key.GetComponentsInChildren<Animation>(true)[0];
                        buAnimation.animation.Play(kv.Value);
					}

					// remove weapon
					protagonist.throwingBehaviour.DestroyThrowableObject();
					(protagonist.weaponBehaviour.weapon as PlayerWeapon).Hide();
					
					if (!string.IsNullOrEmpty(settings.soundId))
					{
						_sound = SoundManager.SoundManager.Instance.GetEffectInstance(settings.soundId);
						_sound.Play();
					}

					// Set Camera
					_cutscene.cameraController.SetCameraDummy(_playerAnimation.transform.FindChildTransform(settings.cameraDummyName), _playerAnimation.transform.FindChildTransform(settings.cameraFOVDummyName));
					_cutscene.cameraController.SetDummyCamera();

					endFade = false;
					_cutscene.fadeToBlack.Fade(delegate {
						endFade = true;
						_wasFullyStarted = true;
					}, false, 0.5f);
				}),
				// Wait for the end of animation
				new ActionTrigger(delegate {
                    // Passes when the player's Animation stops playing or _cutsceneWasFinished is
                    // true.
                    return !_playerAnimation.isPlaying || _cutsceneWasFinished;
				}),
			},
			
			status =>
			{
				// Set first so OnUpdate stops changing the overlay while the fade-back runs.
				_wasFinished = true;
				_cutscene.fadeToBlack.StopFadeWithColor();
				Env.playTime.PopTimeScale();
				_cutscene.fadeToBlack.Fade(null, false, settings.finishUnfadeLength);
                
				FinishSequence(status);
			});
		}

		#endregion

		#region Overrriden methods

		/// <summary>
		/// Works only while the cutscene clip is playing. normalizedTime runs from 0 to 1 over one
		/// play of the clip, so timeToSpawnFlashCard 0.4 shows the card on the first frame past 40%
		/// of the clip.
		/// </summary>
		protected override void OnUpdate()
		{
			base.OnUpdate();

			// Handle current animation

			if (_animState != null && _playerAnimation.IsPlaying(_animState.name))
			{
				IntelCutsceneSettings settings = _cutsceneSettings as IntelCutsceneSettings;
				if (_flashDisk != null && !_flashDisk.activeInHierarchy && _animState.normalizedTime > settings.timeToSpawnFlashCard)
				{
					_flashDisk.SetActive(true);
				}
				if (!_cutsceneWasFinished)
				{
					Time.timeScale = settings.timeScaleCurve.Evaluate(_animState.normalizedTime);
				}
				if (!_wasFinished && _wasFullyStarted)
				{
					// Lerp Fade
					float newValue = settings.fadeCurve.Evaluate(_animState.normalizedTime);
					// A negative curve value picks the inverted colour, and the alpha is its
					// absolute value: -0.25 gives fadeEffectColorInverted at alpha 0.25.
					Color fadeColor = newValue >= 0 ? settings.fadeEffectColor : settings.fadeEffectColorInverted;

					if (_lastFadeValue != newValue)
					{
						fadeColor.a = Mathf.Abs(newValue);
						_cutscene.fadeToBlack.PlayFadeWithColor(fadeColor);
						_lastFadeValue = newValue;
					}
				}
			}
		}
		#endregion

        /// <summary>
        /// A unit counts as a juggernaut only if it is a guard whose template lists a behaviour
        /// that resolves to an AIBehaviourRef of type juggernaut; any other unit returns false.
        /// </summary>
        private bool IsJuggernaut(BaseAIUnit unit)
        {
            if (unit.GetConfigRef() is GuardRef)
            {
                var template = unit.GetConfigTemplateRef();

				foreach (var behavName in (template as GuardTemplateRef).behaviour)
				{
					var aiBehavRef = unit.GetConfigRef().reference.Find<AIBehaviourRef>(behavName);
                	if (aiBehavRef != null && aiBehavRef.behaviour_type == AIBehaviourType.juggernaut)
                		return true;
				}
            }
            return false;
        }
	}
	#endregion
}
