/*
 * Broadcasts two separate flags: whether the player can activate the bomb, and whether its button
 * is visible. Either may be true without the other.
 */
namespace Zenmetor.ContractKiller3
{
    public class MessagePlayerCanActivateBomb : Message
    {
        public interface ISubscriber : Message.ISubscriber
        {
            void OnPlayerCanActivateBomb(bool canActivate, bool buttonVisible);
        }

        public void Send(bool canActivate, bool buttonVisible)
        {
            SendAll(m => ((ISubscriber)m).OnPlayerCanActivateBomb(canActivate, buttonVisible));
        }
    }
}
