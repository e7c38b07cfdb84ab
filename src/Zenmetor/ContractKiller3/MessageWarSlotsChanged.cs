/*
 * Message without data; Send calls OnWarSlotsChanged on subscribers through SendAll.
 */
namespace Zenmetor.ContractKiller3
{
    public class MessageWarSlotsChanged : Message
    {
        public interface ISubscriber : Message.ISubscriber
        {
            void OnWarSlotsChanged();
        }

        public void Send()
        {
            SendAll((m) => (m as ISubscriber).OnWarSlotsChanged());
        }
    }
}
