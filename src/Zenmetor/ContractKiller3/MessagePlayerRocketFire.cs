/*
 * Broadcasts, with no data, that the player fired a rocket, via OnPlayerRocketFire.
 */
namespace Zenmetor.ContractKiller3
{
    public class MessagePlayerRocketFire : Message
    {
        public interface ISubscriber : Message.ISubscriber
        {
            void OnPlayerRocketFire();
        }

        public void Send()
        {
            SendAll(m => ((ISubscriber)m).OnPlayerRocketFire());
        }
    }
}
