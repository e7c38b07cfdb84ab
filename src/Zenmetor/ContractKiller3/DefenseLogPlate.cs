/*
 * Builds one battle-log entry for a base defense from a mail message with a JSON body, including
 * traps and stolen resources. Create fills the shared plate fields, the traps and the revenge
 * button, and leaves the plate collapsed. SetBragText expands it and ToggleMuteMode collapses it.
 * GetHeight reads _fullMode and _muteMode so the owning list can stack plates by their current
 * height. Revenge first passes through the pack download dialog and then hands the message to the
 * callback supplied to Create.
 */
using System;
using System.Collections.Generic;
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.JSON;
using Zenmetor.Localization;


namespace Zenmetor.ContractKiller3
{
    public class DefenseLogPlate : BaseLogPlate
    {
	    public StoreItemIcon[] trapContainer;
        public UnityEngine.GameObject trapBlock;
        public UnityEngine.Transform InfoPlate;
        public UnityEngine.GameObject BragPlate;
        public UISprite Border;
        public UnityEngine.GameObject RevengeButton;
        public LabelLocalization BragText;
        public UnityEngine.Color BragTitleColor;

        /// <summary>
        /// Set by OnMute and ToggleMuteMode. While it is true, GetHeight reports the single height
        /// even when a brag is shown.
        /// </summary>
        private bool _muteMode = false;

        public MailMessage Message {get; private set;}
        public bool DefenseWon { get; private set;}

        /// <summary>
        /// Supplied by Create and invoked with Message once the download dialog finishes.
        /// </summary>
        Action<MailMessage> _onRevenge;
        private bool _fullMode = true;

        public static DefenseLogPlate Create(UnityEngine.Transform parent, MailMessage message, List<RevengedMailData>revengedMails, Action<MailMessage> onRevenge, UIScrollView scrollView)
        {
            UnityEngine.GameObject prefab = Utils.LoadAndInstantiate("GUI/Menu/Prefabs/Social/DefenseLogPlate");
            Utils.PlaceUnderAndApplyLayer(prefab, parent);

            DefenseLogPlate plate = prefab.GetComponent<DefenseLogPlate>();
		    DefenseBody defenseBody = JSONCodec.Decode<DefenseBody>(message.body, "Zenmetor.ContractKiller3.Game.Server.");
            plate.Message = message;

            plate.SetPlateTappedAction(() => { PlayerProfileDialog.Create(message.fromPlayerInfo); });
            // The stolen amount passed to the plate is the sum of the supply and vault amounts.
            plate.InitCommon(message.fromPlayerInfo.nickName, message.fromPlayerInfo.playerId, message.createDate.ToUniversalTime(), defenseBody.hadWin, defenseBody.vp, defenseBody.tcSupplyStolen + defenseBody.tcVaultStolen, scrollView, defenseBody.trophies);
            plate.InitTraps(defenseBody.activatedTraps, plate.trapContainer, plate.trapBlock);

            // The button can appear only for a lost defense where something was stolen. For
            // example, 0 supply and 0 vault stolen hides it even on a loss.
            bool showRevengeButton = !defenseBody.hadWin && UnityEngine.Mathf.Abs(defenseBody.tcSupplyStolen + defenseBody.tcVaultStolen) > 0;
            if (showRevengeButton != false)
            {
                // Unlike the challenge plate, this matches revenged mails against the message's
                // own id. A null list counts as already revenged and hides the button.
                bool hasRevenge = revengedMails == null || revengedMails.Find(mail => mail.Id.Equals(message.id)) != null;
                showRevengeButton = !hasRevenge;
            }
            plate.DefenseWon = defenseBody.hadWin;
            plate.RevengeButton.SetActive(showRevengeButton);
            plate._onRevenge = onRevenge;
            // Every plate starts collapsed; only SetBragText expands it.
            plate.ToggleFullMode(false);

            return plate;
        }

        public void SetBragText(string text)
        {
            // Writes the sender name in BragTitleColor, switches back to white for the brag text,
            // then expands the plate.
            BragText.nonLocalizedText = Strings.GetStringFormat("{0}{1} SAYS:{2} {3}", UIUtil.ToNGUIString(BragTitleColor), Name.nonLocalizedText, UIUtil.ToNGUIString(UnityEngine.Color.white), text);
            ToggleFullMode(true);
        }

        public void OnRevengeTapped()
        {
            // Opens the dialog with the packs that PVP requires. _onRevenge receives Message only
            // through the dialog's callback, and LangUtils.InvokeEvent is used to call it.
            GirlDownloadPacksDialog.Create(
                Env.play.GetRequiredDLCPacksForPVP(),
                true, 
                () => LangUtils.InvokeEvent(_onRevenge, Message)
            );
        }

        public override float GetHeight()
        {
            // Doubles the base height only when the plate is expanded and not muted.
            return base.GetHeight() * ((!_fullMode || _muteMode) ? 1 : 2);
        }

        public override void OnMute()
        {
            if (ChatPlayerFilter.Instance.CanMutedPlayer() == true)
            {
                _muteMode = true;

                string playerId = GetPlayerId();
                string playerName = GetPlayerName();
                // Same as the challenge plate, except the mute is reported for the battle log, so
                // only subscribers handling BattleLog react.
                GameMessenger.Get<ChatFilterMessage>().Send(playerId, playerName, ChatPlayerFilter.ViewType.MUTED, ChatFilterMessage.KindOfLog.BattleLog);
            }
        }

        public void ToggleMuteMode(bool mute)
        {
            _muteMode = mute;

            // A muted plate gets 76 and an unmuted one 152. The widget adds 20, giving 96 or 172,
            // and the border is scaled back by its own y scale.
            int height = 76 * (mute ? 1 : 2);
            gameObject.GetComponent<UIWidget>().height = height + 20;
            Border.height = UnityEngine.Mathf.RoundToInt(height / Border.transform.localScale.y);
            InfoPlate.SetLocalY(mute ? 0 : 36);
            BragPlate.SetActive(!mute);
        }

        private void ToggleFullMode(bool full)
        {
            _fullMode = full;
            // The same sizing as ToggleMuteMode, keyed on full. InfoPlate moves up by 36 to leave
            // room for the brag plate.
            int height = 76 * (!full ? 1 : 2);
            gameObject.GetComponent<UIWidget>().height = height + 20;
            Border.height = UnityEngine.Mathf.RoundToInt(height / Border.transform.localScale.y);
            InfoPlate.SetLocalY(!full ? 0 : 36);
            BragPlate.SetActive(full);
        }
    }
}
