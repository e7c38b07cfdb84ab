/*
 * Notifies ISubscriber implementers, with no payload, that a level has finished loading.
 */
namespace Zenmetor.ContractKiller3 {
  public class LevelLoadedMessage : Message
  { 
    public interface ISubscriber : Message.ISubscriber
    {
			void OnLevelLoaded();
    }
		public void Send() {
			SendAll( m => ( m as ISubscriber).OnLevelLoaded() );
		}
  }
}
