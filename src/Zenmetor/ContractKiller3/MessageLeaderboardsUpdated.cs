namespace Zenmetor.ContractKiller3
{
	public class MessageLeaderboardsUpdated : Message
	{
		/// <summary>
		/// Sent when the leaderboards and the current events have been read anew.
		/// </summary>
		public void Send()
		{
			SendAll(m => (m as ISubscriber).OnLeaderboardsUpdated());
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnLeaderboardsUpdated();
		}
	}
}
