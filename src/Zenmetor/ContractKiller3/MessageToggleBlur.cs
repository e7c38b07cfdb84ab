using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class MessageToggleBlur : Message
    {


        public interface ISubscriber : Message.ISubscriber
        {
            /// <summary>
            /// Blur is controlled only through this float. The shown code sets no range for spread.
            /// </summary>
            void OnToggleBlur(float spread);
        }

        public void Send(float spread)
        {
            // Listeners lacking this ISubscriber make the cast null, and the call then throws.
            SendAll((m) =>
            {
                (m as ISubscriber).OnToggleBlur(spread);
            });
        }
    }
}
