/*
 * Holds true only while the configured key is held, with no latching.
 */
using UnityEngine;

namespace SS
{
	public class Condition_Key : Condition
	{
		public KeyCode Key;
		
		public Condition_Key() {}
		
		public override bool Succeeded()
		{
			return Input.GetKey(Key);
		}
		
		public override void Reset() {}
	}
}
