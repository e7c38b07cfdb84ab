/*
 * Holds true only while the mouse button with index Button is held.
 */
using UnityEngine;

namespace SS
{
	public class Condition_MouseButton : Condition
	{
		public int Button;
		
		public Condition_MouseButton() {}
		
		public override bool Succeeded()
		{
			// Unity numbers the buttons 0 for primary, 1 for secondary and 2 for middle.
			return Input.GetMouseButton(Button);
		}

		public override void Reset() {}
	}
}
