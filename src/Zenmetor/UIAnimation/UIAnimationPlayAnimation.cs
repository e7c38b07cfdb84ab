/*
 * Drives a legacy Animation clip by scrubbing it. Play starts the named clip and keeps its state.
 * Each update sets the state's normalized time to the factor, and stop halts the component's
 * clips.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
    [AddComponentMenu("NGUI/Animation/Animation")]
    public class UIAnimationPlayAnimation : UIAnimation
    {
        public string           animationName;
        public Animation        animatedObject;
        
        private AnimationState  _animationState;
        
        protected override void OnPlay()
        {
            if (animatedObject != null && !string.IsNullOrEmpty(animationName))
            {
                animatedObject.Play(animationName);
                _animationState = animatedObject[animationName];
            }
        }
        
        protected override void OnUpdate(float factor)
        {
            if (_animationState != null)
            {
                // Starts the clip again if it is no longer playing, so that setting normalizedTime
                // keeps having an effect.
                if (!animatedObject.IsPlaying(animationName))
                {
                    animatedObject.Play(animationName);
                }
                _animationState.normalizedTime = factor;
            }
        }
        
        protected override void OnStop()
        {
            if (animatedObject != null)
            {
                animatedObject.Stop();
            }
            _animationState = null;
        }
    }
}
