/*
 * Landing screen for synchronous PvP, whose Fight call starts a match with the equipped body skin
 * and the number of active boosts. On success it calls ScreensManager.StartFrom for this screen,
 * announces the mission, builds a sync PvP mission from the returned mission, group and weapon
 * ids, starts the game and tells the session that loading began. Exceptions are logged, and the
 * Finally step removes the waiting dialog if one was opened.
 */
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using System;
using Zenmetor.AOps;
using Zenmetor.ContractKiller3.SyncPvP;

namespace Zenmetor.ContractKiller3
{
    public class SyncPVPScreen : BaseScreen
    {
        public override string TopPanelTitle
        {
            get { return "LID_PVP_LANDING_SCREEN_TITLE"; }
        }

        public override BottomBoard.Category BottomBoardCategory
        {
            get { return BottomBoard.Category.None; }
        }

        public void Fight()
        {
            // Declared before the operation so the Finally callback can see the dialog created
            // afterwards; it stays null if the operation finishes during setup.
            StartSyncPvPDialog startQuickPvpRoomDlg = null;
            var startPvpOp =
                Env.syncPvp.StartMatch(Env.play.rules.gameState.Inventory.GetEquippedBodySkin(), Env.play.GetActiveBoostsCount())
                    .Do(
                        op =>
                        {
                            ScreensManager.StartFrom<SyncPVPScreen>();
                            GameMessenger.Get<MessageMissionStarted>().Send(op.result.missionId);

                            PrototypeGame.Mission = MissionDescriptor.CreateSyncPVP(
                                Env.play.reference.Get<MissionRef>(op.result.missionId),
                                op.result.groupId,
                                Env.play.reference.Get<PlayerWeaponRef>(op.result.weaponId),
                                InventoryUtils.GetUpgradesRef<WeaponUpgradeRef>(
                                    Env.play.reference, Env.play.rules.gameState.Inventory.GetUpgrades(op.result.weaponId)));

                            PrototypeGame.Start();
                            Env.syncPvp.session.LoadingStarted(); // As soon as this call is done loading screen is dismissed
                                                                    // and StartSyncPvP screen goes.
                        })
                    .Catch<SyncPvpMatchStartProgress, SyncPvpMatchStartResult>()
                    .On<Exception>(
                        exception =>
                        {
                            Debug.LogException(exception);
                            return exception;
                        })
                    .Done()
                    .Finally(
                        op =>
                        {
                            if (startQuickPvpRoomDlg != null)
                                startQuickPvpRoomDlg.Destroy();
                        }
                    );


            // The dialog is needed only when the match start is still pending after setup.
            if (!startPvpOp.isFinished)
            {
                startQuickPvpRoomDlg = StartSyncPvPDialog.Create(startPvpOp);
            }
        }
    }
}
