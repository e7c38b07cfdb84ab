namespace Zenmetor.ContractKiller3
{
	// This is invoked when the local player changes contribution
	// points.
	public class MessagePersonalContributionChanged : Message
	{
		/// <summary>
		/// Sent when the local player's contribution points change.
		/// </summary>
		public void Send(string playerId)
		{
			SendAll(m => (m as ISubscriber).OnPersonalContributionChanged(playerId));
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnPersonalContributionChanged( string playerId );
		}
	}
}
