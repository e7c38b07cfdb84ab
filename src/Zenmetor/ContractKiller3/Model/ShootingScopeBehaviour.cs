/*
 * Drives scope animations while zoomed: a pre-shoot loop when shooting begins, a start clip on
 * each shot, a shot loop timed to the fire rate, and a stop clip when shooting ends. SetShooting
 * and ShotOccured start clips directly. Update counts down the start clip and then moves
 * single-shot weapons into the shot loop. Init should run first so that the fire type, shot
 * interval and pre-shoot ramp length are set.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.Model
{
	[RequireComponent(typeof(Animation))]
	public class ShootingScopeBehaviour : MonoBehaviour
	{
	    private float _timeByStart;
	    private float _timeFromStart;
		
	    public AnimationClip loopPreShootAnimation;
	    public AnimationClip startShootAnimation;
	    public AnimationClip loopShootAnimation;
	    public AnimationClip stopShootAnimation;

	    private bool _isShooting = false;
	    private float _shotInteval = 1.0f;
	    private FireType _fireType;
		private float _lengthPreShoot;

		// Use this for initialization
		public void Init(FireType fireType, float fireRate, float lengthPreShot)
		{
			_fireType = fireType;
			_shotInteval = Utils.GetShotInterval(fireRate);
			_lengthPreShoot = (lengthPreShot == 0.0f) ? 0.0f : lengthPreShot;
		}

	    public void ShotOccured(bool zooming)
	    {
            // Nothing plays unless zoomed, and single-shot weapons also need a prior
            // SetShooting(true).
            if (!zooming || (! _isShooting && _fireType == FireType.SingleShot))
	            return;

			// A start clip begins only after the previous one's timer has run out and while
			// neither it nor the shot loop is playing.
			if (_timeByStart <= 0.0f)
			{
				if ((startShootAnimation != null) && (!animation.IsPlaying(startShootAnimation.name)))
				{
					if ((loopShootAnimation == null) || (!animation.IsPlaying(loopShootAnimation.name)))
					{ 
						_timeByStart = startShootAnimation.length;
						animation.Play(startShootAnimation.name);
					}
				}					
			}
		}

	    public void SetShooting(bool isShooting, bool zooming)
	    {
	        _isShooting = isShooting;

            if (!zooming)
                return;

			if (isShooting)
			{
				if (loopPreShootAnimation != null)
				{
                    _timeFromStart = 0.0f;
					animation.Play(loopPreShootAnimation.name);
				}					
			}
	        else
			{
				if ((_fireType == FireType.SingleShot) && (stopShootAnimation != null))
				{
					animation.Play(stopShootAnimation.name);
				}				
			}
		}

	    void OnEnable()
	    {
	        _timeByStart = 0.0f;
            _timeFromStart = 0.0f;

            transform.localScale = Vector3.one;
	    }

		// Update is called once per frame
		void Update ()
		{
			// Counts the start clip's remaining time down, never below 0.
			if (_timeByStart > 0.0f)
			{
				_timeByStart -= Env.realTime.Delta;
				if (_timeByStart <= 0.0f)
					_timeByStart = 0.0f;
			}

			if (animation.isPlaying)
			{
				// Once the start clip's time is up, a single-shot weapon switches to the shot loop
				// unless the pre-shoot loop or stop clip is playing. Loop speed is clip length
				// over shot interval, so a 0.5 s clip at a 0.25 s interval plays at 2x.
				if ((_fireType == FireType.SingleShot) && (_timeByStart <= 0.0f))
				{
					if ((loopShootAnimation != null) && (!animation.IsPlaying(loopShootAnimation.name)))
					{
						if ((loopPreShootAnimation == null) || (!animation.IsPlaying(loopPreShootAnimation.name)))
						{
							if ((stopShootAnimation == null) || (!animation.IsPlaying(stopShootAnimation.name)))
							{
								animation.Play(loopShootAnimation.name);
								animation[loopShootAnimation.name].speed = loopShootAnimation.length/_shotInteval;
							}
						}
					}
				}
			}

			_timeFromStart += Env.realTime.Delta;
			if ((loopPreShootAnimation != null) && (animation.IsPlaying(loopPreShootAnimation.name)) &&
				(_lengthPreShoot > 0.0f))
			{
				// After SetShooting(true), the pre-shoot loop ramps from speed 0 to 1 over
				// _lengthPreShoot seconds. For example, 0.2 s into a 0.8 s ramp plays at 0.25.
				animation[loopPreShootAnimation.name].speed = Mathf.Clamp01(_timeFromStart/_lengthPreShoot);
			}
		}
	}
}
