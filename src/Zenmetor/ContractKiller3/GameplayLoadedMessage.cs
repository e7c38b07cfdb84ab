/*
 * Notifies ISubscriber implementers, with no payload, that gameplay has finished loading.
 */
namespace Zenmetor.ContractKiller3 {
  public class GameplayLoadedMessage : Message
  { 
    public interface ISubscriber : Message.ISubscriber
    {
			void OnGameplayLoaded();
    }
		public void Send() {
			SendAll( m => ( m as ISubscriber).OnGameplayLoaded() );
		}
  }
}
