/*
 * Notifies ISubscriber implementers, with no payload, that the player has finished loading.
 */
namespace Zenmetor.ContractKiller3 {
  public class PlayerLoadedMessage : Message
  { 
		public interface ISubscriber : Message.ISubscriber
    {
			void OnPlayerLoaded();
    }

		public void Send() {
			SendAll( m => ( m as ISubscriber).OnPlayerLoaded() );
		}
  }
}
