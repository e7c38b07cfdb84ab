/*
 * Plays a win cutscene staged inside the current room. It collects named scene objects with their
 * clips, picks AI units to animate (a boss first if one exists, never juggernaut guards), and
 * moves the protagonist and those units under a shared scene center. Create adds the component to
 * the player object, applies settings and preloads. StartSequence then runs a CutsceneSequence:
 * fade out, stage everything, fade in, wait for the protagonist's Animation to stop, finish. While
 * the protagonist clip plays, OnUpdate samples its normalized time to drive Time.timeScale and a
 * colored overlay from the settings' curves, gated by flags the cutscene steps set.
 */
using Zenmetor.SoundManager;
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class PVPWinInRoomSequence : FinalSequence
    {
        /// <summary>
        /// State of the protagonist's cutscene clip; it stays null until the staging step plays
        /// that clip, which keeps OnUpdate idle until then.
        /// </summary>
        AnimationState 				_animState;
        Animation					_animation;
        /// <summary>
        /// Maps each found scene Animation to the clip name it plays during staging; Preload fills
        /// it and IsSceneAvailaibleForPlaying compares its size to the settings.
        /// </summary>
        Dictionary<Animation, string> 	_animatedObjects = new Dictionary<Animation, string>();
        /// <summary>
        /// Set by the fade-in callback after staging; until then OnUpdate leaves the overlay color
        /// alone so it does not fight the fade.
        /// </summary>
        bool 						_wasFullyStarted;
        /// <summary>
        /// Set in the completion callback so OnUpdate stops pushing overlay colors once the closing
        /// unfade begins.
        /// </summary>
        bool						_wasFinished;
        /// <summary>
        /// Last fade curve value applied; a color is sent again only when the sampled value
        /// differs.
        /// </summary>
        float						_lastFadeValue;
        /// <summary>
        /// Reset to false in StartSequence and not set elsewhere in this class, so the time scale
        /// follows the curve for as long as the clip plays.
        /// </summary>
        bool						_cutsceneWasFinished;
        /// <summary>
        /// Parent for all staged objects: a named child of the first found scene object, or else
        /// the protagonist's target node.
        /// </summary>
        Transform					_sceneCenter;
        ISoundEffectInstance          _sound;

        /// <summary>
        /// Preloads lazily if nothing is cached yet, then requires every configured scene object to
        /// have been found; for example, 3 configured and 2 found returns false.
        /// </summary>
        public bool IsSceneAvailaibleForPlaying()
        {
            if (_animatedObjects.Count == 0)
                Preload();
            var s = _cutsceneSettings as PVPWinInRoomCutsceneSettings;
            return _animatedObjects.Count == s.sceneAnimatedObjects.Count;
        }

        // ========== PUBLIC METHODS ==================================================== //
        public static PVPWinInRoomSequence Create(DefaultCutsceneSettings settings)
        {
            var playerController = GameplayController.PlayerController;
            var sequence = playerController.gameObject.AddComponent<PVPWinInRoomSequence>();
            sequence.SetSettings(settings);
			sequence.Preload();
            return sequence;
        }
		
		/// <summary>
		/// Rebuilds the cache from scratch, so repeated calls do not pile up entries; names not
		/// found in the scene are skipped, which is what makes the count check in
		/// IsSceneAvailaibleForPlaying meaningful.
		/// </summary>
		void Preload()
		{
			_animatedObjects = new Dictionary<Animation, string>();
			var s = _cutsceneSettings as PVPWinInRoomCutsceneSettings;
			foreach (var sceneAnimatedObject in s.sceneAnimatedObjects)
			{
				var so = GameObject.Find(sceneAnimatedObject.objectName);
	            if (so != null)
	            {
					// Dictionary.Add throws if two entries resolve to the same object's Animation.
					_animatedObjects.Add(so.animation, sceneAnimatedObject.animationName);
					// The center is searched under each found object in turn until one yields it;
					// a null result leaves _sceneCenter null and the next object is tried.
					if (_sceneCenter == null && !String.IsNullOrEmpty(s.sceneCenterObjectName))
						_sceneCenter = so.transform.FindChildTransform(s.sceneCenterObjectName);
	            }				
			}
		}

        /// <summary>
        /// Order matters: units are chosen and hidden before the first fade, the visible staging
        /// happens only once the screen is black, and finishing waits for the protagonist clip to
        /// end.
        /// </summary>
        public override void StartSequence()
        {
            base.StartSequence();
            var settings = _cutsceneSettings as PVPWinInRoomCutsceneSettings;
            GameMessenger.Get<MessageFinalSequence>().Send(MessageFinalSequence.Type.Started);
            Env.playTime.ResetTimeScale();
            GameplayController.PlayerController.WeaponController.CurrentWeapon.StopFiring();
            var protagonist = GameplayController.PlayerController.Protagonist;
            Animator animator = protagonist.animationBehaviour.animator;
            // The legacy Animation on the animator's object plays the cutscene clip once the
            // Animator is disabled during staging.
            _animation = animator.GetComponent<Animation>();
			if (_animatedObjects.Count == 0)
				Preload();

            // Fallback center when no scene object supplied one: the protagonist's target node, so
            // staging happens where the player stands.
            if (_sceneCenter == null)
                _sceneCenter = protagonist.travelingBehaviour.TargetNode.transform;

            var targetUnits = new Dictionary<BaseAIUnit, string>();

            // AI staging runs only when clips are configured; each chosen unit receives exactly
            // one clip.
            if (settings.aiAnimations.Count > 0)
            {
                var targets = new List<BaseAIUnit>();
                // Resources.FindObjectsOfTypeAll also returns inactive objects, so hidden units
                // can be chosen; units without config and juggernaut guards are excluded.
                var units = new List<BaseAIUnit>((from BaseAIUnit u in Resources.FindObjectsOfTypeAll(typeof(BaseAIUnit)) where u.GetConfigRef() != null && !IsJuggernaut(u) select u));
                // The boss is found by its template type compared case-insensitively with "boss";
                // only the first match is used, and it takes clip index 0.
                var bossUnit = units.Find((BaseAIUnit u) => u.GetConfigRef().template_ref.type.ToLower().Equals("boss"));
                if (bossUnit != null)
                {
                    targets.Add(bossUnit);
                    units.Remove(bossUnit);
                }

                // Fills the remaining slots in list order; for example, 3 clips with a boss and 5
                // other units picks the boss plus the first 2 others.
                while (units.Count > 0 && (targets.Count < settings.aiAnimations.Count))
                {
                    targets.Add(units[0]);
                    units.Remove(units[0]);
                }

                foreach (var target in targets)
                {
                    // A target's position in the list is its clip index, so targets and
                    // aiAnimations line up one to one.
                    var index = targets.IndexOf(target);
                    var targetAnimator = target.gameObject.GetComponent<Animator>();
                    // Takes the first Animation in the unit's children, including inactive ones;
                    // the Animator is then disabled so the added clip is not overridden.
                    var anim = target.gameObject.GetComponentsInChildren<Animation>(true)[0];
                    anim.AddClip(settings.aiAnimations[index], settings.aiAnimations[index].name);
                    targetAnimator.enabled = false;
                    anim.enabled = true;
                    targetUnits.Add(target, settings.aiAnimations[index].name);
                }
                // Hides every non-player unit in the current room; the chosen targets are
                // reactivated when staged, the rest stay hidden.
                foreach (var unit in protagonist.roomBehaviour.CurrentRoom.UnitController.Units)
                {
                    if (!(unit is PlayerUnit))
                        unit.gameObject.SetActive(false);
                }
            }

            if (_cutsceneSettings.pauseMusicOnCutscene)
                SoundManager.SoundManager.Instance.PauseSoundSystem(0.5f, AudioType.MUSIC);

            // Stops and disposes the cutscene sound when the sequence completes so the instance
            // does not outlive the cutscene.
            onComplete += status =>
                                                        {
                                                            if (_sound != null)
                                                            {
                                                                _sound.Stop();
                                                                _sound.Dispose();
                                                                _sound = null;
                                                            }
            };
            if (_cutsceneSettings.cutsceneAnimation != null)
                _animation.AddClip(_cutsceneSettings.cutsceneAnimation, _cutsceneSettings.cutsceneAnimation.name);

            // Shared by the closures below: each fade callback sets it, and the ActionTrigger
            // after that step polls it to release the next step.
            bool endFade = false;
            _cutsceneWasFinished = false;
            _wasFullyStarted = false;
            _wasFinished = false;
            _lastFadeValue = 0;

            // Steps run in order: fade to black, wait, stage scene, wait until the protagonist's
            // Animation stops, then the completion callback.
            _cutscene = new CutsceneSequence(GameplayController.PlayerController.gameObject);
            _cutscene.StartSequence(new ActionCall(delegate
                                                       {
                                                           endFade = false;
                                                           _cutscene.fadeToBlack.Fade(
                                                               delegate
                                                                   {
                                                                       endFade = true;
                                                                       GameMessenger.Get<MessageHUDState>().Send(
                                                                           HUDState.FinalSequence);
                                                                   });
                                                       }),
                                    new ActionTrigger(delegate { return endFade; }),
                                    new ActionCall(delegate
                                                       {
                                                           // Decorations are spawned under the scene center at
                                                           // their configured offsets with zero rotation.
                                                           for (int i = 0; i < settings.decorationObjects.Count; i++)
                                                           {
                                                               var decorationGameObject =
                                                                   Utils.Instantiate(
                                                                       settings.decorationObjects[i].objectPrefab);
                                                               decorationGameObject.PlaceUnder(_sceneCenter);
                                                               decorationGameObject.transform.localPosition =
                                                                   settings.decorationObjects[i].objectOffset;
                                                               decorationGameObject.transform.localRotation =
                                                                   Quaternion.identity;
                                                           }

                                                           // The protagonist is staged only when a clip is
                                                           // configured; otherwise the protagonist is hidden.
                                                           if (_cutsceneSettings.cutsceneAnimation != null)
                                                           {
                                                               var transparencyController =
                                                                   protagonist.GetComponent
                                                                       <TransparencyController
                                                                       >();
                                                               // Transparency effects are cleared and the body made
                                                               // kinematic so neither fades nor physics move the
                                                               // character during the clip.
                                                               transparencyController.enabled = false;
                                                               transparencyController.ClearEffect();
                                                               protagonist.rigidbody.isKinematic = true;

                                                               protagonist
                                                                   .throwingBehaviour.DestroyThrowableObject();
                                                               if (settings.playerWithWeaponOnHands)
                                                               {
                                                                   (protagonist.weaponBehaviour.weapon as
                                                                    PlayerWeapon)
                                                                       .Show();
                                                                   (protagonist.weaponBehaviour as
                                                                    PlayerWeaponBehaviour)
                                                                       .ReattachWeaponToThirdPerson();
                                                               }
                                                               else
                                                               {
                                                                   (protagonist.weaponBehaviour.weapon as PlayerWeapon).Hide();
                                                               }
                                                               // Weapons parked on the back follow
                                                               // playerWithWeaponOnSpine, independent of the
                                                               // in-hand weapon choice above.
                                                               var weaponBackPos =
                                                                   protagonist.animationBehaviour.spineTransform
                                                                              .FindChildTransform("weaponBackPos");
                                                               if (weaponBackPos.childCount > 0)
                                                                   for (int i = 0; i < weaponBackPos.childCount; i++)
                                                                       weaponBackPos.GetChild(i).gameObject.SetActive(
                                                                           settings.playerWithWeaponOnSpine);
                                                               // The protagonist sits at the scene center's origin,
                                                               // so the clip's own root motion defines placement.
                                                               protagonist.gameObject.PlaceUnder(_sceneCenter);
                                                               protagonist.transform.localPosition = Vector3.zero;
                                                               protagonist.transform.localRotation = Quaternion.identity;
                                                               animator.enabled = false;
                                                               _animation.enabled = true;
                                                               _animation.Play(_cutsceneSettings.cutsceneAnimation.name);
                                                               // Assigning the state is what lets OnUpdate start
                                                               // sampling curves.
                                                               _animState =
                                                                   _animation[
                                                                       _cutsceneSettings.cutsceneAnimation.name];

                                                               // Props attach to named dummy bones in the
                                                               // protagonist rig, so they follow the animation.
                                                               foreach (var dummyAndObject in 
                                                                       settings.playerDummyAndObjects)
                                                               {
                                                                   var decorationGameObject =
                                                                       Utils.Instantiate(
                                                                            dummyAndObject.objectPrefab);
                                                                   decorationGameObject
                                                                       .PlaceUnder(_animation.transform
                                                                                             .FindChildTransform(
                                                                                                dummyAndObject.dummyName));
                                                                   decorationGameObject.transform.localPosition =
                                                                            Vector3.zero;
                                                                   decorationGameObject.transform.localRotation =
                                                                                        Quaternion.identity;
                                                               }

                                                               // Scene objects start their clips in the same frame
                                                               // as the protagonist so they stay in sync.
                                                               foreach (var i in _animatedObjects)
                                                                   i.Key.Play(i.Value);
                                                           }
                                                           else
                                                           {
                                                               protagonist.gameObject.SetActive(false);
                                                           }

                                                           // Chosen AI units share the scene center origin with
                                                           // the protagonist, are made kinematic and
                                                           // reactivated, then play the clip added earlier
                                                           // under its name.
                                                           foreach (var target in targetUnits)
                                                           {
                                                               target.Key.rigidbody.isKinematic = true;
                                                               target.Key.gameObject.PlaceUnder(_sceneCenter);
                                                               target.Key.transform.localPosition = Vector3.zero;
                                                               target.Key.transform.localRotation = Quaternion.identity;
                                                               target.Key.gameObject.SetActive(true);
                                                               var anim =
                                                                   target.Key.gameObject.GetComponentsInChildren
                                                                       <Animation>(true)[0];
                                                               anim.animation.Play(target.Value);
                                                           }

                                                           if (!String.IsNullOrEmpty(_cutsceneSettings.soundId))
                                                           {
                                                               _sound =
                                                                   SoundManager.SoundManager.Instance.GetEffectInstance(
                                                                       _cutsceneSettings.soundId);
                                                               _sound.Play();
                                                           }



                                                           // The camera follows dummies inside the
                                                           // protagonist's rig for position and field of view.
                                                           _cutscene.cameraController.SetCameraDummy(
                                                               _animation.transform.FindChildTransform(
                                                                   _cutsceneSettings.cameraDummyName),
                                                               _animation.transform.FindChildTransform(
                                                                   _cutsceneSettings.cameraFOVDummyName));
                                                           _cutscene.cameraController.SetDummyCamera();
                                                           // Fade back in; its callback marks the sequence
                                                           // fully started, which enables the fade curve in
                                                           // OnUpdate.
                                                           endFade = false;
                                                           _cutscene.fadeToBlack.Fade(delegate
                                                                                          {
                                                                                              endFade = true;
                                                                                              _wasFullyStarted = true;
                                                                                          }, false);
                                                       }),
                                    new ActionTrigger(delegate { return !_animation.isPlaying; }),
                                    status =>
                                        {
                                            // Marking finished first stops OnUpdate from
                                            // overwriting the overlay while the color is cleared
                                            // and the screen unfades over finishUnfadeLength.
                                            _wasFinished = true;
                                            _cutscene.fadeToBlack.StopFadeWithColor();
                                            Env.playTime.PopTimeScale();
                                            _cutscene.fadeToBlack.Fade(null, false, settings.finishUnfadeLength);
                                            FinishSequence(status);
                                        });
        }

        /// <summary>
        /// Runs only while the protagonist clip is playing; both curves are sampled at its
        /// normalized time.
        /// </summary>
        protected override void OnUpdate()
        {
            base.OnUpdate();
            if (_animState != null && _animation.IsPlaying(_animState.name))
            {
                var s = _cutsceneSettings as PVPWinInRoomCutsceneSettings;

                if (!_cutsceneWasFinished)
                {
                    var timeCurve = s.timeScaleCurve;
                    // The curve output is used directly as the time scale; for example, a value of
                    // 0.3 at normalized time 0.5 plays at 30% speed.
                    Time.timeScale = timeCurve.Evaluate(_animState.normalizedTime);
                }
            
                if (!_wasFinished && _wasFullyStarted)
                {
                    var fadeCurve = s.fadeCurve;
                    var val = fadeCurve.Evaluate(_animState.normalizedTime);
                    // The curve's sign picks the color and its magnitude the alpha; for example,
                    // -0.4 gives the inverted color at alpha 0.4, while 0.6 gives the normal color
                    // at alpha 0.6.
                    var fadeColor = (val >= 0) ? s.fadeEffectColor : s.fadeEffectColorInverted;
                    
                    if (_lastFadeValue != val)
                    {
                        fadeColor.a = Mathf.Abs(val);
                        _cutscene.fadeToBlack.PlayFadeWithColor(fadeColor);

                        _lastFadeValue = val;
                    }
                }
            }
        }

        /// <summary>
        /// Only guards can be juggernauts; each behaviour id in the guard template is resolved, and
        /// the first one of type juggernaut returns true.
        /// </summary>
        bool IsJuggernaut(BaseAIUnit unit)
        {
            var res = false;
            if (unit.GetConfigRef() is GuardRef)
            {
                var temp = unit.GetConfigTemplateRef();
                foreach (var b in (temp as GuardTemplateRef).behaviour)
                {
                    var beh = unit.GetConfigRef().reference.Find<AIBehaviourRef>(b);
                    if (beh != null && beh.behaviour_type == AIBehaviourType.juggernaut)
                    {
                        res = true;
                        break;
                    }
                }
            }
            return res;
        }
    }
}
