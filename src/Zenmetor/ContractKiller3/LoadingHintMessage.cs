/*
 * Broadcasts a loading hint string to every ISubscriber; LoadingHint treats an empty or null
 * string as a request to hide the hint.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class LoadingHintMessage : Message {
		public interface ISubscriber : Message.ISubscriber {
			void OnLoadingHint(string message);
		}

		public void Send(string message) {
			SendAll( m => ( m as ISubscriber).OnLoadingHint(message) );
		}
	}
}
