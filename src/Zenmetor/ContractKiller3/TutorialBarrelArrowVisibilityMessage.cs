/*
 * A message that tells every subscriber whether the tutorial barrel arrow is visible, passing the
 * flag through unchanged.
 */
namespace Zenmetor.ContractKiller3
{
	public class TutorialBarrelArrowVisibilityMessage : Message 
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void TutorialBarrelArrowVisibilityChanged(bool visible);
		}

		public void Send(bool visible)
		{
			SendAll(m => (m as ISubscriber).TutorialBarrelArrowVisibilityChanged(visible));
		}
	}
}
