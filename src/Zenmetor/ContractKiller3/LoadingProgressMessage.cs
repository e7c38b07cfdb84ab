/*
 * Broadcasts loading progress as a ProgressData object, or one of its subclasses, to every
 * ISubscriber.
 */
namespace Zenmetor.ContractKiller3 {
	public class LoadingProgressMessage : Message
	{ 
		public interface ISubscriber : Message.ISubscriber
		{
			void OnLoadingProgress(ProgressData data);
		}

		public void Send(ProgressData data) {
			SendAll( m => ( m as ISubscriber).OnLoadingProgress(data) );
		}
	}
}
