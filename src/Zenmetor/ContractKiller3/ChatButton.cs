/*
 * A Unity component whose chat button handler does nothing.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ChatButton : MonoBehaviour
    {
        public ChatButton()
        {
        }

        public void OnChatButtonPressed()
        {
        }
    }
}
