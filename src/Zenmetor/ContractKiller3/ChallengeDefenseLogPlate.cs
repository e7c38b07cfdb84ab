/*
 * Builds one challenge-log entry for a challenge in which the player defended, from a mail message
 * whose body is JSON. Create instantiates the prefab, decodes the body, fills the shared plate
 * fields and leaves the plate collapsed. SetBragText later fills the brag line and expands the
 * plate, and ToggleMuteMode collapses it again for muted senders. The state lives in _fullMode and
 * _muteMode. GetHeight reads both, so the owning page can stack plates by their current height.
 */
using System;
using System.Collections.Generic;
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.JSON;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class ChallengeDefenseLogPlate : BaseLogPlate
    {

        public UnityEngine.Transform InfoPlate;
        public UnityEngine.GameObject BragPlate;
        public UISprite Border;
        public UnityEngine.GameObject RevengeButton;
        public LabelLocalization BragText;
        public UnityEngine.Color BragTitleColor;

        /// <summary>
        /// Set by OnMute and ToggleMuteMode. While it is true, GetHeight reports the single height
        /// even if a brag is shown.
        /// </summary>
        private bool _muteMode;

        public MailMessage Message { get; private set; }
        public bool DefenseWon { get; private set; }

        /// <summary>
        /// Mail id from the decoded body, not Message.id. It is matched against the revenged mails
        /// and handed to the profile dialog when revenge is tapped.
        /// </summary>
        private string _mailId;
        private bool _fullMode = true;

        public static ChallengeDefenseLogPlate Create(UnityEngine.Transform parent, MailMessage message, List<RevengedMailData> revengedMails, UIScrollView scrollView)
        {
            UnityEngine.GameObject prefab = Utils.LoadAndInstantiate("GUI/Menu/Prefabs/Social/ChallengeDefenseLogPlate");
            Utils.PlaceUnderAndApplyLayer(prefab, parent);

            ChallengeDefenseLogPlate plate = prefab.GetComponent<ChallengeDefenseLogPlate>();
            ChallengeDefensePushBody body = JSONCodec.Decode<ChallengeDefensePushBody>(message.body, "Zenmetor.ContractKiller3.Game.Server.");
            plate._mailId = body.mailId;
            plate.Message = message;
            plate.SetPlateTappedAction(() => { PlayerProfileDialog.Create(message.fromPlayerInfo); });
            // Only the name, id, date and result come from the mail; the numeric arguments and the
            // last one are passed as zero.
            plate.InitCommon(message.fromPlayerInfo.nickName, message.fromPlayerInfo.playerId, message.createDate.ToUniversalTime(), body.hadWin, 0, 0, scrollView, 0);

            bool showRevengeButton = !body.hadWin;
            if (showRevengeButton != false)
            {
                // A null revenged list counts as already revenged, so the button stays hidden.
                // Otherwise the button is hidden only when a recorded revenge has the same body
                // mail id.
                bool hasRevenge = revengedMails == null || revengedMails.Find(mail => mail.Id.Equals(body.mailId)) != null;
                showRevengeButton = !hasRevenge;
            }

            plate.DefenseWon = body.hadWin;
            plate.RevengeButton.SetActive(showRevengeButton);
            // Every plate starts collapsed; only a later SetBragText call expands it.
            plate.ToggleFullMode(false);

            return plate;
        }

        public void SetBragText(string text)
        {
            // Writes the sender name in BragTitleColor, switches back to white for the brag text
            // itself, then expands the plate so the brag line is visible.
            BragText.nonLocalizedText = Strings.GetStringFormat("{0}{1} SAYS:{2} {3}", UIUtil.ToNGUIString(BragTitleColor), Name.nonLocalizedText, UIUtil.ToNGUIString(UnityEngine.Color.white), text);
            ToggleFullMode(true);
        }

        public void OnRevengeTapped()
        {
            PlayerProfileDialog dialog = PlayerProfileDialog.Create(Message.fromPlayerInfo);
            dialog.SetupRevengeMailId(_mailId);
        }

        public override float GetHeight()
        {
            // Doubles the base height only when the plate is expanded and not muted.
            // RepositionLogPlates relies on this value to stack plates.
            return base.GetHeight() * ((!_fullMode || _muteMode) ? 1 : 2);
        }

        public override void OnMute()
        {
            if (ChatPlayerFilter.Instance.CanMutedPlayer() == true)
            {
                _muteMode = true;

                string playerId = GetPlayerId();
                string playerName = GetPlayerName();
                GameMessenger.Get<ChatFilterMessage>().Send(playerId, playerName, ChatPlayerFilter.ViewType.MUTED, ChatFilterMessage.KindOfLog.ChallengeLog);
            }
        }

        public void ToggleMuteMode(bool mute)
        {
            _muteMode = mute;

            // A muted plate gets 76 and an unmuted one 152. The widget adds 20, giving 96 or 172.
            // The border is divided by its own y scale, so at scale 2 it is 38 or 76.
            int height = 76 * (mute ? 1 : 2);
            gameObject.GetComponent<UIWidget>().height = height + 20;
            Border.height = UnityEngine.Mathf.RoundToInt(height / Border.transform.localScale.y);
            InfoPlate.SetLocalY(mute ? 0 : 36);
            BragPlate.SetActive(!mute);
        }

        private void ToggleFullMode(bool full)
        {
            _fullMode = full;
            // The same sizing as ToggleMuteMode, keyed on full instead of mute. InfoPlate moves up
            // by 36 to make room for the brag plate below it.
            int height = 76 * (!full ? 1 : 2);
            gameObject.GetComponent<UIWidget>().height = height + 20;
            Border.height = UnityEngine.Mathf.RoundToInt(height / Border.transform.localScale.y);
            InfoPlate.SetLocalY(!full ? 0 : 36);
            BragPlate.SetActive(full);
        }
    }
}
