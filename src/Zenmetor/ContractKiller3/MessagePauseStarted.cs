/*
 * Broadcasts the start of a pause, with no data, to every subscriber through OnPauseStarted.
 */
namespace Zenmetor.ContractKiller3
{
    public class MessagePauseStarted : Message
    {
        public interface ISubscriber : Message.ISubscriber
        {
            void OnPauseStarted();
        }

        public void Send()
        {
            SendAll(m => ((ISubscriber)m).OnPauseStarted());
        }
    }
}
