/*
 * Reports that sway has reached one of its limits: Send passes a Status through SendAll to each
 * subscriber cast to the nested ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
    public class MessageSwayStatus : Message
    {
        /// <summary>
        /// Only the two limits exist here, so subscribers get no values in between.
        /// </summary>
        public enum Status
        {
            AtMax,
            AtMin
        }

        public interface ISubscriber : Message.ISubscriber
        {
            void OnSwayStatusChanged(Status status);
        }

        public void Send(Status status)
        {
            SendAll((m) =>
            {
                (m as ISubscriber).OnSwayStatusChanged(status);
            });
        }
    }
}
