namespace Zenmetor.ContractKiller3
{
	public class MessageInfoPlateRemove : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnInfoPlateRemove(InfoPlate plate);
		}

		public void Send(InfoPlate plate)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnInfoPlateRemove(plate);
			});
		}
	}
}
