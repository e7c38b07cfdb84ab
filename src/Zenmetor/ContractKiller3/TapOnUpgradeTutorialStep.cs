/*
 * Abstract step that makes the player tap one node on the UpgradesScreen. OnPrepare saves and
 * disables colliders. OnStart finds the screen, focuses the plate chosen by the subclass, tops up
 * the currency from GetSCCurrency to the upgrade's price, disables the back button and listens for
 * selection changes. The first selection change completes the step; OnFinish then restores
 * colliders, stops blinking and logs analytics. OnCleanup stops the focus trigger if it is still
 * waiting.
 */
using Zenmetor.UIAnimation;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public abstract class TapOnUpgradeTutorialStep : TutorialStep
    {
        private bool m_statSelectionChanged;
        private object m_storedCollidersState;
        private ActionTrigger m_waitForTutorialTarget;
        private UIWidget m_blinkingWidget;
        protected UpgradesScreen _screen;

        abstract protected TreeNodePlate GetPlateToFocus();

        public static UIWidget GetBlinkingWidget(TreeNodePlate nodePlate)
        {
            // Casts to UpgradeNodePlate; returns null while that plate has no TutorialFocus
            // object.
            GameObject focusingGameObject = (nodePlate as UpgradeNodePlate).TutorialFocus;
            return (focusingGameObject != null) ? focusingGameObject.GetComponent<UIWidget>() : null;
        }

        public static UIWidget GetArrowWidget(TreeNodePlate nodePlate)
        {
            return nodePlate.GetComponent<UIWidget>();
        }

        protected override void OnStart()
        {
            _screen = Utils.FindObjectOfType<UpgradesScreen>();

            SetupUpgradeScreen();
            ScreensManager.Instance.TopBoard.SetBackButtonEnabled(false);
            m_statSelectionChanged = false;
            _screen.SelectionChangedEvent += OnSelectionChanged;
        }

        protected override void OnFinish()
        {
            TutorialColliders.Restore(m_storedCollidersState);
            UIAnimationPresets.StopTutorialBlinking(m_blinkingWidget);
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI3_AMMO_CHOSEN );
        }

        protected override void OnCleanup()
        {
            if (m_waitForTutorialTarget != null)
            {
                m_waitForTutorialTarget.TerminateIfRunning();
                m_waitForTutorialTarget = null;
            }
        }

        protected override bool IsComplete()
        {
            return m_statSelectionChanged;
        }

        protected override void OnPrepare()
        {
            m_storedCollidersState = TutorialColliders.Disable();
        }

        private void OnSelectionChanged()
        {
            m_statSelectionChanged = true;
        }

        private void SetupUpgradeScreen()
        {
            TreeNodePlate upgradeNodePlate = GetPlateToFocus();
            FocusOnTreeNodePlate(upgradeNodePlate);
            var sItem = _screen.infoProvider.GetStoreItemForUpgrade(upgradeNodePlate.Ref as UpgradeRef);
            UpdateTopBoardCurrency(upgradeNodePlate, sItem);
        }

        private static void UpdateTopBoardCurrency(TreeNodePlate upgradeNodePlate, StoreItemRef sItem)
        {
            // Grants only the shortfall, so the player can afford exactly the focused upgrade. For
            // example, a price of 500 with 320 held adds 180, and a balance of 500 or more adds
            // nothing.
            long price = sItem.GetMainPrice();

            CurrencyRef scCurrency = Env.play.rules.GetCurrencyRules().GetSCCurrency();
            long amountOnSc = Env.play.rules.GetCurrencyRules().GetCurrencyAmount((string)scCurrency.id);

            if (amountOnSc < price)
                Env.play.rules.AddCurrency(price - amountOnSc, (string)scCurrency.id, EventSource.Tutorial, false);
        }

        private TreeNodePlate GetWeaponUpgradePlate(UpgradesScreen screen)
        {
            return screen.GetPlateForUpgradeId(PlayRulesTutorial.GetWeaponUpgrade(Env.play.reference));
        }

        private void FocusOnTreeNodePlate(TreeNodePlate nodePlate)
        {
            // Polls until the plate's TutorialFocus exists, then starts blinking, shows the arrow
            // and enables the plate's collider.
            m_waitForTutorialTarget = new ActionTrigger(() => { return GetBlinkingWidget(nodePlate) != null; });
            m_waitForTutorialTarget.OnFinish += (_) =>
            {
                m_blinkingWidget = GetBlinkingWidget(nodePlate);
                UIAnimationPresets.StartTutorialBlinking(m_blinkingWidget);
                hud.Arrow.PointAt(GetArrowWidget(nodePlate), UIWidget.Pivot.BottomRight);
                // Needed because OnPrepare disabled every collider, and this plate is the only one
                // given back.
                nodePlate.collider.enabled = true;
            };
            m_waitForTutorialTarget.Start();
        }
    }
}
