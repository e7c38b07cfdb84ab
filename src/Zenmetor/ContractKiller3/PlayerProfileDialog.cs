using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Services;
using zenmetor.Telbeto;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class PlayerProfileDialog : ModalDialogContent, MessageClanChanged.ISubscriber, Message.ISubscriber
    {
        /// <summary>
        /// Prefab loaded by every factory; its root must carry this component, because the result
        /// of CreateFrom is cast with as and then used without a null check.
        /// </summary>
        private const string RESOURCE_PATH = "GUI/Menu/Prefabs/PlayerProfileDialog";
        
        /// <summary>
        /// Action buttons shown or hidden by UpdateButtonsVisibillity; each is null-checked there,
        /// so a prefab may leave any of them unassigned.
        /// </summary>
        public GameObject PromoteButton;
        public GameObject DemoteButton;
        public GameObject KickButton;
        public GameObject InviteButton;
        public GameObject AcceptButton;
        public GameObject DeclineButton;
        public GameObject ChallengeButton;
        public GameObject PlayerStatsPanel;
        public LabelLocalization PlayerName;
        public LabelLocalization PlayerLevelValue;
        public LabelLocalization PlayerVPValue;
        public GameObject ClanStatsPanel;
        public LabelLocalization ClanName;
        public WeaponsPanel WeaponsPanel;
        public GameObject NoDrone;
        public GameObject HaveDrone;
        public GameObject DroneInfoNotAvailable;
        public LabelLocalization DronePowerLabel;
        public GameObject BaseInfoNotAvailable;
        public GameObject BaseInfo;
        public Transform BaseIconOffset;
        public LabelLocalization BaseNameLabel;
        public ItemStarsPlate BaseStarsPlate;
        public LabelLocalization BasePowerLabel;
        public GameObject UserGameStatsGO;
        public GameObject WaitingUserGameStatsGO;
        public GameObject RetryGetPlayerAttributesGroup;
        public GameObject InfoNotAvailableGO;
        public GameObject InfoPlayerBanned;
        /// <summary>
        /// These three challenge widgets are touched only when ChallengeButton is assigned, and
        /// then they are used without null checks, so they must be set whenever it is.
        /// </summary>
        public GameObject ChallengeCountsObject;
        public LabelLocalization ChallengesCountLeft;
        public LabelLocalization ChallengesCountMax;
        public LabelLocalization ChallengesTimer;
        public StoreItemIcon profileIcon;
        public GameObject loadingProfileGO;
        public TrapsShortPageGrid trapsGrid;
        public PerksShortPageGrid perksGrid;
        
        /// <summary>
        /// Empty means no clan; UpdateUserAttributesUI hides the clan panel when the shown text is
        /// empty, and perksGrid is told whether the player has a clan by the same test.
        /// </summary>
        string _clanName = string.Empty;
        /// <summary>
        /// Passed to TryStartChallenge; Init resets it to empty, so a value set before Init is
        /// lost.
        /// </summary>
        string _mailId = string.Empty;
        /// <summary>
        /// Non-null marks a walled-garden bot profile, which hides every action button and fills
        /// stats from the initial game state instead of server data.
        /// </summary>
        PVPWalledGardenBotRef _wgBotRef = null;
        /// <summary>
        /// Static bot profile; only its name is read, and such profiles also set _infoUnavailable.
        /// </summary>
        StaticBotRef _botRef = null;
        /// <summary>
        /// Set only by the join-request factory; its presence enables Accept and Decline and skips
        /// the own-clan member lookup in InitStats.
        /// </summary>
        ClanJoinRequest _clanJoinRequest = null;
        int _clanLevel = 0;
        /// <summary>
        /// Either given by the clan-member factory or found by InitStats when the viewed player
        /// belongs to the viewer's own clan; promote, demote and kick need it.
        /// </summary>
        ClanMemberState _clanMemberState = null;
        PlayerInfo _playerInfo = null;
        int _level = 0;
        long _exp = 0;
        long _vp = 0;
        /// <summary>
        /// Filled from the base descriptor in OnCompleteGetUserFullInfo and forwarded to
        /// TryStartChallenge; it stays 0 until profile data has been applied.
        /// </summary>
        float _baseTier = 0.0f;
        /// <summary>
        /// True only for static bots; it masks level, VP and clan as "***" and forces the weapon,
        /// base and drone panels into their not-available state.
        /// </summary>
        bool _infoUnavailable = false;
        /// <summary>
        /// First set by the stats callback, then recomputed from _profileData in
        /// FinishGettingStats, so the value seen by the final button refresh comes from the
        /// profile.
        /// </summary>
        bool _banned = false;
        /// <summary>
        /// Called with the handled request after a decline succeeds or an accept ends in a status
        /// that is not one of the listed failures.
        /// </summary>
        Action<ClanJoinRequest> _onRemoveRequestAction = null;
        /// <summary>
        /// Server profile delivered by GetPlayerStats; OnChallenge refuses to start while it is
        /// null, which is always so for bot profiles.
        /// </summary>
        IUserProfileData _profileData = null;
        /// <summary>
        /// Non-null only while today's challenges are used up; Update drives the countdown label
        /// through it and UpdateButtonsVisibillity creates or clears it.
        /// </summary>
        DoRarely _timerDoRarely = null;
        /// <summary>
        /// Optional callback run after a successful kick or rank change so the caller can reload
        /// its member list.
        /// </summary>
        private Action _refreshOutMemberList;
        
        /// <summary>
        /// Profile for a member of a clan list; the clan level is derived from the clan XP through
        /// FindClanLevelByXp, and all seeded stats are replaced when the server answers.
        /// </summary>
        public static PlayerProfileDialog Create(ClanMemberState userState, ClanState clanState, Action refresh = null)
        {
            PlayerProfileDialog dlg = ModalDialog.CreateFrom(PlayerProfileDialog.RESOURCE_PATH) as PlayerProfileDialog;
            dlg._clanName = clanState.name;
            dlg._clanLevel = Env.clan.rules.FindClanLevelByXp(clanState.exp, 1).level;
            dlg._clanMemberState = userState;
            dlg._playerInfo = userState.player_info;
            dlg._level = userState.level;
            dlg._vp = userState.vp;
            dlg._infoUnavailable = false;
            dlg.StartGettingStats();
            dlg._refreshOutMemberList = refresh;
            // The answer may arrive after the dialog has been closed, which is why the callback
            // checks the captured dialog before touching it.
            Env.clan.GetPlayerStats(userState.player_info.playerId, ((clanName, clanLevel, level,vp,profile) =>
            {
                // Unity overloads == so that a destroyed component compares equal to null; this
                // check therefore skips updates to a dialog that no longer exists.
                if(dlg != null)
                {
                    dlg._clanName = clanName;
                    dlg._clanLevel =  clanLevel;
                    dlg._level = level;
                    dlg._vp = vp;
                    dlg._banned = profile.GetBan();
                    dlg._profileData = profile;
                    dlg.InitStats();   
                }
            }));
            // Init runs after the request is sent; if the callback fires synchronously, InitStats
            // has already run by this point.
            dlg.Init();
            return dlg;
        }
        
        /// <summary>
        /// Profile for a player who asked to join the viewer's clan; clan name and level start
        /// empty and zero until the server reports the player's real clan.
        /// </summary>
        public static PlayerProfileDialog Create(ClanJoinRequest clanJoinRequest, Action<ClanJoinRequest> onRemoveRequestAction)
        {
            PlayerProfileDialog dlg = ModalDialog.CreateFrom(PlayerProfileDialog.RESOURCE_PATH) as PlayerProfileDialog;
            dlg._onRemoveRequestAction = onRemoveRequestAction;
            dlg._clanJoinRequest = clanJoinRequest;
            dlg._clanName = string.Empty;    
            dlg._clanLevel = 0;    
            dlg._playerInfo = clanJoinRequest.playerInfo;
            dlg._level = clanJoinRequest.level;
            dlg._vp = clanJoinRequest.vp;
            dlg._infoUnavailable = false;
            dlg.StartGettingStats();
            Env.clan.GetPlayerStats(clanJoinRequest.playerInfo.playerId, ((clanName, clanLevel, level, vp,pr) =>
            {
                if(dlg != null)
                {
                    dlg._clanName = clanName;
                    dlg._clanLevel =  clanLevel;
                    dlg._level = level;
                    dlg._vp = vp;
                    dlg._banned = pr.GetBan();
                    dlg._profileData = pr;
                    dlg.InitStats();  
                }
            }));
            dlg.Init();
            return dlg;
        }
        
        /// <summary>
        /// Profile opened from bare player info; with no member state given, InitStats may still
        /// find one if the server reports the viewer's own clan name.
        /// </summary>
        public static PlayerProfileDialog Create(PlayerInfo playerInfo)
        {
            PlayerProfileDialog dlg = ModalDialog.CreateFrom(PlayerProfileDialog.RESOURCE_PATH) as PlayerProfileDialog;
            dlg._playerInfo = playerInfo;
            dlg._infoUnavailable = false;
            dlg.StartGettingStats();
            Env.clan.GetPlayerStats(playerInfo.playerId, ((clanName, clanLevel, level, vp, pr) =>
            {
                if(dlg != null)
                {
                   dlg._clanName = clanName;
                   dlg._clanLevel =  clanLevel;
                    dlg._level = level;
                    dlg._vp = vp;
                    dlg._banned = pr.GetBan();
                    dlg._profileData = pr;
                    dlg.InitStats();   
                }
            }));
            dlg.Init();
            return dlg;
        }
        
        /// <summary>
        /// Walled-garden bot profile; no server request is made, so InitStats and the stats panels
        /// run synchronously from bot data, before Init.
        /// </summary>
        public static PlayerProfileDialog CreateWalledGardenBotProfile(PVPWalledGardenBotRef botRef)
        {
            PlayerProfileDialog dlg = ModalDialog.CreateFrom(PlayerProfileDialog.RESOURCE_PATH) as PlayerProfileDialog;
            dlg._clanName = string.Empty;
            dlg._vp = botRef.VP;
            dlg._wgBotRef = botRef;
            dlg._infoUnavailable = false;
            dlg.StartGettingStats();
            dlg.InitStats();
            dlg.Init();
            return dlg;
        }
        
        /// <summary>
        /// Static bot profile; _infoUnavailable is set before InitStats so every stat is masked and
        /// the not-available panels are shown.
        /// </summary>
        public static PlayerProfileDialog CreateStaticBotProfile(StaticBotRef botRef)
        {
            PlayerProfileDialog dlg = ModalDialog.CreateFrom(PlayerProfileDialog.RESOURCE_PATH) as PlayerProfileDialog;
            dlg._clanName = string.Empty;
            dlg._vp = 0;
            dlg._botRef = botRef;
            dlg._infoUnavailable = true;
            dlg.StartGettingStats();
            dlg.InitStats();
            dlg.Init();
            return dlg;
        }
        
        /// <summary>
        /// Reads the need_receive_actual_player_clan_state flag from the play reference, defaulting
        /// to false when the key is absent.
        /// </summary>
        static bool NeedGetActualClanStats()
        {
            return RefUtils.GetBoolOrDefault(Env.play.reference, "need_receive_actual_player_clan_state", false);
        }
        
        #region Update 
        
        /// <summary>
        /// Active only while _timerDoRarely exists, throttled by DoEvery(1f). The current time is
        /// shifted by challengeRefreshHoursOffset hours and compared with one day after
        /// ChallengesDay: if ChallengesDay is midnight of day D, the offset is 2 and it is 20:30 on
        /// D, the shifted time is 22:30 on D and the label shows 1:30 until midnight of D+1.
        /// </summary>
        void Update ()
        {
            if (null != this._timerDoRarely && this._timerDoRarely.DoEvery(1f))
            {
                DateTime toDay = Env.serverTime.UtcNow + new TimeSpan(Env.play.rules.consts.challengeRefreshHoursOffset, 0, 0);
                DateTime endDay = Env.play.rules.gameState.PlayerData.ChallengesDay.AddDays(1);
                if (toDay <= endDay && 0 != Env.play.rules.gameState.PlayerData.ChallengesTodayCount)
                {
                    TimeSpan restSpan = endDay - toDay;
                    ChallengesTimer.nonLocalizedText = UIUtil.ToStringStyle1(restSpan);
                }
                else
                {
                    // Once the day has passed or the count is zero, the rules roll the challenges
                    // day and the button refresh hides the timer and clears _timerDoRarely if
                    // challenges are available again.
                    Env.play.rules.UpdateChallengesDay(Env.serverTime.UtcNow, Env.serverTime.UtcNow);
                    this.UpdateButtonsVisibillity();
                }
            }
        }
        
        #endregion

        /// <summary>
        /// The dialog appears without the scale animation used by other modal dialogs.
        /// </summary>
        public override bool IsScaleAnimationEnabled()
        {
            return false;
        }
        
        public override void Init()
        {
            // Base initialisation runs first; then _mailId is cleared, so a revenge mail id must
            // be set afterwards.
            base.Init();
            this._mailId = string.Empty;
            GameMessenger.Get<MessageClanChanged>().Subscribe(this);
        }
        
        public override void DestroyContent()
        {
            // Unsubscribing before base teardown stops clan-change messages from reaching a
            // destroyed dialog.
            GameMessenger.UnsubscribeFromAll(this);
            base.DestroyContent();
        }

        public void SetupRevengeMailId(string mailId)
        {
            this._mailId = mailId;
        }
        
        /// <summary>
        /// Buttons are refreshed only while the viewer is still in a clan; after leaving, they keep
        /// their last state.
        /// </summary>
        public void OnClanChanged()
        {
            if(Env.clan.rules.IsInClan())
            {
                this.UpdateButtonsVisibillity();
            }
        }

        /// <summary>
        /// Member becomes Officer and Officer becomes ClanLeader; any other rank leaves newRank at
        /// Member. The newRank &gt; rank test compares enum values, so it depends on the enum
        /// order. If permission is gone, the buttons are refreshed instead so the stale Promote
        /// button disappears.
        /// </summary>
        public void OnPromote()
        {
            if (null != this._clanMemberState && Env.clan.rules.ICanPromoteUser(this._clanMemberState))
            {
                ClanMemberState.Rank newRank = ClanMemberState.Rank.Member;
                switch (this._clanMemberState.rank)
                {
                    case ClanMemberState.Rank.Member:
                        newRank = ClanMemberState.Rank.Officer;
                        break;
                    case ClanMemberState.Rank.Officer:
                        newRank = ClanMemberState.Rank.ClanLeader;
                        break;
                }
                if (newRank > this._clanMemberState.rank)
                {
                    var notificationType = ClanUIWarningsFlow.NOTIFICATION_TYPES.YOU_REALY_WANT_PROMOTE_MEMBER_WITH_NICK;
                    // The confirmation text depends on the current rank, picking the member or
                    // officer promotion wording.
                    switch (this._clanMemberState.rank)
                    {
                        case ClanMemberState.Rank.Member:
                            notificationType = ClanUIWarningsFlow.NOTIFICATION_TYPES.YOU_REALY_WANT_PROMOTE_MEMBER_WITH_NICK;
                            break;
                        case ClanMemberState.Rank.Officer:
                            notificationType = ClanUIWarningsFlow.NOTIFICATION_TYPES.YOU_REALY_WANT_PROMOTE_OFFICER_WITH_NICK;
                            break;
                    }
                    // SetNewRank runs only if the viewer confirms; cancelling leaves rank and
                    // dialog unchanged.
                    ClanUIWarningsFlow.ShowNotificationDialog(notificationType, this._playerInfo.nickName, (() =>
                    {
                        this.SetNewRank(newRank, true);
                    }));
                }
            }
            else
            {
                this.UpdateButtonsVisibillity();
            }
        }
        
        /// <summary>
        /// Demotion always targets Member, after a confirmation that uses the officer wording.
        /// </summary>
        public void OnDemote()
        {
            if (null != this._clanMemberState && Env.clan.rules.ICanDemoteUser(this._clanMemberState))
            {
                ClanUIWarningsFlow.ShowNotificationDialog(ClanUIWarningsFlow.NOTIFICATION_TYPES.YOU_REALY_WANT_DEMOTE_OFFICER_WITH_NICK, this._playerInfo.nickName, (() =>
                {
                    this.SetNewRank(ClanMemberState.Rank.Member, false);
                }));
            }
            else
            {
                this.UpdateButtonsVisibillity();
            }
        }
        
        /// <summary>
        /// The wait overlay is shown before the confirmation, so both the yes and the no path must
        /// hide it. On yes, a clan war still running is caught locally before any server call;
        /// otherwise the kick is sent, each failure status maps to a warning and leaves the dialog
        /// open, and success notifies listeners, refreshes the caller's list and closes the dialog.
        /// </summary>
        public void OnKick()
        {
            if (null != this._clanMemberState && Env.clan.rules.ICanKickUser(this._clanMemberState))
            {
                Action onYesAction = (() =>
                {
                    // проверяем закончилась ли кланвара
                    if (!Env.clan.warRules.IsWarFinished(Env.serverTime.UtcNow))
                    {
                        ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CLANWAR_NOT_ENDED);
                        DialogWait.HideModal();
                        return;
                    }
                    // The auto resolver stays disabled for the whole kick request and is
                    // re-enabled first thing in its response.
                    Env.netflow.DisableAutoResolver();
                    Env.clan.KickFromClan(this._playerInfo.playerId, (status =>
                    {
                        DialogWait.HideModal();
                        Env.netflow.EnableAutoResolver();
                        switch (status)
                        {
                            case RemoveFromClanCmdResponse.Status.InvalidAccessLevel:
                                ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_KICK_INVALID_ACCESS_LEVEL);
                                break;
                            case RemoveFromClanCmdResponse.Status.CannotRemoveLeader:
                                ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.LEADER_CANT_BE_KICKED);
                                break;
                            case RemoveFromClanCmdResponse.Status.NoClan:
                                ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_HAVE_NO_CLAN_ALREADY);
                                break;
                            case RemoveFromClanCmdResponse.Status.ClanWarNotEnded:
                                ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CLANWAR_NOT_ENDED);
                                break;
                            case RemoveFromClanCmdResponse.Status.Success:
                                Env.gameAnalytics.clanAnalytics.MemberKickedOut();

                                GameMessenger.Get<MessageClanChanged>().Send();
                                LangUtils.InvokeEvent(this._refreshOutMemberList);
                                this.Destroy();
                                break;
                        }
                    }));
                });
                // The overlay stays up behind the confirmation and is hidden by whichever branch
                // runs.
                DialogWait.ShowModal();
                ClanUIWarningsFlow.ShowNotificationDialog(ClanUIWarningsFlow.NOTIFICATION_TYPES.YOU_REALY_WANT_KICK_PLAYER_WITH_NICK, this._playerInfo.nickName, onYesAction, (() =>
                {
                    DialogWait.HideModal();
                }));
            }
            else
            {
                this.UpdateButtonsVisibillity();
            }
        }

        /// <summary>
        /// Two local checks come before the server call: an unfinished clan war, and a full clan.
        /// With a maximum of 30 and 30 current members, the clan-full warning is shown and nothing
        /// is sent. Any server status not listed below, success included, is treated as the request
        /// being handled: the caller is told to drop it, clan listeners are notified and the dialog
        /// closes.
        /// </summary>
        public void OnAcceptRequest()
        {
            if (null != this._clanJoinRequest)
            {
                // проверяем закончилась ли кланвара
                if (!Env.clan.warRules.IsWarFinished(Env.serverTime.UtcNow))
                {
                    ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CLANWAR_NOT_ENDED);
                    return;
                }
                int clanMembers = Env.clan.rules.GetClanMembers().Count();
                if (clanMembers < Env.play.rules.consts.ClanMembersCountMax)
                {
                    Env.netflow.DisableAutoResolver();
                    DialogWait.ShowModal();
                    Env.clan.AcceptJoinRequest(_clanJoinRequest, ((status, lockTimeByLeaveClan) =>
                    {
                        DialogWait.HideModal();
                        Env.netflow.EnableAutoResolver();
                        switch (status)
                        {
                            case Cmd_acceptClanJoinRequest.Status.AlreadyInClan:
                                {
                                    ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_ACCEPT_MEMBER_REQUEST_ALREADY_IN_CLAN);
                                }
                                break;
                            case Cmd_acceptClanJoinRequest.Status.ClanIsFull:
                                {
                                    ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_ACCEPT_MEMBER_REQUEST_CLAN_FILLED);
                                }
                                break;
                            case Cmd_acceptClanJoinRequest.Status.ClanWarNotEnded:
                                {
                                    ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CLANWAR_NOT_ENDED);
                                }
                                break;
                            case Cmd_acceptClanJoinRequest.Status.LeaveTimeNotExpired:
                                {
                                    // The lock expiry returned with this status is turned into
                                    // remaining hours and minutes for the warning text.
                                    ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_PLAYER_JOIN_BY_CLAN_LEAVE_TIME, this.GetRestLeaveClanTime(lockTimeByLeaveClan));
                                }
                                break;
                            default:
                                {
                                    LangUtils.InvokeEvent<ClanJoinRequest>(this._onRemoveRequestAction, this._clanJoinRequest);
                                    GameMessenger.Get<MessageClanChanged>().Send();
                                    this.Destroy();
                                }
                                break;
                        }
                    }));
                }
                else
                {
                    ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_ACCEPT_MEMBER_REQUEST_CLAN_FILLED);
                }
            }
            else
            {
                this.UpdateButtonsVisibillity();
            }
        }
        
        /// <summary>
        /// Declining has separate success and failure callbacks; only success reports analytics,
        /// notifies the caller and closes the dialog, while failure shows a warning and keeps it
        /// open.
        /// </summary>
        public void OnDeclineRequest()
        {
            if (null != this._clanJoinRequest)
            {
                Env.netflow.DisableAutoResolver();
                DialogWait.ShowModal();
                Env.clan.DeleteJoinRequest(this._clanJoinRequest, (() =>
                {
                    DialogWait.HideModal();
                    Env.gameAnalytics.clanAnalytics.ApplicationDeclined();
                    LangUtils.InvokeEvent<ClanJoinRequest>(this._onRemoveRequestAction, this._clanJoinRequest);
                    Env.netflow.EnableAutoResolver();
                    this.Destroy();
                }), (() =>
                {
                    DialogWait.HideModal();
                    ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_DECLINE_MEMBER_REQUEST);
                    Env.netflow.EnableAutoResolver();
                }));
            }
            else
            {
                this.UpdateButtonsVisibillity();
            }
        }

        /// <summary>
        /// Without player info there is no id to invite, so the call does nothing; a permission
        /// loss refreshes the buttons instead.
        /// </summary>
        public void OnSendInvite()
        {
            if (null == this._playerInfo)
                return;

            if (Env.clan.rules.ICanSendInvite())
            {
                Env.netflow.DisableAutoResolver();
                DialogWait.ShowModal();
                // Every server error takes the same path with one generic warning, and the
                // response details are not inspected.
                Env.clan.SendInviteByPlayerId(this._playerInfo.playerId, (() =>
                {
                    DialogWait.HideModal();
                    Env.gameAnalytics.clanAnalytics.InvitationToClanSent();

                    Env.netflow.EnableAutoResolver();

                    this.Destroy();
                }), ((response) =>
                {
                    DialogWait.HideModal();
                    ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_CANT_SEND_INVITE_TO_THIS_PLAYER);
                    Env.netflow.EnableAutoResolver();
                }));
            }
            else
            {
                this.UpdateButtonsVisibillity();
            }
        }

        /// <summary>
        /// Retry handler; it reruns UpdateUserGameStats with whatever profile data is held.
        /// </summary>
        public void OnGetAttributes()
        {
            this.UpdateUserGameStats();
        }
        
        /// <summary>
        /// Bots never have profile data, so the challenge silently does nothing for them.
        /// </summary>
        public void OnChallenge()
        {
            if(null == _profileData || null == _playerInfo) return;
            
            // Проверяем число оставшихся челенджей
            if(Env.play.rules.consts.challengePerDay > Env.play.rules.gameState.PlayerData.ChallengesTodayCount)
            {
                // With challengePerDay 5 and 3 used, the challenge starts with the cached level,
                // VP, base tier, mail id and clan level; with 5 used, the refill dialog opens
                // instead.
                Env.play.TryStartChallenge(_profileData, _playerInfo, _level, _vp, _baseTier, _mailId, _clanLevel);
            }
            // Если оставшихся челенджей нет
            else
            {
                RefillChallengesDialog.Create();
            }
        }
        
        public void OnHelpPressed()
        {
            PlayerProfileHelpDialog.Create();
        }
        
        #region UI metods

        /// <summary>
        /// Hours come from TotalHours truncated to int, so 26 hours 5 minutes remaining reads
        /// "26:05" rather than wrapping at a day.
        /// </summary>
        string GetRestLeaveClanTime(DateTime lockTimeByLeaveClan)
        {
            TimeSpan timeSpan = lockTimeByLeaveClan - Env.serverTime.UtcNow;
            string formatString = Strings.GetStringFormat("{0:00}:{1:00}", (int)timeSpan.TotalHours, timeSpan.Minutes);
            return formatString;
        }

        /// <summary>
        /// The dialog closes after every status, not only success. Analytics and the caller's
        /// refresh run only on Success, cannot_be_permission shows nothing, and Player_not_found
        /// warns that the player already left; clan listeners are notified in every case.
        /// </summary>
        void SetNewRank(ClanMemberState.Rank newRank, bool promote)
        {
            Env.netflow.DisableAutoResolver();
            DialogWait.ShowModal();
            Env.clan.SetRankInClan(this._playerInfo.playerId, newRank, ((status) =>
            {
                DialogWait.HideModal();
               switch (status)
                    {
                        case Cmd_setRankInClan.Status.Success:
                            if (promote)
                            {
                                Env.gameAnalytics.clanAnalytics.Promoted(newRank);
                            }
                            else
                            {
                                Env.gameAnalytics.clanAnalytics.Demoted(newRank);
                            }
                            LangUtils.InvokeEvent(this._refreshOutMemberList);
                            break;
                        case Cmd_setRankInClan.Status.cannot_be_permission:
                            break;
                        case Cmd_setRankInClan.Status.Player_not_found:
                            ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.PLAYER_ALREADY_NOT_IN_CLAN);
                            break;
                    }
                    GameMessenger.Get<MessageClanChanged>().Send();
                    Env.netflow.EnableAutoResolver();
                    this.Destroy();
            }));
        }
        
        /// <summary>
        /// The name and level come from the first source present: walled-garden bot, then static
        /// bot (level stays 0), then player info with the server-reported level.
        /// </summary>
        void UpdateUserAttributesUI ()
        {
            int playerLevel = 0;
            string playerName = string.Empty;
            if(null != this._wgBotRef)
            {
                playerName = Env.play.GetPVPWalledGardenBotName(this._wgBotRef);
                playerLevel = this._wgBotRef.level;
            }
            else if(null != this._botRef)
            {
                playerName = this._botRef.name;
            }
            else if (null != this._playerInfo)
            {
                playerName = this._playerInfo.nickName;
                playerLevel = this._level;
            }

            this.PlayerName.nonLocalizedText = playerName;
            // The clan panel test reads the label after masking, so a static bot's "***" keeps the
            // clan panel visible, while an empty clan name hides it.
            this.ClanName.nonLocalizedText = this._infoUnavailable == false ? this._clanName : "***";

            bool haveClanInfo = string.IsNullOrEmpty(this.ClanName.nonLocalizedText) == false;
            
            this.PlayerLevelValue.nonLocalizedText = this._infoUnavailable == false ? playerLevel.ToString() : "***";
            // The n0 format adds group separators and no decimals, so 12345 shows as 12,345 under
            // a culture that groups with commas.
            this.PlayerVPValue.nonLocalizedText = this._infoUnavailable == false ? this._vp.ToString("n0") : "***";
            this.ClanStatsPanel.SetActive(haveClanInfo);
        }
        
        /// <summary>
        /// Every button requires a non-bot profile. Promote, Demote and Kick need a member state
        /// plus the matching clan permission; Invite needs no member state and no join request;
        /// Accept and Decline need a join request. All except Kick are also hidden for banned
        /// players.
        /// </summary>
        void UpdateButtonsVisibillity ()
        {
            bool haveWgBotRef = !(null == this._wgBotRef);
            bool haveClanMemberState = !(null == this._clanMemberState);
            bool haveClanJoinRequest = !(null == this._clanJoinRequest);
            // Compared against the local player id so the viewer cannot challenge their own
            // profile.
            bool isItMe = null != this._playerInfo && this._playerInfo.playerId == zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId;

            if (null != this.PromoteButton)
            {
                this.PromoteButton.SetActive(!haveWgBotRef && haveClanMemberState && Env.clan.rules.ICanPromoteUser(this._clanMemberState) && !this._banned);
            }
            if (null != this.DemoteButton)
            {
                this.DemoteButton.SetActive(!haveWgBotRef && haveClanMemberState && Env.clan.rules.ICanDemoteUser(this._clanMemberState) && !this._banned);
            }
            if (null != this.KickButton)
            {
                this.KickButton.SetActive(!haveWgBotRef && haveClanMemberState && Env.clan.rules.ICanKickUser(this._clanMemberState));
            }
            if (null != this.InviteButton)
            {
                this.InviteButton.SetActive(!haveWgBotRef && !haveClanMemberState && !haveClanJoinRequest && Env.clan.rules.ICanSendInvite() && !this._banned);
            }
            if (null != this.AcceptButton)
            {
                this.AcceptButton.SetActive(!haveWgBotRef && haveClanJoinRequest && !this._banned);
            }
            if (null != this.DeclineButton)
            {
                this.DeclineButton.SetActive(!haveWgBotRef && haveClanJoinRequest && !this._banned);
            }
            if (null != this.ChallengeButton)
            {
                // Remaining challenges are the daily allowance minus today's count: 5 - 2 = 3
                // shows "3" of "5" and stops the timer, while 5 - 5 = 0 hides the counts and shows
                // the reset countdown.
                int challangesLeft = Env.play.rules.consts.challengePerDay - Env.play.rules.gameState.PlayerData.ChallengesTodayCount;
                // Static bots have no player info, so this hides the button for them as well as
                // for walled-garden bots, the viewer's own profile, the tutorial and banned
                // players.
                this.ChallengeButton.SetActive(!haveWgBotRef && null != this._playerInfo && !isItMe && !TutorialProps.InProgress && !this._banned);
                this.ChallengeCountsObject.SetActive(0 < challangesLeft);
                this.ChallengesTimer.gameObject.SetActive(0 >= challangesLeft);

                // The countdown uses the same offset arithmetic as Update, and a fresh DoRarely
                // restarts its one-second ticking each time this branch runs.
                if (0 >= challangesLeft)
                {
                    // Таймер челенджей
                    DateTime toDay = Env.serverTime.UtcNow + new TimeSpan(Env.play.rules.consts.challengeRefreshHoursOffset, 0, 0);
                    DateTime endDay = Env.play.rules.gameState.PlayerData.ChallengesDay.AddDays(1);
                    TimeSpan restSpan = endDay - toDay;
                    this.ChallengesTimer.nonLocalizedText = UIUtil.ToStringStyle1(restSpan);
                    this._timerDoRarely = new DoRarely();
                }
                else
                {
                    this.ChallengesCountLeft.nonLocalizedText = challangesLeft.ToString();
                    this.ChallengesCountMax.nonLocalizedText = Env.play.rules.consts.challengePerDay.ToString();
                    this._timerDoRarely = null;
                }                   
            }
        }

        /// <summary>
        /// When the dialog was opened without member or request data but the reported clan matches
        /// the viewer's own, the member state is looked up in the local member list so clan buttons
        /// can appear. The lookup yields null if the player is not in that list. The challenges day
        /// is rolled before the buttons read today's count.
        /// </summary>
        void InitStats ()
        {
            if (null == this._clanJoinRequest && null == this._clanMemberState && Env.clan.rules.IsInClan() && string.Equals(this._clanName, Env.clan.rules.GetClanName()))
            {
                // заполним актуальное состояние для игрока из своего клана для кнопок - если мы смотрим статистику с вьюва участника клана.
                List<ClanMemberState> clanMembers = Env.clan.rules.GetClanMembers().ToList();
                // The lookup matches on player id and needs _playerInfo to be set.
                this._clanMemberState = clanMembers.Find(s => s.player_info.playerId == this._playerInfo.playerId);
            }
                
            Env.play.rules.UpdateChallengesDay(Env.serverTime.UtcNow, Env.serverTime.UtcNow);
            this.UpdateButtonsVisibillity();
            this.UpdateUserAttributesUI();
            this.UpdateUserGameStats();

            // The banned banner reflects the callback's value here and is set again from the
            // profile in FinishGettingStats.
            this.InfoPlayerBanned.SetActive(this._banned);
        }
        
        /// <summary>
        /// Three cases are handled: profile data present fills the panels from it; a static bot
        /// gets placeholders; a walled-garden bot gets stats built from the initial game state.
        /// </summary>
        void UpdateUserGameStats ()
        {
            this.RetryGetPlayerAttributesGroup.SetActive(false);
            if(null != this._profileData)
            {
                this.UserGameStatsGO.SetActive(false);
                this.WaitingUserGameStatsGO.SetActive(true);
                this.OnCompleteGetUserFullInfo(this._profileData);
            }
            else if(this._infoUnavailable)
            {
                this.ShowFullNotAvailableInfo();
            }
            else if(null != this._wgBotRef)
            {
                this.ShowWGBotFullInfo();
            }
            else
            {
                this.UserGameStatsGO.SetActive(false);
                this.WaitingUserGameStatsGO.SetActive(true);
                this.OnCompleteGetUserFullInfo(this._profileData);
            }
        }
        
        /// <summary>
        /// Placeholder path for static bots: empty weapons, default skin icon, base and drone
        /// marked not available, then FinishGettingStats shows the not-available notice because
        /// _infoUnavailable is set.
        /// </summary>
        void ShowFullNotAvailableInfo ()
        {
            this.InitWeaponPanel(null, null, null, null);
            this.InitProfileIcon(RefUtils.GetString(Env.play.reference, "default_player_body_skin_id"));
            this.InitBasePanel(null, 0);
            this.InitDronePanel(null);
            
            this.FinishGettingStats();
        }
        
        /// <summary>
        /// The bot's loadout is taken from the "initial" game state. The assault weapon is added
        /// only if it is not already listed, so it never appears twice. Weapon power comes from the
        /// weapon refs, and a weapon counts as evolved when its evolvePower is above 0.
        /// </summary>
        void ShowWGBotFullInfo ()
        {
            this.WaitingUserGameStatsGO.SetActive(false);
            this.UserGameStatsGO.SetActive(true);
            
            var assaultWeaponId = PlayRulesTutorial.GetAssaultWeaponId(Env.play.rules.reference);
            var gameState = Env.play.reference.Get<GameStateRef>((StringInterning.InternedString)"initial");     
            List<string> weaponsList = gameState.GetWeapons().ToList();
            if (!string.IsNullOrEmpty(assaultWeaponId) && !weaponsList.Contains(assaultWeaponId))
            {
                weaponsList.Add(assaultWeaponId);
            }
            InitWeaponPanel(weaponsList, weaponRef => weaponRef.power, weaponRef => weaponRef.evolvePower, weaponRef => weaponRef.evolvePower > 0);
            
            // The base uses the initial base unit set with no upgrades, but the shown power is the
            // bot's own power rather than the descriptor's.
            var baseDescription = new BaseDescriptor((StringInterning.InternedString) string.Empty, (StringInterning.InternedString)gameState.base_unit_set, new List<BaseUpgradeRef>(), _level);
            InitBasePanel(baseDescription, _wgBotRef.power);
            InitDronePanel(null);
            
            InitProfileIcon(RefUtils.GetString(Env.play.reference, "default_player_body_skin_id"));

            FinishGettingStats();
            trapsGrid.Init();
            perksGrid.Init();
        }
        
        /// <summary>
        /// Unity's overloaded null check stops work on a dialog destroyed while data was arriving.
        /// </summary>
        void OnCompleteGetUserFullInfo (IUserProfileData profileData)
        {
            if(null == this.gameObject)
            {
                return;
            }
            this._profileData = profileData;

            // Weapon power, evolve power and evolved state are read from the profile by each
            // weapon ref's id, so they reflect the player's own upgrades rather than the ref
            // defaults.
            this.InitWeaponPanel(profileData.GetEquippedWeaponsIds().ToList(),
                                 (weaponRef) => {return profileData.GetEquippedWeaponPower((string)weaponRef.id); },
                                 (weaponRef) => {return profileData.GetEquippedWeaponEvolvePower((string)weaponRef.id); },
                                 (weaponRef) => {return profileData.IsEquippedWeaponEvolved((string)weaponRef.id); });

            UpgradesData upgrades = profileData.GetBaseUpgrades();
            // Upgrade records are resolved to base upgrade refs; the descriptor built from them
            // supplies the tier kept for challenges and the power shown.
            List<BaseUpgradeRef> equippedBaseUpgrade = InventoryUtils.GetUpgradesRef<BaseUpgradeRef>(Env.play.reference, upgrades);
            BaseDescriptor baseBinding = new BaseDescriptor(StringInterning.InternedString.Empty, (StringInterning.InternedString)profileData.GetBaseUnitSetId(), equippedBaseUpgrade, this._level);
            this._baseTier = baseBinding.Tier;
            InitBasePanel(baseBinding, baseBinding.power);

            InitDronePanel(profileData.GetDroneData());
            InitProfileIcon(profileData.GetEquippedBodySkinId());
            
            FinishGettingStats();
            trapsGrid.Init(profileData);
            // Perks are told whether the player has a clan, judged by a non-empty clan name.
            perksGrid.Init(profileData, !string.IsNullOrEmpty(this._clanName));
        }

        /// <summary>
        /// The skin ref is looked up by id. Once the icon prefab is loaded, the loading indicator
        /// is hidden and the first grandchild's UITexture gets depth 5 so it draws at that layer.
        /// </summary>
        private void InitProfileIcon(string bodyId)
        {
            PlayerBodySkinRef skinRef = Env.play.reference.Get<PlayerBodySkinRef>((StringInterning.InternedString)bodyId);
            profileIcon.Init(skinRef.profileIconPrefab, skinRef.profile_pack_id, skinRef, (go =>
            {
                loadingProfileGO.SetActive(false);
                Transform items = profileIcon.transform.GetChild(0);
                if (items != null)
                {
                    Transform item = items.GetChild(0);
                    if (item != null)
                    {
                        var itemTexture = item.GetComponent<UITexture>();
                        if (itemTexture != null)
                        {
                            itemTexture.depth = 5;
                        }
                    }
                }
            }));            
        }
        
        /// <summary>
        /// For static bots the list is replaced with an empty one and power falls back to ref
        /// values, while the evolved lookup is passed on unchanged. The panel receives the list
        /// through a closure that returns it each time it is asked.
        /// </summary>
        void InitWeaponPanel (List<string> equippedWeapons, Func<PlayerWeaponRef, long> getWeaponPower, Func<PlayerWeaponRef, long> getWeaponEvolvePower, Func<PlayerWeaponRef, bool> getIsWeaponEvolved)
        {
            if(this._infoUnavailable)
            {
                equippedWeapons = new List<string>();
                getWeaponPower = (weaponRef => weaponRef.power);
                getWeaponEvolvePower = (weaponRef => weaponRef.evolvePower);
            }
            this.WeaponsPanel.Init(() => equippedWeapons, getWeaponPower, getWeaponEvolvePower, getIsWeaponEvolved);
        }

        /// <summary>
        /// The base icon instance is reused when the first child under BaseIconOffset is already
        /// named for this tier: UpgradeTier 3 expects "tier3". Otherwise the old child is destroyed
        /// and a new icon is loaded, reparented with reset transform, and named for the tier.
        /// </summary>
        void InitBasePanel (BaseDescriptor baseDescription, long basePower)
        {
            if(this._infoUnavailable || baseDescription == null)
            {
                this.BaseInfo.SetActive(false);
                this.BaseInfoNotAvailable.SetActive(true);
            }
            else
            {
                if (null != this.BaseIconOffset)
                {
                    Transform child = this.BaseIconOffset.childCount > 0 ? this.BaseIconOffset.GetChild(0) : null;
                    if(child == null || child.name != "tier" + baseDescription.UpgradeTier)
                    {
                        if(child != null)
                        {
                            UnityEngine.Object.Destroy(child.gameObject);
                        }
                        child = Utils.LoadAndInstantiate(baseDescription.GetBaseIconPath()).transform;
                        child.parent = this.BaseIconOffset;
                        child.localPosition = Vector3.zero;
                        child.localRotation = Quaternion.identity;
                        child.localScale = Vector3.one;
                        child.name = "tier" + baseDescription.UpgradeTier;
                    }
                }

                this.BaseNameLabel.nonLocalizedText = baseDescription.GetLocalizedName();
                this.BasePowerLabel.nonLocalizedText = UIUtil.ToShortString(basePower);
                this.BaseStarsPlate.SetCount(baseDescription.Tier);
                
                this.BaseInfoNotAvailable.SetActive(false);
                this.BaseInfo.SetActive(true);
            }
        }

        /// <summary>
        /// Three states: masked for static bots, "no drone" when there is no drone data or its id
        /// is empty, and otherwise the power of the drone level reached by its XP.
        /// </summary>
        void InitDronePanel (SupportDroneData64 droneData)
        {
            if(this._infoUnavailable)
            {
                this.DroneInfoNotAvailable.SetActive(true);
                this.NoDrone.SetActive(false);
                this.HaveDrone.SetActive(false);
            }
            else if(null == droneData || string.IsNullOrEmpty(droneData.Id))
            {
                this.DroneInfoNotAvailable.SetActive(false);
                this.NoDrone.SetActive(true);
                this.HaveDrone.SetActive(false);
            }
            else
            {
                SupportDroneRef droneRef = Env.play.reference.Get<SupportDroneRef>((StringInterning.InternedString)droneData.Id);
                SupportDroneLevelRef droneLevel = Env.play.rules.GetUpgradableLevelForXP<SupportDroneLevelRef>(droneRef, droneData.Xp);
                this.DronePowerLabel.nonLocalizedText = UIUtil.ToShortString(droneLevel.power);

                this.DroneInfoNotAvailable.SetActive(false);
                this.NoDrone.SetActive(false);
                this.HaveDrone.SetActive(true);
            }
        }
        
        
        /// <summary>
        /// Puts every stats area into the waiting state; each factory calls it before any data is
        /// requested or applied.
        /// </summary>
        void StartGettingStats ()
        {
            this.RetryGetPlayerAttributesGroup.SetActive(false);
            this.WaitingUserGameStatsGO.SetActive(true);
            this.UserGameStatsGO.SetActive(false);
            this.InfoNotAvailableGO.SetActive(false);
        }
        
        /// <summary>
        /// The banned flag is recomputed from the profile here, overriding the callback's value,
        /// and is false whenever no profile is held. The following button refresh therefore uses
        /// this final flag.
        /// </summary>
        void FinishGettingStats ()
        {
            if(this._infoUnavailable)
            {
                this.InfoNotAvailableGO.SetActive(true);
            }
            this.RetryGetPlayerAttributesGroup.SetActive(false);
            this.WaitingUserGameStatsGO.SetActive(false);
            this.UserGameStatsGO.SetActive(true);
            this._banned = this._profileData != null && this._profileData.GetBan();
            this.InfoPlayerBanned.SetActive(this._banned);
            this.UpdateButtonsVisibillity();
        }
        
        #endregion 
    }
}
