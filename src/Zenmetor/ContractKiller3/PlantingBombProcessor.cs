/*
 * Drives the visuals and sounds of planting a bomb from planting messages, using a planting
 * animation, a semi-transparent bomb ghost and a glow. The state goes from Stop to Forward when
 * planting starts. It switches between Forward and Pause when reported progress drops, and becomes
 * Finish once the bomb is planted. It returns to Stop on interruption, on the final sequence, on a
 * move while standing to shoot, or when the finish animation ends. Animation speed is set so the
 * clip reaches plantingAnimationProgress when the activation time elapses, and then plays the rest
 * over finishTime. Update fades the ghost as the clip advances, fades the glow during Finish and
 * plays step sounds during Forward.
 */
using Zenmetor.SoundManager;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public partial class PlantingBombProcessor : MonoBehaviour, Message.ISubscriber, MessageBombPlanted.ISubscriber, MessageBombPlantingInterrupted.ISubscriber, MessageBombPlantingProgress.ISubscriber, MessageBombPlantingStarted.ISubscriber, MessageFinalSequence.ISubscriber, MessagePlayerMoveToNode.ISubscriber
    {
        public Transform CameraPlacement;
        public Animation plantingAnimation;
        public DynamicVolumetricGlow bombGlow;
        public Renderer bombSpirit;
        /// <summary>
        /// Normalized clip time (0–1) reached at the end of planting. At this point the ghost's
        /// alpha reaches 0, and from here the glow fade starts.
        /// </summary>
        public float plantingAnimationProgress;
        /// <summary>
        /// This list and plantingSoundIDsOnSteps are parallel: the sound id at index i plays when
        /// normalized time crosses plantingSoundSteps[i], so both need the same length.
        /// </summary>
        public List<float> plantingSoundSteps = new List<float>();
        public List<string> plantingSoundIDsOnSteps = new List<string>();
        public string interuptSoundId;
        public float finishTime = 2f;
        public float spiritAlphaOnPlanting = 0.5f;

        private Zenmetor.ContractKiller3.PlantingBombProcessor.PlantingStates _state;

        /// <summary>
        /// Sound instances cached by id as PlaySound first uses them, so StopAllSounds can stop
        /// every sound played so far.
        /// </summary>
        private Dictionary<string, ISoundEffectInstance> _sounds = new Dictionary<string, ISoundEffectInstance>();

        private AnimationState _animationState;

        /// <summary>
        /// Original ghost color; only its alpha is changed later, and the RGB values are reused.
        /// </summary>
        private Color _spiritBombColor;

        /// <summary>
        /// Planting duration in seconds, read from the rules reference under
        /// "bomb_activation_time".
        /// </summary>
        private float _activationTimeTotal;

        /// <summary>
        /// Last value from MessageBombPlantingProgress. It is used to detect drops and to decide
        /// when a paused animation may resume.
        /// </summary>
        private float _lastProgress;

        /// <summary>
        /// Speed before a pause, restored when DecreasePlantingBombProgress finishes.
        /// </summary>
        private float _savedSpeed;

        /// <summary>
        /// Normalized time at the previous sound check, so each step fires once per crossing.
        /// </summary>
        private float _lastAnimationProgress;

        private void Awake()
        {
            GameMessenger.Get<MessageBombPlantingStarted>().Subscribe(this);
            GameMessenger.Get<MessageBombPlantingProgress>().Subscribe(this);
            GameMessenger.Get<MessageBombPlanted>().Subscribe(this);
            GameMessenger.Get<MessageBombPlantingInterrupted>().Subscribe(this);
            GameMessenger.Get<MessagePlayerMoveToNode>().Subscribe(this);
            GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
            // The Animation must hold a clip named "planting_bomb"; its state is kept and driven
            // by hand.
            this._animationState = this.plantingAnimation["planting_bomb"];
            this.plantingAnimation.Stop();
            this._animationState.normalizedTime = 0f;
            this.bombGlow.gameObject.SetActive(true);
            this.bombSpirit.gameObject.SetActive(true);
            this.plantingAnimation.gameObject.SetActive(false);
            this._spiritBombColor = this.bombSpirit.material.GetColor("_Color");
            this._activationTimeTotal = Zenmetor.ContractKiller3.Model.RefUtils.GetFloat(Env.play.rules.reference, "bomb_activation_time");
            this._state = Zenmetor.ContractKiller3.PlantingBombProcessor.PlantingStates.Stop;
        }

        private void Update()
        {
            if (this._state == Zenmetor.ContractKiller3.PlantingBombProcessor.PlantingStates.Finish)
            {
                // Glow alpha falls linearly over the rest of the clip. With
                // plantingAnimationProgress 0.8 and normalized time 0.9, the alpha is 0.1 / 0.2 =
                // 0.5.
                float glowVisibility = (1f - this._animationState.normalizedTime) / (1f - this.plantingAnimationProgress);
                // Ends when the clip reaches its end or stops playing. It then announces the end,
                // restores full ghost alpha on the shared material and hides both the glow and the
                // ghost.
                if (this._animationState.normalizedTime >= 1f || !this.plantingAnimation.isPlaying)
                {
                    glowVisibility = 0f;
                    GameMessenger.Get<MessageBombAnimationFinished>().Send();
                    this.bombSpirit.sharedMaterial.SetColor("_Color", new Color(this._spiritBombColor.r, this._spiritBombColor.g, this._spiritBombColor.b, 1f));
                    this._state = Zenmetor.ContractKiller3.PlantingBombProcessor.PlantingStates.Stop;
                    this.bombGlow.gameObject.SetActive(false);
                    this.bombSpirit.gameObject.SetActive(false);
                }
                this.SetFantomVisibility(glowVisibility);
            }
            if (this.plantingAnimation.isPlaying)
            {
                // Alpha starts at plantingAnimationProgress and falls as the clip advances: with
                // 0.8 and normalized time 0.3, it is 0.5, and it reaches 0 at time 0.8.
                float spiritAlpha = Mathf.Clamp01(this.plantingAnimationProgress - this._animationState.normalizedTime);
                this.bombSpirit.sharedMaterial.SetColor("_Color", new Color(this._spiritBombColor.r, this._spiritBombColor.g, this._spiritBombColor.b, spiritAlpha));
            }
            if (this._state == Zenmetor.ContractKiller3.PlantingBombProcessor.PlantingStates.Forward)
            {
                // Step sounds advance only in Forward, so they are silent during a Pause.
                this.PlaySoundByProgress(this._animationState.normalizedTime);
            }
        }

        private void OnDestroy()
        {
            // Covers all six subscriptions made in Awake.
            GameMessenger.UnsubscribeFromAll(this);
        }

        public void OnBombPlantingStarted()
        {
            this._lastProgress = 0f;
            this._state = Zenmetor.ContractKiller3.PlantingBombProcessor.PlantingStates.Forward;
            this._lastAnimationProgress = 0f;
            this.bombSpirit.sharedMaterial.SetColor("_Color", new Color(this._spiritBombColor.r, this._spiritBombColor.g, this._spiritBombColor.b, this.spiritAlphaOnPlanting));
            this.plantingAnimation.Play(this._animationState.name);
            // Speed is length / activation time × progress, so the clip reaches progress just as
            // planting ends. A 3 s clip, 6 s activation and progress 0.8 give speed 0.4, which
            // covers 2.4 s, or 0.8 of the clip.
            this._animationState.speed = this._animationState.length / this._activationTimeTotal * this.plantingAnimationProgress;
            this._animationState.normalizedTime = 0f;
            this.plantingAnimation.gameObject.SetActive(true);
        }

        public void OnPlayerMoveToNode(PlayerNode node)
        {
            // Moves are ignored unless the protagonist is standing to shoot; the cast requires
            // crouchingBehaviour to be a PlayerCrouchingBehaviour.
            if (!(GameplayController.PlayerController.Protagonist.crouchingBehaviour as PlayerCrouchingBehaviour).IsStandOnShooting)
            {
                return;
            }
            // Only a plant in progress (Forward or Pause) is cancelled; a Finish plays out.
            if (this._state != Zenmetor.ContractKiller3.PlantingBombProcessor.PlantingStates.Finish && this._state != Zenmetor.ContractKiller3.PlantingBombProcessor.PlantingStates.Stop)
            {
                this._state = Zenmetor.ContractKiller3.PlantingBombProcessor.PlantingStates.Stop;
                this.plantingAnimation.Stop(this._animationState.name);
                this.plantingAnimation.gameObject.SetActive(false);
                this.bombSpirit.sharedMaterial.SetColor("_Color", new Color(this._spiritBombColor.r, this._spiritBombColor.g, this._spiritBombColor.b, 1f));
            }
        }

        public void OnBombPlantingProgress(float p)
        {
            // A drop restarts the pause coroutine with the size of the drop (0.5 then 0.3 gives
            // 0.2), while a rise only records the value. The coroutine is started by name so that
            // StopCoroutine can stop it by the same name.
            if (this._state != Zenmetor.ContractKiller3.PlantingBombProcessor.PlantingStates.Stop && p < this._lastProgress)
            {
                base.StopCoroutine("DecreasePlantingBombProgress");
                base.StartCoroutine("DecreasePlantingBombProgress", this._lastProgress - p);
            }
            this._lastProgress = p;
        }

        public void OnBombPlantingInterrupted()
        {
            // The pending pause coroutine is stopped first so it cannot later restore the speed
            // and set Forward again.
            base.StopCoroutine("DecreasePlantingBombProgress");
            this._state = Zenmetor.ContractKiller3.PlantingBombProcessor.PlantingStates.Stop;
            this.StopAllSounds();
            this.PlaySound(this.interuptSoundId);
            this.plantingAnimation.Stop(this._animationState.name);
            this.plantingAnimation.gameObject.SetActive(false);
            this.bombSpirit.sharedMaterial.SetColor("_Color", new Color(this._spiritBombColor.r, this._spiritBombColor.g, this._spiritBombColor.b, 1f));
        }

        public void OnFinalSequence(MessageFinalSequence.Type messageType)
        {
            // Acts only on the Started type, and only while a plant is in progress or finishing.
            if (messageType == MessageFinalSequence.Type.Started && this._state != Zenmetor.ContractKiller3.PlantingBombProcessor.PlantingStates.Stop)
            {
                base.StopCoroutine("DecreasePlantingBombProgress");
                this._state = Zenmetor.ContractKiller3.PlantingBombProcessor.PlantingStates.Stop;
                this.StopAllSounds();
                this.plantingAnimation.Stop(this._animationState.name);
                this.plantingAnimation.gameObject.SetActive(false);
                this.bombSpirit.sharedMaterial.SetColor("_Color", new Color(this._spiritBombColor.r, this._spiritBombColor.g, this._spiritBombColor.b, 1f));
            }
        }

        public void OnBombPlanted()
        {
            base.StopCoroutine("DecreasePlantingBombProgress");
            this._state = Zenmetor.ContractKiller3.PlantingBombProcessor.PlantingStates.Finish;
            // Turns off the glow's own animation; from here Update sets the glow alpha directly.
            this.bombGlow.animation.enabled = false;
            // Speed plays the remaining clip in finishTime. A 3 s clip at normalized time 0.8 with
            // finishTime 2 gives 0.2 × 3 / 2 = 0.3. This also replaces a speed of 0 left by a
            // pause.
            this._animationState.speed = (1f - this._animationState.normalizedTime) * this._animationState.length / this.finishTime;
        }

        private IEnumerator DecreasePlantingBombProgress(float decrease)
        {
            this.StopAllSounds();
            this.PlaySound(this.interuptSoundId);
            // On repeated drops the first saved speed is kept rather than overwritten with 0.
            if (this._state != Zenmetor.ContractKiller3.PlantingBombProcessor.PlantingStates.Pause)
            {
                this._state = Zenmetor.ContractKiller3.PlantingBombProcessor.PlantingStates.Pause;
                this._savedSpeed = this._animationState.speed;
                this._animationState.speed = 0f;
            }
            // Waits until the end of the frame, then polls each frame until reported progress
            // catches up with the clip's time. Because speed is 0, only new progress messages can
            // end the wait.
            yield return YieldWaiters.WaitForEndOfFrame;
            while (this._lastProgress < this._animationState.normalizedTime)
            {
                yield return null;
            }
            this._state = Zenmetor.ContractKiller3.PlantingBombProcessor.PlantingStates.Forward;
            this._animationState.speed = this._savedSpeed;
            yield break;
        }

        private void PlaySoundByProgress(float progress)
        {
            string soundID = string.Empty;
            // When several steps are crossed in one frame, only the sound of the last matching
            // index plays.
            for (int i = 0; i < this.plantingSoundSteps.Count; i++)
            {
                if (this.plantingSoundSteps[i] > this._lastAnimationProgress && this.plantingSoundSteps[i] <= progress)
                {
                    soundID = this.plantingSoundIDsOnSteps[i];
                }
            }
            this.PlaySound(soundID);
            this._lastAnimationProgress = progress;
        }

        private void PlaySound(string soundID)
        {
            // Null or empty ids do nothing, which lets PlaySoundByProgress call this every frame.
            if (!string.IsNullOrEmpty(soundID))
            {
                ISoundEffectInstance soundEffectInstance;
                if (!this._sounds.TryGetValue(soundID, out soundEffectInstance))
                {
                    soundEffectInstance = SoundManager.SoundManager.Instance.GetEffectInstance(soundID);
                    // Each id gets one instance, which is reused on later plays.
                    this._sounds.Add(soundID, soundEffectInstance);
                }
                soundEffectInstance.Play();
            }
        }

        private void StopAllSounds()
        {
            using (Dictionary<string, ISoundEffectInstance>.ValueCollection.Enumerator enumerator = this._sounds.Values.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    ISoundEffectInstance current = enumerator.Current;
                    current.Stop();
                }
            }
        }

        private void SetFantomVisibility(float end)
        {
            if (this.bombGlow != null)
            {
                // Only the alpha changes; the glow keeps its RGB.
                this.bombGlow.innerColor = new Color(this.bombGlow.innerColor.r, this.bombGlow.innerColor.g, this.bombGlow.innerColor.b, end);
            }
        }
    }
}
