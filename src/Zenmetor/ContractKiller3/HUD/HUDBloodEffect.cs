/*
 * Reacts to changes in the player's health with a damage overlay. A drop in health shows the
 * overlay parts and spawns one randomly placed blood splat, and the parts fade after a hold time
 * taken from curves. While health stays at or below minHealthPercent, the parts blink by a looping
 * alpha curve instead. The component removes itself when blood effects are disabled in the quality
 * settings.
 */
using UnityEngine;

using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3.HUD
{
  public class HUDBloodEffect : MonoBehaviour, Message.ISubscriber, MessageUnitHealthChanged.ISubscriber
  {
    public HUDElementVisibility[] parts;
    public HUDElementVisibility[] blood;

    public AnimationCurve timeToDamage;
    public AnimationCurve timeToHealth;
    public AnimationCurve hideTimeToHealth;
    public AnimationCurve loopBlinkOnLowHealth;

    /// <summary>
    /// The health fraction at or below which Update blinks the overlay instead of counting down the
    /// hold time.
    /// </summary>
    public float minHealthPercent = 0.2f;
    public float minBloodScale = 0.5f;
    public float maxBloodScale = 3f;

    HUDElementVisibility _visibility;

    /// <summary>
    /// Seconds left before the overlay starts fading; Update counts it down.
    /// </summary>
    float _hideHitTime;
    float _blinkTime;
    /// <summary>
    /// Starts at 0, so Update blinks from the start until the first health message, and that first
    /// message only records the level.
    /// </summary>
    float _lastPlayerHealthPercent;
    int _currentBlood;

    UIWidget[] _widgets;

    public void OnUnitHealthChanged (DestructibleActor actor)
    {
      if(actor is PlayerUnit)
      {
        // Health as a fraction; for example, 30 of 100 gives 0.3.
        var percent = actor.destructible.hp / actor.destructible.maxHP;
        if(percent < _lastPlayerHealthPercent)
        {
          Show();
          var damage = (_lastPlayerHealthPercent - percent)/actor.destructible.maxHP;
          // The hold time is the longer of the damage-curve and health-curve values, so either a
          // heavy hit or low health keeps the overlay up longer.
          var time = Mathf.Max(GetTimeByDamage(damage), GetTimeByHP(percent));

          SpawnBlood();

          // Restarts the blink curve from its beginning on every hit.
          _blinkTime = 0;
          _hideHitTime = Mathf.Max(time, _hideHitTime);
          // Fades at once only when both curves gave no hold time and health is above the blink
          // threshold.
          if(_hideHitTime <= 0 && percent > minHealthPercent)
            Desappear(GetHideTimeByHP(percent));
        }
        else if(percent != _lastPlayerHealthPercent && _hideHitTime > 0)
          Desappear(GetHideTimeByHP(percent));

        _lastPlayerHealthPercent = percent;
      }
    }

    void Show ()
    {
      if(parts != null)
      {
        for(var i=0; i<parts.Length; i++)
          parts[i].SetStatus(HUDElementVisibility.VisibilityStatus.Visible);
      }
    }

    void Desappear (float time)
    {
      if(parts != null)
      {
        for (var i = 0; i < parts.Length; i++)
        {
          parts[i].FadeTime = time;
          parts[i].SetStatus(HUDElementVisibility.VisibilityStatus.Disappearing);
        }
      }
    }

    void Blink(float alpha)
    {
      if(_widgets != null)
      {
        for(var i=0; i<_widgets.Length; i++)
          _widgets[i].alpha = alpha;
      }
    }

    void SpawnBlood()
    {
      // Cycles through the blood pool in turn; the first splat uses index 1 and wraps to 0 after
      // the last one.
      _currentBlood++;
      if(_currentBlood >= blood.Length)
        _currentBlood = 0;

      blood[_currentBlood].transform.localScale = Vector3.one * Random.Range(minBloodScale, maxBloodScale);
      blood[_currentBlood].transform.localRotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));
      // A random position within half the screen width and height on either side of the local
      // origin.
      blood[_currentBlood].transform.localPosition = new Vector3(Random.Range(-1f, 1f) * Screen.width / 2f, Random.Range(-1f, 1f) * Screen.height / 2f, 0);
      blood[_currentBlood].SetStatus(HUDElementVisibility.VisibilityStatus.Visible);
      // Visible is set before Disappearing, so each splat is shown before it is asked to fade.
      blood[_currentBlood].SetStatus(HUDElementVisibility.VisibilityStatus.Disappearing);
    }

    float GetTimeByDamage(float damage)
    {
      var time = 0f;
      if(timeToDamage != null)
        time = timeToDamage.Evaluate(damage);
      return time;
    }

    float GetTimeByHP(float hp)
    {
      var time = 0f;
      if(timeToHealth != null)
        time = timeToHealth.Evaluate(hp);
      return time;
    }

    float GetHideTimeByHP(float hp)
    {
      // Falls back to 0.5 seconds when no curve is assigned.
      var time = 0.5f;
      if(hideTimeToHealth != null)
        time = hideTimeToHealth.Evaluate(hp);
      return time;
    }

    float GetAlphaByTime(float time)
    {
      var alpha = 1f;
      if(loopBlinkOnLowHealth != null)
        alpha = loopBlinkOnLowHealth.Evaluate(time);
      return alpha;
    }

#region Unity Callbacks

    void Awake ()
    {
      if(!Env.qualitySettings.Quality.currentQuality.bloodEffect)
      {
        Destroy(this);
        return;
      }

      if(parts != null)
      {
        _widgets = new UIWidget[parts.Length];
        for (var i=0; i<parts.Length;  i++)
          _widgets[i] = parts[i].GetComponent<UIWidget>();
      }
    }

    void Start ()
    {
      GameMessenger.Get<MessageUnitHealthChanged>().Subscribe(this);
    }
        
    void Update ()
    {
      if(_lastPlayerHealthPercent <= minHealthPercent)
      {
        _blinkTime += Time.deltaTime;
        Blink(GetAlphaByTime(_blinkTime));
      }
      else if(_hideHitTime > 0)
      {
        _hideHitTime -= Time.deltaTime;
        if(_hideHitTime <=0)
          Desappear(GetHideTimeByHP(_lastPlayerHealthPercent));
      }
    }

    void OnDestroy()
    {
      GameMessenger.UnsubscribeFromAll(this);
    }
#endregion
  }
}
