/*
 * Refreshes the sibling ConsumableAmountLabel once at Start; RequireComponent ensures that sibling
 * exists.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD {
[RequireComponent(typeof(ConsumableAmountLabel))]
public class ConsumableAmountLabelInitializer : MonoBehaviour {
    void Start() {
        GetComponent<ConsumableAmountLabel>().UpdateLabel();
    }
}
}
