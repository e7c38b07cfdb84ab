using Services;

namespace Zenmetor.ContractKiller3
{
	// This is intended to be invoked anytime a players state is updated
	// within the clan.  This package of information is less than the
	// full clan object, but lets the UI keep from having to refresh
	// everything all the time.
	public class MessageClanPlayerChanged : Message
	{
		/// <summary>
		/// Sent for one player's state change, so subscribers can update just that player.
		/// </summary>
		public void Send(string playerId)
		{
			SendAll(m => (m as ISubscriber).OnClanPlayerChanged(playerId));
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnClanPlayerChanged( string playerId );
		}
	}
}
