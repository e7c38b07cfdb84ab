/*
 * Asks every subscriber to remove the given HUD.InfoPlate through OnInfoPlateRemove.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageInfoPlateRemove : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnInfoPlateRemove(HUD.InfoPlate plate);
		}

		public void Send(HUD.InfoPlate plate)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnInfoPlateRemove(plate);
			});
		}
	}
}
