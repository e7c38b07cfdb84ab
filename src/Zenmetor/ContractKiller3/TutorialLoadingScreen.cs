/*
 * Tutorial loading screen that shows a loading icon until the base class reports load completion.
 * It then plays a scripted intro dialogue taken from the LoadingIntroRef entries tagged intro,
 * ordered by their order field. For each phrase the man or girl block types out the text and then
 * waits for a tap. The completion callback is held rather than invoked, and it runs only after the
 * last phrase is dismissed, so the level continues only when the player finishes the dialogue.
 * Taps come through OnClick or through the Env.isTutorialText flag, which Update consumes.
 */
using Zenmetor.Localization;
using System;
using System.Linq;
using System.Collections;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class TutorialLoadingScreen : SimpleLoadingScreen
    {
        public GameObject TapToContinueLabel;
        public GameObject LoadingIcon;
        public UIAnimationAutoPlay StartBlockAnimations;

        public GameObject ManBlock;
        public UIAnimationAutoPlay ManBlockAnimations;
        public LabelLocalization ManLabel;

        public GameObject GirlBlock;
        public UIAnimationAutoPlay GirlBlockAnimations;
        public LabelLocalization GirlLabel;

        public GameObject iosDevice;
        public GameObject andrDevice;

        private bool _isSkipped;
        private Action _onScreenSkipped;
        private bool _loadCompleted;

        protected override void Start()
        {
            base.Start();

            // The Android device graphic is shown and the iOS one hidden whatever the platform.
            iosDevice.SetActive(false);
            andrDevice.SetActive(true);
            StartCoroutine(StoryCoroutine());
        }

        protected override void Update()
        {
            // The flag works as an external tap: it triggers OnClick once and is then cleared so
            // the same tap is not counted twice.
            if (Env.isTutorialText == true)
            {
                OnClick();
                Env.isTutorialText = false;
            }
          

            base.Update();          
        }

        protected override void OnDestroy()
        {
            // Drops the held completion callback before the base class unsubscribes from progress
            // messages.
            _onScreenSkipped = null;
            base.OnDestroy();
        }

        IEnumerator StoryCoroutine()
        {
            _onScreenSkipped = null;
            _loadCompleted = false;
            TapToContinueLabel.SetActive(false);
            LoadingIcon.SetActive(true);
            ManBlock.SetActive(false);
            GirlBlock.SetActive(false);

            // Loops until OnLoadComplete sets the flag, then waits two more frame ends before
            // hiding the loading icon.
            while (!_loadCompleted)
            {
                yield return YieldWaiters.WaitForEndOfFrame;
            }
            yield return YieldWaiters.WaitForEndOfFrame;
            yield return YieldWaiters.WaitForEndOfFrame;
            LoadingIcon.SetActive(false);

            if (StartBlockAnimations != null)
            {
                StartBlockAnimations.Play();
            }

            var phrases = Env.play.reference.GetAll<LoadingIntroRef>().Where(r => r.tag == "intro").OrderBy(r => r.order);

            foreach (var phrase in phrases)
            {
                TapToContinueLabel.SetActive(false);
                var isMan = phrase.speaker == LoadingIntroSpeaker.Man;
                ManBlock.SetActive(isMan);
                GirlBlock.SetActive(!isMan);

                var label = isMan ? ManLabel : GirlLabel;

                // The typing component is reused across phrases, which is why it is stopped before
                // the new text is set.
                var anim = label.gameObject.AddMissingComponent<UIAnimationTypingText>();
                anim.Stop();
                label.nonLocalizedText = Strings.GetString(phrase.lid_text);
                anim.Setup(0.5f, 2f, Interpolators.EasingType.Linear);
                anim.speed = 30;
                anim.Play();
                // Cleared here so a tap made before this phrase began does not cut its typing
                // short.
                _isSkipped = false;

                // A tap during typing ends it early; otherwise the loop ends when the animation
                // finishes by itself.
                while (anim.isPlaying && !_isSkipped)
                {
                    yield return YieldWaiters.WaitForEndOfFrame;
                }

                anim.Stop();

                ManBlockAnimations.Stop();
                GirlBlockAnimations.Stop();
                TapToContinueLabel.SetActive(true);
                
                // A second, separate tap is needed to move on. For example, with three phrases
                // that finish typing by themselves, three taps reach the end; tapping during
                // typing adds one more tap for that phrase.
                _isSkipped = false;
                while (!_isSkipped)
                {
                    yield return YieldWaiters.WaitForEndOfFrame;
                }
            }

            // Invokes the callback stored by OnLoadComplete; with no intro phrases this happens
            // right after the wait for load completion.
            LangUtils.InvokeEvent(_onScreenSkipped);
            
            yield return null;
        }

        public void OnClick()
        {
            _isSkipped = true;
        }

        /// <summary>
        /// Unlike SimpleLoadingScreen, the callback is only stored here; StoryCoroutine runs it
        /// after the dialogue ends.
        /// </summary>
        public override void OnLoadComplete(Action onScreenSkipped)
        {
            _loadCompleted = true;
            _onScreenSkipped = onScreenSkipped;
        }

    }
}
