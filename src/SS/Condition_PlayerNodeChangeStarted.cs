/*
 * Latches true when the player starts moving toward ToNode.
 */
using Zenmetor.ContractKiller3;

namespace SS
{
	public class Condition_PlayerNodeChangeStarted : Condition, Message.ISubscriber, MessagePlayerNodeChangeStarted.ISubscriber 
	{
		public PlayerNode ToNode;
		private bool _nodeChangeStarted;
		
		public Condition_PlayerNodeChangeStarted() {}

		public override void Init()
		{
			base.Init();
			
			// Cleared before subscribing, so a message that arrives right after subscribing is not
			// wiped out.
			_nodeChangeStarted = false;
			
			GameMessenger.Get<MessagePlayerNodeChangeStarted>().Subscribe(this);
		}

		public override void Release()
		{
			GameMessenger.Get<MessagePlayerNodeChangeStarted>().Unsubscribe(this);
			
			base.Release();
		}

		public void OnPlayerNodeChangeStarted(PlayerNode node)
		{
			// Moves toward any other node are ignored, and the flag is never cleared by leaving.
			if (node == ToNode)
			{
				_nodeChangeStarted = true;
			}
		}
		
		public override bool Succeeded()
		{
			return _nodeChangeStarted;
		}

		public override void Reset()
		{
			_nodeChangeStarted = false;
		}
	}
}
