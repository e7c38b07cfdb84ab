/*
 * Tutorial step that waits for the player's first attack on the PVP matchup screen. On start it
 * disables tutorial colliders, reveals and unlocks the Attack element, and points focus and arrow
 * at it. It then hooks OnAttack into the screen's one-time attack handler; that callback sets the
 * flag IsComplete reports. OnFinish logs the analytics step and restores the collider state saved
 * in OnStart.
 */
namespace Zenmetor.ContractKiller3
{
    using System;

    public class TutorialStep_PVP_WaitForAttack : TutorialStep
    {
        protected override void OnStart()
        {
            // Keep the returned state: OnFinish must hand this exact object back to
            // TutorialColliders.Restore.
            _storedCollidersState = TutorialColliders.Disable();
            _attackPressed = false;

            ShowAndUnlock(TutorialElements.ItemType.Attack);
            hud.Focus.FocusOn(TutorialElements.ItemType.Attack);
            hud.Arrow.PointAt(hud.Elements.GetFirst(TutorialElements.ItemType.Attack), UIWidget.Pivot.TopLeft);

            // A PVPMatchupScreen must already be in the scene when the step starts, because the
            // handler is attached to it at once.
            PVPMatchupScreen screen = (PVPMatchupScreen)UnityEngine.Object.FindObjectOfType(typeof(PVPMatchupScreen));
            screen.OneTimeAttackHandler += OnAttack;
        }

        protected override void OnFinish()
        {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI_PVP_ATTACK);
            TutorialColliders.Restore(_storedCollidersState);
        }

        protected override void OnCleanup()
        {
        }

        protected override Boolean IsComplete()
        {
            return _attackPressed;
        }

        /// <summary>
        /// Hides the arrow and message right away, so the prompt disappears on the press rather
        /// than when the step finishes.
        /// </summary>
        private void OnAttack()
        {
            _attackPressed = true;
            hud.Arrow.Hide();
            hud.Message.Hide();
        }

        private object _storedCollidersState;
        private Boolean _attackPressed;
    }
}
