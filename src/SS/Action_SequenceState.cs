/*
 * Switches a referenced Sequence's GameObject on or off according to state; any value outside the
 * two enum members leaves it unchanged.
 */
using System;
namespace SS
{
	public class Action_SequenceState : Action
	{
		public enum State
		{
			Enabled,
			Disabled
		}
		public Sequence sequence;
		public Action_SequenceState.State state;
		public override void Perform()
		{
			switch (this.state)
			{
			case Action_SequenceState.State.Enabled:
				this.sequence.gameObject.SetActive(true);
				return;
			case Action_SequenceState.State.Disabled:
				this.sequence.gameObject.SetActive(false);
				return;
			default:
				return;
			}
		}
	}
}
