/*
 * Keeps the client's copy of the player's clan in step with the server and runs clan actions for
 * the UI. StartUp picks the IClanAPI and AssignPlayRules then builds the four client rules
 * objects; most methods dereference rules, warRules or defenderRules, so both must run first.
 * State comes in three ways: a full fetch through UpdateStatus, attribute syncs through SyncClan
 * that merge overlapping requests into one follow-up fetch, and responses to commands sent through
 * Env.cgs. Each of these ends in SetState or in rules changes, followed by the four change
 * callbacks. Group queries such as search, invites and join requests go through API and report
 * through success and fail callbacks. Update calls UpdateClanWar on a timer once the game has
 * started.
 */
namespace Services
{
	using Zenmetor.ContractKiller3;
	using Zenmetor.ContractKiller3.ClanWars.Visual;
	using Zenmetor.ContractKiller3.Game;
	using Zenmetor.ContractKiller3.Game.Server;
	using Zenmetor.ContractKiller3.Model;
	using Zenmetor.Localization;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

    /// <summary>
    /// StartUp subscribes this service to MessagePlayerLeftClan and MessageTelbeToConnected, and
    /// ShutDown unsubscribes it; their handlers are OnPlayerLeftClan and OnTelbeToConnected.
    /// </summary>
    public class ClanService : Service,
                        MessagePlayerLeftClan.ISubscriber,
                        Message.ISubscriber,
                        MessageTelbeToConnected.ISubscriber
	{
        /// <summary>
        /// Per-class logger singleton whose constructor sets the logger name it reports under.
        /// </summary>
        public class Logger : LoggerSingleton<ClanService.Logger>
        {
            public Logger()
                : base()
            {
                Logger.SetLoggerName("Clan.ClanService");
            }
        }

        /// <summary>
        /// Five-argument callback used by GetPlayerStats. Inside this class the unqualified name
        /// Action refers to this delegate, which is why other members spell out System.Action.
        /// </summary>
        public delegate void Action<T1, T2, T3, T4, T5>(T1 p1, T2 p2, T3 p3, T4 p4, T5 p5);

        /// <summary>
        /// Failure kinds passed to GetClanMembers' onFail. ClanNotExist is chosen only when the
        /// server's description contains the "Unable to find group with name" text; any other
        /// failure is Fail.
        /// </summary>
        public enum GetClanMembersFails
        {
            Fail = 0,
            ClanNotExist = 1,
        }

        /// <summary>
        /// Selects which attribute group SyncClan(SyncState) requests. CLAN_MEMBERS is the
        /// exception: it runs a separate members action and requests no attributes.
        /// </summary>
        public enum SyncState
        {
            CLAN_STATE = 0,
            CLAN_WAR = 1,
            CLAN_BASE = 2,
            CLAN_INVENTORY = 3,
            CLAN_MEMBERS = 4,
        }

        /// <summary>
        /// Timeout passed to every Telbeto request in this class, in the same units those calls take.
        /// </summary>
        private const float TIMEOUT = 60.0f;
        /// <summary>
        /// Reference key read by GetInviteExpirationTimeMillis; its value must parse as a whole
        /// number of seconds.
        /// </summary>
        private const string INVITE_EXPIRATION_PARAM_NAME = "clan_invite_expiration_time_seconds";

        /// <summary>
        /// Change callbacks. SetState fires all four, UpdateSyncFinished fires only those whose
        /// attribute group was fetched, ProcessPlayerInClan fires the war and base ones, and a
        /// successful UpdateClanWar fires the war one.
        /// </summary>
        public System.Action clanStateUpdated;
        public System.Action warStateUpdated;
        public System.Action clanBaseStateUpdated;
        public System.Action clanInventoryUpdated;
        /// <summary>
        /// Server-clock times of the last refresh of each group, stamped together with the matching
        /// callback. Until the first refresh they hold default(DateTime).
        /// </summary>
        public DateTime lastClanStateUpdate = new DateTime();
        public DateTime lastClanBaseStateUpdate = new DateTime();
        public DateTime lastClanInventoryStateUpdate = new DateTime();
        public DateTime lastClanWarStateUpdate = new DateTime();
        /// <summary>
        /// Earliest server time at which a non-forced, same-day UpdateClanWar may send again. Each
        /// send sets it one minute ahead.
        /// </summary>
        private DateTime _timeForNextUpdateClanWar = default(DateTime);

        /// <summary>
        /// These rules objects are null until AssignPlayRules builds them, and each call to it
        /// rebuilds them.
        /// </summary>
        public ClientClanInventoryRules inventoryRules { get; private set; }
        public ClientClanRules rules { get; private set; }
        public ClientClanWarRules warRules { get; private set; }
        public ClientClanWarsDefenderRules defenderRules { get; private set; }
        /// <summary>
        /// Set by InitAPI during StartUp. AssignPlayRules passes it into ClientClanRules, so
        /// StartUp has to come first.
        /// </summary>
        public Zenmetor.ContractKiller3.IClanAPI API { get; private set; }

        /// <summary>
        /// Request started by each non-null SetState. The field is only overwritten, not
        /// terminated, so a reply to an earlier request can still set clanMetaData when it arrives.
        /// </summary>
        private GetMyGroupsMetadataAction _getClanMetadateAction;
        private zenmetor.Telbeto.GroupMetaData _clanMetaData;
        /// <summary>
        /// Written by the full-state fetch, by the metadata request that SetState starts, and set
        /// to null by SetState(null). Whichever write comes last is the value that stays.
        /// </summary>
        public zenmetor.Telbeto.GroupMetaData clanMetaData
        {
            get
            {
                return _clanMetaData;
            }
            private set
            {
                _clanMetaData = value;
            }
        }

        /// <summary>
        /// Attribute ids for SyncState.CLAN_STATE. UpdateSyncFinished also uses this list to decide
        /// whether clanStateUpdated fires. "playedCW" is in the war list too, so syncing it fires
        /// both callbacks.
        /// </summary>
        private readonly List<string> _clanStateParameters = new List<string>(new string[]
        {
            "level", "exp", "vp", "desc", "ann", "min_level", "min_vp", "playedCW", "members_count", "creation_time", "creation_time",
            "seasonRef", "seasonEnd", "seasonBoard", "join_type", "onlinePlayers"
        });
        /// <summary>
        /// Ids for SyncState.CLAN_WAR. "warSlots" also appears in the base list, so a war sync
        /// stamps and fires the base callback as well.
        /// </summary>
        private readonly List<string> _clanWarParameters = new List<string>(new string[]
        {
            "war", "warStats", "warSlots", "playedCW", "warFightsLog", "warCellData", "traps", "trapsDeactivationSkippedCount", 
        });
        /// <summary>
        /// Ids for SyncState.CLAN_BASE. The defenders-setup attribute of the equipped map is added
        /// per call in SyncClan, and UpdateSyncFinished matches it separately.
        /// </summary>
        private readonly List<string> _clanBaseParameters = new List<string>(new string[]
        {
            "baseLockerPlayerId", "lastWarSlotsChange", "lastSchedulingWarSlotsChange", "warSlots", "schedulingWarSlots", "equippedClanBaseMap"
        });
        /// <summary>
        /// Ids for SyncState.CLAN_INVENTORY. "equippedClanBaseMap" also appears in the base list,
        /// so an inventory sync fires the base callback as well.
        /// </summary>
        private readonly List<string> _clanInventoryParameters = new List<string>(new string[]
        {
            "equippedClanBaseMap", "clanBaseMaps", "clanCountableItems" 
        });

        /// <summary>
        /// Set true by ProcessPlayerInClan and false on leaving the clan and on Reset.
        /// </summary>
        public bool pushesAccepted { get; private set; }

        /// <summary>
        /// Shared full-state fetch. UpdateStatus creates it once and reuses it after it finishes;
        /// only ForceUpdateStatus and Reset discard it.
        /// </summary>
        private GetClanStateWithMembersAction _getFullClanState;
        /// <summary>
        /// Current members fetch. SyncClan(CLAN_MEMBERS) reuses it while it is Started and replaces
        /// it otherwise.
        /// </summary>
        private GetClanMembersAction _getMembers;
        /// <summary>
        /// Attribute fetch now in flight, or the last one that failed. It is set to null on
        /// success, which is how SyncClan tells whether it can start a new fetch.
        /// </summary>
        private RetrySuccessableAction<GetClanAttributesAction> _getClanAttributesAction;
        /// <summary>
        /// Ids requested by the fetch in flight. After a success, UpdateSyncFinished reads this
        /// list before it is cleared.
        /// </summary>
        private List<string> _attributesInSync = new List<string>();
        /// <summary>
        /// Ids asked for while a fetch was in flight and not already part of it. They are sent
        /// together as one fetch once the current one succeeds.
        /// </summary>
        private List<string> _attributesInQueue = new List<string>();
        /// <summary>
        /// Callbacks gathered from every merged SyncClan call. They run together only after the
        /// last queued batch succeeds, and are never run if a fetch fails.
        /// </summary>
        private System.Action _clanSyncComplete;
        /// <summary>
        /// Keeps UpdateClanWar to one request at a time. It is cleared in the response callback and
        /// by Reset.
        /// </summary>
        private bool _updateClanWarInProgress;
        /// <summary>
        /// War-in-progress value seen on the previous warStateUpdated. OnClanWarStateUpdated
        /// compares against it to detect start and end.
        /// </summary>
        private bool _haveStartedClanWar;
        /// <summary>
        /// Server day-of-year of the last UpdateClanWar send. It starts at -1 so the first
        /// non-forced call is handled as a new day.
        /// </summary>
        private int _lastUpdateClanWarDayOfYear = -1;

        /// <summary>
        /// Throttles the UpdateClanWar polling in Update.
        /// </summary>
        private DoRarely _timeDoRarely;

        /// <summary>
        /// Shuts down any previous rules, then builds new ones in dependency order. ClientClanRules
        /// comes first because the others take it, and defender rules come before war rules because
        /// ClanWarRules takes them. Init then links the war and inventory rules back into rules.
        /// </summary>
        public void AssignPlayRules(PlayRules playRules)
        {
            CleanUp();
            rules = new ClientClanRules(playRules, API);
            defenderRules = new ClientClanWarsDefenderRules(playRules, rules);
            warRules = new ClientClanWarRules(playRules, rules, new ClanWarsFieldRules(rules, playRules), defenderRules);
            inventoryRules = new ClientClanInventoryRules(playRules, rules, defenderRules, Env.store, Env.play);
            rules.Init(warRules, inventoryRules);
        }
        /// <summary>
        /// The null checks let this run on the first AssignPlayRules, when no rules exist yet. The
        /// fields keep their old objects until AssignPlayRules replaces them.
        /// </summary>
        private void CleanUp()
        {
            if (rules != null) rules.ShutDown();
            if (defenderRules != null) defenderRules.ShutDown();
            if (warRules != null) warRules.ShutDown();
            if (inventoryRules != null) inventoryRules.ShutDown();
        }

        /// <summary>
        /// Returns false before AssignPlayRules, when no war rules exist yet.
        /// </summary>
        public bool IsClanWarInProgress()
        {
            return (warRules != null) && warRules.IsWarInProgress();
        }

        /// <summary>
        /// Shows a warning and stops if the clan war has not finished or the player may not
        /// disband. Otherwise it shows a confirmation dialog whose confirm action leaves the clan
        /// through LeaveClan. It reads the rules through Env.clan rather than this instance.
        /// </summary>
        public void DisbandClan(System.Action successAction)
        {
            if (!Env.clan.warRules.IsWarFinished(Env.serverTime.UtcNow))
            {
                ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CLANWAR_NOT_ENDED);
            } else if (!Env.clan.rules.ICanDisband())
            {
                ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_CANT_DISBAND_CLAN_WITH_MEMBERS);
            }
            else
            {
                // Confirm action. It runs only after the player accepts the notification dialog.
                System.Action a = delegate()
                {
                    // Covers the player having left the clan some other way while the dialog was
                    // open; only the wait modal is removed.
                    if (!Env.clan.rules.IsInClan())
                    {
                        DialogWait.HideModal();
                        return;
                    }
                    Env.netflow.DisableAutoResolver();                 //делаем так, как будто клан не был покинут, по сути транзакция незакончена, откатывать результат  автоматически нельзя
                    // LeaveClan has already cleared local clan state for Success and NoClan by the
                    // time this callback runs, and the callback runs for every status.
                    Env.clan.LeaveClan(delegate(RemoveFromClanCmdResponse.Status status)
                    {
                        DialogWait.HideModal();
                        Env.netflow.EnableAutoResolver();
                        switch (status)
                        {
                            case RemoveFromClanCmdResponse.Status.Success:
                                Env.gameAnalytics.clanAnalytics.LeavedClan();
                                GameMessenger.Get<MessageClanChanged>().Send();
                                // Resets the saved clan event rank to 0 after leaving.
                                Analytics.Calculator.SaveClanEventRank(0);
                                LangUtils.InvokeEvent(successAction);
                                break;

                            case RemoveFromClanCmdResponse.Status.CannotRemoveLeader:
                                ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_CANT_DISBAND_CLAN_WITH_MEMBERS);
                                break;

                            case RemoveFromClanCmdResponse.Status.NoClan:
                                ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_HAVE_NO_CLAN_ALREADY);
                                break;

                            case RemoveFromClanCmdResponse.Status.ClanWarNotEnded:
                                ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CLANWAR_NOT_ENDED);
                                break;
                        }
                    });
                };
                // The wait modal is shown before the dialog. The confirm path hides it in the
                // leave callback and the cancel action hides it directly, so every exit removes
                // it.
                DialogWait.ShowModal();
                ClanUIWarningsFlow.ShowNotificationDialog(ClanUIWarningsFlow.NOTIFICATION_TYPES.YOU_REALY_WANT_DISBAND_CLAN, string.Empty, Strings.GetString("LID_TITLE_YOU_DISBAND_CLAN"), a,
                                                          () => { DialogWait.HideModal(); });
            }
        }
        /// <summary>
        /// Stops and drops any cached or running full fetch, so UpdateStatus has to create a new
        /// one and cannot return a stale result.
        /// </summary>
        public void ForceUpdateStatus(System.Action onSuccess, System.Action onFail)
        {
            if (_getFullClanState != null)
            {
                _getFullClanState.TerminateIfRunning();
                _getFullClanState = null;
            }
            UpdateStatus(onSuccess, onFail);
        }


        /// <summary>
        /// Once the shared fetch has finished, every later call invokes onSuccess at once without
        /// looking at its result, until ForceUpdateStatus or Reset drops it. While it is running, a
        /// call only adds its own handlers, so several callers share one request.
        /// </summary>
        public void UpdateStatus(System.Action onSuccess, System.Action onFail)
        {
            if (_getFullClanState != null && _getFullClanState.finished)
            {
                LangUtils.InvokeEvent(onSuccess);
                return;
            }

            if (_getFullClanState == null)
            {
                _getFullClanState = GetClanStateWithMembersAction.Create(API);
                // Registered only once, when the action is created and before any caller's
                // handler, so the fetched state is applied to the rules for the first caller.
                _getFullClanState.Complete += _ => OnFullClanStateFetched();
            }
            // A caller gets neither callback when the action ends without success and without a
            // failedAction.
            _getFullClanState.Complete += _ =>
            {
                if (_getFullClanState.success)
                {
                    LangUtils.InvokeEvent(onSuccess);
                }
                else if (_getFullClanState.failedAction != null)
                {
                    LangUtils.InvokeEvent(onFail);
                }
            };

            // Only a fresh action is started. Calls made while it is Started just attach handlers
            // above.
            if (_getFullClanState.actionState == ActionState.Created)
            {
                _getFullClanState.Start();
            }
        }

        /// <summary>
        /// Applies the result of a members fetch only if the player is still in a clan with the
        /// same name, so a fetch that began for an earlier clan is discarded.
        /// </summary>
        private void OnGetClanMembersActionComplete()
        {
            if (!rules.IsInClan())
                return;
            if (_getMembers.clanState.name != rules.state.name)
                return;
            rules.state.members = _getMembers.clanState.members;
            rules.state.members_count = _getMembers.clanState.members_count;
            ProcessPlayerInClan();
        }

        /// <summary>
        /// Three outcomes: failure with a failedAction goes to ProcessError, failure without one is
        /// ignored, and success applies the state.
        /// </summary>
        private void OnFullClanStateFetched()
        {
            if (!_getFullClanState.success && _getFullClanState.failedAction != null)
            {
                ProcessError(_getFullClanState.error);
                return;
            }

            if (!_getFullClanState.success && _getFullClanState.failedAction == null)
            {
                return;
            }

            // Same default-map fallback as in SyncClan, as the server may return no equipped map.
            if (_getFullClanState.clanState != null && string.IsNullOrEmpty(_getFullClanState.clanState.clanInventory.GetEquippedBaseMap()))
            {
                ClanMapUtils.SetDefaultField(_getFullClanState.clanState.clanInventory, Env.play.rules.reference);
            }
            // SetState(null) clears the metadata and the battle log. For a non-null state it
            // starts a metadata request, and the line after it then sets the metadata returned
            // with the full fetch.
            SetState(_getFullClanState.clanState);
            clanMetaData = _getFullClanState.clanMetaData;
            // A null fetched state means the server has no clan for this player, so the left-clan
            // message is sent with the leave time stored in the game state.
            if (_getFullClanState.clanState != null)
			{
				ProcessPlayerInClan();
			}
			else
			{
                GameMessenger.Get<MessagePlayerLeftClan>().Send(Env.play.rules.gameState.lastClanLeaveTime);
            }
        }

        /// <summary>
        /// Timestamps the update with the current server time.
        /// </summary>
        public void SetState(Zenmetor.ContractKiller3.Model.ClanState newState)
        {
            SetState(newState, Env.serverTime.UtcNow);
        }
        /// <summary>
        /// Stamps all four last-update times with now and fires all four callbacks, whether the
        /// state is null or not. CreateClan passes the clan's creation time as now, so the
        /// timestamps then equal the creation time.
        /// </summary>
        public void SetState(Zenmetor.ContractKiller3.Model.ClanState newState, DateTime now)
        {
            if (newState == null)
            {
                clanMetaData = null;
                // Needs warRules to exist, so AssignPlayRules must have run before any state is
                // set.
                warRules.ClearClanWarBattleLog();
            }
            else
            {
                // Fetches group metadata by clan name. The reply sets clanMetaData asynchronously,
                // after this method has returned.
                _getClanMetadateAction = GetMyGroupsMetadataAction.Create(newState.name, (zenmetor.Telbeto.GroupMetaData data) => {
                    clanMetaData = data;
                });
                _getClanMetadateAction.Start();
            }
            rules.SetState(newState);
            lastClanStateUpdate = now;
            lastClanBaseStateUpdate = now;
            lastClanWarStateUpdate = now;
            lastClanInventoryStateUpdate = now;
            LangUtils.InvokeEvent(clanStateUpdated);
            LangUtils.InvokeEvent(warStateUpdated);
            LangUtils.InvokeEvent(clanBaseStateUpdated);
            LangUtils.InvokeEvent(clanInventoryUpdated);
        }

        /// <summary>
        /// Asks the server to advance the clan war, filtering calls through a chain of guards. A
        /// forced call skips only the season, day and throttle checks. Example: a non-forced call
        /// at 12:00:30 on the same day as a send at 12:00:00 finds the next allowed time is
        /// 12:01:00 and returns.
        /// </summary>
        public void UpdateClanWar(System.Action onFinish, bool forced = false)
        {
            // Nothing is sent unless the service is running.
            if (srvState != SrvState.Running)
                return;
            // Only one request may be in flight.
            if (_updateClanWarInProgress)
                return;
            // Skipped outside a clan and during gameplay.
            if (rules == null || warRules == null || !rules.IsInClan() || Env.flags.Has(EnvFlags.GameplayRunning))
                return;

            if (!forced)
            {
                // An empty seasonEngaged means the clan is not in a season, so only a forced call
                // continues.
                if (string.IsNullOrEmpty(rules.state.seasonEngaged))
                    return;

                // The first call on a new server day, or the first since start-up while the day is
                // still -1, refreshes the war slots and always sends, bypassing the one-minute
                // throttle.
                bool newDay = _lastUpdateClanWarDayOfYear != Env.serverTime.UtcNow.DayOfYear;
                if (newDay)
                {
                    defenderRules.UpdateClanWarSlots(Env.serverTime.UtcNow);
                }
                else
                {
                    // On the same day, a request goes out only when a war can start or must
                    // finish, and not before the throttle time.
                    if (!warRules.CanStartNewWar(Env.serverTime.UtcNow) && !warRules.NeedFinishWar(Env.serverTime.UtcNow))
                        return;
                    if (Env.serverTime.UtcNow < _timeForNextUpdateClanWar)
                        return;
                }
            }

            // Day, in-progress flag and throttle are recorded before sending, so calls made while
            // waiting return early. If no response ever arrives, the flag stays set until Reset.
            _lastUpdateClanWarDayOfYear = Env.serverTime.UtcNow.DayOfYear;
            _updateClanWarInProgress = true;
            _timeForNextUpdateClanWar = Env.serverTime.UtcNow.AddMinutes(1);
            // Every status ends by updating server time and the watchdogs and then calling
            // onFinish; only NO_ERROR changes the war rules and fires warStateUpdated.
            Env.cgs.SendCmd_updateClanWar((UpdateClanWarCmdResponse s) =>
            {
                _updateClanWarInProgress = false;
                switch (s.status)
                {
                    case UpdateClanWarStatus.NO_ERROR:
                        rules.UpdateClanWar(s);
                        LangUtils.InvokeEvent(warStateUpdated);
                        break;

                    case UpdateClanWarStatus.CANNOT_FIND_CLAN:
                        break;

                    // The server needs fresh leaderboards; the war state is left as it is.
                    case UpdateClanWarStatus.NEED_SYNC_LEADERBOARDS:
                        Env.play.SyncLeaderboards((List<LeaderboardInfo> l) => Env.leaderboards.UpdateLeaderboards(l));
                        break;

                    // The slots are out of step, so the war attribute group is synced again.
                    case UpdateClanWarStatus.NEED_SYNC_SLOTS:
                        SyncClan(SyncState.CLAN_WAR);
                        break;
                }
                Env.serverTime.UpdateServerTime(s.serverTime);
                Env.watchdog.UpdateWatchers(Env.play.rules.gameState.WatchdogItems, Env.serverTime.UtcNow);
                LangUtils.InvokeEvent(onFinish);
            });
        }

        /// <summary>
        /// Same as the two-argument form with no completion callback.
        /// </summary>
        public void SyncClan(SyncState state)
        {
            SyncClan(state, null);
        }

        /// <summary>
        /// Turns a group into a list of attribute ids and hands it to the list-based SyncClan.
        /// CLAN_MEMBERS is the exception: its callback goes to the members action, and the list
        /// passed on stays empty.
        /// </summary>
        public void SyncClan(SyncState state, System.Action onComplete)
        {
            List<string> attributes = new List<string>();
            switch (state)
            {
                case SyncState.CLAN_STATE:
                    attributes.AddRange(_clanStateParameters);
                    break;

                case SyncState.CLAN_WAR:
                    attributes.AddRange(_clanWarParameters);
                    break;

                case SyncState.CLAN_BASE:
                    attributes.AddRange(_clanBaseParameters);
                    // Uses the current clan state, so the player must be in a clan. The default
                    // map is set first because the defenders-setup attribute below is named after
                    // the equipped map.
                    if (string.IsNullOrEmpty(rules.GetClanState().clanInventory.GetEquippedBaseMap()))
                    {
                        ClanMapUtils.SetDefaultField(rules.state.clanInventory, Env.play.rules.reference);
                    }
                    // Id of the defenders-setup attribute for the map equipped at this moment.
                    attributes.Add(rules.GetClanState().clanInventory.GetMapDefendersSetupAttribute());
                    break;

                case SyncState.CLAN_INVENTORY:
                    attributes.AddRange(_clanInventoryParameters);
                    break;

                case SyncState.CLAN_MEMBERS:
                    // A running members action is reused and only gets another finish handler.
                    // Example: two calls during one fetch make one request, and both callbacks run
                    // when it finishes.
                    bool needStart = false;
                    if (_getMembers == null || _getMembers.actionState != ActionState.Started)
                    {
                        // With no current state the action is created with a null clan name.
                        _getMembers = new GetClanMembersAction(rules.state == null ? null : rules.state.name);
                        // Added once per new action, before the caller's handler. A null clanState
                        // skips the merge, but the caller's callback below still runs.
                        _getMembers.OnFinish += _ => { if (_getMembers.clanState != null) OnGetClanMembersActionComplete(); };
                        needStart = true;
                    }
                    // Copied to a local because onComplete is set to null next, and the lambda
                    // would otherwise capture that null.
                    System.Action getMembersComplete = onComplete;
                    _getMembers.OnFinish += _ => LangUtils.InvokeEvent(getMembersComplete);
                    // Cleared so the trailing SyncClan call cannot invoke the callback a second
                    // time.
                    onComplete = null;
                    if (needStart)
                    {
                        _getMembers.Start();
                    }
                    break;
            }
            // For CLAN_MEMBERS the list is empty, so this call only invokes a null callback and
            // returns.
            SyncClan(attributes, onComplete);
        }

        public void SyncClan(List<string> attributeIds)
        {
            SyncClan(attributeIds, null);
        }

        /// <summary>
        /// When the service is not running it returns without calling onComplete. An empty or null
        /// list completes at once. While a fetch is in flight, new ids are merged into the queue.
        /// The given list is stored as _attributesInSync itself and is cleared after a successful
        /// fetch, so a caller's list ends up empty.
        /// </summary>
        public void SyncClan(List<string> attributeIds, System.Action onComplete)
        {
            if (srvState != SrvState.Running)
                return;

            if (attributeIds == null || attributeIds.Count == 0)
            {
                LangUtils.InvokeEvent(onComplete);
                return;
            }

            // A failed fetch stays in the field as finished, so the next call starts a new fetch
            // instead of queuing.
            if (_getClanAttributesAction != null && !_getClanAttributesAction.finished)
            {
                foreach (string attributeId in attributeIds)
                {
                    // Skips ids already queued or in flight. Example: with {"war","warStats"} in
                    // flight, a call with {"warStats","traps"} queues only "traps".
                    if (!_attributesInQueue.Contains(attributeId) && !_attributesInSync.Contains(attributeId))
                    {
                        _attributesInQueue.Add(attributeId);
                    }
                }
                if (onComplete != null)
                {
                    _clanSyncComplete += onComplete;
                }
                return;
            }

            _attributesInSync = attributeIds;
            // Needs rules.state to be non-null for its name. The retry wrapper is given the count
            // 3.
            _getClanAttributesAction = new RetrySuccessableAction<GetClanAttributesAction>(3, new GetClanAttributesAction(rules.state.name, _attributesInSync));
            // Reads the field when completion fires and passes the inner action to
            // OnClanAttributesFetched.
            _getClanAttributesAction.Complete += _ => OnClanAttributesFetched(_getClanAttributesAction.retryAction);
            _getClanAttributesAction.Start();
            if (onComplete != null)
            {
                _clanSyncComplete += onComplete;
            }
        }

        /// <summary>
        /// On success it applies the attributes, fires the matching callbacks and then sends any
        /// queued ids as one new fetch. The gathered callbacks wait until that last batch succeeds.
        /// Example: A is in flight with callback c1 and B is queued with c2; when A succeeds B is
        /// sent, and when B succeeds c1 and c2 run together.
        /// </summary>
        private void OnClanAttributesFetched(GetClanAttributesAction action)
        {
            if (action.success)
            {
                // Cleared first so that the queued SyncClan below starts a new fetch instead of
                // queuing into this finished one.
                _getClanAttributesAction = null;
                rules.state.FillFrom(action.attributes);
                // The server may return no equipped map, so the default field is applied after
                // every fill.
                if (string.IsNullOrEmpty(rules.state.clanInventory.GetEquippedBaseMap()))
                {
                    ClanMapUtils.SetDefaultField(rules.state.clanInventory, Env.play.rules.reference);
                }
                // Has to run before the clear below, because it reads the ids that were just
                // fetched.
                UpdateSyncFinished();
                _attributesInSync.Clear();
                if (_attributesInQueue.Count > 0)
                {
                    // Copied because SyncClan keeps the list it is given, and the Clear on the
                    // next line would otherwise empty that batch.
                    List<string> queued = new List<string>(_attributesInQueue);
                    _attributesInQueue.Clear();
                    // The queued batch is sent with no callback of its own; the callbacks gathered
                    // so far stay in _clanSyncComplete.
                    SyncClan(queued, null);
                }
                else
                {
                    LangUtils.InvokeEvent(_clanSyncComplete);
                    _clanSyncComplete = null;
                }
            }
            else
            {
                // On failure a restart-type network error is shown and a soft restart follows. The
                // queue and gathered callbacks are left as they are, and the callbacks are not
                // run.
                NetworkErrorDesc errorDesc = new NetworkErrorDesc();
                errorDesc.caption = Strings.GetParticularString("Dialog caption for network error", "Cannot Connect to Server");
                errorDesc.message = Strings.GetParticularString("Dialog message for network error", "Please check your internet connection, then restart the game");
                errorDesc.dialogType = ErrorDialogType.Restart;
                OperationError operationError = new OperationError();
                operationError.message = Strings.GetString("LID_FAILED_TO_FETCH_CLAN_ATTRIBUTES");
                errorDesc.printoutUI = operationError.GetPrintoutForUI();
                Env.networkWatchdog.ErrorDispatch(errorDesc, () =>
                {
                    Env.crittercism.LeaveBreadcrumb("soft_restart_failed_to_fetch_clan_attributes");
                    Env.SoftRestart();
                });
            }
        }

        /// <summary>
        /// For each group that shares at least one id with the fetched list, stamps its time and
        /// fires its callback. Find returns null when no id matches. Example: a fetch of just
        /// "playedCW" fires clanStateUpdated and warStateUpdated.
        /// </summary>
        private void UpdateSyncFinished()
        {
            DateTime now = Env.serverTime.UtcNow;
            if (_attributesInSync.Find(a => _clanStateParameters.Contains(a)) != null)
            {
                lastClanStateUpdate = now;
                LangUtils.InvokeEvent(clanStateUpdated);
            }
            if (_attributesInSync.Find(a => _clanWarParameters.Contains(a)) != null)
            {
                lastClanWarStateUpdate = now;
                LangUtils.InvokeEvent(warStateUpdated);
            }
            // The base group also matches the defenders-setup attribute named after the map
            // equipped now.
            if (_attributesInSync.Find(a => _clanBaseParameters.Contains(a) || string.Equals(a, Env.clan.rules.GetClanState().clanInventory.GetMapDefendersSetupAttribute())) != null)
            {
                lastClanBaseStateUpdate = now;
                LangUtils.InvokeEvent(clanBaseStateUpdated);
            }
            if (_attributesInSync.Find(a => _clanInventoryParameters.Contains(a)) != null)
            {
                lastClanInventoryStateUpdate = now;
                LangUtils.InvokeEvent(clanInventoryUpdated);
            }
        }

        /// <summary>
        /// Fetches member attributes from index 0 up to ClanMembersCountMax and fills the given
        /// clanState, not the rules state.
        /// </summary>
        public void GetClanMembers(Zenmetor.ContractKiller3.Model.ClanState clanState, System.Action onSuccess, System.Action<GetClanMembersFails> onFail)
        {
            API.GetPaginatedGroupMemberAttributes(clanState.name, "clan", ClanMemberState.ATTRIBUTE_NAMES, 0, Env.play.rules.consts.ClanMembersCountMax,
                (zenmetor.Telbeto.GetPaginatedGroupMemberAttributesMessage message) => OnGetClanMembersResponse(message, clanState, onSuccess, onFail), TIMEOUT);
        }

        /// <summary>
        /// Calls exactly one of onSuccess or onFail.
        /// </summary>
        private void OnGetClanMembersResponse(zenmetor.Telbeto.GetPaginatedGroupMemberAttributesMessage message, Zenmetor.ContractKiller3.Model.ClanState clanState, System.Action onSuccess, System.Action<GetClanMembersFails> onFail)
        {
            if (message.response.status == zenmetor.Telbeto.TelbetoResponseStatus.SUCCESS)
            {
                clanState.FillFrom(message.response.playersAndAttributes, Env.play.reference);
                onSuccess();
            }
            else
            {
                GetClanMembersFails fail = GetClanMembersFails.Fail;
                // The failure kind depends on a substring of the server's description text.
                if (message.response.description.Contains("Unable to find group with name"))
                {
                    fail = GetClanMembersFails.ClanNotExist;
                }
                ProcessError(message.response.description);
                onFail(fail);
            }
        }

        /// <summary>
        /// Asks API for up to maxCount random groups of type "clan", passing 0 and
        /// ClanMembersCountMax. On success each group is turned into a ClanState.
        /// </summary>
        public void GetRandomClans(int maxCount, System.Action<IEnumerable<Zenmetor.ContractKiller3.Model.ClanState>> onSuccess, System.Action onFail)
        {
            API.GetRandomGroups("clan", 0, Env.play.rules.consts.ClanMembersCountMax, maxCount,
                (zenmetor.Telbeto.GetRandomGroupsMessage message) => OnGetRandomClansResponse(message, onSuccess, onFail), TIMEOUT);
        }

        private void OnGetRandomClansResponse(zenmetor.Telbeto.GetRandomGroupsMessage message, System.Action<IEnumerable<Zenmetor.ContractKiller3.Model.ClanState>> onSuccess, System.Action onFail)
        {
            if (message.response.status == zenmetor.Telbeto.TelbetoResponseStatus.SUCCESS)
            {
                onSuccess(ProcessGetRandomClansResponse(message.response));
            }
            else
            {
                ProcessError(message.response.description);
                onFail();
            }
        }

        private IEnumerable<Zenmetor.ContractKiller3.Model.ClanState> ProcessGetRandomClansResponse(zenmetor.Telbeto.GetRandomGroupsResponse response)
        {
            return response.groups.ConvertAll<Zenmetor.ContractKiller3.Model.ClanState>(Zenmetor.ContractKiller3.Model.ClanState.Create);
        }

        /// <summary>
        /// Searches clans whose name starts with searchString. onSuccess gets one page plus the
        /// server's total match count for paging.
        /// </summary>
        public void SearchForClans(string searchString, int pageIndex, int pageSize, System.Action<IEnumerable<Zenmetor.ContractKiller3.Model.ClanState>, long> onSuccess, System.Action onFail)
        {
            API.SearchForGroups(zenmetor.Telbeto.SearchForGroupsRequest.SearchType.STARTS_WITH, searchString, "clan", pageSize, pageIndex,
                (zenmetor.Telbeto.SearchForGroupsMessage message) => OnSearchForClansResponse(message, onSuccess, onFail), TIMEOUT);
        }

        private void OnSearchForClansResponse(zenmetor.Telbeto.SearchForGroupsMessage message, System.Action<IEnumerable<Zenmetor.ContractKiller3.Model.ClanState>, long> onSuccess, System.Action onFail)
        {
            if (message.response.status == zenmetor.Telbeto.TelbetoResponseStatus.SUCCESS)
            {
                onSuccess(ProcessSearchForClansResponse(message.response), message.response.totalGroupsFound);
            }
            else
            {
                ProcessError(message.response.description);
                onFail();
            }
        }

        /// <summary>
        /// Each returned group is turned into a ClanState through ClanState.Create.
        /// </summary>
        private IEnumerable<Zenmetor.ContractKiller3.Model.ClanState> ProcessSearchForClansResponse(zenmetor.Telbeto.SearchForGroupsResponse response)
        {
            return response.groups.ConvertAll<Zenmetor.ContractKiller3.Model.ClanState>(Zenmetor.ContractKiller3.Model.ClanState.Create);
        }

        /// <summary>
        /// Two requests: first the join requests received by the clan, then the attributes of each
        /// requesting player.
        /// </summary>
        public void GetJoinRequests(System.Action<IEnumerable<ClanJoinRequest>> onSuccess, System.Action onFail)
        {
            API.GetReceivedJoinGroupRequests("clan",
                (zenmetor.Telbeto.GetReceivedJoinGroupRequestsMessage message) => OnGetJoinRequestsResponse(message, onSuccess, onFail), TIMEOUT);
        }

        private void OnGetJoinRequestsResponse(zenmetor.Telbeto.GetReceivedJoinGroupRequestsMessage message, System.Action<IEnumerable<ClanJoinRequest>> onSuccess, System.Action onFail)
        {
            if (message.response.status == zenmetor.Telbeto.TelbetoResponseStatus.SUCCESS)
            {
                ProcessGetJoinRequestsResponse(message.response, onSuccess, onFail);
            }
            else
            {
                ProcessError(message.response.description);
                onFail();
            }
        }

        /// <summary>
        /// With no requests it reports an empty list at once and skips the player-attributes
        /// request.
        /// </summary>
        private void ProcessGetJoinRequestsResponse(zenmetor.Telbeto.GetReceivedJoinGroupRequestsResponse response, System.Action<IEnumerable<ClanJoinRequest>> onSuccess, System.Action onFail)
        {
            if (response.requests.Count > 0)
            {
                List<ClanJoinRequest> requests = response.requests.ConvertAll<ClanJoinRequest>((zenmetor.Telbeto.ReceivedJoinGroupRequest request) =>
                {
                    ClanJoinRequest joinRequest = new ClanJoinRequest();
                    joinRequest.id = request.requestId;
                    joinRequest.playerInfo = request.playerInfo;
                    return joinRequest;
                });
                // One player id per request, in the same order, used for the batch attribute
                // query.
                List<string> playerIds = requests.ConvertAll<string>((ClanJoinRequest request) => request.playerInfo.playerId);
                zenmetor.Telbeto.Telbeto.Instance.GetAttributesForPlayers(playerIds, ClanJoinRequest.AttributeNames,
                    (zenmetor.Telbeto.GetAttributesForPlayersMessage message) => OnGetAttributesForPlayersResponse(message, requests, onSuccess, onFail), TIMEOUT);
            }
            else
            {
                onSuccess(new List<ClanJoinRequest>());
            }
        }

        private void OnGetAttributesForPlayersResponse(zenmetor.Telbeto.GetAttributesForPlayersMessage message, List<ClanJoinRequest> requests, System.Action<IEnumerable<ClanJoinRequest>> onSuccess, System.Action onFail)
        {
            if (message.response.status == zenmetor.Telbeto.TelbetoResponseStatus.SUCCESS)
            {
                onSuccess(ProcessGetAttributesForPlayersResponse(message.response, requests));
            }
            else
            {
                ProcessError(message.response.description);
                onFail();
            }
        }

        /// <summary>
        /// Matches each request to its player's attributes by player id and fills it in place; the
        /// same list is returned.
        /// </summary>
        private IEnumerable<ClanJoinRequest> ProcessGetAttributesForPlayersResponse(zenmetor.Telbeto.GetAttributesForPlayersResponse response, List<ClanJoinRequest> requests)
        {
            foreach (ClanJoinRequest request in requests)
            {
                zenmetor.Telbeto.PlayerAndAttributes playerAttributes = response.playerAndAttributesList.Find(attr => attr.playerInfo.playerId == request.playerInfo.playerId);
                request.FillFrom(playerAttributes.attributes);
            }
            return requests;
        }

        /// <summary>
        /// Deletes one join request by its id and reports success or failure.
        /// </summary>
        public void DeleteJoinRequest(ClanJoinRequest request, System.Action onSuccess, System.Action onFail)
        {
            API.DeleteJoinGroupRequest(request.id,
                (zenmetor.Telbeto.DeleteJoinGroupRequestMessage message) => OnDeleteJoinRequestResponse(message, onSuccess, onFail), TIMEOUT);
        }

        private void OnDeleteJoinRequestResponse(zenmetor.Telbeto.DeleteJoinGroupRequestMessage message, System.Action onSuccess, System.Action onFail)
        {
            if (message.response.status == zenmetor.Telbeto.TelbetoResponseStatus.SUCCESS)
            {
                onSuccess();
            }
            else
            {
                ProcessError(message.response.description);
                onFail();
            }
        }

        /// <summary>
        /// Resolves the nickname to a player with a search limited to one result, then invites that
        /// player through SendInviteByPlayerId.
        /// </summary>
        public void SendInviteByNickname(string nickname, System.Action onSuccess, System.Action<zenmetor.Telbeto.AbstractTelbetoResponseMessage> onFail)
        {
            List<string> nicknames = new List<string>();
            nicknames.Add(nickname);
            zenmetor.Telbeto.Telbeto.Instance.SearchForPlayers(zenmetor.Telbeto.PlayerCredentialType.NICKNAME, nicknames, 1,
                (zenmetor.Telbeto.SearchForPlayersMessage message) => OnSearchForPlayerResponse(message, onSuccess, onFail), TIMEOUT);
        }

        private void OnSearchForPlayerResponse(zenmetor.Telbeto.SearchForPlayersMessage message, System.Action onSuccess, System.Action<zenmetor.Telbeto.AbstractTelbetoResponseMessage> onFail)
        {
            if (message.response.status == zenmetor.Telbeto.TelbetoResponseStatus.SUCCESS)
            {
                // Only the first match is used.
                if (message.response.players.Count > 0)
                {
                    SendInviteByPlayerId(message.response.players[0].playerId, onSuccess, onFail);
                }
                else
                {
                    // With no match, the successful response is rewritten as a FAILURE carrying a
                    // fixed description, so onFail receives it in the same form as a server
                    // failure.
                    message.response.status = zenmetor.Telbeto.TelbetoResponseStatus.FAILURE;
                    message.response.description = "Internal error. Player not found.";
                    ProcessError(message.response.description);
                    onFail(message.response);
                }
            }
            else
            {
                ProcessError(message.response.description);
                onFail(message.response);
            }
        }

        /// <summary>
        /// Invites into the current clan, using the expiration from reference data converted to
        /// milliseconds.
        /// </summary>
        public void SendInviteByPlayerId(string playerId, System.Action onSuccess, System.Action<zenmetor.Telbeto.AbstractTelbetoResponseMessage> onFail)
        {
            API.SendJoinGroupInvite(rules.GetClanName(), "clan", playerId, GetInviteExpirationTimeMillis(),
                (zenmetor.Telbeto.SendJoinGroupInviteMessage message) => OnSendInviteResponse(message, onSuccess, onFail), TIMEOUT);
        }

        private void OnSendInviteResponse(zenmetor.Telbeto.SendJoinGroupInviteMessage message, System.Action onSuccess, System.Action<zenmetor.Telbeto.AbstractTelbetoResponseMessage> onFail)
        {
            if (message.response.status == zenmetor.Telbeto.TelbetoResponseStatus.SUCCESS)
            {
                onSuccess();
            }
            else
            {
                ProcessError(message.response.description);
                onFail(message.response);
            }
        }

        /// <summary>
        /// Wraps each name as a group descriptor of type "clan" and fetches all of them in one
        /// request.
        /// </summary>
        public void GetClansAttributes(List<string> clanNames, System.Action<IEnumerable<Zenmetor.ContractKiller3.Model.ClanState>> onSuccess, System.Action onFail)
        {
            List<zenmetor.Telbeto.GroupDescriptor> groups = clanNames.ConvertAll<zenmetor.Telbeto.GroupDescriptor>((string name) => new zenmetor.Telbeto.GroupDescriptor(name, "clan"));
            API.GetGroupsAttributes(groups,
                (zenmetor.Telbeto.GetGroupsAttributesMessage message) => OnGetClansAttributesResponse(message, onSuccess, onFail), TIMEOUT);
        }

        private void OnGetClansAttributesResponse(zenmetor.Telbeto.GetGroupsAttributesMessage message, System.Action<IEnumerable<Zenmetor.ContractKiller3.Model.ClanState>> onSuccess, System.Action onFail)
        {
            if (message.response.status == zenmetor.Telbeto.TelbetoResponseStatus.SUCCESS)
            {
                onSuccess(ProcessGetClansAttributesResponse(message.response));
            }
            else
            {
                ProcessError(message.response.description);
                onFail();
            }
        }

        private IEnumerable<Zenmetor.ContractKiller3.Model.ClanState> ProcessGetClansAttributesResponse(zenmetor.Telbeto.GetGroupsAttributesResponse response)
        {
            // Each group's attributes become one ClanState.
            return response.attributes.ConvertAll<Zenmetor.ContractKiller3.Model.ClanState>((zenmetor.Telbeto.GroupAttributes groupAttributes) => Zenmetor.ContractKiller3.Model.ClanState.Create(groupAttributes));
        }

        /// <summary>
        /// Fetches the player's received invites, then the attributes of each inviting clan, and
        /// returns the invites with their states attached.
        /// </summary>
        public void GetInvites(System.Action<IEnumerable<ClanInviteRequest>> onSuccess, System.Action onFail)
        {
            API.GetMyReceivedGroupInvites("clan",
                (zenmetor.Telbeto.GetMyReceivedGroupInvitesMessage message) => OnGetInvitesResponse(message, onSuccess, onFail), TIMEOUT);
        }

        private void OnGetInvitesResponse(zenmetor.Telbeto.GetMyReceivedGroupInvitesMessage message, System.Action<IEnumerable<ClanInviteRequest>> onSuccess, System.Action onFail)
        {
            if (message.response.status == zenmetor.Telbeto.TelbetoResponseStatus.SUCCESS)
            {
                ProcessGetInvitesResponse(message.response, onSuccess, onFail);
            }
            else
            {
                ProcessError(message.response.description);
                onFail();
            }
        }

        private void ProcessGetInvitesResponse(zenmetor.Telbeto.GetMyReceivedGroupInvitesResponse response, System.Action<IEnumerable<ClanInviteRequest>> onSuccess, System.Action onFail)
        {
            // With no invites it reports an empty list and skips the clan-attribute request.
            if (response.receivedGroupInvites.Count > 0)
            {
                List<ClanInviteRequest> requests = response.receivedGroupInvites.ConvertAll<ClanInviteRequest>((zenmetor.Telbeto.ReceivedGroupInvite request) =>
                {
                    ClanInviteRequest inviteRequest = new ClanInviteRequest();
                    inviteRequest.id = request.invitationId;
                    inviteRequest.clanName = request.groupName;
                    return inviteRequest;
                });
                List<string> clanNames = requests.ConvertAll<string>((ClanInviteRequest request) => request.clanName);
                GetClansAttributes(clanNames, (IEnumerable<Zenmetor.ContractKiller3.Model.ClanState> clanStates) =>
                {
                    // A failed attribute request goes straight to onFail, and the invites are not
                    // reported.
                    UpdateInviteRequestsFromClanAttributes(requests, new List<Zenmetor.ContractKiller3.Model.ClanState>(clanStates));
                    onSuccess(requests);
                }, onFail);
            }
            else
            {
                onSuccess(new List<ClanInviteRequest>());
            }
        }

        private void UpdateInviteRequestsFromClanAttributes(List<ClanInviteRequest> requests, List<Zenmetor.ContractKiller3.Model.ClanState> clanStates)
        {
            foreach (ClanInviteRequest request in requests)
            {
                // Matched by clan name; an invite whose clan is missing from the response keeps a
                // null clanState.
                request.clanState = clanStates.Find(clan => clan.name == request.clanName);
            }
        }

        /// <summary>
        /// Deletes one received invite by its id.
        /// </summary>
        public void DeleteInviteRequest(ClanInviteRequest request, System.Action onSuccess, System.Action onFail)
        {
            API.DeleteJoinGroupInvite(request.id,
                (zenmetor.Telbeto.DeleteJoinGroupInviteMessage message) => OnDeleteInviteRequestResponse(message, onSuccess, onFail), TIMEOUT);
        }

        private void OnDeleteInviteRequestResponse(zenmetor.Telbeto.DeleteJoinGroupInviteMessage message, System.Action onSuccess, System.Action onFail)
        {
            if (message.response.status == zenmetor.Telbeto.TelbetoResponseStatus.SUCCESS)
            {
                onSuccess();
            }
            else
            {
                ProcessError(message.response.description);
                onFail();
            }
        }

        /// <summary>
        /// Sends the create command and updates local state from the response before onComplete
        /// receives the status.
        /// </summary>
        public void CreateClan(string clanName, string clanDesc, string clanAnn, Zenmetor.ContractKiller3.Model.ClanState.JoinType clanJoinType, int joinMinLevel, long joinMinVP, System.Action<Cmd_createClan.Status> onComplete)
        {
            Cmd_createClan.Request.Parameters parameters = new Cmd_createClan.Request.Parameters();
            parameters.name = clanName;
            parameters.description = clanDesc;
            parameters.ann = clanAnn;
            parameters.joinType = clanJoinType;
            parameters.minLevel = joinMinLevel;
            parameters.minVP = joinMinVP;
            Env.cgs.SendCmd_createClan(parameters, (Cmd_createClan.Response response) =>
            {
                ProcessCreateClanResponse(clanName, clanDesc, clanAnn, clanJoinType, joinMinLevel, joinMinVP, response);
                onComplete(response.status);
            });
        }

        /// <summary>
        /// Success builds the clan locally with this player as leader. haveAClanAlready adopts the
        /// server's state. notEnoughCurrency changes nothing, and every other status goes to
        /// ProcessError.
        /// </summary>
        private void ProcessCreateClanResponse(string clanName, string clanDesc, string clanAnn, Zenmetor.ContractKiller3.Model.ClanState.JoinType clanJoinType, int joinMinLevel, long joinMinVP, Cmd_createClan.Response response)
        {
            switch (response.status)
            {
                case Cmd_createClan.Status.Success:
                    // The creation cost is deducted locally only once the server has reported
                    // success.
                    Env.clan.rules.PayCreatedClan();
                    // creation_time is counted in milliseconds since 1970-01-01 UTC. Example:
                    // 86,400,000 becomes 1970-01-02 00:00 UTC.
                    DateTime creationTime = DateTime.SpecifyKind(new DateTime(1970, 1, 1), DateTimeKind.Utc).AddMilliseconds(response.creation_time);
                    ClanMemberState leader = ClanMemberState.Create(rules.GetCurrentPlayerInfo(), ClanMemberState.Rank.ClanLeader, Env.play.rules.gameState, Env.play.rules.reference);
                    Zenmetor.ContractKiller3.Model.ClanState clanState = rules.CreateClan(response.creation_time, clanName, clanDesc, clanAnn, clanJoinType, joinMinLevel, joinMinVP, leader.player_info);
                    // SetState fires its callbacks before the leader is placed and added to
                    // members. ProcessPlayerInClan below fires the war and base callbacks again
                    // afterwards.
                    SetState(clanState, creationTime);
                    Env.clan.defenderRules.AssignToFreeCell(leader);
                    clanState.members.Add(leader);
                    ProcessPlayerInClan();
                    break;

                case Cmd_createClan.Status.haveAClanAlready:
                    SetState(response.state);
                    ProcessPlayerInClan();
                    break;

                case Cmd_createClan.Status.notEnoughCurrency:
                    break;

                default:
                    ProcessError(string.Format("-> createClan, response = {0}", response.status));
                    break;
            }
        }

        /// <summary>
        /// Success and NoClan both mean the player is now outside a clan, so local state is cleared
        /// before onComplete runs. Other statuses leave the state unchanged.
        /// </summary>
        public void LeaveClan(System.Action<RemoveFromClanCmdResponse.Status> onComplete)
        {
            Env.cgs.SendCmd_leaveClan(new Cmd_leaveClan.Request.Parameters(), (RemoveFromClanCmdResponse response) =>
            {
                switch (response.status)
                {
                    case RemoveFromClanCmdResponse.Status.Success:
                    case RemoveFromClanCmdResponse.Status.NoClan:
                        ProcessPlayerLeftClan(response.clanLeaveTime);
                        break;
                }
                onComplete(response.status);
            });
        }

        /// <summary>
        /// Sends the join command and applies the response locally before passing it to onComplete.
        /// </summary>
        public void JoinClan(string clanName, System.Action<Cmd_joinClan.Response> onComplete)
        {
            Cmd_joinClan.Request.Parameters parameters = new Cmd_joinClan.Request.Parameters();
            parameters.name = clanName;
            Env.cgs.SendCmd_joinClan(parameters, (Cmd_joinClan.Response response) =>
            {
                ProcessJoinClanResponse(response);
                onComplete(response);
            });
        }

        /// <summary>
        /// A new join also sends MessageClanChanged through ProcessPlayerJoinedInClan, while
        /// HAVE_CLAN_ALREADY only applies the existing clan. A null state is ignored, and
        /// leaderboards are synced after every status.
        /// </summary>
        private void ProcessJoinClanResponse(Cmd_joinClan.Response response)
        {
            switch (response.status)
            {
                case Cmd_joinClan.Status.NO_ERROR:
                    if (response.state != null)
                    {
                        SetState(response.state);
                        ProcessPlayerJoinedInClan();
                    }
                    break;

                case Cmd_joinClan.Status.HAVE_CLAN_ALREADY:
                    if (response.state != null)
                    {
                        SetState(response.state);
                        ProcessPlayerInClan();
                    }
                    break;
            }
            Env.play.SyncLeaderboards((List<LeaderboardInfo> l) => Env.leaderboards.UpdateLeaderboards(l));
        }

        /// <summary>
        /// Only on Success is the member removed locally and their leave time recorded. onComplete
        /// gets every status.
        /// </summary>
        public void KickFromClan(string userIdToKick, System.Action<RemoveFromClanCmdResponse.Status> onComplete)
        {
            Cmd_kickFromClan.Request.Parameters parameters = new Cmd_kickFromClan.Request.Parameters();
            parameters.userId = userIdToKick;
            Env.cgs.SendCmd_kickFromClan(parameters, (RemoveFromClanCmdResponse response) =>
            {
                if (response.status == RemoveFromClanCmdResponse.Status.Success)
                {
                    rules.KickFromClan(userIdToKick);
                    rules.ClanLeaveUser(userIdToKick, response.clanLeaveTime);
                }
                onComplete(response.status);
            });
        }

        /// <summary>
        /// A permission failure forces a full state refresh. Success applies the new rank and
        /// notifies about the member. Player_not_found removes that member locally.
        /// </summary>
        public void SetRankInClan(string userIdToSetRank, ClanMemberState.Rank rankToSet, System.Action<Cmd_setRankInClan.Status> onComplete)
        {
            Cmd_setRankInClan.Request.Parameters parameters = new Cmd_setRankInClan.Request.Parameters();
            parameters.userId = userIdToSetRank;
            parameters.rank = rankToSet;
            Env.cgs.SendCmd_setRankInClan(parameters, (Cmd_setRankInClan.Response response) =>
            {
                switch (response.status)
                {
                    case Cmd_setRankInClan.Status.cannot_be_permission:
                        ForceUpdateStatus(null, null);
                        break;

                    case Cmd_setRankInClan.Status.Success:
                        rules.SetRankInClan(userIdToSetRank, response.newMemberRank);
                        rules.ClanMemberChanged(rules.GetMember(userIdToSetRank));
                        // When leadership is handed over, the current player's own member entry is
                        // also reported as changed.
                        if (response.newMemberRank == ClanMemberState.Rank.ClanLeader)
                        {
                            rules.ClanMemberChanged(rules.GetCurrentMember());
                        }
                        break;

                    case Cmd_setRankInClan.Status.Player_not_found:
                        rules.KickFromClan(userIdToSetRank);
                        break;
                }
                onComplete(response.status);
            });
        }

        /// <summary>
        /// Applies the new attributes locally whatever the response holds, then calls onComplete.
        /// </summary>
        public void SetClanAttributes(string clanDesc, Zenmetor.ContractKiller3.Model.ClanState.JoinType clanJoinType, int joinMinLevel, long joinMinVP, System.Action onComplete)
        {
            Cmd_setClanAttributes.Request.Parameters parameters = new Cmd_setClanAttributes.Request.Parameters();
            parameters.description = clanDesc;
            parameters.joinType = clanJoinType;
            parameters.minLevel = joinMinLevel;
            parameters.minVP = joinMinVP;
            Env.cgs.SendCmd_setClanAttributes(parameters, (Cmd_setClanAttributes.Response response) =>
            {
                rules.SetClanAttributes(clanDesc, clanJoinType, joinMinLevel, joinMinVP);
                rules.ClanAttributesChanged(rules.state);
                onComplete();
            });
        }

        /// <summary>
        /// Applies the message locally whatever the response holds, then calls onComplete.
        /// </summary>
        public void SetClanMessageOfTheDay(string messageOfTheDay, System.Action onComplete)
        {
            Cmd_setClanMessageOfTheDay.Request.Parameters parameters = new Cmd_setClanMessageOfTheDay.Request.Parameters();
            parameters.ann = messageOfTheDay;
            Env.cgs.SendCmd_setClanMessageOfTheDay(parameters, (Cmd_setClanMessageOfTheDay.Response response) =>
            {
                rules.SetClanMessageOfTheDay(messageOfTheDay);
                rules.ClanAttributesChanged(rules.state);
                onComplete();
            });
        }

        /// <summary>
        /// onComplete receives the status together with the response's lockTimeByLeaveClan time.
        /// </summary>
        public void AcceptJoinRequest(ClanJoinRequest request, System.Action<Cmd_acceptClanJoinRequest.Status, DateTime> onComplete)
        {
            Cmd_acceptClanJoinRequest.Request.Parameters parameters = new Cmd_acceptClanJoinRequest.Request.Parameters();
            parameters.requestId = request.id;
            parameters.playerId = request.playerInfo.playerId;
            Env.cgs.SendCmd_acceptClanJoinRequest(parameters, (Cmd_acceptClanJoinRequest.Response response) =>
            {
                ProcessAcceptJoinRequestResponse(response);
                onComplete(response.status, response.lockTimeByLeaveClan);
            });
        }

        /// <summary>
        /// Only Success changes local state, by adding the accepted member.
        /// </summary>
        private void ProcessAcceptJoinRequestResponse(Cmd_acceptClanJoinRequest.Response response)
        {
            switch (response.status)
            {
                case Cmd_acceptClanJoinRequest.Status.Success:
                    rules.AcceptJoinRequest(response.member);
                    break;

                case Cmd_acceptClanJoinRequest.Status.AlreadyInClan:
                    break;

                case Cmd_acceptClanJoinRequest.Status.ClanIsFull:
                    break;
            }
        }

        /// <summary>
        /// Sends the accept command and applies the response locally before passing the status to
        /// onComplete.
        /// </summary>
        public void AcceptInviteRequest(ClanInviteRequest request, System.Action<Cmd_acceptClanInviteRequest.Status> onComplete)
        {
            Cmd_acceptClanInviteRequest.Request.Parameters parameters = new Cmd_acceptClanInviteRequest.Request.Parameters();
            parameters.requestId = request.id;
            parameters.clanName = request.clanName;
            Env.cgs.SendCmd_acceptClanInviteRequest(parameters, (Cmd_acceptClanInviteRequest.Response response) =>
            {
                ProcessAcceptInviteRequestResponse(response);
                onComplete(response.status);
            });
        }

        /// <summary>
        /// Success joins the clan as new, AlreadyHaveAClan adopts the existing one, and other
        /// statuses change nothing. Leaderboards are synced after every status.
        /// </summary>
        private void ProcessAcceptInviteRequestResponse(Cmd_acceptClanInviteRequest.Response response)
        {
            switch (response.status)
            {
                case Cmd_acceptClanInviteRequest.Status.Success:
                    SetState(response.state);
                    ProcessPlayerJoinedInClan();
                    break;

                case Cmd_acceptClanInviteRequest.Status.AlreadyHaveAClan:
                    SetState(response.state);
                    ProcessPlayerInClan();
                    break;

                case Cmd_acceptClanInviteRequest.Status.ClanNoMoreExist:
                    break;

                case Cmd_acceptClanInviteRequest.Status.ClanIsFull:
                    break;
            }
            Env.play.SyncLeaderboards((List<LeaderboardInfo> l) => Env.leaderboards.UpdateLeaderboards(l));
        }

        /// <summary>
        /// For the player's own id it answers at once from local rules and game state, with an
        /// empty clan name when not in a clan. Other players are looked up with a server command.
        /// </summary>
        public void GetPlayerStats(string playerID, Action<string, int, int, long, IUserProfileData> onComplete)
        {
            if (playerID == API.PlayerInfo.playerId)
            {
                onComplete(rules.IsInClan() ? rules.GetClanName() : string.Empty, rules.GetClanLevel(), Env.play.rules.gameState.PlayerData.Level, Env.play.rules.gameState.pvpWinPoints, new UserProfileDataLocal());
                return;
            }
            Cmd_getPlayerStats.Request.Parameters parameters = new Cmd_getPlayerStats.Request.Parameters();
            parameters.playerId = playerID;
            Env.cgs.SendCmd_getPlayerStats(parameters, (Cmd_getPlayerStats.Response s) =>
            {
                onComplete(s.clanName, s.clanLevel, s.level, s.vp, new RemoteUserProfileData(s));
            });
        }

        /// <summary>
        /// The wait modal is hidden after both outcomes. Only on success are the server time and
        /// the local limit updated.
        /// </summary>
        public void ContributionDailyLimitReset()
        {
            DialogWait.ShowModal();
            Env.cgs.SendCmd_contributionDailyLimitReset(new Cmd_contributionDailyLimitReset.Request.Parameters(), (Cmd_contributionDailyLimitReset.Response response) =>
            {
                if (response.success)
                {
                    Env.serverTime.UpdateServerTime(response.serverTime);
                    Env.clan.rules.ContributionDailyLimitReset();
                    ClanContributionScreen.HandleDailyLimitResetSuccess();
                }
                else
                {
                    ClanContributionScreen.HandleDailyLimitResetFailure();
                }
                DialogWait.HideModal();
            });
        }

        /// <summary>
        /// Applies the contribution locally only on Ok. Other results, except UnknownServerError,
        /// can only raise local clan XP to the server's value. Clan level-up here only reports
        /// analytics; onLevelUp goes to the personal check. Example: XP 950 plus a gain of 100
        /// gives 1050; if a level starts at 1000, the old level comes from 950 and the new one from
        /// 1050.
        /// </summary>
        public void ContributeCurrency(string currencyType, long cxpToGain, System.Action onLevelUp)
        {
            Cmd_clanContributeCurrency.Request.Parameters parameters = new Cmd_clanContributeCurrency.Request.Parameters();
            parameters.currencyType = currencyType;
            parameters.cxpToGain = cxpToGain;
            Env.cgs.SendCmd_clanContributeCurrency(parameters, (Cmd_clanContributeCurrency.Response response) =>
            {
                Env.serverTime.UpdateServerTime(response.serverTime);
                ContributionResult.ResultType resultType = response.contributionResult.resultType;
                if (resultType == ContributionResult.ResultType.Ok)
                {
                    rules.ContributeCurrency(currencyType, cxpToGain);
                }
                if (resultType != ContributionResult.ResultType.Ok && resultType != ContributionResult.ResultType.UnknownServerError)
                {
                    // Math.Max keeps local XP from going down.
                    rules.state.exp = Math.Max(response.contributionResult.clanXp, rules.state.exp);
                }
                if (resultType != ContributionResult.ResultType.Ok)
                {
                    ClanContributionScreen.HandleContributionError(resultType);
                    return;
                }
                // The level before the gain comes from subtracting cxpToGain from the XP that now
                // includes it.
                int oldLevel = rules.FindClanLevelByXp(rules.state.exp - cxpToGain, 1).level;
                int newLevel = rules.FindClanLevelByXp(rules.state.exp, 1).level;
                if (newLevel > oldLevel)
                {
                    Env.gameAnalytics.PROG__ALLIANCE_LEVEL_UP(newLevel);
                }
                CheckPersonalContributeLevelUp(cxpToGain, onLevelUp);
                // Finishes the contribution only if the contribution screen is still the current
                // screen.
                ClanContributionScreen screen = ScreensManager.Instance.GetCurrentScreen() as ClanContributionScreen;
                if (screen != null)
                {
                    screen.FinishContribution();
                }
            });
        }

        /// <summary>
        /// Same flow as ContributeCurrency, but the gain is computed locally from the weapons, and
        /// a clan level-up also calls onLevelUp. With both a clan and a personal level-up,
        /// onLevelUp runs twice.
        /// </summary>
        public void ContributeDroneWeapons(List<ClanContributionDroneWeaponData> droneWeapons, System.Action onLevelUp)
        {
            Cmd_clanContributeDroneWeapons.Request.Parameters parameters = new Cmd_clanContributeDroneWeapons.Request.Parameters();
            parameters.weapons = droneWeapons;
            Env.cgs.SendCmd_clanContributeDroneWeapons(parameters, (Cmd_clanContributeDroneWeapons.Response response) =>
            {
                Env.serverTime.UpdateServerTime(response.serverTime);
                long cxpToGain = rules.CalculateClanXPFromDroneWeapons(droneWeapons);
                ContributionResult.ResultType resultType = response.contributionResult.resultType;
                if (resultType == ContributionResult.ResultType.Ok)
                {
                    rules.ContributeDroneWeapons(droneWeapons);
                }
                if (resultType != ContributionResult.ResultType.Ok && resultType != ContributionResult.ResultType.UnknownServerError)
                {
                    rules.state.exp = Math.Max(response.contributionResult.clanXp, rules.state.exp);
                }
                if (resultType != ContributionResult.ResultType.Ok)
                {
                    ClanContributionScreen.HandleContributionError(resultType);
                    return;
                }
                int oldLevel = rules.FindClanLevelByXp(rules.state.exp - cxpToGain, 1).level;
                int newLevel = rules.FindClanLevelByXp(rules.state.exp, 1).level;
                if (newLevel > oldLevel)
                {
                    Env.gameAnalytics.PROG__ALLIANCE_LEVEL_UP(newLevel);
                    onLevelUp();
                }
                CheckPersonalContributeLevelUp(cxpToGain, onLevelUp);
                ClanContributionScreen screen = ScreensManager.Instance.GetCurrentScreen() as ClanContributionScreen;
                if (screen != null)
                {
                    screen.FinishContribution();
                }
            });
        }

        /// <summary>
        /// Assumes personal contribution XP already includes cxpToGain. The old level comes from XP
        /// minus the gain, and the new level from the current level.
        /// </summary>
        private void CheckPersonalContributeLevelUp(long cxpToGain, System.Action onLevelUp)
        {
            ClientPersonalRules personalRules = Env.play.rules.GetPersonalRules() as ClientPersonalRules;
            int oldLevel = personalRules.FindContributionLevelByXp(personalRules.GetContributionXP() - cxpToGain, 0).level;
            int newLevel = personalRules.GetContributionLevel();
            if (newLevel > oldLevel)
            {
                onLevelUp();
            }
        }

        /// <summary>
        /// After the server replies, the message's resources are consumed locally at the server's
        /// time and the currency sink is reported to analytics before the optional action runs.
        /// </summary>
        public void SendPushNotificationMessage(string message, System.Action action)
        {
            Cmd_sendClanPushNotification.Request.Parameters parameters = new Cmd_sendClanPushNotification.Request.Parameters();
            parameters.message = message;
            Env.cgs.SendCmd_sendClanPushNotification(parameters, (Cmd_sendClanPushNotification.Response response) =>
            {
                Env.serverTime.UpdateServerTime(response.serverTime);
                Env.play.rules.ConsumeResourcesForPushNotificationMessage(message, response.serverTime);
                PlayRules.ClanPushNotificationSettings settings = Env.play.rules.GetClanPushNotificationSettings();
                string currency = Env.play.rules.GetCurrencyRules().GetClanPushCurrency();
                Env.gameAnalytics.ECO__CURRENCY_SINK_TO_SEND_PUSH(settings.HCCost, currency);
                if (action != null)
                {
                    action();
                }
            });
        }

        /// <summary>
        /// On reconnect it rejoins the clan's group, but only when play state is loaded, no
        /// gameplay is running and the player is in a clan; the response is ignored.
        /// </summary>
        public void OnTelbeToConnected()
        {
            if (!Env.flags.Has(EnvFlags.PlayStateLoaded) || Env.flags.Has(EnvFlags.GameplayRunning))
                return;
            if (!Env.clan.rules.IsInClan())
                return;
            Env.cgs.SendCmd_joinClanGroup((DefaultResponse s) => { });
        }

        /// <summary>
        /// InitAPI runs here, and AssignPlayRules needs the API it creates. Two war-state handlers
        /// are attached: analytics and OnClanWarStateUpdated.
        /// </summary>
        public override void StartUp()
        {
            base.StartUp();
            InitAPI();
            GameMessenger.Get<MessagePlayerLeftClan>().Subscribe(this);
            GameMessenger.Get<MessageTelbeToConnected>().Subscribe(this);
            warStateUpdated += Env.gameAnalytics.OnWarStateUpdated;
            warStateUpdated += OnClanWarStateUpdated;
            _timeDoRarely = new DoRarely();
            _timeDoRarely.Reset();
        }

        /// <summary>
        /// Detaches OnClanWarStateUpdated and both message subscriptions.
        /// </summary>
        public override void ShutDown()
        {
            base.ShutDown();
            warStateUpdated -= OnClanWarStateUpdated;
            GameMessenger.Get<MessagePlayerLeftClan>().Unsubscribe(this);
            GameMessenger.Get<MessageTelbeToConnected>().Unsubscribe(this);
        }

        /// <summary>
        /// Stops the full and attribute fetches and clears all sync bookkeeping and the war request
        /// flag, so no callback gathered earlier will run. The rules objects, the members action
        /// and the war edge flag are kept.
        /// </summary>
        public void Reset()
        {
            _clanSyncComplete = null;
            if (_getFullClanState != null)
            {
                _getFullClanState.TerminateIfRunning();
            }
            _getFullClanState = null;
            if (_getClanAttributesAction != null)
            {
                _getClanAttributesAction.TerminateIfRunning();
            }
            _getClanAttributesAction = null;
            _updateClanWarInProgress = false;
            _attributesInSync.Clear();
            _attributesInQueue.Clear();
            if (warRules != null)
            {
                warRules.Reset();
            }
            SetAcceptPushes(false);
        }

        /// <summary>
        /// Mirrors the player's own XP gain into their member entry when in a clan.
        /// </summary>
        public void ProcessPlayerExperienceChanged(int addedExp)
        {
            if (rules.IsInClan())
            {
                rules.AddCurrentMemberExperience(addedExp);
                rules.ClanMemberChanged(rules.GetCurrentMember());
            }
        }

        /// <summary>
        /// Mirrors the player's own VP gain into their member entry when in a clan.
        /// </summary>
        public void ProcessPlayerVPChanged(int addedVP)
        {
            if (rules.IsInClan())
            {
                rules.AddCurrentMemberVP(addedVP);
                rules.ClanMemberChanged(rules.GetCurrentMember());
            }
        }

        /// <summary>
        /// Copies the new nickname into the player's own member entry when in a clan.
        /// </summary>
        public void ProcessPlayerNicknameChanged(string newNickname)
        {
            if (rules.IsInClan())
            {
                rules.GetCurrentMember().player_info.nickName = newNickname;
                rules.ClanMemberChanged(rules.GetCurrentMember());
            }
        }

        /// <summary>
        /// Applies the cheat locally after any response, then calls onApply.
        /// </summary>
        public void Cheat(ClanCheat clanCheat, System.Action onApply = null)
        {
            Cmd_clanCheat.Request.Parameters parameters = new Cmd_clanCheat.Request.Parameters();
            parameters.cheat = clanCheat;
            Env.cgs.SendCmd_clanCheat(parameters, (Cmd_clanCheat.Response s) =>
            {
                rules.Cheat(clanCheat);
                LangUtils.InvokeEvent(onApply);
            });
        }

        /// <summary>
        /// Stores the slot's start time for today as a string; TryToShowClanSeasonStart compares
        /// against it so the war-start dialog appears once per slot.
        /// </summary>
        public void RegisterLastWarSlotTime(ClanWarSeasonRef.TimeSlot slot)
        {
            if (slot != null)
            {
                string slotTime = slot.GetStartTimeForDate(Env.serverTime.UtcNow).ToString();
                PlayerPrefs.SetString("last_war_slot_time", slotTime);
            }
        }

        /// <summary>
        /// Stores the season id that TryToShowClanSeasonStart compares against, so the season
        /// dialog appears once per event.
        /// </summary>
        private void RegisterLastShowedSeason(string eventId)
        {
            PlayerPrefs.SetString("last_showed_season_id", eventId);
        }

        /// <summary>
        /// Reads a stored result: above 0 shows a victory with that amount, -1 shows a defeat, and
        /// -2 is the empty value. The value is reset to -2 afterwards, so each result is shown
        /// once, and any other value is just cleared.
        /// </summary>
        public void TryToShowClanWarTrophiesReward()
        {
            // No dialog while no screen manager exists or a tutorial is blocking dialogs.
            if (!ScreensManager.Exists()
                || TutorialProps.DroneTutorialInProgress
                || TutorialProps.SupportDroneTutorialInProgress
                || (TutorialProps.EliteModeTutorialInProgress && !Env.eliteModeTutorial.CanShowDialogs)
                || (TutorialProps.MDUTutorialInProgress && !Env.mduTutorial.CanShowDialogs))
                return;

            int reward = PlayerPrefs.GetInt("clan_war_trophies_reward", -2);
            if (reward > 0)
            {
                ClanWarFightVictory.Create(reward);
            }
            else if (reward == -1)
            {
                ClanWarFightDefeat.Create();
            }
            PlayerPrefs.SetInt("clan_war_trophies_reward", -2);
        }

        /// <summary>
        /// Needs an active clan wars season. A war-start dialog for a slot not yet seen takes
        /// priority and suppresses the season dialog, but the season id is still recorded, so that
        /// season's dialog is not shown later.
        /// </summary>
        public void TryToShowClanSeasonStart()
        {
            if (!ScreensManager.Exists()
                || TutorialProps.DroneTutorialInProgress
                || TutorialProps.SupportDroneTutorialInProgress
                || (TutorialProps.EliteModeTutorialInProgress && !Env.eliteModeTutorial.CanShowDialogs)
                || (TutorialProps.MDUTutorialInProgress && !Env.mduTutorial.CanShowDialogs))
                return;

            bool seasonActive = Env.leaderboards.GetCurrentEventRef(Zenmetor.ContractKiller3.Model.EventType.ClanWarsSeasonEvent) != null && Env.clan.rules.HasActiveClanSeason();
            if (!seasonActive)
                return;

            bool canShowSeasonDialog = true;
            bool warFinished = warRules.IsWarFinished(Env.serverTime.UtcNow);
            // Example: in a clan, war unfinished, active slot starting 18:00 today, stored value
            // from yesterday's slot, so the strings differ and the war dialog is shown.
            if (rules.IsInClan() && !warFinished)
            {
                ClanWarSeasonRef.TimeSlot slot = warRules.GetCurrentActiveTimeSlot(Env.serverTime.UtcNow);
                if (slot != null)
                {
                    string slotTime = slot.GetStartTimeForDate(Env.serverTime.UtcNow).ToString();
                    string lastSlotTime = PlayerPrefs.GetString("last_war_slot_time", string.Empty);
                    if (!slotTime.Equals(lastSlotTime))
                    {
                        canShowSeasonDialog = false;
                        RegisterLastWarSlotTime(slot);
                        ClanWarStartDialog.Create(Strings.GetString("LID_WAR_BEGINS_TITLE"), Strings.GetString("LID_WAR_BEGINS_MESSAGE"), Strings.GetString("LID_TO_WAR"), () =>
                        {
                            ScreensManager.Instance.SwitchTo<ClansScreen>(null, (ClansScreen screen) =>
                            {
                                // Finds the tab control by its child path and selects the first
                                // active button whose name contains "ClanWarsPageButton".
                                Transform tabsTransform = screen.transform.FindChild("Main/Tabs");
                                if (tabsTransform != null)
                                {
                                    NGUIControlsLibrary.TabControl tabs = tabsTransform.GetComponent<NGUIControlsLibrary.TabControl>();
                                    foreach (NGUIControlsLibrary.TabButton button in tabs.Items)
                                    {
                                        if (!button.gameObject.activeSelf)
                                            continue;
                                        if (button.name.IndexOf("ClanWarsPageButton") != -1)
                                        {
                                            tabs.SelectedItem = button;
                                            break;
                                        }
                                    }
                                }
                            });
                        });
                    }
                }
            }

            // The season dialog is tied to the current event id, so each new season can show it
            // once.
            string eventId = Env.leaderboards.GetCurrentEventId(Zenmetor.ContractKiller3.Model.EventType.ClanWarsSeasonEvent);
            if (!string.IsNullOrEmpty(eventId))
            {
                string lastShowedSeason = PlayerPrefs.GetString("last_showed_season_id", string.Empty);
                if (!eventId.Equals(lastShowedSeason))
                {
                    RegisterLastShowedSeason(eventId);
                    if (canShowSeasonDialog)
                    {
                        ClanWarStartDialog.Create(Strings.GetString("LID_SEASON_BEGINS_TITLE"), Strings.GetString("LID_SEASON_BEGINS_MESSAGE"), Strings.GetString("LID_TO_SESON"), () =>
                        {
                            ScreensManager.Instance.SwitchTo<ClansScreen>();
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Uses the Telbeto-backed API when online and the offline one otherwise.
        /// </summary>
        private void InitAPI()
        {
            if (Env.props.Online)
            {
                API = new ClanAPITelbeTo();
            }
            else
            {
                API = new ClanAPIOffline();
            }
        }

        /// <summary>
        /// Runs on every warStateUpdated and acts only on a change. false to true sends the started
        /// message and tries the season dialogs; true to false sends the ended message and clears
        /// the battle log.
        /// </summary>
        private void OnClanWarStateUpdated()
        {
            bool warInProgress = IsClanWarInProgress();
            if (!_haveStartedClanWar && warInProgress)
            {
                GameMessenger.Get<MessageClanWarStarted>().Send();
                TryToShowClanSeasonStart();
            }
            else if (_haveStartedClanWar && !warInProgress)
            {
                GameMessenger.Get<MessageClanWarEnded>().Send();
                warRules.ClearClanWarBattleLog();
            }
            _haveStartedClanWar = warInProgress;
        }

        private void ProcessError(string errorString)
        {
        }

        /// <summary>
        /// Refreshes current events, announces the clan, enables pushes and fires the war and base
        /// callbacks, which also re-runs the war edge check.
        /// </summary>
        private void ProcessPlayerInClan()
        {
            Env.leaderboards.UpdateCurrentEvents();
            GameMessenger.Get<MessagePlayerJoinedClan>().Send();
            SetAcceptPushes(true);
            LangUtils.InvokeEvent(warStateUpdated);
            LangUtils.InvokeEvent(clanBaseStateUpdated);
        }

        /// <summary>
        /// Used for a fresh join, which also sends the clan-changed message.
        /// </summary>
        private void ProcessPlayerJoinedInClan()
        {
            GameMessenger.Get<MessageClanChanged>().Send();
            ProcessPlayerInClan();
        }

        /// <summary>
        /// Records the leave for the player's own id and sends the left-clan message, which this
        /// service also receives, before SetState(null) clears the state. If delivery is immediate,
        /// OnPlayerLeftClan still sees the player in the clan.
        /// </summary>
        private void ProcessPlayerLeftClan(DateTime clanLeaveTime)
        {
            rules.ClanLeaveUser(Env.clan.API.PlayerInfo.playerId, clanLeaveTime);
            GameMessenger.Get<MessagePlayerLeftClan>().Send(clanLeaveTime);
            SetAcceptPushes(false);
            SetState(null);
        }

        /// <summary>
        /// The reference value is in seconds and the invite call takes milliseconds. Example:
        /// "86400" gives 86,400,000.
        /// </summary>
        private long GetInviteExpirationTimeMillis()
        {
            string expirationSeconds = RefUtils.GetString(Env.play.reference, INVITE_EXPIRATION_PARAM_NAME);
            return long.Parse(expirationSeconds) * 1000L;
        }

        private void SetAcceptPushes(bool enabled)
        {
            pushesAccepted = enabled;
        }

        /// <summary>
        /// Handles the left-clan message. The rules null check covers messages that arrive before
        /// AssignPlayRules has run.
        /// </summary>
        public void OnPlayerLeftClan(DateTime clanLeaveTime)
        {
            if (rules != null && rules.IsInClan())
            {
                rules.LeaveClan(rules.GetCurrentMember().player_info.playerId, clanLeaveTime);
            }
        }

        /// <summary>
        /// After the game has started, each period allowed by DoEvery(30f) triggers a non-forced
        /// UpdateClanWar, which then applies its own guards.
        /// </summary>
        public override void Update()
        {
            if (!Env.flags.Has(EnvFlags.GameStarted))
                return;
            if (_timeDoRarely.DoEvery(30f))
            {
                Env.clan.UpdateClanWar(null);
            }
        }
    }
}
