/*
 * Broadcasts whether the player is now controlling the camera to every subscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerControllCamera : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerCameraControllStateChanged(bool controlling);
		}

		public void Send(bool controlling)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnPlayerCameraControllStateChanged(controlling);
			});
		}
	}
}
