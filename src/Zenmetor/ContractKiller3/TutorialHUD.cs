using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// On this message, Tutorial and ContextualTutorial drop their HUD reference.
	/// </summary>
	public class TutorialHUDDestroyedMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnTutorialHUDDestroyed();
		}
		
		public void Send()
		{
			SendAll(m =>
				{
					(m as ISubscriber).OnTutorialHUDDestroyed();
				});
		}
	}

	/// <summary>
	/// Carries the new HUD, which subscribers keep until the destroyed message arrives.
	/// </summary>
	public class TutorialHUDStartedMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnTutorialHUDStarted(TutorialHUD thud);
		}
		
		public void Send(TutorialHUD thud)
		{
			SendAll(m =>
				{
					(m as ISubscriber).OnTutorialHUDStarted(thud);
				});
		}
	}
}
