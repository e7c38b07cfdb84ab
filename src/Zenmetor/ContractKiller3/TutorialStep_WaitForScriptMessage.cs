/*
 * A tutorial step that completes when a script message of the type given at construction arrives.
 * OnStart clears the flag and subscribes, and OnCleanup unsubscribes. Messages of other types are
 * ignored, so one class serves any single script event.
 */
namespace Zenmetor.ContractKiller3
{
	public class TutorialStep_WaitForScriptMessage : TutorialStep, Message.ISubscriber, MessageScript.ISubscriber
	{
		private readonly MessageScript.Type _messageType;
		private bool _messageReceived;

		public TutorialStep_WaitForScriptMessage(MessageScript.Type messageType)
		{
			_messageType = messageType;
		}

		protected override void OnStart()
		{
			_messageReceived = false;
			GameMessenger.Get<MessageScript>().Subscribe(this);
		}

		protected override void OnFinish()
		{
		}

		protected override void OnCleanup()
		{
			GameMessenger.Get<MessageScript>().Unsubscribe(this);
		}

		protected override bool IsComplete()
		{
			return _messageReceived;
		}

		public void OnScriptMessage(MessageScript.Type messageType)
		{
			if (messageType == _messageType)
			{
				_messageReceived = true;
			}
		}
	}
}
