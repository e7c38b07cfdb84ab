using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// The safe of the PvP win cutscene, placed in the level: its animation, camera dummies,
    /// effects with their start times (in normalized animation time), the slow-motion and fade
    /// curves, and the three crystal packs of which one is shown.
    /// </summary>
    public class PVPSafeController : MonoBehaviour
    {
        public enum CrystalPackSize
        {
            small,
            middle,
            huge
        }

        public GameObject safeObject;
        public Animation animationObject;
        public Transform cameratDummy;
        public Transform cameraFOVDummy;

        public GameObject smallCrystalPack;
        public GameObject middleCrystalPack;
        public GameObject hugeCrystalPack;

        public GameObject safeExplosionEffect;
        public Transform explosionEffectDummy;
        public float timeToStartExplosionEffect;
        public GameObject sparksEffect;
        public Transform sparksEffectDummy;
        public float timeToStartSparksEffect;
        public GameObject crystalFallEffect;
        public Transform crystalFallEffectDummy;
        public float timeToStartCrystalFallEffect;

        public float finishTimeToFadeToBlack = 1f;
        public AnimationCurve timeScaleCurve = AnimationCurve.Linear(0, 1, 1, 1);
        public AnimationCurve fadeCurve = AnimationCurve.Linear(0, 0, 1, 0);
        public Color fadeEffectColor = Color.black;

        /// <summary>Shows the pack of the given size and hides the other two.</summary>
        public void EnableCrystalPack(CrystalPackSize size)
        {
            SetActive(smallCrystalPack, size == CrystalPackSize.small);
            SetActive(middleCrystalPack, size == CrystalPackSize.middle);
            SetActive(hugeCrystalPack, size == CrystalPackSize.huge);
        }

        public void EnableSafe(bool enable)
        {
            SetActive(safeObject != null ? safeObject : gameObject, enable);
        }

        private static void SetActive(GameObject go, bool active)
        {
            if (go != null)
                go.SetActive(active);
        }
    }
}
