/*
 * Plays the PvP win cutscene in which a safe opens and shows a crystal pack sized by the duel's
 * earned rewards. Init must supply the PVPSafeController before StartSequence, because nearly
 * every step reads the safe's animation, dummies, curves and timings from it. StartSequence fades
 * out, enables the safe, plays its fixed "safeOpening" clip with the camera on the safe's dummies,
 * then fades in. While the clip plays, OnUpdate spawns each effect as normalized time crosses its
 * threshold and drives time scale and overlay color from the safe's curves. Past
 * finishTimeToFadeToBlack it starts a closing fade whose callback releases the final trigger into
 * FinishSequence.
 */
using System;
using Zenmetor.SoundManager;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class PVPWinSequence : FinalSequence
    {
        const string					ANIM_NAME = "safeOpening";
        AnimationState                  _animState;
        Animation						_animation;
        ISoundEffectInstance			_sound;
        PVPSafeController				_safeController;
        /// <summary>
        /// Normalized time from the previous update, used to detect the frame in which an effect
        /// threshold is crossed.
        /// </summary>
        float							_lastAnimationProgress;
        /// <summary>
        /// Set once the closing fade to black starts; it guards against starting that fade twice
        /// and stops the fade curve from overriding it.
        /// </summary>
        bool							_wasFinishedWithFadeToBlack;
        bool							_wasFullyStarted;
        float							_lastFadeValue;
        /// <summary>
        /// Set by the closing fade's callback; it freezes the time curve and releases the final
        /// trigger even if the clip is still playing.
        /// </summary>
        bool							_cutsceneWasFinished;

        const string					HUGE_CRISTALL_COUNT_ID = "pvp_huge_crystal_pack_count";
        const string					MIDDLE_CRISTALL_COUNT_ID = "pvp_middle_crystal_pack_count";


        // ========== PUBLIC METHODS ==================================================== //
        public static PVPWinSequence Create(DefaultCutsceneSettings settings)	
        {
            var playerController = GameplayController.PlayerController;
            var sequence = playerController.gameObject.AddComponent<PVPWinSequence>();
            sequence.SetSettings(settings);
            return sequence;
        }

        /// <summary>
        /// Must be called before StartSequence; the sequence has no other source for the safe.
        /// </summary>
        public void Init(PVPSafeController safeController)
        {
            _safeController = safeController;
        }

        public override void StartSequence()
        {
            base.StartSequence();
            GameMessenger.Get<MessageFinalSequence>().Send(MessageFinalSequence.Type.Started);
            GameplayController.PlayerController.WeaponController.CurrentWeapon.StopFiring();

            // Total vault plus supply reward from this duel, or 0 without active duel data.
            long tcEarned = Env.play.rules.gameState.ActiveDuelData == null ? 0 : Env.play.rules.gameState.ActiveDuelData.resultSelf.tcVaultRewardWin + Env.play.rules.gameState.ActiveDuelData.resultSelf.tcSupplyRewardWin;
            long hugeCristallCount = RefUtils.GetLong(Env.play.reference, HUGE_CRISTALL_COUNT_ID);
            long middleCristallCount = RefUtils.GetLong(Env.play.reference, MIDDLE_CRISTALL_COUNT_ID);

            // The largest tier whose threshold is met wins, and a threshold of 0 or less disables
            // that tier; for example, huge 500, middle 200 and 300 earned gives middle, and 0
            // earned gives small.
            if (hugeCristallCount > 0 && tcEarned >= hugeCristallCount)
                _safeController.EnableCrystalPack(PVPSafeController.CrystalPackSize.huge);
            else if (middleCristallCount > 0 && tcEarned >= middleCristallCount)
                _safeController.EnableCrystalPack(PVPSafeController.CrystalPackSize.middle);
            else
                _safeController.EnableCrystalPack(PVPSafeController.CrystalPackSize.small);

            bool endFade = false;
            _cutsceneWasFinished = false;
            _wasFinishedWithFadeToBlack = false;
            _wasFullyStarted = false;
            _lastFadeValue = 0;

            _animation = _safeController.animationObject;
            _lastAnimationProgress = 0.0f;
            

            // A 1.0 scale is pushed here and popped in the closing fade's callback.
            Env.playTime.ResetTimeScale();
            Env.playTime.PushTimeScale(1.0f);

            if (_cutsceneSettings.pauseMusicOnCutscene)
                SoundManager.SoundManager.Instance.PauseSoundSystem(0.5f, AudioType.MUSIC);

            // Besides stopping the sound, this resumes music whether or not pauseMusicOnCutscene
            // paused it.
            onComplete += status =>
            {
                if (_sound != null)
                {
                    _sound.Stop();
                    _sound.Dispose();
                    _sound = null;
                }
                SoundManager.SoundManager.Instance.ResumeSoundSystem(0.5f, AudioType.MUSIC);
            };

            _cutscene = new CutsceneSequence(GameplayController.PlayerController.gameObject);
            // Steps: fade to black, wait, show safe and start clip, camera and sound, fade in,
            // then wait for the clip to end or the closing fade to finish.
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
                                                           _safeController.EnableSafe(true);
                                                           _animation.enabled = true;
                                                           _animation.Play(ANIM_NAME);
                                                           _animState = _animation[ANIM_NAME];
                                                           if (!string.IsNullOrEmpty(_cutsceneSettings.soundId))
                                                           {
                                                               _sound = SoundManager.SoundManager.Instance.GetEffectInstance(_cutsceneSettings.soundId);
                                                               _sound.Play();
                                                           }

                                                           _cutscene.cameraController.SetCameraDummy(_safeController.cameratDummy,
                                                           _safeController.cameraFOVDummy);
                                                           _cutscene.cameraController.SetDummyCamera();
                                                           endFade = false;
                                                           _cutscene.fadeToBlack.Fade(delegate
                                                                                          {
                                                                                              endFade = true;
                                                                                              _wasFullyStarted = true;
                                                                                          }, false);


                                                       }),
                                    new ActionTrigger(delegate { return !_animation.isPlaying || _cutsceneWasFinished; }),
                                    FinishSequence);

            onComplete += (status) =>
                                                        {
                                                            if (_sound != null)
                                                            {
                                                                _sound.Stop();
                                                                _sound.Dispose();
                                                                _sound = null;
                                                            }
            };
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            if (_animState != null && _animation.IsPlaying(_animState.name))
            {
				// An effect fires when its threshold lies in (last progress, current progress], so
				// exactly once as time passes it; for example, threshold 0.3 fires when progress
				// moves from 0.28 to 0.31. A threshold of 0 never fires because progress starts at
				// 0.
				if (_animState.normalizedTime >= _safeController.timeToStartExplosionEffect && 
					_safeController.timeToStartExplosionEffect > _lastAnimationProgress)
				{
					SpawnEffect(_safeController.safeExplosionEffect, _safeController.explosionEffectDummy);
				}
				
				if (_animState.normalizedTime >= _safeController.timeToStartSparksEffect && 
					_safeController.timeToStartSparksEffect > _lastAnimationProgress)
				{
					SpawnEffect(_safeController.sparksEffect, _safeController.sparksEffectDummy);
				}
				
				if (_animState.normalizedTime >= _safeController.timeToStartCrystalFallEffect && 
					_safeController.timeToStartCrystalFallEffect > _lastAnimationProgress)
				{
					SpawnEffect(_safeController.crystalFallEffect, _safeController.crystalFallEffectDummy);
				}

				// Starts the closing fade to black once; its callback pops the time scale, marks
				// the cutscene finished and quickly unfades over 0.1.
				if (!_wasFinishedWithFadeToBlack && _animState.normalizedTime > _safeController.finishTimeToFadeToBlack)
                {
                    _wasFinishedWithFadeToBlack = true;
                    _cutscene.fadeToBlack.StopFadeWithColor();
                    _cutscene.fadeToBlack.Fade(delegate {
                        Env.playTime.PopTimeScale();
                        _cutsceneWasFinished = true;
                        _cutscene.fadeToBlack.Fade(null, false, 0.1F);
                    });
                }

                // The time curve drives Time.timeScale directly until the closing fade completes.
                if (!_cutsceneWasFinished) {
                    var timeCurve = _safeController.timeScaleCurve;
                    Time.timeScale = timeCurve.Evaluate(_animState.normalizedTime);
                }

                
            
                // Unlike the in-room sequence, the curve value becomes alpha as is, with a single
                // color and no sign handling.
                if (!_wasFinishedWithFadeToBlack && _wasFullyStarted)
                {
                    var fadeCurve = _safeController.fadeCurve;
                    var fadeColor = _safeController.fadeEffectColor;
                    var val = fadeCurve.Evaluate(_animState.normalizedTime);
                    if (_lastFadeValue != val)
                    {
                        fadeColor.a = val;
                        _cutscene.fadeToBlack.PlayFadeWithColor(fadeColor);

                        _lastFadeValue = val;
                    }
                }
                // Stored only while the clip plays, so the crossing checks compare against the
                // last frame in which it played.
                _lastAnimationProgress = _animState.normalizedTime;
            }
        }

		/// <summary>
		/// Instantiates the prefab, but only its first ParticleSystem is moved onto the dummy with
		/// zeroed local position and rotation and unit scale before it plays.
		/// </summary>
		void SpawnEffect(GameObject effectObj, Transform dummy) 
		{
			var effectGameObject = (UnityEngine.Object.Instantiate(effectObj) as GameObject);
			var particleSys = effectGameObject.GetComponentInChildren<ParticleSystem>();
			particleSys.transform.parent = dummy;
			particleSys.transform.localPosition = Vector3.zero;
			particleSys.transform.localRotation = Quaternion.identity;
			particleSys.transform.localScale = Vector3.one;
			particleSys.Play();
		}

	}
}
