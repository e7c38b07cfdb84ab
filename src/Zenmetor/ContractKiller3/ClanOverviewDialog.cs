/*
 * Shows one clan in a modal dialog: its name, description, level, perk bonuses, join restrictions,
 * member count and member list, plus the actions that fit the player's situation (join or apply,
 * accept or decline an invite, leave or disband). The three factories differ only in where the
 * ClanState comes from: passed in, taken from an invite (which also switches on accept/decline and
 * carries a removal callback), or fetched by clan name before Init runs. Init fills the labels and
 * starts an asynchronous member fetch whose success callback only raises a flag, so the member
 * plates are built in Update on a later frame. Each server action shows DialogWait and disables
 * the netflow auto-resolver, then undoes both in the response callback before mapping the returned
 * status to a warning or success dialog. Outcomes that change the player's clan broadcast
 * MessageClanChanged and close the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Services;
using Analytics;
using static Services.ClanService;

namespace Zenmetor.ContractKiller3
{
    using Object = UnityEngine.Object;

    public class ClanOverviewDialog : ModalDialogContent
    {
        private const string   RESOURCE_PATH                           = "GUI/Menu/Prefabs/Clan/ClanOverviewDialog";
        private const string   CLAN_MEMBER_PLATE_PATH                  = "GUI/Menu/Prefabs/Clan/ClanOverviewDialogMemberPlate";

        public LabelLocalization       ClanName;
        public LabelLocalization       ClanLevel;
        public UIWidget                ClanLevelWidget;
        public LabelLocalization       ClanDescription;
        public LabelLocalization       RecruitMode;
        public LabelLocalization       JoinRestrictionLevel;
        public LabelLocalization       JoinRestrictionVP;
        public LabelLocalization       JoinButtonLabel;
     
        public UIWidget AcceptButton;
        public UIWidget DeclineButton;
        public UIWidget JoinButton;
        public UIWidget PerksButton;
        public UIWidget LeaveButton;
        public UIScrollView ScrollView;
        public UIGrid UIGrid;
        public GameObject Loading;
        public LabelLocalization       MembersCount;
        public LabelLocalization       MembersCountMax;
        public List<ClanPerkIndicatorPlate> PerkPlates = new List<ClanPerkIndicatorPlate>();
        public GameObject ClanPerksParentGO;
        public UIAnimationAutoPlay   startUpAnimation;

        /// <summary>
        /// Source of every label and button decision; Init and InitButtons dereference it, so it
        /// must be assigned before Init is called.
        /// </summary>
        private ClanState       _clanState;
        /// <summary>
        /// Non-null only when the dialog was opened from an invite; this puts the dialog in invite
        /// mode, where Accept and Decline are shown and Join is hidden.
        /// </summary>
        private ClanInviteRequest _inviteRequest;
        /// <summary>
        /// Told which invite was handled and whether the player ended up in a clan (true) or the
        /// invite simply went away (false); ClanRequestsDialog closes its whole list on true and
        /// redraws it on false.
        /// </summary>
        private Action<ClanInviteRequest, bool> _onRemoveInviteAction;

        /// <summary>
        /// Set by the member-fetch success callback and cleared by Update, which does the actual
        /// plate building.
        /// </summary>
        private bool _needFillMembersList;

        public override bool IsScaleAnimationEnabled()
        {
            return false;
        }

        public static ClanOverviewDialog Create(ClanState clanState)
        {
            ClanOverviewDialog dialog = (ClanOverviewDialog)ModalDialog.CreateFrom(RESOURCE_PATH);
            dialog._clanState     = clanState;
            dialog._inviteRequest = null;
            dialog.Init();
            return dialog;
        }

        /// <summary>
        /// The invite carries its own clanState, so no fetch is needed and Init can run at once.
        /// </summary>
        public static ClanOverviewDialog Create(ClanInviteRequest invite, Action<ClanInviteRequest, bool> onRemoveInviteAction)
        {
            ClanOverviewDialog dialog = (ClanOverviewDialog)ModalDialog.CreateFrom(RESOURCE_PATH);
            dialog._clanState     = invite.clanState;
            dialog._inviteRequest = invite;
            dialog._onRemoveInviteAction = onRemoveInviteAction;
            dialog.Init();
            return dialog;
        }

        /// <summary>
        /// The dialog is returned before its ClanState exists; Init only runs inside the success
        /// callback, so the content stays empty while the request is in flight.
        /// </summary>
        public static ClanOverviewDialog Create(string clanName)
        {
            ClanOverviewDialog dialog = (ClanOverviewDialog)ModalDialog.CreateFrom(RESOURCE_PATH);
            dialog._inviteRequest = null;

            DialogWait.ShowModal();
            Env.clan.GetClansAttributes(new List<string>{clanName}, clanStates =>
            {
                DialogWait.HideModal();
                // Only the first returned state is used, since exactly one name was requested.
                dialog._clanState = clanStates.ElementAt(0);
                dialog.Init();
            }, () =>
            {
                DialogWait.HideModal();
                ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CLAN_DOES_NOT_EXIST, clanName);
                // On a failed lookup the dialog is destroyed without ever being initialised, after
                // the warning is shown.
                dialog.Destroy();
            });

            return dialog;
        }
        
        public override void Init()
        {
            // Buttons are set up first; InitButtons needs _clanState and the player's own clan
            // status but nothing filled in below.
            InitButtons();

            ClanName.nonLocalizedText = _clanState.name;
            ClanDescription.nonLocalizedText = _clanState.desc;
            // The level is derived from accumulated experience through the rules table, and the
            // same level entry picks the perk values shown in InitClanPerks.
            ClanLevelRef clanLevelRef = Env.clan.rules.FindClanLevelByXp(_clanState.exp);
            ClanLevel.nonLocalizedText = clanLevelRef.level.ToString();
            InitClanPerks(clanLevelRef);
            RecruitMode.nonLocalizedText = UIUtil.GetLocalizedName(_clanState.join_type);
            JoinRestrictionLevel.nonLocalizedText = _clanState.min_level.ToString();
            JoinRestrictionVP.nonLocalizedText = _clanState.min_vp.ToString();

            MembersCount.nonLocalizedText = _clanState.members_count.ToString();
            // Only the maximum from the game constants gets a leading slash, so with a maximum of
            // 30 the pair of labels reads like "12" and "/30".
            MembersCountMax.nonLocalizedText = "/" + Env.play.rules.consts.ClanMembersCountMax;
            // Re-anchors after the level text changes so the surrounding widget fits the new text
            // width.
            ClanLevelWidget.UpdateAnchors();

            // Starts the asynchronous member fetch; the list itself is drawn later from Update.
            LoadMembers();

            base.Init();

            if (startUpAnimation != null)
            {
                startUpAnimation.Play();
            }
        }

        /// <summary>
        /// Builds the member list on the main update loop rather than inside the network callback,
        /// and at most once per flag raise.
        /// </summary>
        private void Update()
        {
            if (_needFillMembersList)
            {
                _needFillMembersList = false;
                FillMembersList();
            }
        }

        /// <summary>
        /// Checks run in order: leave cooldown, then local join restrictions, then the server
        /// request; only the last is asynchronous, and the server can still refuse for the same
        /// reasons.
        /// </summary>
        public void OnJoinTapped()
        {
            if (!Env.clan.rules.IHavePermitByClanLeavingTime(Env.serverTime.UtcNow))
            {
                ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_JOIN_BY_CLAN_LEAVE_TIME, GetRestLeaveClanTime());
            }
            else if (Env.clan.rules.IHaveNotRestrictionForJoinToClan(_clanState))
            {
                Env.netflow.DisableAutoResolver();
                DialogWait.ShowModal();
                Env.clan.JoinClan(_clanState.name, (response) =>
                {
                    DialogWait.HideModal();
                    Env.netflow.EnableAutoResolver();
                    switch (response.status)
                    {
                        // For a vanished clan, Destroy is handed to the warning flow so this
                        // dialog does not stay open on a clan that no longer exists.
                        case (Cmd_joinClan.Status.GROUP_DOES_NOT_EXIST):
                            ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CLAN_DOES_NOT_EXIST, _clanState.name, this.Destroy);
                            break;
                        case (Cmd_joinClan.Status.CANNOT_ADD_MEMBER):
                            ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_JOIN_CLAN_IS_FILLED, _clanState.name);
                            break;
                        case (Cmd_joinClan.Status.GROUP_JOIN_REQUEST_ALREADY_EXISTS):
                            ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_ALREADY_SEND_REQUEST_TO_THIS_CLAN, _clanState.name);
                            break;
                        case (Cmd_joinClan.Status.VERIFY_EXCEPTION):
                            ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_JOIN_BY_RESTRICTION, _clanState.name);
                            break;
                        // The server says the player is already in a clan, so the saved clan event
                        // rank is reset to 0, other screens are told the clan changed, and this
                        // dialog closes.
                        case (Cmd_joinClan.Status.HAVE_CLAN_ALREADY):
                            Calculator.SaveClanEventRank(0);
                            ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_ALREADY_HAVE_CLAN);
                            GameMessenger.Get<MessageClanChanged>().Send();
                            Destroy();
                            break;
                        case (Cmd_joinClan.Status.NO_ERROR):
                            // A returned state means the player joined immediately; a null state
                            // means the server only recorded an application, as for
                            // application-only clans.
                            if (response.state != null)
                            {
                                ClanUIWarningsFlow.ShowSuccessDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_SUCCESSFULLY_JOIN_TO_CLAN);
                                Env.gameAnalytics.clanAnalytics.JoinedClan();
                                GameMessenger.Get<MessageClanChanged>().Send();
                                Destroy();
                            }
                            else
                            {
                                // The application-sent message gets Destroy as its callback, so
                                // the dialog closes through the message rather than right away.
                                ClanUIWarningsFlow.ShowSuccessDialog(ClanUIWarningsFlow.WARNING_TYPES.REQUEST_TO_JOIN_WAS_SUCCESSFULLY_SENDED, _clanState.name, Destroy);
                                Env.gameAnalytics.clanAnalytics.ApplicationToClanSent();
                            }
                            break;
                        case (Cmd_joinClan.Status.CLANWAR_NOT_ENDED):
                            ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CLANWAR_NOT_ENDED);
                            break;
                        case (Cmd_joinClan.Status.LEAVE_TIME_NOT_EXPIRED):
                            ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_JOIN_BY_CLAN_LEAVE_TIME, GetRestLeaveClanTime());
                            break;
                        // Any status not listed above is reported as a plain rejection naming the
                        // clan.
                        default:
                            ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.REJECTED_ON_JOIN_TO_CLAN, _clanState.name);
                            break;
                    }
                });
            }
            else
            {
                ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_JOIN_BY_RESTRICTION);
            }
        }

        public void OnPerksTapped()
        {

        }

        /// <summary>
        /// Accepting goes through the same cooldown and restriction checks as joining, then
        /// requires invite mode; outside invite mode the method does nothing once the first two
        /// checks pass.
        /// </summary>
        public void OnAcceptTapped()
        {
            if (Env.clan.rules.IHavePermitByClanLeavingTime(Env.serverTime.UtcNow))
            {
                if (Env.clan.rules.IHaveNotRestrictionForJoinToClan(_clanState))
                {
                    if (_inviteRequest != null)
                    {
                        // The war check is made against the inviting clan's state, before any
                        // server call.
                        if (!ClanWarRules.IsWarFinished(_clanState, Env.serverTime.UtcNow))
                        {
                            ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CLANWAR_NOT_ENDED);
                        }
                        else if (_clanState.members_count < Env.play.rules.consts.ClanMembersCountMax)
                        {
                            Env.netflow.DisableAutoResolver();
                            DialogWait.ShowModal();
                            Env.clan.AcceptInviteRequest(_inviteRequest, (status) =>
                            {
                                DialogWait.HideModal();
                                Env.netflow.EnableAutoResolver();
                                switch (status)
                                {
                                    // The invite is reported as removed with false, so the invites
                                    // list drops it and stays open.
                                    case Cmd_acceptClanInviteRequest.Status.ClanNoMoreExist:
                                        ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_ACCEPT_INVITE_CLAN_NO_MORE_EXIST);
                                        _onRemoveInviteAction.InvokeEvent(_inviteRequest, false);
                                        Destroy();
                                        break;
                                    case Cmd_acceptClanInviteRequest.Status.ClanIsFull:
                                        ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_ACCEPT_INVITE_CLAN_IS_FULL);
                                        break;
                                    case Cmd_acceptClanInviteRequest.Status.RejectedByStats:
                                        ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_JOIN_BY_RESTRICTION);
                                        break;
                                    // Treated like a success for the caller: rank reset,
                                    // clan-changed broadcast, and true passed so the invites list
                                    // closes.
                                    case Cmd_acceptClanInviteRequest.Status.AlreadyHaveAClan:
                                        Calculator.SaveClanEventRank(0);
                                        ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_ALREADY_HAVE_CLAN);
                                        GameMessenger.Get<MessageClanChanged>().Send();
                                        _onRemoveInviteAction.InvokeEvent(_inviteRequest, true);
                                        Destroy();
                                        break;
                                    case Cmd_acceptClanInviteRequest.Status.Success:
                                        Calculator.SaveClanEventRank(0);
                                        ClanUIWarningsFlow.ShowSuccessDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_SUCCESSFULLY_JOIN_TO_CLAN);
                                        Env.gameAnalytics.clanAnalytics.JoinedClan();
                                        GameMessenger.Get<MessageClanChanged>().Send();
                                        _onRemoveInviteAction.InvokeEvent(_inviteRequest, true);
                                        Destroy();
                                        break;
                                    case Cmd_acceptClanInviteRequest.Status.ClanWarNotEnded:
                                        ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CLANWAR_NOT_ENDED);
                                        break;
                                    case Cmd_acceptClanInviteRequest.Status.LeaveTimeNotExpired:
                                        ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_JOIN_BY_CLAN_LEAVE_TIME, GetRestLeaveClanTime());
                                        break;
                                }
                            });
                        }
                        else
                        {
                            ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_ACCEPT_INVITE_CLAN_IS_FULL);
                        }
                    }
                }
                else
                {
                    ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_JOIN_BY_RESTRICTION);
                }
            }
            else
            {
                ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_JOIN_BY_CLAN_LEAVE_TIME, GetRestLeaveClanTime());
            }
        }

        /// <summary>
        /// Does nothing unless the dialog is in invite mode.
        /// </summary>
        public void OnDeclineTapped()
        {
            if (_inviteRequest != null)
            {
                Env.netflow.DisableAutoResolver();
                DialogWait.ShowModal();
                Env.clan.DeleteInviteRequest(_inviteRequest, () =>
                {
                    DialogWait.HideModal();
                    Env.gameAnalytics.clanAnalytics.InviteDeclined();
                    _onRemoveInviteAction.InvokeEvent(_inviteRequest, false);
                    Env.netflow.EnableAutoResolver();
                    Destroy();
                }, ()=>
                {
                    DialogWait.HideModal();
                    ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_DECLINE_CLAN_INVITE);
                    Env.netflow.EnableAutoResolver();
                });
            }
        }

        /// <summary>
        /// A leader disbands straight away, with Destroy as the completion callback and no
        /// confirmation; anyone else goes through the confirmation in LeaveClan.
        /// </summary>
        public void OnLeaveOrDisbandTapped()
        {
            if (Env.clan.rules.IsClanLeader())
            {
                Env.clan.DisbandClan(Destroy);
            }
            else
            {
                LeaveClan();
            }
        }

        /// <summary>
        /// DialogWait is shown before the confirmation dialog, and every branch of both the confirm
        /// and cancel paths hides it again.
        /// </summary>
        public void LeaveClan()
        {
            Action callback = () =>
            {
                // Membership is checked again after confirmation, since it may have changed while
                // the prompt was open.
                if (!Env.clan.rules.IsInClan())
                {
                    DialogWait.HideModal();
                    return;
                }

                // Unlike the accept flow, this uses the player's own clan war state, not the
                // viewed clan's.
                if (!Env.clan.warRules.IsWarFinished(Env.serverTime.UtcNow))
                {
                    ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CLANWAR_NOT_ENDED);
                    DialogWait.HideModal();
                    return;
                }
                else
                {
                    Env.netflow.DisableAutoResolver();
                    Env.clan.LeaveClan((status) =>
                    {
                        DialogWait.HideModal();
                        Env.netflow.EnableAutoResolver();
                        switch (status)
                        {
                            case RemoveFromClanCmdResponse.Status.Success:
                                Env.gameAnalytics.clanAnalytics.LeavedClan();
                                GameMessenger.Get<MessageClanChanged>().Send();
                                // The saved clan event rank is reset to 0 after leaving, as on
                                // every other path that changes the player's clan.
                                Calculator.SaveClanEventRank(0);
                                Destroy();
                                break;
                            case RemoveFromClanCmdResponse.Status.CannotRemoveLeader:
                                ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_CANT_DISBAND_CLAN_WITH_MEMBERS);
                                break;
                            case RemoveFromClanCmdResponse.Status.ClanWarNotEnded:
                                ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CLANWAR_NOT_ENDED);
                                break;
                        }
                    });
                }
            };

            DialogWait.ShowModal();
            ClanUIWarningsFlow.ShowNotificationDialog(ClanUIWarningsFlow.NOTIFICATION_TYPES.YOU_REALY_WANT_LEAVE_CLAN, String.Empty, Strings.GetString("LID_TITLE_YOU_LEAVE_CLAN"), callback, () => DialogWait.HideModal());
        }

        public void OnAttackTapped()
        {

        }

        /// <summary>
        /// Formats the remaining leave cooldown as hours and minutes, with hours taken from
        /// TotalHours so days are folded in: 1 day 2 hours 5 minutes gives "26:05".
        /// </summary>
        private string GetRestLeaveClanTime()
        {
            TimeSpan rest = Env.clan.rules.GetRestLockTimeByClanLeavinig(Env.serverTime.UtcNow);
            return Strings.GetStringFormat("{0:00}:{1:00}", (int)rest.TotalHours, rest.Minutes);
        }

        /// <summary>
        /// Visibility rules: Join only for a player without a clan, outside invite mode, and for
        /// clans not set to InviteOnly; Accept and Decline only in invite mode; Leave only when the
        /// shown clan's name equals the player's own clan name.
        /// </summary>
        private void InitButtons()
        {
            bool requestState = _inviteRequest != null;

            JoinButton.gameObject.SetActive(!Env.clan.rules.IsInClan() && !requestState && _clanState.join_type != ClanState.JoinType.InviteOnly);
            string joinButtonLabel = Strings.GetString("LID_JOIN_CLAN");
            // Application-only clans get a "send request" label because joining them only files an
            // application.
            if (_clanState.join_type == ClanState.JoinType.ApplicationOnly)
            {
                joinButtonLabel = Strings.GetString("LID_SEND_JOIN_REQUEST");
            }
            JoinButtonLabel.nonLocalizedText = joinButtonLabel;

            AcceptButton.gameObject.SetActive(requestState);
            DeclineButton.gameObject.SetActive(requestState);

            bool isMyClan = _clanState != null && _clanState.name != null && Env.clan.rules.IsInClan() && _clanState.name.Equals(Env.clan.rules.GetClanName());

            LeaveButton.gameObject.SetActive(isMyClan);
            if (isMyClan)
            {
                LabelLocalization lable = LeaveButton.GetComponentInChildren<LabelLocalization>();
                // The same button disbands for the leader and leaves for everyone else, matching
                // OnLeaveOrDisbandTapped.
                string informUserAboutDisband = !Env.clan.rules.IsClanLeader() ? Strings.GetString("LID_LEAVE") : Strings.GetString("LID_DISBAND");
                lable.nonLocalizedText = informUserAboutDisband;
            }
        }

        /// <summary>
        /// Shows one plate per perk effect, limited by how many plates the prefab provides; the
        /// effect list comes from the rules, while the values shown depend on the viewed clan's
        /// level.
        /// </summary>
        private void InitClanPerks(ClanLevelRef currentLevelRef)
        {
            List<string> perkEffectIds = Env.clan.rules.GetGameplayEffectsFromPerks();
            ClanPerksParentGO.SetActive(perkEffectIds.Count > 0);
            for (var i = 0; i < Math.Min(perkEffectIds.Count, PerkPlates.Count); ++i)
            {
                GameplayEffectRef gameplayEffectRef = Env.play.reference.Get<GameplayEffectRef>(perkEffectIds[i]);
                var perkPlate = PerkPlates[i];
                perkPlate.gameObject.SetActive(true);
                perkPlate.SetupIcon(gameplayEffectRef.prefab);
                // Levels are 1-based and valuesByLevel is 0-based, so level 3 reads index 2; a
                // stored 0.125 becomes 12.5.
                float percent = gameplayEffectRef.valuesByLevel[currentLevelRef.level - 1] * 100.0f;
                // Positive values show as a trimmed percentage ("+12.5%", "+5%"); zero or negative
                // show "-" and the plate is drawn locked.
                perkPlate.SetupBonus(percent>0 ? string.Format("+{0:0.##}%", percent) : "-", gameplayEffectRef.lid_hint);
                perkPlate.SetLockPlate(percent <= 0);
            }
        }

        /// <summary>
        /// Also passed to PlayerProfileDialog as its callback, so the list is fetched again after a
        /// member's profile is acted on.
        /// </summary>
        private void LoadMembers()
        {
            Loading.SetActive(true);
            Env.clan.GetClanMembers(_clanState, () => { _needFillMembersList = true; },
                (GetClanMembersFails status) =>
                {
                    // A failed fetch is treated as the clan no longer existing: the dialog closes
                    // and other screens are told the clan changed.
                    Destroy();
                    ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CLAN_DOES_NOT_EXIST);
                    GameMessenger.Get<MessageClanChanged>().Send();
                });
        }

        private void FillMembersList()
        {
            // With a null or empty member list, nothing is rebuilt: the loading indicator stays on
            // and any earlier plates remain.
            if ((_clanState.members != null) && (_clanState.members.Count > 0))
            {
                Loading.SetActive(false);

                // Old plates are removed before new ones are created, so a refetch replaces the
                // list instead of appending to it.
                UIGrid.transform.DestroyChildren();
                ScrollView.ResetPosition();
                int positionNumber = 0;
                foreach (ClanMemberState currentMemberState in _clanState.members)
                {
                    GameObject plate = Utils.LoadAndInstantiate(CLAN_MEMBER_PLATE_PATH);
                    Utils.PlaceUnderAndApplyLayer(plate, UIGrid.transform);
                    ClanMemberPlate memberPlate = plate.GetComponent<ClanMemberPlate>();
                    memberPlate.Init(currentMemberState, ScrollView,
                        () =>
                        {
                            PlayerProfileDialog.Create(currentMemberState, _clanState, LoadMembers);
                        }, positionNumber);
                    positionNumber++;
                }

                // Reposition lays out the new plates first; the scroll view is then reset and its
                // scrollbars updated to the new content size.
                UIGrid.Reposition();
                ScrollView.ResetPosition();
                ScrollView.UpdateScrollbars();
            }

            // The count label comes from members_count, not the length of the fetched list.
            MembersCount.nonLocalizedText = _clanState.members_count.ToString();
        }
    }
}
