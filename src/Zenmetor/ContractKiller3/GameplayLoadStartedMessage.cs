/*
 * Notifies ISubscriber implementers, with no payload, that gameplay loading has started.
 */
namespace Zenmetor.ContractKiller3 {
	public class GameplayLoadStartedMessage : Message
  { 
    public interface ISubscriber : Message.ISubscriber
    {
			void OnGameplayLoadStarted();
    }
		public void Send() {
			SendAll( m => ( m as ISubscriber).OnGameplayLoadStarted() );
		}

	}
}
