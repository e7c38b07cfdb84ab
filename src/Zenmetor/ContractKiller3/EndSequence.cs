/*
 * Plays the generic ending clip on the protagonist, without explosions or curve-driven effects.
 * Create attaches the component to the player's object and stores the settings. StartSequence
 * queues a fade, then a setup step that resolves a node, places the player there and starts the
 * clip with its camera and sound. It then waits for the clip to stop and passes the status
 * straight to FinishSequence.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class EndSequence : FinalSequence
    {
        Zenmetor.SoundManager.ISoundEffectInstance _sound;
        
        public static EndSequence Create(DefaultCutsceneSettings settings)
        {
            PlayerController pc = GameplayController.PlayerController;
            EndSequence sequence = pc.gameObject.AddComponent<EndSequence>();
            sequence.SetSettings(settings);
            return sequence;
        }

        public override void StartSequence()
        {
            base.StartSequence();
            GameMessenger.Get<MessageFinalSequence>().Send(MessageFinalSequence.Type.Started);
            GameplayController.PlayerController.WeaponController.CurrentWeapon.StopFiring();
            
            PlayerUnit pu = GameplayController.PlayerController.Protagonist;
            
            bool endFade = false;
            
            Animator animator = pu.animationBehaviour.animator;
            Animation anim = animator.GetComponent<Animation>();
            anim.AddClip(_cutsceneSettings.cutsceneAnimation, _cutsceneSettings.cutsceneAnimation.name);
            // The time scale is only reset here. Nothing is pushed, so the completion path has
            // nothing to pop.
            Env.playTime.ResetTimeScale();
            
            if (_cutsceneSettings.pauseMusicOnCutscene)
            {
                Zenmetor.SoundManager.SoundManager.Instance.PauseSoundSystem(0.5f, Zenmetor.SoundManager.AudioType.Music);
            }

            // Stops and disposes the cutscene sound whatever the completion status.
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
                    TransparencyController transparencyController = pu.GetComponent<TransparencyController>();
                    transparencyController.enabled = false;
                    transparencyController.ClearEffect();                    
                    foreach (Collider c in pu.gameObject.GetComponentsInChildren<Collider>())
                    {
                        c.enabled = true;
                    }
                    pu.rigidbody.isKinematic = true;
                    
                    // Starts from the travel target. If it is a door node with links and the door
                    // is open, the walk steps to the first link and keeps following first links
                    // past transitional nodes. For example, door→transitional→room ends on the
                    // room node, while a transitional node with no links ends the walk on itself.
                    PlayerNode currNode = pu.travelingBehaviour.TargetNode as PlayerNode;
                    if(currNode.IsDoorNode && currNode.Links.Count > 0 && pu.nodeArrivalBehaviour.isDoorOpened)
                    {
                        currNode = currNode.Links[0].LinkedNode as PlayerNode;
                        while (currNode.IsTransitional && currNode.Links.Count > 0)
                        {
                            currNode = currNode.Links[0].LinkedNode as PlayerNode;
                        }
                    }
                    pu.travelingBehaviour.PlaceOnNode(currNode);
                    
                    // This overrides the placement from PlaceOnNode using the node's camera
                    // shifts. A CameraForwardShift of 1 and a CameraHorizontalShift of 0.5 put the
                    // player 1 along the node's forward and 0.5 along its right.
                    pu.transform.position = currNode.transform.position + currNode.transform.forward * currNode.CameraForwardShift + currNode.transform.right * currNode.CameraHorizontalShift;
                    pu.rootMotion.SetXZModeAnimation();
                    // The player faces along the node's forward, unlike the bomb sequence, which
                    // faces the opposite way.
                    pu.transform.forward = currNode.transform.forward;
                    // The Animator is disabled so that only the legacy Animation clip drives the
                    // rig.
                    animator.enabled = false;
                    anim.enabled = true;
                    anim.Play(_cutsceneSettings.cutsceneAnimation.name);
                    
                    // A sound is created only for a non-empty soundId; the onComplete handler
                    // stops it.
                    if (!string.IsNullOrEmpty(_cutsceneSettings.soundId))
                    {
                        _sound = Zenmetor.SoundManager.SoundManager.Instance.GetEffectInstance(_cutsceneSettings.soundId);
                        _sound.Play();
                    }
                    
                    pu.throwingBehaviour.DestroyThrowableObject();
                    (pu.weaponBehaviour.weapon as PlayerWeapon).Show();
                    (pu.weaponBehaviour as PlayerWeaponBehaviour).ReattachWeaponToThirdPerson();
                    
                    // The camera follows the named position and FOV transforms inside the animated
                    // rig.
                    _cutscene.cameraController.SetCameraDummy(Utils.FindChildTransform(anim.transform, _cutsceneSettings.cameraDummyName),
                        Utils.FindChildTransform(anim.transform, _cutsceneSettings.cameraFOVDummyName));
                    _cutscene.cameraController.SetDummyCamera();
                    endFade = false;
                    _cutscene.fadeToBlack.Fade(() => {
                        endFade = true;
                    }, false, 0.5f);
                }),
                new ActionTrigger(() => anim.isPlaying == false),
                FinishSequence);
        }
    }
}
