/*
 * Plays the player's fail cutscene on the protagonist. StartSequence adds the configured clip to
 * the protagonist's legacy Animation and, behind a fade to black, places the protagonist on a node
 * beyond any open door. It then disables the Animator to play that clip, points the camera at
 * dummies in the rig and fades back in. The sequence finishes when the clip stops. Create only
 * attaches the component and applies settings; StartSequence reads cutsceneAnimation's name
 * without a null check, so the settings must supply a clip.
 */
using System;
using Zenmetor.SoundManager;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class PlayerFailSequence : FinalSequence
    {
        ISoundEffectInstance			_sound;

        /// <summary>
        /// Attaches the sequence to the player object so it shares that object's lifetime.
        /// </summary>
        public static PlayerFailSequence Create(DefaultCutsceneSettings settings)
        {
            var playerController = GameplayController.PlayerController;
            var sequence = playerController.gameObject.AddComponent<PlayerFailSequence>();

            sequence.SetSettings(settings);
            return sequence;
        }

        // ========== PUBLIC METHODS ==================================================== //
        public override void StartSequence()
        {
            base.StartSequence();
            GameMessenger.Get<MessageFinalSequence>().Send(MessageFinalSequence.Type.Started);
            GameplayController.PlayerController.WeaponController.CurrentWeapon.StopFiring();

            var protagonist = GameplayController.PlayerController.Protagonist;
            // Shared by the fade callbacks and the trigger below; each fade sets it true to
            // release the next step.
            bool endFade = false;

            Animator animator = protagonist.animationBehaviour.animator;
            Animation anim = animator.GetComponent<Animation>();
            anim.AddClip(_cutsceneSettings.cutsceneAnimation, _cutsceneSettings.cutsceneAnimation.name);

            Env.playTime.ResetTimeScale();
            if (_cutsceneSettings.pauseMusicOnCutscene)
                SoundManager.SoundManager.Instance.PauseSoundSystem(0.5f, AudioType.MUSIC);

            // Stops and disposes the fail sound when the sequence completes.
            onComplete += status =>
                                                        {
                                                            if (_sound != null)
                                                            {
                                                                _sound.Stop();
                                                                _sound.Dispose();
                                                                _sound = null;
                                                            }
            };

            // Steps: fade to black, wait, stage the protagonist and start clip, camera and sound,
            // fade in, then wait until the clip stops before FinishSequence.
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
                                                           var transparencyController =
                                                               protagonist.GetComponent<TransparencyController>();
                                                           transparencyController.enabled = false;
                                                           transparencyController.ClearEffect();
                                                           // Colliders are re-enabled and the body made
                                                           // kinematic, so the character stays solid but is
                                                           // moved only by the animation.
                                                           foreach (var c in
                                                               protagonist.gameObject.GetComponentsInChildren
                                                                   <Collider>())
                                                               c.enabled =
                                                                   true;
                                                           protagonist.rigidbody.isKinematic = true;

                                                           
                                                           // If the player stands on an open door node,
                                                           // placement steps to its first link and follows
                                                           // first links past transitional nodes; for example,
                                                           // door to transitional to room node lands on the
                                                           // room node, or on the last node reached when links
                                                           // run out.
                                                           PlayerNode node = protagonist.travelingBehaviour.TargetNode as PlayerNode;
                                                           if (node.IsDoorNode 
                                                               && node.Links.Count > 0 
                                                               && protagonist.nodeArrivalBehaviour.isDoorOpened)
                                                           {
                                                               node = node.Links[0].LinkedNode as PlayerNode;

                                                               while (node.IsTransitional && node.Links.Count > 0)
                                                               {
                                                                   node = node.Links[0].LinkedNode as PlayerNode;
                                                               }
                                                           }
                                                           protagonist.travelingBehaviour.PlaceOnNode(node);
                                                           // Root motion is switched to XZ mode for the clip.
                                                           protagonist.rootMotion.SetXZModeAnimation();

                                                           
                                                           // Facing the node's forward gives the clip and
                                                           // camera dummies a known orientation.
                                                           protagonist.transform.forward = node.transform.forward;

                                                           // The Animator must be off or it would override the
                                                           // legacy clip.
                                                           animator.enabled = false;
                                                           anim.enabled = true;
                                                           anim.Play(_cutsceneSettings.cutsceneAnimation.name);

                                                           protagonist.throwingBehaviour.DestroyThrowableObject();
                                                           // The weapon is shown in third person for any fail
                                                           // except death, where it is hidden.
                                                           if (sequenceType != ObjectiveFinalSequenceType.FailByDeath)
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
                                                               (protagonist.weaponBehaviour.weapon as PlayerWeapon).
                                                                   Hide();
                                                           }
                                                           _cutscene.cameraController.SetCameraDummy(anim.transform.
                                                                                                         FindChildTransform
                                                                                                         (
                                                                                                             _cutsceneSettings
                                                                                                                 .
                                                                                                                 cameraDummyName),
                                                                                                     anim.transform.
                                                                                                         FindChildTransform
                                                                                                         (
                                                                                                             _cutsceneSettings
                                                                                                                 .
                                                                                                                 cameraFOVDummyName));
                                                           _cutscene.cameraController.SetDummyCamera();
                                                           
                                                           if (!String.IsNullOrEmpty(_cutsceneSettings.soundId))
                                                           {
                                                               _sound =
                                                                   SoundManager.SoundManager.Instance.GetEffectInstance(
                                                                       _cutsceneSettings.soundId);
                                                               _sound.Play();
                                                           }
                                                           // Fade back in; once done, the final trigger waits
                                                           // for the clip to stop.
                                                           endFade = false;
                                                           _cutscene.fadeToBlack.Fade(
                                                               delegate
                                                                   {
                                                                       endFade = true;
                                                                   }, false);
                                                       }), 
                                    new ActionTrigger(delegate { return !anim.isPlaying; }), 
                                    FinishSequence);

        }
    }
}
