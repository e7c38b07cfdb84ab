/*
 * Broadcasts, with no data, that leaderboard data has been updated, via OnLeaderboardsUpdated.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageLeaderboardsUpdated : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnLeaderboardsUpdated();
		}

		public void Send()
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnLeaderboardsUpdated();
			});
		}
	}
}
