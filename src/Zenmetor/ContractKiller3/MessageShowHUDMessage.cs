/*
 * Hands a GUIMessage.Message to every subscriber to show on the HUD.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageShowHUDMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnShowHUDMessage(GUIMessage.Message message);
		}

		public void Send(GUIMessage.Message message)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnShowHUDMessage(message);
			});
		}
	}
}
