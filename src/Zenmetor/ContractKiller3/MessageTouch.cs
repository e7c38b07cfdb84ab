/*
 * Routes touch input: Send forwards an input Type and a screen position as a Vector2 through
 * SendAll to each subscriber cast to the nested ISubscriber.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class MessageTouch : Message
    {


        /// <summary>
        /// Pressed is pinned to 0, so Released and Clicked take 1 and 2.
        /// </summary>
        public enum Type
        {
            Pressed= 0,
            Released,
            Clicked
        }

        public interface ISubscriber : Message.ISubscriber
        {
            void OnTouch(Type inputType, Vector2 screenPos);
        }

        public void Send(Type inputType, Vector2 screenPos)
        {
            SendAll((m) =>
            {
                (m as ISubscriber).OnTouch(inputType, screenPos);
            });
        }
    }
}
