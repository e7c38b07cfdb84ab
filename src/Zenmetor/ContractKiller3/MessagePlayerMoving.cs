/*
 * Broadcasts whether the player is moving, true or false, to every subscriber through
 * OnPlayerMoving.
 */
namespace Zenmetor.ContractKiller3
{
    public class MessagePlayerMoving : Message
    {
        public interface ISubscriber : Message.ISubscriber
        {
            void OnPlayerMoving(bool moving);
        }

        public void Send(bool moving)
        {
            SendAll(m => ((ISubscriber)m).OnPlayerMoving(moving));
        }
    }
}
