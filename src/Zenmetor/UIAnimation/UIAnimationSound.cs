/*
 * Plays a named sound effect once the animation factor passes its midpoint and stops it if the
 * factor drops back. _isPlayingSound ensures Play and Stop are called only when that state
 * changes.
 */
using Zenmetor;
using Zenmetor.SoundManager;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
    public class UIAnimationSound : UIAnimation
    {
        public string                   soundEffectName;
        
        protected bool                  _isPlayingSound;
		protected ISoundEffectInstance	_sound;
       
		protected override void OnPlay()
		{		
			// A new effect instance is fetched from the sound manager at each play.
			_sound = Zenmetor.SoundManager.SoundManager.Instance.GetEffectInstance(soundEffectName);
			base.OnPlay();
		}
		
        protected override void OnStop()
		{
			if (_sound != null)
			{
				_sound.Stop();
			}
		    _isPlayingSound = false;
			base.OnStop();
		}
		
        protected override void OnUpdate(float factor)
        {
            // The threshold is strictly greater than 0.5, so a factor of exactly 0.5 leaves the
            // sound silent.
            var soundShouldBePlayed = factor > 0.5f;
            
            if (soundShouldBePlayed && !_isPlayingSound)
            {
                _isPlayingSound = true;
                _sound.Play();
            }
            
            if (!soundShouldBePlayed && _isPlayingSound)
            {
                _isPlayingSound = false;
                _sound.Stop();
            }
        }
    }
}
