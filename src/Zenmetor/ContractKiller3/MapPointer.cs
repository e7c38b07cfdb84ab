/*
 * Map marker that fades in and out through an alpha panel animation and shows coordinate-like text
 * that is redrawn at randomized intervals. Toggle moves the marker to a local position and fades
 * it in, or fades it out and then deactivates it.
 */
using System;
using System.Linq;
using Zenmetor.UIAnimation;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
  public class MapPointer : MonoBehaviourExt
  {
    public LabelLocalization InfoLabel;
    public UIAnimationAlphaPanel AppearAnimation;

    public float LabelUpdatePeriod = 1f;
    public float LabelUpdatePeriodVariance = 0.1f;

    /// <summary>
    /// Countdown to the next label refresh; because it starts at 0, the first Update fills the
    /// label at once.
    /// </summary>
    private float _time;

    private bool _active = true;

    void Awake()
    {
      
    }
    
    void Update()
    {
      _time -= Time.deltaTime;
      if (_time < 0)
      {
        // Example: with period 1 and variance 0.1, the next refresh comes after 0.9 to 1.1
        // seconds.
        _time = UnityEngine.Random.Range(LabelUpdatePeriod - LabelUpdatePeriodVariance, LabelUpdatePeriod + LabelUpdatePeriodVariance);
        // The integer overload of Random.Range excludes its maximum, so each number is 0 to 89.
        InfoLabel.nonLocalizedText = string.Format("{0}'{1}'{2}\"\n{3}'{4}'", UnityEngine.Random.Range(0, 90), UnityEngine.Random.Range(0, 90), UnityEngine.Random.Range(0, 90),
          UnityEngine.Random.Range(0, 90), UnityEngine.Random.Range(0, 90));
      }
    }
    
    public void Toggle(bool toggle, Vector3 localPos)
    {
      if (_active != toggle)
      {
        _active = toggle;

        AppearAnimation.from = toggle? 0: 1;
        AppearAnimation.to = toggle? 1: 0;
        AppearAnimation.duration = toggle ? 0.15f : 0.3f;
        AppearAnimation.ForcePlay();

        if (toggle)
        {
          gameObject.SetActive(true);
          // Clearing the callback keeps an earlier fade-out from deactivating the marker after it
          // has been shown again.
          AppearAnimation.onFinish = null;
        }
        else
        {
          AppearAnimation.onFinish = () => {
            gameObject.SetActive(false);
          };
        }

        // The position is set only when showing; a hiding marker fades out where it is.
        if (_active)
          transform.localPosition = localPos;
      }
    }
  }
}
