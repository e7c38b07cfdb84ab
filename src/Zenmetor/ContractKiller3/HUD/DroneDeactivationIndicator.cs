/*
 * Shows a countdown slider while drones are disabled, triggered by a DroneRestriction effect or a
 * DroneDisabler ability. Endless missions destroy the indicator; otherwise it starts hidden and
 * activates on each trigger.
 */
using Zenmetor.ContractKiller3.AOps;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD {
public class DroneDeactivationIndicator : MonoBehaviour,
    GameplayEffectAppliedMessage.ISubscriber,
    GameplayAbilityAppliedMessage.ISubscriber
{
    public UISlider slider;

    private WaitForSecondsOperation _wait;

    void Awake() {
        if (PrototypeGame.Mission.IsEndless) {
            Destroy(this.gameObject);
            return;
        }

        this.gameObject.SetActive(false);
        GameMessenger.Get<GameplayEffectAppliedMessage>().Subscribe(this);
        GameMessenger.Get<GameplayAbilityAppliedMessage>().Subscribe(this);
    }

    void OnDestroy() {
        GameMessenger.UnsubscribeFromAll(this);
    }

    void Update() {
        if (_wait == null)
            return;
        // The slider runs from full at the start of the wait to empty at its end.
        slider.value = 1 - _wait.progress;
    }

    public void OnGameplayEffectApplied(GameplayEffect eff) {
        if (eff.conf.type != GameplayEffectType.DroneRestriction)
            return;
        ApplyEffect(eff.value);
    }

    public void OnGameplayAbilityApplied(GameplayAbilityController.GameplayAbility ability) {
        if (ability.type != AbilityType.DroneDisabler)
            return;
        float disableTime = GameplayController.GameplayAbilityController.GetDisableDroneDuration(ability.aRef);
        ApplyEffect(disableTime);
    }

    private void ApplyEffect(float disableTime) {
        this.gameObject.SetActive(true);
        var wait = new WaitForSecondsOperation(disableTime, gameObject);
        _wait = wait;
        // Each trigger replaces the current wait, and the comparison stops an older wait's finish
        // from hiding the bar while a newer one is still running.
        _wait.finished += () => { if (_wait == wait) this.gameObject.SetActive(false); };
    }
}
}
