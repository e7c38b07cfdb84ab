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
	/// the HUD's tutorial elements and the touch area. It tells the tutorials when it comes (it
	/// starts, or the screen that holds it opens) and when the one they use goes, so they use the
	/// HUD of the screen in front.
	/// </summary>
	public class TutorialHUD : MonoBehaviour
	{
		public GUIMessage Message;
		public TutorialElements Elements;
		public TutorialArrow Arrow;
		public TutorialFocus Focus;
		public TutorialHands Hands;
		public TutorialElement TouchInput;

		private ITutorialEntity[] Entities
		{
			get { return new ITutorialEntity[] { Message, Elements, Arrow, Focus, Hands }; }
		}

		// The HUD that came last, the one the tutorials use.
		private static TutorialHUD _current;

		private void Start()
		{
			Activate();
		}

		/// <summary>
		/// A screen's HUD goes after the next screen's has come: only the one in use is told.
		/// </summary>
		private void OnDestroy()
		{
			Deactivate();
			if (_current != this)
				return;
			_current = null;
			GameMessenger.Get<TutorialHUDDestroyedMessage>().Send();
		}

		/// <summary>
		/// Also called by the screen that holds the HUD each time it opens, one kept for reuse too:
		/// the tutorials then use this HUD, and the HUD of the screen it replaced, destroyed later,
		/// is no longer theirs.
		/// </summary>
		public void Activate()
		{
			if (Focus != null)
				Focus.SetElements(Elements);
			foreach (var entity in Entities)
			{
				if (entity as Object != null)
					entity.Activate();
			}
			_current = this;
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
