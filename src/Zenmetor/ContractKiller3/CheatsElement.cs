/*
 * Destroys its own GameObject as soon as the component awakens.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class CheatsElement : MonoBehaviour
    {
        private void Awake()
        {
            Destroy(gameObject);
        }
    }
}
