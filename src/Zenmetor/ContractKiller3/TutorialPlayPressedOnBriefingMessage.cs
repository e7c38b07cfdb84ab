/*
 * A message with no payload that tells each subscriber that play was pressed on the briefing.
 */
namespace Zenmetor.ContractKiller3
{
	public class TutorialPlayPressedOnBriefingMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void TutorialPlayPressedOnBriefing();
		}
		
		public void Send()
		{
			SendAll(m => (m as ISubscriber).TutorialPlayPressedOnBriefing());
		}
	}
}
