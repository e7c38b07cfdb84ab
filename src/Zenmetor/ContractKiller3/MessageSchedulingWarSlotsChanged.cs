/*
 * Message without data; Send calls OnSchedulingWarSlotsChanged on subscribers through SendAll.
 */
namespace Zenmetor.ContractKiller3
{
    public class MessageSchedulingWarSlotsChanged : Message
    {
        public interface ISubscriber : Message.ISubscriber
        {
            void OnSchedulingWarSlotsChanged();
        }

        public void Send()
        {
            SendAll((m) => (m as ISubscriber).OnSchedulingWarSlotsChanged());
        }
    }
}
