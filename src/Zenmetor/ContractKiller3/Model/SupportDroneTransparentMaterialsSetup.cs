/*
 * Initialises the TransparencyController on the same object, which RequireComponent guarantees is
 * there, when Unity calls Start.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.Model
{
  [RequireComponent(typeof(TransparencyController))]
  public class SupportDroneTransparentMaterialsSetup : MonoBehaviour
  {
    public void Start()
    {
      var transparencyController = GetComponent<TransparencyController>();
      transparencyController.Init();
    }
  }
}
