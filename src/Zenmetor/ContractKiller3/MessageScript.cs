/*
 * Defines a message for three script events; Send hands SendAll a callback that casts each
 * subscriber to ISubscriber and calls OnScriptMessage.
 */
namespace Zenmetor.ContractKiller3 {
public class MessageScript : Message {
	
	public enum Type {
		AllowKillAllObjective,
		WaveKilled,
		WaveSpawned
	}

	public void Send (Type messageType) {
		SendAll((m) => {
			(m as ISubscriber).OnScriptMessage(messageType);
		});
	}

	public interface ISubscriber : Message.ISubscriber {
		void OnScriptMessage(Type messageType);
	}
}

}
