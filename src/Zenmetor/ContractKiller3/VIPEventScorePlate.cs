/*
 * Shows a VIP event score amount in short form and hides the regular visual for the final score.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class VIPEventScorePlate : MonoBehaviour
    {
        public LabelLocalization Amount;
        public GameObject Regular;

        public void Init(long amount, bool isFinal)
        {
            Amount.nonLocalizedText = UIUtil.ToShortString(amount);
            Regular.SetActive(!isFinal);
        }
    }
}
