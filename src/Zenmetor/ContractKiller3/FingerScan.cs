using UnityEngine;

namespace Zenmetor.ContractKiller3
{
  /// <summary>
  /// The scan effect under a finger held on the campaign map: shown while the finger is down.
  /// </summary>
  public class FingerScan : MonoBehaviourExt
  {
    public void Toggle(bool toggle)
    {
      gameObject.SetActive(toggle);
    }
  }
}
