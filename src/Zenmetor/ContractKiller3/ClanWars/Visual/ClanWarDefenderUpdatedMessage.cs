/*
 * Broadcasts a clan-war defender update, carrying the defender id and its cell coordinate, to
 * every ISubscriber reached through the inherited SendAll.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.ClanWars.Visual {
	public class ClanWarDefenderUpdatedMessage : Message  {
		public interface ISubscriber : Message.ISubscriber  {
			void OnDefenderUpdated( string defenderId, Coord cellCoord );
		}

		public void Send( string defenderId, Coord cellCoord ) {
			SendAll( m => ( m as ISubscriber ).OnDefenderUpdated( defenderId, cellCoord ) );
		}
	}
}
