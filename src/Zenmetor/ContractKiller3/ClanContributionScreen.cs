/*
 * Runs the clan contribution screen: a tabbed page screen with an XP bar, contribute and clear
 * buttons, and a daily-limit page. OnActivate sets up the bar and tabs, subscribes to watchdog and
 * currency messages, and applies the daily-limit check. That check turns the tabs off and shows
 * DailyLimitPage when the limit is hit. Contribute shows a wait modal, sometimes after a
 * hard-currency confirmation, and hands off to the active ClanContributionPage. FinishContribution
 * and the static handlers then close the modal and show the result dialogs. The page reports
 * selected XP back through the OnCXPChanged callback given to it in Select.
 */
using System;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    public class ClanContributionScreen : PageScreen,
        CurrencyAmountChangedMessage.ISubscriber,
        Message.ISubscriber,
        MessageLocalWatchdogItemExpired.ISubscriber
    {
        public ClanXPBar levelingBar;
        public UnityEngine.GameObject clearSelectionButton;
        public UnityEngine.GameObject contributeButton;
        public ScreenPage DailyLimitPage;
        public UnityEngine.GameObject ContributionButtons;
        public LabelLocalization personalContributionLabel;
        
        public override string TopPanelTitle 
        {
            get {
                return "LID_CLAN_CONTRIBUTION_SCREEN_TITLE";
            }
        }
        
        public override BottomBoard.Category BottomBoardCategory 
        {
            get {
                return BottomBoard.Category.None;
            }
        }
        
        public override bool IsCached() {
            return true;
        }
        
        public override string GetScreenName() {
            return "ClanContributionStoreScreen";
        }
        
        /// <summary>
        /// Maps a contribution result to an OK dialog with its own message; only the result types
        /// listed below create a dialog.
        /// </summary>
        public static void HandleContributionError(
            ContributionResult.ResultType result) 
        {
            string dialogErrorText = Strings.GetString("LID_CONTRIBUTION_ERROR");
            // The closure reads dialog when OK is pressed, which is after CreateOK has assigned
            // it, so declaring it null first is enough.
            StandardDialog dialog = null;
            Action hideDialog = () => 
            {
                dialog.Hide();
                DialogWait.HideModal();
            };
            switch (result)
            {
            case ContributionResult.ResultType.ExceedsDailyLimit:
                dialog = StandardDialog.CreateOK(dialogErrorText,
                    Strings.GetString("LID_EXCEEDS_DAILY_LIMIT"),
                    hideDialog);
                break;
            case ContributionResult.ResultType.MaximumLevelReached:
                dialog = StandardDialog.CreateOK(dialogErrorText,
                    Strings.GetString("LID_MAXIMUM_CLAN_LEVEL_REACHED"),
                    hideDialog);
                break;
            case ContributionResult.ResultType.NoClan:
                dialog = StandardDialog.CreateOK(dialogErrorText,
                    Strings.GetString("LID_NO_CLAN"),
                    hideDialog);
                break;
            case ContributionResult.ResultType.UnknownServerError:
                dialog = StandardDialog.CreateOK(dialogErrorText,
                    Strings.GetString("LID_UNKNOWN_ERROR"),
                    hideDialog);
                break;
            case ContributionResult.ResultType.InsufficientResources:
                dialog = StandardDialog.CreateOK(dialogErrorText,
                    Strings.GetString("LID_INSUFFICIENT_RESOURCES"),
                    hideDialog);
                break;
            case ContributionResult.ResultType.ZeroCXP:
                dialog = StandardDialog.CreateOK(dialogErrorText,
                    Strings.GetString("LID_ZERO_CXP_CONTRIBUTION"),
                    hideDialog);
                break;
            case ContributionResult.ResultType.DroneWeaponIsEquipped:
                dialog = StandardDialog.CreateOK(dialogErrorText,
                    Strings.GetString("LID_CONTRIBUTION_DRONE_WEAPON_IS_EQUIPPED"),
                    hideDialog);
                break;
            }
        }
        
        /// <summary>
        /// Shows the success dialog, whose OK hides it and the wait modal, then posts a clan chat
        /// notice naming the player's nickname.
        /// </summary>
        public static void HandleContributionSuccess()
        {
            string dialogTitle = Strings.GetString("LID_CONTRIBUTION_SUCCESS_TITLE");
            StandardDialog dialog = null;
            Action hideDialog = () => 
            {
                dialog.Hide();
                DialogWait.HideModal();
            };
            dialog = StandardDialog.CreateOK(dialogTitle,
                Strings.GetString("LID_CONTRIBUTION_SUCCESSFUL"),
                hideDialog);

            string message = Strings.GetStringFormat("LID_CHAT_MEMBER_HAS_MADE_DONATE", zenmetor.Telbeto.Telbeto.Instance.playerInfo.nickName);
            Env.chat.SendClanChatNotification(message, true);
        }
        
        /// <summary>
        /// On OK, refreshes availability and clears the selection only if the current screen is
        /// still a ClanContributionScreen.
        /// </summary>
        public static void HandleDailyLimitResetSuccess()
        {
            string dialogTitle = Strings.GetString("LID_DAILY_LIMIT_RESET_SUCCESS_TITLE");
            StandardDialog dialog = null;
            Action hideDialog = () =>
            {
                dialog.Hide();
                ClanContributionScreen screen = 
                    ScreensManager.Instance.GetCurrentScreen() as ClanContributionScreen;
                
                if (screen != null) 
                {
                    screen.UpdateContributionAvailability();
                    screen.ClearSelection();
                }                
            };
            dialog = StandardDialog.CreateOK(dialogTitle,
                Strings.GetString("LID_DAILY_LIMIT_RESET_SUCCESSFUL"),
                hideDialog);
        }
        
        public static void HandleDailyLimitResetFailure()
        {
            string dialogTitle = Strings.GetString("LID_DAILY_LIMIT_RESET_FAILURE_TITLE");
            StandardDialog.CreateOK(dialogTitle,
                Strings.GetString("LID_DAILY_LIMIT_RESET_FAILURE_BODY"), null);            
        }
        
        /// <summary>
        /// Both paths show the wait modal before asking the page to contribute; declining the
        /// confirmation does nothing.
        /// </summary>
        public void Contribute() 
        {
            if (Env.play.NeedHcConfirmDialog(Env.play.rules.GetCurrencyRules().GetHCCurrency().id))
            {
                StandardDialog.CreateOKCancel(Strings.GetString("LID_HC_CONFIRM_TITLE"),
                    Strings.GetString("LID_HC_CONFIRM_TEXT"),
                    () => {
                        DialogWait.ShowModal();
                        (_activePage as ClanContributionPage).Contribute();
                    },
                    () => {}
                );
            }
            else
            {
                DialogWait.ShowModal();
                (_activePage as ClanContributionPage).Contribute ();
            }
        }
        
        /// <summary>
        /// Disables both action buttons; OnCXPChanged enables them again once XP is selected.
        /// </summary>
        public void ClearSelection() 
        {
            (_activePage as ClanContributionPage).ClearSelection();
            UIUtil.EnableUIButtonsImplicit(false, contributeButton);
            UIUtil.EnableUIButtonsImplicit(false, clearSelectionButton);
        }
        
        public void Refresh() 
        {
            (_activePage as ClanContributionPage).Refresh();
            levelingBar.UpdateCurrentValues();
            UpdatePersonalContributionPanel();
        }
        
        /// <summary>
        /// Clears and refreshes before hiding the modal and showing success. It rechecks
        /// availability against the selected tab, not the initial one, so the current tab stays
        /// chosen when the limit is not hit.
        /// </summary>
        public void FinishContribution() 
        {
            ClearSelection();
            Refresh();
            DialogWait.HideModal();
            HandleContributionSuccess();
            UpdateContributionAvailability(TabControl.SelectedItem);
        }
        
        /// <summary>
        /// The "contribution_daily_limit_reset" watchdog expiring means the limit may have changed,
        /// so availability is checked again.
        /// </summary>
        public void OnLocalWatchdogItemExpired(string itemId)
        {
            if (itemId.Equals("contribution_daily_limit_reset"))
            {            
                UpdateContributionAvailability();    
            }
        }
        
        /// <summary>
        /// Only a currency page gets amount changes; other pages ignore them.
        /// </summary>
        public void OnCurrencyAmountChanged(string currency, long amount)
        {
            ClanContributionCurrencyPage currencyPage = _activePage as ClanContributionCurrencyPage;
            if (currencyPage != null)
            {
                currencyPage.HandleCountableAmountChanged(currency, amount);
            }
        }
        
        public void OnPersonalContributionDetailsPressed()
        {
            PersonalContributionInfoDialog.Create();
        }
        
        protected override void OnActivate() 
        {
            levelingBar.Init();
            levelingBar.ScrollToCurrentLevel();
            UpdatePersonalContributionPanel();
            TabControl.IsEnabled = true;
            // Selects the initial tab first; UpdateContributionAvailability below may clear that
            // choice if the daily limit is reached.
            TabControl.SelectItem(TabControl.InitiallySelectedItem, true, true);                            

            GameMessenger.Get<MessageLocalWatchdogItemExpired>().Subscribe(this);
            GameMessenger.Get<CurrencyAmountChangedMessage>().Subscribe(this);
            
            UpdateContributionAvailability();
        }
        
        /// <summary>
        /// Clears the tab selection and drops all subscriptions made in OnActivate.
        /// </summary>
        protected override void OnDeactivate() 
        {
            base.OnDeactivate();
            TabControl.SelectItem(null, false);
            GameMessenger.UnsubscribeFromAll(this);
        }
        
        protected void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }
        
        /// <summary>
        /// ContributionButtons are visible only for ClanContributionPage pages, which get
        /// OnCXPChanged as their XP callback.
        /// </summary>
        protected override void Select(ScreenPage page) 
        {
            base.Select(page);
            
            var currentPage = page as ClanContributionPage;
            ContributionButtons.SetActive(currentPage != null);
            if (currentPage == null)
            {
                return;
            }
            
            currentPage.Init(this.OnCXPChanged);
        }

        /// <summary>
        /// Shows the selected XP on the bar. Contribute needs XP above zero and canContribute,
        /// while Clear needs only XP above zero; for example, 50 XP with canContribute false
        /// enables Clear only.
        /// </summary>
        private void OnCXPChanged(long newValue, bool canContribute) 
        {
            levelingBar.SetAdditionalXp(newValue);
            UIUtil.EnableUIButtonsImplicit((newValue > 0 ? canContribute : false), contributeButton);
            UIUtil.EnableUIButtonsImplicit((newValue > 0), clearSelectionButton);
        }
        
        private void UpdateContributionAvailability() 
        {
            UpdateContributionAvailability(TabControl.InitiallySelectedItem);
        }
        
        /// <summary>
        /// If the limit is reached, every tab button is disabled, the tab selection is cleared and
        /// DailyLimitPage is selected; otherwise the tabs are enabled and the given tab is
        /// selected.
        /// </summary>
        private void UpdateContributionAvailability(NGUIControlsLibrary.TabButton currentTabButton) 
        {
            bool isLimitReached = Env.clan.rules.IsDailyLimitReached();
            TabControl.Items.ForEach(delegate(NGUIControlsLibrary.TabButton b) 
            {
                UIUtil.EnableUIButtonsImplicit(!isLimitReached, b.gameObject);
            });
            TabControl.SelectItem(isLimitReached ? null : currentTabButton, true, true);            
            if (isLimitReached) 
            {
                Select(DailyLimitPage);
            } 
        }
        
        /// <summary>
        /// Shows the player's contribution level as a plain number.
        /// </summary>
        private void UpdatePersonalContributionPanel() 
        {
            int currentLevel = Env.play.rules.GetPersonalRules().GetContributionLevelRef().level;
            personalContributionLabel.nonLocalizedText = currentLevel.ToString();
        }
    }
}
