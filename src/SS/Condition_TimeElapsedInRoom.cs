/*
 * Succeeds once Seconds have passed since Init or the last Reset, measured with Unity's scaled
 * game time.
 */
using UnityEngine;

namespace SS
{
	public class Condition_TimeElapsedInRoom : Condition
	{
		public float Seconds;
		
		private float _roomEnteringTime;

		public Condition_TimeElapsedInRoom() {}

		public override void Init()
		{
			base.Init();
			
			_roomEnteringTime = Time.time;
		}

		public override bool Succeeded()
		{
			float inRoomTime = Time.time - _roomEnteringTime;
			
			// For example, Init at 10 s with Seconds 5 succeeds from 15 s on. Zero or negative
			// Seconds succeed at once.
			return inRoomTime >= Seconds;
		}

		public override void Reset()
		{
			_roomEnteringTime = Time.time;
		}
	}
}
