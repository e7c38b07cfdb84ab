/*
 * Plays a stealth finishing cutscene on the player's object. StartSequence picks up to as many AI
 * units as there are AI clips, taking a unit whose template type is "boss" first and leaving out
 * juggernauts. It switches those units and the player from Animator to legacy Animation and hides
 * the other non-player units in the room. It then runs a CutsceneSequence: fade to black, stage
 * everything at the stealth objective node, fade back, then wait until the player clip stops.
 * While the player clip plays, OnUpdate drives Time.timeScale and a colored overlay from curves
 * sampled at the clip's normalized time. The completion callback restores the time scale, unfades
 * and calls FinishSequence.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.UIAnimation;
using System.Linq;

namespace Zenmetor.ContractKiller3
{
    public class StealthCutsceneSequence : FinalSequence
    {
        /// <summary>
        /// State of the player's cutscene clip; OnUpdate does nothing until staging assigns it.
        /// </summary>
        private AnimationState                          _animState;
        private Animation                               _playerAnimation;
        private Zenmetor.SoundManager.ISoundEffectInstance   _sound;

        /// <summary>
        /// Becomes true only when the fade back from black completes, so the curve-driven overlay
        /// never overlaps the sequence's own fades.
        /// </summary>
        private bool                                    _wasFullyStarted;
        private bool                                    _wasFinished;
        /// <summary>
        /// Last overlay value sent; OnUpdate resends the color only when the curve value changes.
        /// </summary>
        private float                                   _lastFadeValue;

        /// <summary>
        /// When true, it ends the final wait trigger early and stops OnUpdate from writing
        /// Time.timeScale.
        /// </summary>
        private bool                                    _cutsceneWasFinished;

        public static StealthCutsceneSequence Create(DefaultCutsceneSettings settings)
        {
            // SetSettings must run before StartSequence, which reads _cutsceneSettings.
            StealthCutsceneSequence sequence = GameplayController.PlayerController.gameObject.AddComponent<StealthCutsceneSequence>();
            sequence.SetSettings(settings);
            return sequence;
        }

        /// <summary>
        /// Starts the cutscene
        /// </summary>
        public override void StartSequence()
        {
            base.StartSequence();

            GameMessenger.Get<MessageFinalSequence>().Send(MessageFinalSequence.Type.Started);

            PlayerUnit player = GameplayController.PlayerController.Protagonist;

            // Captured by the fade callbacks and polled by the ActionTrigger; it is reset before
            // each fade so the trigger waits for that particular fade.
            bool endFade = false;

            _wasFullyStarted = false;
            _wasFinished = false;
            _lastFadeValue = 0f;
            _cutsceneWasFinished = false;

            Animator playerAnimator = player.animationBehaviour.animator;

            _playerAnimation = playerAnimator.GetComponent<Animation>();

            GameplayController.PlayerController.WeaponController.CurrentWeapon.StopFiring();
            // Registered under the clip's own name so Play(name) and the indexer used during
            // staging can find it.
            _playerAnimation.AddClip(_cutsceneSettings.cutsceneAnimation, _cutsceneSettings.cutsceneAnimation.name);

            // The stack is cleared and 1.0 is pushed so the cutscene starts at normal speed; the
            // completion callback pops this push.
            Env.playTime.ResetTimeScale();
            Env.playTime.PushTimeScale(1.0f);

            var nodes           = new List<PlayerNode>(GameplayController.CurrentRoom.GetComponentsInChildren<PlayerNode>(true));
            // The first node that is both an objective and of stealth type anchors the
            // decorations, the player and the guards.
            PlayerNode objectiveNode = nodes.Find(n => n.Type == PlayerNode.NodeType.Objective &&
                                                       n.NodeObjectiveType == PlayerNode.ObjectiveType.Stealth);

            StealthCutsceneSettings settings = _cutsceneSettings as StealthCutsceneSettings;
            var targetUnits = new Dictionary<BaseAIUnit, string>();

            // Guards are chosen and other units hidden only when at least one AI clip is
            // configured.
            if(settings.aiAnimations.Count > 0)
            {
                //get the appropriate guards for the animations.
                var guards = new List<BaseAIUnit>();

                // FindObjectsOfTypeAll also returns inactive objects; units without a config ref
                // and juggernauts are dropped.
                var list = new List<BaseAIUnit>(Resources.FindObjectsOfTypeAll<BaseAIUnit>().Where(
                    u => u.GetConfigRef() != null && !IsJuggernaut(u)));

                // The comparison ignores case; a boss, if present, receives clip 0.
                var bossUnit = list.Find(u => u.GetConfigRef().template_ref.type.ToLower().Equals("boss"));
                if (bossUnit != null)
                {
                    guards.Add(bossUnit);
                    list.Remove(bossUnit);
                }

                // Remaining slots are filled in list order. For example, with 3 clips, one boss
                // and 5 others, the boss gets clip 0 and the first two others get clips 1 and 2;
                // with fewer units than clips, the extra clips are not played.
                while (list.Count > 0 && guards.Count < settings.aiAnimations.Count)
                {
                    guards.Add(list[0]);
                    list.Remove(list[0]);
                }

                foreach(var guard in guards)
                {
                    // Pairs guard i with clip i; each unit appears only once in guards.
                    var guardIndex = guards.IndexOf(guard);
                    var guardAnimator = guard.GetComponent<Animator>();

                    // Uses the first legacy Animation in the guard's hierarchy, including inactive
                    // children.
                    var legacyAnim = guard.GetComponentsInChildren<Animation>(true)[0];
                    legacyAnim.AddClip(settings.aiAnimations[guardIndex], settings.aiAnimations[guardIndex].name);

                    // With the Animator off, the added legacy clip controls the pose.
                    guardAnimator.enabled = false;
                    legacyAnim.enabled = true;

                    targetUnits.Add(guard, settings.aiAnimations[guardIndex].name);
                }

                // This also hides the chosen guards; staging reactivates them.
                foreach(Unit unit in player.roomBehaviour.CurrentRoom.UnitController.Units)
                {
                    if(!(unit is PlayerUnit))
                        unit.gameObject.SetActive(false);
                }
            }

            //music
            if(_cutsceneSettings.pauseMusicOnCutscene)
            {
                Zenmetor.SoundManager.SoundManager.Instance.PauseSoundSystem(0.5f, Zenmetor.SoundManager.AudioType.MUSIC);
            }

            // Stops and releases the cutscene sound on completion, whatever the status.
            onComplete += (FinalSequence.CompleteStatus status) =>
            {
                if(_sound!=null)
                {
                    _sound.Stop();
                    _sound.Dispose();
                    _sound = null;
                }
            };

            _cutscene = new CutsceneSequence(GameplayController.PlayerController.gameObject);
            _cutscene.StartSequence(
                new ActionCall(() =>
                {
                    endFade = false;
                    // Fades to black over 0.5 s; the callback releases the trigger and switches
                    // the HUD to its final-sequence state.
                    _cutscene.fadeToBlack.Fade(() => {
                        endFade = true;
                        GameMessenger.Get<MessageHUDState>().Send(HUDState.FinalSequence);
                    },true, 0.5f);
                }),
                new ActionTrigger(() => {
                    return endFade;
                }),
                new ActionCall(() => {
                    //Set decorations.
                    for(var i=0; i<settings.decorationObjects.Count; i++)
                    {
                        // Each decoration is parented to the objective node at its configured
                        // offset with no local rotation.
                        var decoration = Utils.Instantiate(settings.decorationObjects[i].objectPrefab);
                        Utils.PlaceUnder(decoration, objectiveNode.transform);
                        decoration.transform.localPosition = settings.decorationObjects[i].objectOffset;
                        decoration.transform.localRotation = Quaternion.identity;
                    }

                    //Disable transparency.
                    TransparencyController transparencyController = player.GetComponent<TransparencyController>();
                    transparencyController.enabled = false;
                    transparencyController.ClearEffect();

                    //Enable player collider and set the proper position.
                    foreach(Collider collider in player.gameObject.GetComponentsInChildren<Collider>())
                        collider.enabled = true;
                    // Kinematic so physics cannot push the player off the staged pose now that the
                    // colliders are enabled.
                    player.rigidbody.isKinematic = true;
                    // The player and the guards share one anchor and one offset, so every clip
                    // plays from the same origin.
                    Utils.PlaceUnder(player.gameObject, objectiveNode.transform);
                    player.transform.localPosition = settings.sceneCenterOffset;
                    player.transform.localRotation = Quaternion.identity;

                    // The Animator is turned off so the legacy clip drives the player.
                    playerAnimator.enabled = false;
                    _playerAnimation.enabled = true;

                    _playerAnimation.Play(settings.cutsceneAnimation.name);
                    // Once this is set, OnUpdate starts sampling its curves.
                    _animState = _playerAnimation[settings.cutsceneAnimation.name];

                    foreach(var unitData in targetUnits)
                    {
                        unitData.Key.rigidbody.isKinematic = true;
                        Utils.PlaceUnder(unitData.Key.gameObject, objectiveNode.transform);
                        unitData.Key.transform.localPosition = settings.sceneCenterOffset;
                        unitData.Key.transform.localRotation = Quaternion.identity;
                        // The guard was hidden earlier; it is reactivated only after being placed.
                        unitData.Key.gameObject.SetActive(true);
                        unitData.Key.RemountWeapons();
                        unitData.Key.weapon.gameObject.SetActive(true);
                        var legacyAnimation = unitData.Key.GetComponentsInChildren<Animation>(true)[0];
                        legacyAnimation.animation.Play(unitData.Value);
                    }
                    
                    // Sound is optional; with no soundId, _sound stays null.
                    if(!string.IsNullOrEmpty(settings.soundId))
                    {
                        _sound = Zenmetor.SoundManager.SoundManager.Instance.GetEffectInstance(settings.soundId);
                        _sound.Play();
                    }
                    
                    GameplayController.PlayerController.ConsumableWeaponController.SwitchToDefaultTargeting();

                    player.throwingBehaviour.DestroyThrowableObject();
                    (player.weaponBehaviour.weapon as PlayerWeapon).Show();
                    (player.weaponBehaviour as PlayerWeaponBehaviour).ReattachWeaponToThirdPerson();

                    // The camera follows dummy transforms found by name inside the player's
                    // animated hierarchy.
                    _cutscene.cameraController.SetCameraDummy(_playerAnimation.transform.FindChildTransform(settings.cameraDummyName), 
                                                              _playerAnimation.transform.FindChildTransform(settings.cameraFOVDummyName));
                    _cutscene.cameraController.SetDummyCamera();

                    endFade = false;
                    // Fade back from black; its callback sets _wasFullyStarted, which enables the
                    // overlay.
                    _cutscene.fadeToBlack.Fade(() => {
                        endFade = true;
                        _wasFullyStarted = true;
                    },
                    false, 0.5f);
                }),
                new ActionTrigger(() => {
                    // The sequence completes when the player clip stops or _cutsceneWasFinished is
                    // set.
                    return !_playerAnimation.isPlaying || _cutsceneWasFinished;
                })
            ,(status) => {
                    // Setting _wasFinished first stops OnUpdate's overlay, and StopFadeWithColor
                    // clears it before the final unfade of finishUnfadeLength.
                    _wasFinished = true;
                    _cutscene.fadeToBlack.StopFadeWithColor();
                    // Pops the 1.0 time scale pushed in StartSequence.
                    Env.playTime.PopTimeScale();
                    _cutscene.fadeToBlack.Fade(null, false, settings.finishUnfadeLength);
                    FinishSequence(status);
                });
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // Curves are sampled only while the cutscene clip itself is playing.
            if(_animState!=null && _playerAnimation.IsPlaying(_animState.name))
            {
                StealthCutsceneSettings setts = (_cutsceneSettings as StealthCutsceneSettings);
                if(!_cutsceneWasFinished)
                    Time.timeScale = setts.timeScaleCurve.Evaluate(_animState.normalizedTime);

                if(!_wasFinished && _wasFullyStarted)
                {
                    float fadeValue = setts.fadeCurve.Evaluate(_animState.normalizedTime);
                    // The sign selects the color and the magnitude becomes alpha; for example,
                    // -0.6 gives the inverted color at alpha 0.6.
                    var fadeColor = (fadeValue < 0) ? setts.fadeEffectColorInverted : setts.fadeEffectColor;

                    if(_lastFadeValue!=fadeValue)
                    {
                        fadeColor.a = Mathf.Abs(fadeValue);
                        _cutscene.fadeToBlack.PlayFadeWithColor(fadeColor);
                        _lastFadeValue = fadeValue;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true if the guard has the juggernaut behaviour.
        /// </summary>
        private bool IsJuggernaut(BaseAIUnit unit)
        {
            // Only guard configs are checked; any other config returns false.
            if(unit.GetConfigRef() is Zenmetor.ContractKiller3.Model.GuardRef)
            {
                var template = unit.GetConfigTemplateRef();
                foreach(var behaviorName in (template as Zenmetor.ContractKiller3.Model.GuardTemplateRef).behaviour)
                {
                    // Each behaviour name in the template is resolved through the config's
                    // references; the first one of juggernaut type returns true.
                    var behaviour = unit.GetConfigRef().reference.Find<Zenmetor.ContractKiller3.Model.AIBehaviourRef>(behaviorName);
                    if(behaviour != null && behaviour.behaviour_type == Zenmetor.ContractKiller3.Model.AIBehaviourType.juggernaut)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
