/*
 * Shows the current endless-mode combo name and a countdown bar, and only exists in endless
 * missions. A combo change swaps in the name from the mode's combo table and replays the
 * multiplier animation. A timer update fills the bar as 1 minus the value, and keeps the indicator
 * visible while either the combo or the timer is above zero.
 */
using UnityEngine;
using Zenmetor.UIAnimation;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.EndlessMode;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.HUD
{
  /// <summary>
  /// Combo indicator UI
  /// </summary>
  public class ComboIndicator : MonoBehaviour, MessageComboUpdated.ISubscriber, Message.ISubscriber
  {
    public UIAnimationAutoPlay multiplierUpdateAnimation;
    public SwitchTextAnimation comboName;
    public UISlider timerBar;
    int _currentCombo;

    void Awake ()
    {
      if (!PrototypeGame.Mission.IsEndless) {
        Destroy (gameObject);
        return;
      }
      gameObject.SetActive(false);
      GameMessenger.Get<MessageComboUpdated> ().Subscribe (this);
      // Sets the label from combo entry 0, so the combo table must have at least one entry.
      OnComboUpdated (0);
    }

    void OnDestroy ()
    {
      GameMessenger.UnsubscribeFromAll(this);
    }

    public void OnComboUpdated (int newCombo) 
    {   
      _currentCombo = newCombo;
      comboName.SetText (Strings.GetString (_modeRef.combo [newCombo].lid));
      multiplierUpdateAnimation.Play ();
    }

    public void OnComboTimerUpdated (float newValue)
    {
      gameObject.SetActive (_currentCombo > 0 || newValue > 0);
      timerBar.value = 1 - newValue;
    }

    EndlessModeRef _modeRef { get { return Env.play.rules.GetEndlessModeRules ().GetModeRef (); } }
  }
}
