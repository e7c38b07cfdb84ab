/*
 * Displays a chat message from another player; its mute button passes the plate to its
 * ChatChannelView.
 */
namespace Zenmetor.ContractKiller3 {
    public class ChatMessagePlateOther : ChatMessagePlate {
        //---------PUBLIC--------------------------
        //-----------------------------------------
        public void OnMute () {
            _chatChannelView.OnMute(this);
        }
    }
}
