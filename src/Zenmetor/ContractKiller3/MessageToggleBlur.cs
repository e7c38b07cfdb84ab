using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class MessageToggleBlur : Message
    {
        /// <summary>
        /// The spreads sent for blur on and off; BlurController switches the blur effect off at 0.
        /// </summary>
        public static class ToggleBlurMode
        {
            public const float TOGGLE_BLUR_ON = 2.0f;
            public const float TOGGLE_BLUR_OFF = 0.0f;
        }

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
