/*
 * Player state that waits a fixed short time and then reports itself ready to switch; it carries
 * the IMoving marker.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.PlayerStateProperty;

namespace Zenmetor.ContractKiller3
{
	public class PlayerStateWaitForAnimation : PlayerState,
		IMoving
	{
		/// <summary>
		/// Seconds, counted down by deltaTime; at 60 fps (about 0.0167 s a frame) the state is
		/// ready after the third update.
		/// </summary>
		private const float TIME_TO_WAIT = 0.05f;
		private bool _stateComplete;
		private float _timeLeft;

		public PlayerStateWaitForAnimation()
		{
		}

		protected override void OnEnter(PlayerState prevState)
		{
			base.OnEnter(prevState);
			_stateComplete = false;
			_timeLeft = TIME_TO_WAIT;
		}

		protected override void OnExit()
		{
			base.OnExit();
		}

		public override bool IsStateReadyToSwitch()
		{
			return _stateComplete;
		}

		protected override void OnDestroy()
		{
			OnExit();
			base.OnDestroy();
		}

		protected override void OnUpdate()
		{
			_timeLeft -= Time.deltaTime;
			// Once set, completion stays true until the next entry resets it.
			if (_timeLeft <= 0f)
			{
				_stateComplete = true;
			}
		}
	}
}
