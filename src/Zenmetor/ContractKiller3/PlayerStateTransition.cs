/*
 * Base for transition states that finish on the next MessageViewChangeFinished, whatever view type
 * it carries. Subclasses inherit the subscription, which is dropped on exit and, through OnExit,
 * on destroy.
 */
namespace Zenmetor.ContractKiller3
{
	public abstract class PlayerStateTransition : PlayerInterruptibleState, Message.ISubscriber, MessageViewChangeFinished.ISubscriber
	{
		protected bool _transitionComplete;

		protected PlayerStateTransition()
		{
		}

		protected override void OnEnter(PlayerState prevState)
		{
			base.OnEnter(prevState);
			GameMessenger.Get<MessageViewChangeFinished>().Subscribe(this);
			_transitionComplete = false;
		}

		protected override void OnExit()
		{
			GameMessenger.Get<MessageViewChangeFinished>().Unsubscribe(this);
			base.OnExit();
		}

		protected override void OnDestroy()
		{
			OnExit();
			base.OnDestroy();
		}

		public override bool IsStateReadyToSwitch()
		{
			return _transitionComplete;
		}

		public void OnViewChangeFinished(ViewType viewType)
		{
			_transitionComplete = true;
		}
	}
}
