/*
 * Queues commands for the game server and sends them one at a time from the per-frame Update. The
 * SendCmd_ wrappers build a command object, subscribe the caller's callback to its OnResponse
 * event and pass it to AddCmdToQueue. AddCmdToQueue drops duplicate unique commands and stamps the
 * queue time. Update picks the oldest command still waiting to start, but only when no other
 * command is awaiting a response and the network flow is idle. It gives that command a running id
 * and hands it to Env.netflow, then lets in-flight commands update themselves. A "resend later"
 * reply takes the command out of the queue and queues it again after a delay, once gameplay has
 * stopped.
 */
using System;
using System.Collections.Generic;
using Zenmetor.AOps;
using Zenmetor.ContractKiller3.Game.Server;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Linq;

namespace Services {
  /// <summary>
  /// Client-side service that turns game actions into queued server commands. The SendCmd_ methods
  /// are virtual, so a derived service can replace how individual commands are built or sent.
  /// </summary>
  public class CGS : Service {

    /// <summary>
    /// Holds commands in every state: waiting to start, sent and awaiting a response, and answered.
    /// List order decides which command Update sends next. In this class an entry leaves only
    /// through RemoveFromQueue, the 1000-entry trim in Update, or Restart.
    /// </summary>
    List<Cmd> cmdQueue = new List<Cmd>();

    public CGS() {
    }

    /// <summary>
    /// Subscribes the callback before queuing, so it is attached before the command can be sent.
    /// Nothing goes out during this call; the request is sent on a later Update, and only after
    /// every command queued ahead of it has been handled.
    /// </summary>
    public virtual void SendCmd_load(Cmd_load.Request.Parameters args, Action<Cmd_load.Response> onResponse) {
      var cmd = new Cmd_load(args);
      cmd.OnResponse += onResponse;
      // AddCmdToQueue can silently drop a command that counts as a duplicate, and a dropped
      // command's callback is not run by this class.
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_startSession(Cmd_startSession.Request.Parameters args, Action<Cmd_startSession.Response> onResponse) {
      var cmd = new Cmd_startSession(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }
      
    /// <summary>
    /// Response type is the shared IAPResponse rather than a type nested in the command, so one
    /// handler can serve this and the GVS validation below.
    /// </summary>
    public virtual void SendCmd_validateIAP(Cmd_validateIAP.Request.Parameters args, Action<IAPResponse> onResponse) {
      var cmd = new Cmd_validateIAP(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    /// <summary>
    /// The product id goes to the command's constructor as a separate argument next to the request
    /// parameters.
    /// </summary>
    public virtual void SendCmd_IAPValidateGVS(Cmd_IAPValidateGVS.Request.Parameters args, string productId, Action<IAPResponse> onResponse) {
      var cmd = new Cmd_IAPValidateGVS(args, productId);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    /// <summary>
    /// Same shape as the GVS variant, but the callback receives a GSSIAPResponse.
    /// </summary>
    public virtual void SendCmd_IAPValidateGSS(Cmd_IAPValidateGSS.Request.Parameters args, string productId, Action<GSSIAPResponse> onResponse) {
      var cmd = new Cmd_IAPValidateGSS(args, productId);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }
      
    public virtual void SendCmd_cheat(Cmd_cheat.Request.Parameters args, Action<Cmd_cheat.Response> onResponse) {
      var cmd = new Cmd_cheat(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_clanCheat(Cmd_clanCheat.Request.Parameters args, Action<Cmd_clanCheat.Response> onResponse) {
      var cmd = new Cmd_clanCheat(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_cheatAddTrophies(Cmd_cheatAddTrophies.Request.Parameters args, Action<Cmd_cheatAddTrophies.Response> onResponse) {
      var cmd = new Cmd_cheatAddTrophies(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_cheatChangeBlockingTime(Cmd_cheatChangeBlockingTime.Request.Parameters args, Action<Cmd_cheatChangeBlockingTime.Response> onResponse) {
      var cmd = new Cmd_cheatChangeBlockingTime(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }
      
    public virtual void SendCmd_startMission(Cmd_startMission.Request.Parameters args, Action<Cmd_startMission.Response> onResponse) {
      var cmd = new Cmd_startMission(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }
      
    public virtual void SendCmd_finishMission(Cmd_finishMission.Request.Parameters args, Action<Cmd_finishMission.Response> onResponse) {
      var cmd = new Cmd_finishMission(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    /// <summary>
    /// Takes no request parameters, and the callback is a plain Action with no response object.
    /// </summary>
    public virtual void SendCmd_findWGOpponent(Action onResponse) {
      var cmd = new Cmd_findWGOpponent();
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_findOpponent(Cmd_findOpponent.Request.Parameters args, Action<Cmd_findOpponent.Response> onResponse) {
      var cmd = new Cmd_findOpponent(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_startDuel(Cmd_startDuel.Request.Parameters args, Action<Cmd_startDuel.Response> onResponse) {
      var cmd = new Cmd_startDuel(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_finishDuel(Cmd_finishDuel.Request.Parameters args, Action<Cmd_finishDuel.Response> onResponse) {
      var cmd = new Cmd_finishDuel(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_upsightValidate(UpsightValidateCmdParams args, Action<DefaultResponse> onResponse) {
      var cmd = new Cmd_upsightValidate(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_buyWeaponUpgrade(Cmd_buyWeaponUpgrade.Request.Parameters args, Action<Cmd_buyWeaponUpgrade.Response> onResponse) {
      var cmd = new Cmd_buyWeaponUpgrade(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_buyBaseUpgrade(Cmd_buyBaseUpgrade.Request.Parameters args, Action<Cmd_buyBaseUpgrade.Response> onResponse) {
      var cmd = new Cmd_buyBaseUpgrade(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_buyArmor(Cmd_buyArmor.Request.Parameters args, Action<Cmd_buyArmor.Response> onResponse) {
      var cmd = new Cmd_buyArmor(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_buyWeapon(Cmd_buyWeapon.Request.Parameters args, Action<Cmd_buyWeapon.Response> onResponse) {
      var cmd = new Cmd_buyWeapon(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }
      
    public virtual void SendCmd_buySupportDroneWeapon(Cmd_buySupportDroneWeapon.Request.Parameters args, Action<Cmd_buySupportDroneWeapon.Response> onResponse) {
      var cmd = new Cmd_buySupportDroneWeapon(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_evolveTrap(Cmd_evolveTrap.Request.Parameters args, Action<Cmd_evolveTrap.Response> onResponse) {
      var cmd = new Cmd_evolveTrap(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }
      
    public virtual void SendCmd_fuseItem(Cmd_fuseItem.Request.Parameters args, Action<Cmd_fuseItem.Response> onResponse) {
      var cmd = new Cmd_fuseItem(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_buyBaseUnitSet(Cmd_buyBaseUnitSet.Request.Parameters args, Action<Cmd_buyBaseUnitSet.Response> onResponse) {
      var cmd = new Cmd_buyBaseUnitSet(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    /// <summary>
    /// onResponse defaults to null. Adding a null delegate to an event leaves its invocation list
    /// unchanged, so a caller can queue this purchase without any handler.
    /// </summary>
    public virtual void SendCmd_buyCountable(Cmd_buyCountable.Request.Parameters args, Action<Cmd_buyCountable.Response> onResponse = null) {
      var cmd = new Cmd_buyCountable(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }
      
    public virtual void SendCmd_buyItemPack(Cmd_buyItemPack.Request.Parameters args, Action<Cmd_buyItemPack.Response> onResponse) {
      var cmd = new Cmd_buyItemPack(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }
      
    public virtual void SendCmd_equipItem(Cmd_equipItem.Request.Parameters args, Action<Cmd_equipItem.Response> onResponse) {
      var cmd = new Cmd_equipItem(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_buyAndOpenMysteryBox(Cmd_buyAndOpenMysteryBox.Request.Parameters args, Action<Cmd_buyAndOpenMysteryBox.Response> onResponse) {
      var cmd = new Cmd_buyAndOpenMysteryBox(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_unlockRepeatableMissionsSet(Cmd_unlockRepeatableMissionsSet.Request.Parameters args, Action<Cmd_unlockRepeatableMissionsSet.Response> onResponse) {
      var cmd = new Cmd_unlockRepeatableMissionsSet(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }
      
    public virtual void SendCmd_consumeEnergyItem(Cmd_consumeEnergyItem.Request.Parameters args, Action<Cmd_consumeEnergyItem.Response> onResponse) {
      var cmd = new Cmd_consumeEnergyItem(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }
      
    public virtual void SendCmd_craftItem(Cmd_craftItem.Request.Parameters args, Action<Cmd_craftItem.Response> onResponse) {
      var cmd = new Cmd_craftItem(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }
      
    public virtual void SendCmd_setTutorialStep(Cmd_setTutorialStep.Request.Parameters args, Action<Cmd_setTutorialStep.Response> onResponse) {
      var cmd = new Cmd_setTutorialStep(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_leaderboardsSync(Cmd_leaderboardsSync.Request.Parameters args, Action<Cmd_leaderboardsSync.Response> onResponse) {
      var cmd = new Cmd_leaderboardsSync(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_setGameSettings(Cmd_setGameSettings.Request.Parameters args, Action<Cmd_setGameSettings.Response> onResponse) {
      var cmd = new Cmd_setGameSettings(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }
      
    public virtual void SendCmd_changeNickname(Cmd_changeNickname.Request.Parameters args, Action<Cmd_changeNickname.Response> onResponse) {
      var cmd = new Cmd_changeNickname(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    /// <summary>
    /// The only wrapper that sets UniquenessDomain and IsTimeCritical. When the command is an
    /// IUniqueCommand, HasDuplicates compares these two values. Two calls with equal domains and
    /// isTimeCritical false queue only once while the first is still in the list. With
    /// isTimeCritical true, the second is dropped only if the first has not yet started.
    /// </summary>
    public virtual void SendCmd_checkPartnerCurrency(Cmd_checkPartnerCurrency.Request.Parameters args, Action<Cmd_checkPartnerCurrency.Response> onResponse, System.Object domainOfUniqueness, bool isTimeCritical) {
      var cmd = new Cmd_checkPartnerCurrency(args)
                    {
                        UniquenessDomain = domainOfUniqueness,
                        IsTimeCritical = isTimeCritical
                    };
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }
      
    public virtual void SendCmd_markMailMessagesAsRead(Cmd_markMailMessagesAsRead.Request.Parameters args, Action<Cmd_markMailMessagesAsRead.Response> onResponse) {
      var cmd = new Cmd_markMailMessagesAsRead(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_pushNotificationsButtonPressed(Cmd_pushNotificationsButtonPressed.Request.Parameters args, Action<Cmd_pushNotificationsButtonPressed.Response> onResponse) {
      var cmd = new Cmd_pushNotificationsButtonPressed(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_ratedOrDeniedButtonPressed(Cmd_ratedOrDeniedButtonPressed.Request.Parameters args, Action<Cmd_ratedOrDeniedButtonPressed.Response> onResponse) {
      var cmd = new Cmd_ratedOrDeniedButtonPressed(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_ratedPost(Cmd_ratedPost.Request.Parameters args, Action<Cmd_ratedPost.Response> onResponse) {
      var cmd = new Cmd_ratedPost(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }
      
    public virtual void SendCmd_collectSupply(Cmd_collectSupply.Request.Parameters args, Action<Cmd_collectSupply.Response> onResponse) {
      var cmd = new Cmd_collectSupply(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_verifyVIPEventReward(Cmd_verifyVIPEventReward.Request.Parameters args, Action<Cmd_verifyVIPEventReward.Response> onResponse) {
      var cmd = new Cmd_verifyVIPEventReward(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }
      
    public virtual void SendCmd_sendDefenseBragMail(Cmd_sendDefenseBragMail.Request.Parameters args, Action<Cmd_sendDefenseBragMail.Response> onResponse) {
      var cmd = new Cmd_sendDefenseBragMail(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    /// <summary>
    /// The command is constructed with no arguments, so the contents of args do not reach it.
    /// </summary>
    public virtual void SendCmd_debugGetCgsDetails(Cmd_debugGetCgsDetails.Request.Parameters args, Action<Cmd_debugGetCgsDetails.Response> onResponse) {
      var cmd = new Cmd_debugGetCgsDetails();
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_buyRegionUnlock(Cmd_buyRegionUnlock.Request.Parameters args, Action<Cmd_buyRegionUnlock.Response> onResponse) {
      var cmd = new Cmd_buyRegionUnlock(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }
      
    public virtual void SendCmd_saveDoubleCVAMission(Cmd_saveDoubleCVAMission.Request.Parameters args, Action<Cmd_saveDoubleCVAMission.Response> onResponse) {
      var cmd = new Cmd_saveDoubleCVAMission(args);
      cmd.OnResponse += onResponse;   

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_completeDroneTutorial(Cmd_completeDroneTutorial.Request.Parameters args, Action<Cmd_completeDroneTutorial.Response> onResponse) {
      var cmd = new Cmd_completeDroneTutorial(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }
      
    public virtual void SendCmd_completeSupportDroneTutorial(Cmd_completeSupportDroneTutorial.Request.Parameters args, Action<Cmd_completeSupportDroneTutorial.Response> onResponse) {
      var cmd = new Cmd_completeSupportDroneTutorial(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_startChallengeDuel(Cmd_startChallengeDuel.Request.Parameters args, Action<Cmd_startChallengeDuel.Response> onResponse) {
      var cmd = new Cmd_startChallengeDuel(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_finishChallengeDuel(Cmd_finishChallengeDuel.Request.Parameters args, Action<Cmd_finishChallengeDuel.Response> onResponse) {
      var cmd = new Cmd_finishChallengeDuel(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }
      
    public virtual void SendCmd_giveDoMobReward(Cmd_giveDoMobReward.Request.Parameters args, Action<Cmd_giveDoMobReward.Response> onResponse) {
      var cmd = new Cmd_giveDoMobReward(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }
      
    public virtual void SendCmd_buyBodySkin(Cmd_buyBodySkin.Request.Parameters args, Action<Cmd_buyBodySkin.Response> onResponse) {
      var cmd = new Cmd_buyBodySkin(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }
      
    /// <summary>
    /// Returns the command's operation instead of taking a callback, so the caller observes the
    /// response through the returned IFunc. The command is queued before the operation is handed
    /// back.
    /// </summary>
    public virtual IFunc<Cmd_joinSMMRoom.Response> SendCmd_joinRoom(Cmd_joinSMMRoom.Request.Parameters args) {
      var cmd = new Cmd_joinSMMRoom(args);
      AddCmdToQueue(cmd);

      return cmd.operation;
    }

    public virtual void SendCmd_leaveRoom(Cmd_leaveRoom.Request.Parameters args, Action<Cmd_leaveRoom.Response> onResponse) {
      var cmd = new Cmd_leaveRoom(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    /// <summary>
    /// Uses the same operation-returning pattern as SendCmd_joinRoom, so the result is read from
    /// the returned IFunc.
    /// </summary>
    public virtual IFunc<Cmd_startSyncPVPMission.Response> SendCmd_startSyncPVPMission(Cmd_startSyncPVPMission.Request.Parameters args) {
      var cmd = new Cmd_startSyncPVPMission(args);
      AddCmdToQueue(cmd);

      return cmd.operation;
    }
      
    public virtual void SendCmd_finishSyncPVPMission(Cmd_finishSyncPVPMisssion.Request.Parameters args, Action<Cmd_finishSyncPVPMisssion.Response> onResponse) {
      var cmd = new Cmd_finishSyncPVPMisssion(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }
      
    public virtual void SendCmd_sendClanPushNotification(Cmd_sendClanPushNotification.Request.Parameters args, Action<Cmd_sendClanPushNotification.Response> onResponse) {
      var cmd = new Cmd_sendClanPushNotification(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_createClan(Cmd_createClan.Request.Parameters args, Action<Cmd_createClan.Response> onResponse) {
      var cmd = new Cmd_createClan(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    /// <summary>
    /// Leaving and kicking share RemoveFromClanCmdResponse, so one handler can process both removal
    /// paths.
    /// </summary>
    public virtual void SendCmd_leaveClan(Cmd_leaveClan.Request.Parameters args, Action<RemoveFromClanCmdResponse> onResponse) {
      var cmd = new Cmd_leaveClan(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_joinClan(Cmd_joinClan.Request.Parameters args, Action<Cmd_joinClan.Response> onResponse) {
      var cmd = new Cmd_joinClan(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_kickFromClan(Cmd_kickFromClan.Request.Parameters args, Action<RemoveFromClanCmdResponse> onResponse) {
      var cmd = new Cmd_kickFromClan(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_setRankInClan(Cmd_setRankInClan.Request.Parameters args, Action<Cmd_setRankInClan.Response> onResponse) {
      var cmd = new Cmd_setRankInClan(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_setClanAttributes(Cmd_setClanAttributes.Request.Parameters args, Action<Cmd_setClanAttributes.Response> onResponse) {
      var cmd = new Cmd_setClanAttributes(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_setClanMessageOfTheDay(Cmd_setClanMessageOfTheDay.Request.Parameters args, Action<Cmd_setClanMessageOfTheDay.Response> onResponse) {
      var cmd = new Cmd_setClanMessageOfTheDay(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }
      
    public virtual void SendCmd_acceptClanJoinRequest(Cmd_acceptClanJoinRequest.Request.Parameters args, Action<Cmd_acceptClanJoinRequest.Response> onResponse) {
      var cmd = new Cmd_acceptClanJoinRequest(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_acceptClanInviteRequest(Cmd_acceptClanInviteRequest.Request.Parameters args, Action<Cmd_acceptClanInviteRequest.Response> onResponse) {
      var cmd = new Cmd_acceptClanInviteRequest(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_getPlayerStats(Cmd_getPlayerStats.Request.Parameters args, Action<Cmd_getPlayerStats.Response> onResponse) {
      var cmd = new Cmd_getPlayerStats(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_buyAndRefillChallenges(Cmd_buyAndRefillChallenges.Request.Parameters args, Action<Cmd_buyAndRefillChallenges.Response> onResponse) {
      var cmd = new Cmd_buyAndRefillChallenges(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_clanContributeCurrency(Cmd_clanContributeCurrency.Request.Parameters args, Action<Cmd_clanContributeCurrency.Response> onResponse) {
      var cmd = new Cmd_clanContributeCurrency(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_clanContributeDroneWeapons(Cmd_clanContributeDroneWeapons.Request.Parameters args, Action<Cmd_clanContributeDroneWeapons.Response> onResponse) {
      var cmd = new Cmd_clanContributeDroneWeapons(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }
      
    public virtual void SendCmd_contributionDailyLimitReset(Cmd_contributionDailyLimitReset.Request.Parameters args, Action<Cmd_contributionDailyLimitReset.Response> onResponse) {
      var cmd = new Cmd_contributionDailyLimitReset(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_buyClanItem(Cmd_buyClanItem.Request.Parameters args, Action<Cmd_buyClanItem.Response> onResponse) {
      var cmd = new Cmd_buyClanItem(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_equipClanBaseMap(Cmd_equipClanBaseMap.Request.Parameters args, Action<Cmd_equipClanBaseMap.Response> onResponse) {
      var cmd = new Cmd_equipClanBaseMap(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }
    
    public virtual void SendCmd_SubsValidate(Cmd_SubsValidate.Request.Parameters args, Action<Cmd_SubsValidate.Response> onResponse) {
      var cmd = new Cmd_SubsValidate(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_fbLogin(Cmd_fbLogin.Request.Parameters args, Action<Cmd_fbLogin.Response> onResponse) {
      var cmd = new Cmd_fbLogin(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }
    
    public virtual void SendCmd_fbMessage(Cmd_fbMessage.Request.Parameters args, Action<Cmd_fbMessage.Response> onResponse) {
      var cmd = new Cmd_fbMessage(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }
    
    public virtual void SendCmd_fbUpdate(Cmd_fbUpdate.Request.Parameters args, Action<Cmd_fbUpdate.Response> onResponse) {
      var cmd = new Cmd_fbUpdate(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_fbReceive(Cmd_fbReceive.Request.Parameters args, Action<Cmd_fbReceive.Response> onResponse) {
      var cmd = new Cmd_fbReceive(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }
      
    /// <summary>
    /// Takes no request parameters; the command is built with its default constructor.
    /// </summary>
    public virtual void SendCmd_lockClanBase(Action<Cmd_lockClanBase.Response> onResponse) {
      var cmd = new Cmd_lockClanBase();
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    /// <summary>
    /// Receives a full request object rather than a Parameters instance and passes it straight to
    /// the command.
    /// </summary>
    public virtual void SendCmd_updateClanBaseSetup(Cmd_updateClanBaseSetup.Request req, Action<Cmd_updateClanBaseSetup.Response> onResponse) {
      var cmd = new Cmd_updateClanBaseSetup(req);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_unlockClanBase(Action<Cmd_unlockClanBase.Response> onResponse) {
      var cmd = new Cmd_unlockClanBase();
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }
      
    public virtual void SendCmd_startFight(StartFightCmdParams args, Action<StartFightCmdResponse> onResponse) {
      var cmd = new Cmd_startFight(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }
      
    public virtual void SendCmd_finishFight(FinishFightCmdParams args, Action<FinishFightCmdResponse> onResponse) {
      var cmd = new Cmd_finishFight(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_updateClanWar(Action<UpdateClanWarCmdResponse> onResponse) {
      var cmd = new Cmd_updateClanWar();
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }
      
    /// <summary>
    /// Throws InvalidOperationException and queues nothing. Because the method is virtual, a
    /// derived service can override it to send the command.
    /// </summary>
    public virtual void SendCmd_forceClanWar(Action<ForceClanWarCmdResponse> onResponse) {
      throw new InvalidOperationException("This command can be called only in cheat build");
    }
    
    /// <summary>
    /// Throws InvalidOperationException like SendCmd_forceClanWar; the callback is never subscribed
    /// or run.
    /// </summary>
    public virtual void SendCmd_forceStopClanWar(Action<ForceStopClanWarCmdResponse> onResponse) {
      throw new InvalidOperationException("This command can be called only in cheat build");
    }

    public virtual void SendCmd_changeSchedulingWarSlots(Cmd_changeSchedulingWarSlots.Request.Parameters args, Action<Cmd_changeSchedulingWarSlots.Response> onResponse) {
      var cmd = new Cmd_changeSchedulingWarSlots(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_changeWarSlots(Cmd_changeWarSlots.Request.Parameters args, Action<Cmd_changeWarSlots.Response> onResponse) {
      var cmd = new Cmd_changeWarSlots(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    /// <summary>
    /// Throws InvalidOperationException and queues nothing, the same as the other force commands.
    /// </summary>
    public virtual void SendCmd_cheatForceFuture(Action<DefaultResponse> onResponse) {
      throw new InvalidOperationException("This command can be called only in cheat build");
    }

    public virtual void SendCmd_attackClan(Cmd_attackClan.Request.Parameters args, Action<Cmd_attackClan.Response> onResponse) {
      var cmd = new Cmd_attackClan(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }    

    public virtual void SendCmd_getClanWarBatlleLog(Cmd_getClanWarBatlleLog.Request.Parameters args, Action<Cmd_getClanWarBatlleLog.Response> onResponse) {
      var cmd = new Cmd_getClanWarBatlleLog(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    /// <summary>
    /// Parameterless command whose callback receives the generic DefaultResponse.
    /// </summary>
    public virtual void SendCmd_joinClanGroup(Action<DefaultResponse> onResponse) {
      var cmd = new Cmd_joinClanGroup();
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_checkForPrizes(Cmd_checkForPrizes.Request.Parameters args, Action<Cmd_checkForPrizes.Response> onResponse) {
      var cmd = new Cmd_checkForPrizes(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_checkPointEndlessMission(CheckPointEndlessMissionCmdParams args, Action<CheckPointEndlessMissionCmdResponse> onResponse) {
      var cmd = new Cmd_checkPointEndlessMission(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_startEndlessMission(StartEndlessMissionCmdParams args, Action<StartEndlessMissionCmdResponse> onResponse) {
      var cmd = new Cmd_startEndlessMission(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_finishEndlessMission(FinishEndlessMissionCmdParams args, Action<FinishEndlessMissionCmdResponse> onResponse) {
      var cmd = new Cmd_finishEndlessMission(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_resetEndlessCooldown(ResetEndlessCooldownCmdParams args, Action<DefaultResponse> onResponse) {
      var cmd = new Cmd_resetEndlessCooldown(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_equipRobot(EquipRobotCmdParams args, Action<DefaultResponse> onResponse) {
      var cmd = new Cmd_equipRobot(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_evolveRobot(EvolveRobotCmdParams args, Action<DefaultResponse> onResponse) {
      var cmd = new Cmd_evolveRobot(args);
      cmd.OnResponse += onResponse;

      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_setEliteModeTutorialState(Cmd_setEliteModeTutorialState.Request.Parameters args, Action<Cmd_setEliteModeTutorialState.Response> onResponse) {
      var cmd = new Cmd_setEliteModeTutorialState(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_setMDUTutorialState(Cmd_setMDUTutorialState.Request.Parameters args, Action<Cmd_setMDUTutorialState.Response> onResponse) {
      var cmd = new Cmd_setMDUTutorialState(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_startInvasionMission(StartInvasionMissionCmdParams args, Action<StartInvasionMissionCmdResponse> onResponse) {
      var cmd = new Cmd_startInvasionMission(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_finishInvasionMission(FinishInvasionMissionCmdParams args, Action<FinishInvasionMissionCmdResponse> onResponse) {
      var cmd = new Cmd_finishInvasionMission(args);
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    /// <summary>
    /// Takes no parameters; the command's default constructor supplies the request.
    /// </summary>
    public virtual void SendCmd_cancelFreeInvasion(Action<DefaultResponse> onResponse) {
      var cmd = new Cmd_cancelFreeInvasion();
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    public virtual void SendCmd_findFreeInvasion(Action<FindFreeInvasionCmdResponse> onResponse) {
      var cmd = new Cmd_findFreeInvasion();
      cmd.OnResponse += onResponse;
      
      AddCmdToQueue(cmd);
    }

    /// <summary>
    /// Entry point for an already built command. Any OnResponse handlers must be attached before
    /// this call, because the command may be sent on the next Update. It goes through the same
    /// duplicate check as the wrappers.
    /// </summary>
    public virtual void SendCmd(Cmd cmd) {
      AddCmdToQueue(cmd);
    }

    /// <summary>
    /// Finds a queued command of exactly the same runtime type whose UniquenessDomain is equal;
    /// object.Equals treats two null domains as equal. A new non-time-critical command is blocked
    /// by such a match in any state, including one already answered but still in the list. A
    /// time-critical one is blocked only by a match still in PendingForStart. The cast to Cmd
    /// succeeds because every element comes from cmdQueue.
    /// </summary>
    private bool HasDuplicates(IUniqueCommand cmd) {
      return cmdQueue.OfType<IUniqueCommand>().Any(other => 
                     other.GetType() == cmd.GetType() && 
                     object.Equals(other.UniquenessDomain, cmd.UniquenessDomain) && 
                     (!cmd.IsTimeCritical || (other as Cmd).state == CmdState.PendingForStart));
    }

    /// <summary>
    /// Used by the wrappers, by SendCmd and by the resend path in Update. It does not reset the
    /// command's state, so the resend path sets PendingForStart itself before calling here.
    /// </summary>
    private void AddCmdToQueue(Cmd cmd) {
      if (cmd is IUniqueCommand && HasDuplicates((IUniqueCommand)cmd)) {
        return;            
      }

      // Stamped from the server clock on every add, so a resent command gets a new queuedTime
      // rather than keeping its first one.
      cmd.queuedTime = Env.serverTime.UtcNow;
      cmdQueue.Add(cmd);
    }

    /// <summary>
    /// Running request id, incremented once per send attempt. A command resent after "resend later"
    /// gets a new id. The first request gets 0, and the int wraps on overflow in C#'s default
    /// unchecked context.
    /// </summary>
    int globalMsgIndex;

    /// <summary>
    /// Sends at most one command per call and only when nothing is awaiting a response, so the
    /// server sees commands strictly one after another.
    /// </summary>
    public override void Update() {
      base.Update();

      // FirstOrDefault follows list order, so the oldest pending command goes first. A command
      // re-added by the resend path sits behind anything queued in the meantime.
      var cmdToSend = cmdQueue.FirstOrDefault(cmd => cmd.state == CmdState.PendingForStart);
      // One in-flight command blocks all sending. For example, with A awaiting a response and B
      // pending, B waits until A leaves SentAndWaitingForResponse.
      var hasPendingCmds = cmdQueue.Exists(cmd => cmd.state == CmdState.SentAndWaitingForResponse);

      if (cmdToSend != null && !hasPendingCmds) {
        // If the network flow is busy with another operation, the command stays PendingForStart
        // and is tried again on a later Update.
        if (!Env.netflow.HasOngoingOperation()) {
          // The id is written into the request object the command returns, just before it is
          // wrapped and executed.
          var req = cmdToSend.GetRequest();
          req.id = globalMsgIndex++;

          // The gate above depends on the state the command has after execution. This method does
          // not move the command out of PendingForStart itself.
          var request = new ServerRequest(cmdToSend);
          // On a "resend later" reply the command is removed at once, so it neither blocks the
          // queue nor gets picked again. The delay is the netflow timeout configured for
          // ResendRequestLater. The trigger then holds the retry until the GameplayRunning flag is
          // cleared.
          request.OnSucceedWithReSendLater += () => {
            RemoveFromQueue(cmdToSend);

            new ActionSequence(
                  new ActionDelayRealtimeSec(Env.netflow.GetOperationTimeout(OperationCode.ResendRequestLater)),
                  new ActionTrigger(() => !Env.flags.Has(EnvFlags.GameplayRunning)),
                  new ActionCall(() => {
                // The state must go back to PendingForStart, because Update only sends commands in
                // that state and AddCmdToQueue does not reset it. The re-add also repeats the
                // duplicate check, so a unique command can be dropped here if an equal one was
                // queued meanwhile.
                cmdToSend.state = CmdState.PendingForStart;
                AddCmdToQueue(cmdToSend);
            })).Start();
          };

          // Executes the wrapped request. The success, failure and timeout handling belongs to
          // ServerRequest and netflow, apart from the resend hook attached above.
          Env.netflow.ExecuteOperation(request);
        }
      }

      // Iterates a snapshot, because a command's Update or its callbacks may change cmdQueue.
      // Changing a List during foreach over it throws InvalidOperationException.
      foreach (var cmd in cmdQueue.ToArray()) {
        if (cmd.state == CmdState.SentAndWaitingForResponse) {
          cmd.Update();
        }
      }

      // Keeps the list at most 1000 long by dropping from the front. For example, 1005 entries
      // lose the first 5. Entries are removed whatever their state, and the removed commands are
      // not terminated.
      if (cmdQueue.Count > 1000) {
        cmdQueue.RemoveRange(0, cmdQueue.Count - 1000);
      }
    }

    /// <summary>
    /// Terminates every command that has not yet received a response, both pending and in-flight,
    /// then empties the queue. Answered commands are simply discarded.
    /// </summary>
    public void Restart() {
      foreach (var cmd in cmdQueue) {
        if (cmd.state != CmdState.ReceivedResponse) {
          cmd.Terminate();
        }
      }
      cmdQueue.Clear();
    }

    /// <summary>
    /// Counts only commands not yet started. A command that is sent and still awaiting a response
    /// does not make this true.
    /// </summary>
    public bool HasPendingMessages() {
        return cmdQueue.Exists(cmd => cmd.state == CmdState.PendingForStart);
    }


    /// <summary>
    /// List.Remove drops the first matching entry and returns false if none is found. It does not
    /// terminate the command, so its callbacks are not cancelled by this call.
    /// </summary>
    public void RemoveFromQueue(Cmd cgsCmd) {
      cmdQueue.Remove(cgsCmd);
    }

    /// <summary>
    /// Returns the live list, not a copy. Any change a caller makes to it affects what Update sends
    /// next and the duplicate checks.
    /// </summary>
    public List<Cmd> GetQueue() {
      return cmdQueue;
    }

    /// <summary>
    /// Unlike HasPendingMessages, this includes commands already sent and awaiting a response.
    /// Names come back in queue order, oldest first.
    /// </summary>
    public List<string> GetPendingCommandNames() {
        var pendingCmds = cmdQueue.FindAll(cmd => cmd.state == CmdState.PendingForStart || cmd.state == CmdState.SentAndWaitingForResponse);
        return pendingCmds.ConvertAll(cmd => cmd.GetName());
    }
  }
}
