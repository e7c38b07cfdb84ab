/*
 * Broadcasts the end of a pause, with no data, to every subscriber through OnPauseFinished.
 */
namespace Zenmetor.ContractKiller3
{
    public class MessagePauseFinished : Message
    {
        public interface ISubscriber : Message.ISubscriber
        {
            void OnPauseFinished();
        }

        public void Send()
        {
            SendAll(m => ((ISubscriber)m).OnPauseFinished());
        }
    }
}
