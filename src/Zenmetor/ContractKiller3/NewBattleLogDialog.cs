/*
 * Shows the player's unread defense mails as log plates in a scroll view, with tabs when both
 * battle and challenge defenses are present. Init copies the mails, chooses between the tabs and a
 * single title, and builds one page through InitLogPage; the tab handlers rebuild the page the
 * same way. InitLogPage clears the grid, filters mails by subject, creates plates newest first up
 * to a referenced cap, and hands the plates and brag mails to the BattleLogPage or
 * ChallengeLogPage helpers. Those helpers attach the brags, hide muted players and lay the plates
 * out. OnFilterSet, received through the ChatFilterMessage subscription, reapplies muting and
 * layout; OnDestroy ends the subscription.
 */
using Zenmetor.ContractKiller3.Model;
using zenmetor.Telbeto;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class NewBattleLogDialog : ModalDialogContent, ChatFilterMessage.ISubscriber
    {
        private const string RESOURCE_PATH = "GUI/Menu/Prefabs/NewBattleLogDialog";

        public UIScrollView UIScrollView;
        public UIGrid UIGrid;
        public LabelLocalization Title;
        public GameObject Tabs;

        /// <summary>
        /// Copy of the mails given to Init; every InitLogPage call filters from this list, so
        /// switching tabs never re-reads the caller's enumerable.
        /// </summary>
        private List<MailMessage> _newMails;
        /// <summary>
        /// Plates of the current page. Both plate lists are replaced on each InitLogPage call, so
        /// only the list for the page last built holds plates.
        /// </summary>
        private List<DefenseLogPlate> _defensePlates;
        private List<ChallengeDefenseLogPlate> _challengeDefensePlates;

        public override bool IsScaleAnimationEnabled()
        {
            return false;
        }

        public static NewBattleLogDialog Create(IEnumerable<MailMessage> newMails)
        {
            NewBattleLogDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as NewBattleLogDialog;
            dialog.Init(newMails);
            return dialog;
        }

        public void Init(IEnumerable<MailMessage> newMails)
        {
            base.Init();
            // Undone in OnDestroy through UnsubscribeFromAll.
            GameMessenger.Get<ChatFilterMessage>().Subscribe(this);
            _newMails = new List<MailMessage>(newMails);
            // Only the non-brag subjects decide the layout. For example, mails holding just
            // Challenge_Defender and ChallengeDefenseBrag give false here and true below: the tabs
            // are hidden, the challenge title is shown and the challenge page is built.
            var isDefenceDefault = newMails.Any(m => m.subject == "Defense" || m.subject == "ClanWars_Defender");
            var isChallengeDefence = newMails.Any(m => m.subject == "Challenge_Defender");
            // Tabs appear only when both kinds are present; otherwise the title takes their place.
            Tabs.gameObject.SetActive(isDefenceDefault && isChallengeDefence);
            Title.gameObject.SetActive(!(isDefenceDefault && isChallengeDefence));
            Title.nonLocalizedText = isDefenceDefault ? Zenmetor.Localization.Strings.GetString("LID_NEW_BATTLE_LOG_TITLE") : Zenmetor.Localization.Strings.GetString("LID_NEW_CHALLENGE_LOG_TITLE");
            // When both kinds are present, the battle page opens first.
            InitLogPage(isDefenceDefault ? LogPageType.BattleLog : LogPageType.ChallengeLog);
        }

        public void OnSelectBattleLog()
        {
            InitLogPage(LogPageType.BattleLog);
        }

        public void OnSelectChallengeLog()
        {
            InitLogPage(LogPageType.ChallengeLog);
        }

        public enum LogPageType
        {
            BattleLog,
            ChallengeLog
        }

        /// <summary>
        /// Stores the player's new view type, then re-filters and re-lays out the plate list named
        /// by the message kind. If that kind is not the page currently built, its list is empty and
        /// only the scroll view is adjusted.
        /// </summary>
        public void OnFilterSet(string playerId, string playerName, ChatPlayerFilter.ViewType type, ChatFilterMessage.KindOfLog log)
        {
            ChatPlayerFilter.Instance.SetViewType(playerId, playerName, type);
            switch (log)
            {
                case ChatFilterMessage.KindOfLog.BattleLog:
                    BattleLogPage.FilterMutedMessage(_defensePlates);
                    BattleLogPage.RepositionLogPlates(_defensePlates.Cast<BaseLogPlate>());
                    BattleRepositionScrollView();
                    break;
                case ChatFilterMessage.KindOfLog.ChallengeLog:
                    ChallengeLogPage.FilterMutedMessage(_challengeDefensePlates);
                    ChallengeLogPage.RepositionLogPlates(_challengeDefensePlates.Cast<BaseLogPlate>());
                    ChallengeRepositionScrollView();
                    break;
            }
        }

        /// <summary>
        /// Polls a global flag each frame; clearing it after Destroy means a single raise closes
        /// the dialog once.
        /// </summary>
        private void Update()
        {
            if (Env.isBattleLog)
            {
                Destroy();
                Env.isBattleLog = false;
            }
        }

        private void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        /// <summary>
        /// Scrolls so the end of the plates stays in view after muting changes the total height.
        /// gridMoveWay shifts the plate height by the grid offset, and topY compares the clip
        /// region's lower edge with it. Example: height -400, grid y 300, clip centre y 0 and clip
        /// height 300 give gridMoveWay -100 and topY -150 + 100 = -50. Since 400 &gt; 150, the view
        /// moves by (0, -50). With height -100, 100 &lt;= 150, so the view is reset instead.
        /// </summary>
        private void RepositionScrollView(float height)
        {
            float gridMoveWay = height + UIGrid.transform.localPosition.y;
            var frame = UIScrollView.GetComponent<UIPanel>().finalClipRegion;
            float topY = (frame.y - frame.w / 2f) - gridMoveWay;
            if (topY < 0f && -height > frame.w / 2f)
            {
                UIScrollView.MoveRelative(new Vector3(0f, topY));
            }
            else if (-height <= frame.w / 2f)
            {
                UIScrollView.ResetPosition();
            }
            UIScrollView.UpdateScrollbars();
        }

        private void BattleRepositionScrollView()
        {
            // The page helper takes a BaseLogPlate list, so the typed plates are copied into one.
            var plates = new List<BaseLogPlate>(_defensePlates.Cast<BaseLogPlate>());
            float height = BattleLogPage.GetPlatesHeight(plates);
            RepositionScrollView(height);
        }

        private void ChallengeRepositionScrollView()
        {
            var plates = new List<BaseLogPlate>(_challengeDefensePlates.Cast<BaseLogPlate>());
            float height = ChallengeLogPage.GetPlatesHeight(plates);
            RepositionScrollView(height);
        }

        /// <summary>
        /// Rebuilds the grid for one page. Plates are created in the loop, and all brag, mute and
        /// layout work follows in the second switch.
        /// </summary>
        private void InitLogPage(LogPageType pageType)
        {
            // Removes the previous page's plates before the lists are replaced below.
            UIGrid.transform.DestroyChildren();
            int logCount = 10;
            List<MailMessage> list;
            switch (pageType)
            {
                case LogPageType.BattleLog:
                    // The battle cap is read without a fallback; the challenge cap falls back to
                    // 30. The initial 10 is overwritten in both cases.
                    logCount = RefUtils.GetInt(Env.play.reference, "max_battlelog_messages_count");
                    list = _newMails.FindAll(m => m.subject == "Defense" || m.subject == "DefenseBrag" || m.subject == "ClanWars_Defender" || m.subject == "ClanWarsDefenseBrag");
                    break;
                case LogPageType.ChallengeLog:
                    logCount = RefUtils.GetIntOrDefault(Env.play.reference, "max_challengelog_messages_count", 30);
                    list = _newMails.FindAll(m => m.subject == "Challenge_Defender" || m.subject == "ChallengeDefenseBrag");
                    break;
                default:
                    return;
            }
            var brag = new List<MailMessage>();
            _defensePlates = new List<DefenseLogPlate>();
            _challengeDefensePlates = new List<ChallengeDefenseLogPlate>();
            // Newest first, so the cap keeps the most recent unread mails. Read mails are skipped
            // without using up the cap, and only plates decrement it. Once it reaches zero the
            // loop stops, so brag mails older than that point are not collected. Example: with a
            // cap of 2 and three unread Defense mails, only the two newest get plates.
            foreach (var mail in list.OrderByDescending(m => m.createDate))
            {
                if (logCount <= 0)
                    break;
                if (mail.isRead)
                    continue;
                switch (mail.subject)
                {
                    case "Defense":
                    case "ClanWars_Defender":
                        var plate = DefenseLogPlate.Create(UIGrid.transform, mail, null, null, UIScrollView);
                        // Plates are shown at 75% of their prefab size.
                        plate.transform.localScale = Vector3.one * 0.75f;
                        logCount--;
                        _defensePlates.Add(plate);
                        break;
                    case "DefenseBrag":
                    case "ClanWarsDefenseBrag":
                        brag.Add(mail);
                        break;
                    case "Challenge_Defender":
                        var challengePlate = ChallengeDefenseLogPlate.Create(UIGrid.transform, mail, null, UIScrollView);
                        challengePlate.transform.localScale = Vector3.one * 0.75f;
                        logCount--;
                        _challengeDefensePlates.Add(challengePlate);
                        break;
                    case "ChallengeDefenseBrag":
                        brag.Add(mail);
                        break;
                }
            }
            // Order matters: brags are attached to existing plates first, muted plates are
            // filtered next, and the layout is computed last from what remains.
            switch (pageType)
            {
                case LogPageType.BattleLog:
                    BattleLogPage.AddBragMessages(_defensePlates, brag);
                    BattleLogPage.FilterMutedMessage(_defensePlates);
                    BattleLogPage.RepositionLogPlates(_defensePlates.Cast<BaseLogPlate>());
                    break;
                case LogPageType.ChallengeLog:
                    ChallengeLogPage.AddBragMessages(_challengeDefensePlates, brag);
                    ChallengeLogPage.FilterMutedMessage(_challengeDefensePlates);
                    ChallengeLogPage.RepositionLogPlates(_challengeDefensePlates.Cast<BaseLogPlate>());
                    break;
                default:
                    return;
            }
            // The layout comes from RepositionLogPlates above; the grid component is then switched
            // off and the scroll view returns to its start.
            UIGrid.enabled = false;
            UIScrollView.ResetPosition();
        }

    }
}
