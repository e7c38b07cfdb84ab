/*
 * Shows the clan war battle log page by page for a player who is in a clan, or a prompt to go to
 * clans otherwise. Enabling the page subscribes to clan-leave messages and loads page 0.
 * GetWarLogs sends one request at a time, guarded by _getWarLogsInProgress, and FillData builds
 * the plates and the page controls from the result. _pageMax comes from the last response and is
 * sent back with the next request. Leaving the clan clears the list and switches to the
 * not-in-clan view.
 */
using System;
using System.Collections.Generic;
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class ClanWarLogPage : UnityEngine.MonoBehaviour, MessagePlayerLeftClan.ISubscriber
    {
        private const float SPACING = 10.0f;
        
        public UnityEngine.GameObject inClanGO;
        public UnityEngine.GameObject notInClanGO;
        public UnityEngine.GameObject loadingPlate;
        public UnityEngine.GameObject pagesSwitch;
        public UnityEngine.GameObject nextPage;
        public UnityEngine.GameObject prevPage;
        public LabelLocalization pagesLabel;
        public Int32 ScrollBottomOffset;
        public Int32 ScrollTopOffset;

        UIScrollView _scrollView;
        UIGrid _uiGrid;

	    Int32 _page = 0;
        /// <summary>
        /// While true, any further GetWarLogs call is dropped without changing _page. Page taps
        /// during a load are therefore ignored.
        /// </summary>
        Boolean _getWarLogsInProgress = false;
        /// <summary>
        /// Starts at 0 and is replaced by every successful response. It is used for the next
        /// request and not reset in OnEnable.
        /// </summary>
        Int64 _pageMax = 0;

		void OnEnable()
		{
            GameMessenger.Get<MessagePlayerLeftClan>().Subscribe(this);
            _page = 0;
            UpdatePage();
		}

		void OnDisable()
		{
            GameMessenger.UnsubscribeFromAll(this);
		}

        public void Init(UIScrollView scrollView, UIGrid uiGrid)
        {
            _scrollView = scrollView;
            _uiGrid = uiGrid;
        }

		void GetWarLogs(Int32 page)
		{
		    if (_getWarLogsInProgress)
		    {
		        // Returns before _page is changed, so the shown page stays consistent with the
		        // request still in flight.
		        return;
		    }
            _page = page;
            _getWarLogsInProgress = true;
            loadingPlate.SetActive(true);
            pagesSwitch.SetActive(false);
            _uiGrid.transform.DestroyChildren();
            _scrollView.ResetPosition();
            Env.clan.warRules.GetClanWarBattleLog(_page, _pageMax, FillData);
        }

		void FillData(List<ClanWarBattleLogEntry> entries, Boolean success, Int64 pageMax)
		{
            _getWarLogsInProgress = false;

            // On failure the loading plate is hidden and no new request is sent. The page is
            // fetched again the next time the page is enabled.
            if (!success)
            {
                loadingPlate.SetActive(false);

                return;
            }

            _pageMax = pageMax;

            if(gameObject.activeInHierarchy)
            {
                // Entries from a response that arrives while the page is inactive are discarded,
                // though _pageMax is still updated and the loading plate hidden.
                foreach (ClanWarBattleLogEntry entry in entries)
                {
                    ClanWarLogPlate.Create(this._uiGrid.transform, entry, _scrollView);
                }

                _scrollView.panel.bottomAnchor.absolute = ScrollBottomOffset;
                _scrollView.panel.topAnchor.absolute = ScrollTopOffset;

                _uiGrid.Reposition();
                _scrollView.ResetPosition();
                _scrollView.UpdateScrollbars();

                // Next is shown only below the last page. For example, with pageMax 3, pages 0 and
                // 1 show it and page 2 does not. A zero pageMax is shown as 1 in the label.
                nextPage.SetActive(_page < (pageMax - 1));
                prevPage.SetActive(_page > 0);
                pagesLabel.nonLocalizedText = Strings.GetStringFormat("LID_CLANWARLOG_PAGES", _page + 1, pageMax != 0 ? pageMax : 1);
            }
            loadingPlate.SetActive(false);
            pagesSwitch.SetActive(true);
            
		}

		public void OnNextPage()
		{
			GetWarLogs(_page + 1);
		}

		public void OnPrevPage()
		{
			GetWarLogs(_page - 1);
		}

        void UpdatePage()
        {
            Boolean isInClan = Env.clan.rules.IsInClan();
            inClanGO.SetActive(isInClan);
            notInClanGO.SetActive(!isInClan);
            loadingPlate.SetActive(false);
            _uiGrid.transform.DestroyChildren();
            // No request is made outside a clan; only the not-in-clan view is shown.
            if(isInClan)
                GetWarLogs(_page);
                
        }

        #region MessagePlayerLeftClan.ISubscriber interface realization
        public void OnPlayerLeftClan(DateTime clanLeaveClan)
        {
            _uiGrid.transform.DestroyChildren();
            UpdatePage();
        }
        #endregion

        public void OnGoToClanClicked()
        {
            ScreensManager.Instance.SwitchTo<ClansScreen>();
        }
    }
}
