/*
 * Shows the clan's war battle log in a scroll view. When the component is enabled, and again when
 * the player leaves the clan, UpdatePage switches between the in-clan and not-in-clan views. For a
 * clan member, GetWarLogs then clears the grid, shows a loading plate and requests the log. The
 * FillData callback creates one plate per entry, re-anchors and resets the scroll view, and shows
 * or hides the empty-log hint.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ClanWarOverviewLog : MonoBehaviour, MessagePlayerLeftClan.ISubscriber
    {
        const float    SPACING       = 10f;

        public GameObject inClanGO;
        public GameObject notInClanGO;
        public GameObject loadingPlate;

        public UIGrid uiGrid;
        
        public int ScrollBottomOffset;
        public int ScrollTopOffset;

        public GameObject emptyBattleLogInfo;

        /// <summary>
        /// Set while a log request is outstanding so repeated calls don't stack requests. FillData
        /// clears it first, whatever the outcome.
        /// </summary>
        private bool _getWarLogsInProgress;

        void OnEnable()
        {
            GameMessenger.Get<MessagePlayerLeftClan>().Subscribe(this);
            UpdatePage();
        }

        void OnDisable()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        void GetWarLogs()
        {
            if (_getWarLogsInProgress) {
                return;
            }
            _getWarLogsInProgress = true;

            uiGrid.transform.DestroyChildren();
            GetComponent<UIScrollView>().ResetPosition();
            loadingPlate.SetActive(true);

            Env.clan.warRules.GetClanWarBattleLog(0, 0, FillData);
        }

        void FillData(List<ClanWarBattleLogEntry> entries, bool success, long pageMax)
        {
            _getWarLogsInProgress = false;

            // On failure or a null list the grid stays empty, and both the loading plate and the
            // empty-log hint are hidden.
            if (!success || entries == null) {
                loadingPlate.SetActive(false);
                emptyBattleLogInfo.SetActive(false);
                return;
            }

            var scrollView = GetComponent<UIScrollView>();

            foreach (var entry in entries) {
                ClanWarOverviewLogPlate.Create(uiGrid.transform, entry, scrollView);
            }

            // The inspector offsets are applied on every successful load, before the grid is laid
            // out and the scroll view is reset.
            scrollView.panel.bottomAnchor.absolute = ScrollBottomOffset;
            scrollView.panel.topAnchor.absolute = ScrollTopOffset;
            uiGrid.Reposition();
            scrollView.ResetPosition();
            scrollView.UpdateScrollbars();
            loadingPlate.SetActive(false);

            // A successful but empty list shows the empty-log hint instead of plates.
            if (entries.Count > 0) {
                emptyBattleLogInfo.SetActive(false);
            }
            else {
                emptyBattleLogInfo.SetActive(true);
            }
        }

        void UpdatePage()
        {
            var inClan = Env.clan.rules.IsInClan();

            inClanGO.SetActive(inClan);
            notInClanGO.SetActive(!inClan);
            loadingPlate.SetActive(false);

            uiGrid.transform.DestroyChildren();
            if (inClan) {
                GetWarLogs();
            }
        }

        /// <summary>
        /// After leaving, IsInClan is false, so UpdatePage shows the not-in-clan view and sends no
        /// request.
        /// </summary>
        public void OnPlayerLeftClan(System.DateTime clanLeaveTime)
        {
            uiGrid.transform.DestroyChildren();
            UpdatePage();
        }
    }
}
