/*
 * Succeeds once the Animation has been seen playing on some poll and is later seen stopped.
 */
using UnityEngine;

namespace SS
{
	public class Condition_AnimationFinished : Condition
	{
		public Animation Parent;
		
		private bool _isStarted;
		
		public Condition_AnimationFinished() {}
		
		public override bool Succeeded()
		{
			// A playback that starts and ends entirely between two polls is never seen, so it does
			// not count.
			if (Parent.isPlaying)
			{
				_isStarted = true;
			}
			
			return _isStarted && !Parent.isPlaying;
		}

		public override void Reset()
		{
			_isStarted = false;
		}
	}
}
