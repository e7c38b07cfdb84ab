/*
 * Builds reward plates from a prefab and places each under the next transform in a positions list.
 * A caller-held counter passed by ref indexes that list and advances by one per plate, so
 * successive calls fill the slots in order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    public class RewardPlate : MonoBehaviour
    {
        public LabelLocalization rewardAmountLabel;

        public static GameObject CreatePlate(ref int rewardPlates, List<Transform> rewardPlatesPositions, string prefabID, long amount) {
            var plate = LoadPlate(ref rewardPlates, rewardPlatesPositions, prefabID);
            plate.GetComponent<RewardPlate>().rewardAmountLabel.nonLocalizedText = amount.ToShortString();
            return plate;
        }

        public static GameObject LoadPlate(ref int rewardPlates, List<Transform> rewardPlatesPositions, string prefabID)
        {
            var plate = Utils.LoadAndInstantiate(prefabID);
            // The counter is read before it is incremented: the first call uses index 0, and the
            // list needs one position per plate.
            Utils.PlaceUnder(plate, rewardPlatesPositions[rewardPlates]);
            rewardPlates++;
            return plate;
        }
    }
}
