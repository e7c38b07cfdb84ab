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

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The tutorial's layer of the HUD: the message box, the pointing arrow, the focus, the hands,
	/// the HUD's tutorial elements and the touch area. It tells the tutorials when it comes and
	/// goes, so they can use it while it is there.
	/// </summary>
	public class TutorialHUD : MonoBehaviour
	{
		public GUIMessage Message;
		public TutorialElements Elements;
		public TutorialArrow Arrow;
		public TutorialFocus Focus;
		public TutorialHands Hands;
		public TutorialElement TouchInput;

		// The HUD that the tutorials hold: the last one activated. Only its destruction is told.
		private static TutorialHUD _latest;

		private ITutorialEntity[] Entities
		{
			get { return new ITutorialEntity[] { Message, Elements, Arrow, Focus, Hands }; }
		}

		private void Start()
		{
			Activate();
		}

		private void OnDestroy()
		{
			Deactivate();
			if (_latest == this)
				GameMessenger.Get<TutorialHUDDestroyedMessage>().Send();
		}

		/// <summary>
		/// Also called by the screen that holds the HUD each time it opens, one kept for reuse too:
		/// the tutorials then use this HUD, and the HUD of the screen it replaced, destroyed later,
		/// is no longer theirs.
		/// </summary>
		public void Activate()
		{
			foreach (var entity in Entities)
			{
				if (entity as Object != null)
					entity.Activate();
			}
			_latest = this;
			GameMessenger.Get<TutorialHUDStartedMessage>().Send(this);
		}

		public void Deactivate()
		{
			foreach (var entity in Entities)
			{
				if (entity as Object != null)
					entity.Deactivate();
			}
		}
	}
}
