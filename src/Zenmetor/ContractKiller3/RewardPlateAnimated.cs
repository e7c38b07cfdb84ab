/*
 * Reward plates whose child UI animations are staggered by slot, so each plate starts later the
 * more plates came before it. The amount overload animates a counting number in short form; the
 * text overload animates the text. Both start after the delay computed for the plate.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
    public class RewardPlateAnimated : RewardPlate
    {
        public float AnimationDelayPerReward;

        public static new GameObject CreatePlate(ref int rewardPlates, List<Transform> rewardPlatesPositions, string prefabID, long amount)
        {
            float delay = 0;
            var plate = CreatePlate(ref rewardPlates, rewardPlatesPositions, prefabID, out delay);
            UIAnimationPresets.SetCountAndAnimate(plate.rewardAmountLabel, (float)amount, delay, (f) => ((long)f).ToShortString());
            return plate.gameObject;
        }

        public static GameObject CreatePlate(ref int rewardPlates, List<Transform> rewardPlatesPositions, string prefabID, string text)
        {
            float delay = 0;
            var plate = CreatePlate(ref rewardPlates, rewardPlatesPositions, prefabID, out delay);
            UIAnimationPresets.SetTextAndAnimate(plate.rewardAmountLabel, text, 0.5f, delay, 0.5f);
            return plate.gameObject;
        }

        private static RewardPlateAnimated CreatePlate(ref int rewardPlates, List<Transform> rewardPlatesPositions, string prefabID, out float delay)
        {
            var plate = RewardPlate.LoadPlate(ref rewardPlates, rewardPlatesPositions, prefabID);

            var animatedPlate = plate.GetComponent<RewardPlateAnimated>();
            var animations = animatedPlate.GetComponentsInChildren<Zenmetor.UIAnimation.UIAnimation>();

            delay = 0f;
            foreach (var anim in animations)
            {
                // LoadPlate has already incremented the counter, hence the minus one: with 0.2 per
                // reward, the third plate adds 0.4 to each animation's own delay. The out value is
                // the last animation's delay, or 0 when there are none.
                delay = anim.delayAfterStart + (rewardPlates - 1) * animatedPlate.AnimationDelayPerReward;
                anim.delayAfterStart = delay;
            }

            return animatedPlate;
        }
    }
}
