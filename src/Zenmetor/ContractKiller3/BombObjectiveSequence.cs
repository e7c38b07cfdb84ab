/*
 * Runs the bomb-objective ending as a component on the player's object. It plays a clip on the
 * protagonist, drives time scale and colour fades from curves keyed to the clip's normalized time,
 * and fires one particle effect at two node-relative points. Create must come first so the
 * settings and the preloaded effect exist. StartSequence queues a fade, a setup step and a wait on
 * the clip. OnUpdate, ticked by the base class until the sequence finishes, reads flags that the
 * setup fade and the final callback set. Completion pops the pushed time scale and hands the
 * status to FinishSequence.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;

namespace Zenmetor.ContractKiller3
{
    public class BombObjectiveSequence : FinalSequence
    {
        /// <summary>
        /// A single instance serves both explosions; Explode moves it to whichever position is
        /// needed.
        /// </summary>
        ParticleSystem _explosionEffect;
        AnimationState _animState;
        Animation _animation;
        Zenmetor.SoundManager.ISoundEffectInstance _sound;
        Vector3 _explosionPosition;
        Vector3 _explosionPosition2;
        /// <summary>
        /// Each explosion fires at most once per StartSequence; these flags are reset there.
        /// </summary>
        bool _wasExploded;
        bool _wasExploded2;
        /// <summary>
        /// Set when the fade after setup completes. Until then OnUpdate does not apply the fade
        /// curve.
        /// </summary>
        bool _wasFullyStarted;
        /// <summary>
        /// Set by the final callback so that OnUpdate stops sending curve colours over the closing
        /// fade.
        /// </summary>
        bool _wasFinished;
        /// <summary>
        /// The last fade-curve value that was sent, so PlayFadeWithColor runs only when the value
        /// changes.
        /// </summary>
        float _lastFadeValue;
        /// <summary>
        /// When true, the clip wait ends early and OnUpdate stops writing the time-scale curve.
        /// StartSequence resets it.
        /// </summary>
        bool _cutsceneWasFinished;

        /// <summary>
        /// Adds the component to the player controller's GameObject. SetSettings must run before
        /// Preload because Preload casts the stored settings.
        /// </summary>
        public static BombObjectiveSequence Create(DefaultCutsceneSettings settings)
        {
            PlayerController pc = GameplayController.PlayerController;
            BombObjectiveSequence sequence = pc.gameObject.AddComponent<BombObjectiveSequence>();
            sequence.SetSettings(settings);
            sequence.Preload();
            return sequence;
        }
        
        void Preload()
        {
            // The settings must be a BombCutsceneSettings. Any other type makes this cast yield
            // null.
            BombCutsceneSettings settings = _cutsceneSettings as BombCutsceneSettings;
            // Instantiates the prefab, keeps the first ParticleSystem found on it or its children,
            // and hides it until the first explosion.
            _explosionEffect = (Instantiate(settings.explosionEffect) as GameObject).GetComponentInChildren<ParticleSystem>();
            _explosionEffect.gameObject.SetActive(false);
        }

        public override void StartSequence()
        {
            // The base call sets _started and zeroes the skip timer, which lets Update begin
            // calling OnUpdate.
            base.StartSequence();
            GameMessenger.Get<MessageFinalSequence>().Send(MessageFinalSequence.Type.Started);
            GameplayController.PlayerController.WeaponController.CurrentWeapon.StopFiring();
            PlayerUnit pu = GameplayController.PlayerController.Protagonist;
            bool endFade = false;
            _wasExploded = false;
            _wasExploded2 = false;
            _cutsceneWasFinished = false;
            _wasFullyStarted = false;
            _wasFinished = false;
            // Every per-run flag is reset, so a repeated start replays both explosions and the
            // fades.
            _lastFadeValue = 0;
            
            Animator animator = pu.animationBehaviour.animator;
            _animation = animator.GetComponent<Animation>();
            // The clip is registered under its own name, which Play and the _animation indexer use
            // later.
            _animation.AddClip(_cutsceneSettings.cutsceneAnimation, _cutsceneSettings.cutsceneAnimation.name);
            pu.animationBehaviour.ResetAnimatorSpeed();
            // This clears any stacked scale and then pushes 1. The final callback pops this entry,
            // while OnUpdate writes Time.timeScale directly from the curve in between.
            Env.playTime.ResetTimeScale();
            Env.playTime.PushTimeScale(1f);
            BombCutsceneSettings settings = _cutsceneSettings as BombCutsceneSettings;
            _explosionPosition = Vector3.zero;

            if (_cutsceneSettings.pauseMusicOnCutscene)
            {
                Zenmetor.SoundManager.SoundManager.Instance.PauseSoundSystem(0.5f, Zenmetor.SoundManager.AudioType.Music);
            }

            // Stops and disposes the cutscene sound for whatever status FinishSequence reports.
            onComplete += status => {
                if (_sound != null)
                {
                    _sound.Stop();
                    _sound.Dispose();
                    _sound = null;
                }
            };
            
            _cutscene = new CutsceneSequence(GameplayController.PlayerController.gameObject);
            _cutscene.StartSequence(
                new ActionCall(() => {
                    endFade = false;
                    _cutscene.fadeToBlack.Fade(() => {
                        endFade = true;
                        GameMessenger.Get<MessageHUDState>().Send(HUDState.FinalSequence);
                    }, true, 0.5f);
                }),
                new ActionTrigger(() => endFade),                
                new ActionCall(() => {
                    // Every unit in the protagonist's room other than the player is deactivated
                    // and hidden for the cutscene.
                    foreach (Unit unit in pu.roomBehaviour.CurrentRoom.UnitController.Units)
                    {
                        if ((unit is PlayerUnit) == false)
                        {
                            unit.Deactivate();
                            unit.gameObject.SetActive(false);
                        }
                    }
                
                    TransparencyController transparencyController = pu.GetComponent<TransparencyController>();
                    transparencyController.enabled = false;
                    transparencyController.ClearEffect();
                    
                    // All colliders under the player are switched on while the rigidbody becomes
                    // kinematic, so physics forces do not move the player during the clip.
                    foreach (Collider c in pu.gameObject.GetComponentsInChildren<Collider>())
                    {
                        c.enabled = true;
                    }
                    
                    pu.rigidbody.isKinematic = true;
                    GameplayController.PlayerController.Protagonist.animationBehaviour.BaseLayerAction = (int)Zenmetor.CharacterActor.AnimationBehaviour.BaseLayer.Default;
                
                    // Prefers the room's BomberExit node, then a Finish node that is not a door,
                    // then the current travel target. For example, a room whose only Finish node
                    // is a door falls through to TargetNode.
                    List<PlayerNode> nodes = new List<PlayerNode>(pu.roomBehaviour.CurrentRoom.GetComponentsInChildren<PlayerNode>());
                    PlayerNode playerNode = nodes.Find(n => n.NodeObjectiveType == PlayerNode.ObjectiveType.BomberExit);
                    
                    if(playerNode == null)
                    {
                        playerNode = nodes.Find(n => n.Type == PlayerNode.NodeType.Finish && !n.IsDoorNode);
                    }
                    
                    if(playerNode == null)
                    {
                        playerNode = pu.travelingBehaviour.TargetNode as PlayerNode;
                    }
                
                    pu.travelingBehaviour.PlaceOnNode(playerNode);
                    pu.rootMotion.SetXZModeAnimation();
                    // The player faces the opposite direction to the node's forward.
                    pu.transform.forward = -playerNode.transform.forward;
                    
                    // With explosionOffset (2, 3), the point lies 3 along the node's forward and 2
                    // along its right, raised 0.001 on Y. explosion2Offset is applied the same
                    // way.
                    _explosionPosition = Vector3.up * 0.001f + playerNode.transform.position + playerNode.transform.forward * settings.explosionOffset.y + playerNode.transform.right * settings.explosionOffset.x;
                    _explosionPosition2 = Vector3.up * 0.001f + playerNode.transform.position + playerNode.transform.forward * settings.explosion2Offset.y + playerNode.transform.right * settings.explosion2Offset.x;
                
                    // The Animator is disabled so that only the legacy Animation clip drives the
                    // rig.
                    animator.enabled = false;
                    _animation.enabled = true;
                    _animation.Play(settings.cutsceneAnimation.name);
                    // Once _animState is set, OnUpdate's curve logic can run; it is skipped while
                    // _animState is null.
                    _animState = _animation[settings.cutsceneAnimation.name];
                    // A sound instance is created only when soundId is non-empty; the onComplete
                    // handler releases it.
                    if (!string.IsNullOrEmpty(settings.soundId))
                    {
                        _sound = Zenmetor.SoundManager.SoundManager.Instance.GetEffectInstance(settings.soundId);
                        _sound.Play();
                    }
                
                    pu.throwingBehaviour.DestroyThrowableObject();
                    (pu.weaponBehaviour.weapon as PlayerWeapon).Show();
                    (pu.weaponBehaviour as PlayerWeaponBehaviour).ReattachWeaponToThirdPerson();
                    
                    // The camera follows the named position and FOV transforms inside the animated
                    // rig.
                    _cutscene.cameraController.SetCameraDummy(Utils.FindChildTransform(_animation.transform, settings.cameraDummyName),
                        Utils.FindChildTransform(_animation.transform, settings.cameraFOVDummyName));
                    _cutscene.cameraController.SetDummyCamera();
                    // The second fade (false, 0.5) sets _wasFullyStarted on completion, after
                    // which OnUpdate begins applying the fade curve.
                    endFade = false;
                    _cutscene.fadeToBlack.Fade(() => {
                        endFade = true;
                        _wasFullyStarted = true;
                    }, false, 0.5f);
                }),
                new ActionTrigger(() => _animation.isPlaying == false || _cutsceneWasFinished)
                ,
                status => {
                    // _wasFinished is set first so OnUpdate stops sending colours. The colour fade
                    // then stops, the scale pushed in StartSequence is popped, and a fade of
                    // finishUnfadeLength starts before FinishSequence resets the time scale and
                    // calls onComplete.
                    _wasFinished = true;
                    _cutscene.fadeToBlack.StopFadeWithColor();
                    Env.playTime.PopTimeScale();
                    _cutscene.fadeToBlack.Fade(null, false, settings.finishUnfadeLength);
                    FinishSequence(status);
                });
        }

        /// <summary>
        /// Returns the first linked node, in Links order, whose Frontline is greater than this
        /// node's. It returns null when no link qualifies or the linked node is not a PlayerNode.
        /// </summary>
        PlayerNode GetNextFrontlineNode(PlayerNode node)
        {
            for (int i = 0; i < node.Links.Count; i++)
            {
                if (node.Links[i].LinkedNode.Frontline > node.Frontline)
                {
                    return node.Links[i].LinkedNode as PlayerNode;
                }
            }
            
            return null;
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            // Checking IsPlaying by state name keeps this inactive before setup and after the clip
            // ends.
            if (_animState != null && _animation.IsPlaying(_animState.name))
            {
                BombCutsceneSettings settings = _cutsceneSettings as BombCutsceneSettings;
                float offsetTimeForEffect = settings.timeToStartExplosionEffect;
                
                // The comparison is strict. With timeToStartExplosionEffect 0.4, the first frame
                // whose normalized time exceeds 0.4 fires the explosion, and the flag keeps it
                // from firing again.
                if (_wasExploded==false && _animState.normalizedTime > offsetTimeForEffect)
                {
                    _wasExploded = true;
                    Explode(true);
                }
                
                offsetTimeForEffect = settings.timeToStartExplosion2Effect;
                if (_wasExploded2==false && _animState.normalizedTime > offsetTimeForEffect)
                {
                    _wasExploded2 = true;
                    // The second explosion reuses the same particle system, moving it to
                    // _explosionPosition2 and restarting it.
                    Explode(false);
                }
                
                if(_cutsceneWasFinished == false)
                {
                    AnimationCurve curve = settings.timeScaleCurve;
                    // Time.timeScale is set straight from the curve each frame. A curve value of
                    // 0.2 at normalized time 0.5 runs the game at one fifth speed.
                    Time.timeScale = curve.Evaluate(_animState.normalizedTime);
                }
                
                if (_wasFinished == false && _wasFullyStarted)
                {
                    AnimationCurve curve = settings.fadeCurve;
                    float value = curve.Evaluate(_animState.normalizedTime);
                    // The sign of the curve value picks the colour and its magnitude sets the
                    // alpha. A value of -0.3 gives fadeEffectColorInverted at alpha 0.3, and 0.3
                    // gives fadeEffectColor at alpha 0.3.
                    Color color = value >= 0 ? settings.fadeEffectColor : settings.fadeEffectColorInverted;
                    if (_lastFadeValue != value)
                    {
                        color.a = Mathf.Abs(value);
                        _cutscene.fadeToBlack.PlayFadeWithColor(color);
                        _lastFadeValue = value;
                    }
                }
            }
        }

        void Explode(bool first)
        {
            BombCutsceneSettings settings = _cutsceneSettings as BombCutsceneSettings;
            _explosionEffect.gameObject.SetActive(true);
            _explosionEffect.transform.position = first ? _explosionPosition : _explosionPosition2;
            // A speedExplosion of 2 plays the effect at double speed.
            _explosionEffect.playbackSpeed = settings.speedExplosion;
            _explosionEffect.Play();
        }
    }
}
