/*
 * Broadcasts a game phase from Type to every subscriber through OnGame. The enum lists phases from
 * loading up to the level-up dialog closing.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageGame : Message
	{
		public enum Type
		{
			LoadStarted,
			Start,
			GameplayStarted,
			LevelWillFinish,
			LevelFinished,
			GameplayFinished,
			ResultDialogClosed,
			LevelUpDialogOpened,
			LevelUpDialogClosed,
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnGame(Type messageType);
		}

		public void Send(Type messageType)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnGame(messageType);
			});
		}
	}
}
