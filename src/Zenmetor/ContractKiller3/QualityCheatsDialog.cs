/*
 * Builds a cheat dialog whose buttons cycle graphics and quality options at runtime. Create opens
 * the shared cheats dialog and fills it from GetCheats, a lazy sequence of label and action pairs.
 * Each action changes a value in the current quality parameters, in Unity's QualitySettings or
 * Shader, or toggles scene objects. The scene toggles keep their found objects and hidden flags in
 * static fields, so these persist across dialog instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class QualityCheatsDialog : UniversalCheatsDialog
    {
        /// <summary>
        /// Found objects are cached because FindObjectsOfType and GameObject.Find return only
        /// active objects, so a hidden object could not be found again to show it.
        /// </summary>
        private static bool _doorsHidden;
        private static List<Transform> _doors;
        private static bool _volumetricsHidden;
        private static List<Transform> _volumetrics;
        private static GameObject _pvpWin;

        /// <summary>
        /// Hides the base Create so that the returned dialog already holds the quality cheats.
        /// </summary>
        public static new UniversalCheatsDialog Create()
        {
            var d = UniversalCheatsDialog.Create();
            d.Populate(GetCheats());
            
            return d;
        }
        
        public static IEnumerable<Cheat> GetCheats()
        {
            // As an iterator, this runs only when Populate starts enumerating, and every closure
            // below shares this one qualityParams instance.
            var quality = Env.qualitySettings.Quality;
            var qualityParams = quality.currentQuality;

            // Captured by the first cheat, so the restart notice appears once per enumeration
            // rather than on every tap.
            var qualityAlertDisplayed = false;

            yield return new Cheat(() => "Quality: " + AndroidQualitySettings.Quality,
                                   delegate
                                       {
                                           if (!qualityAlertDisplayed)
                                           {
                                               qualityAlertDisplayed = true;
                                               AJavaTools.UI.ShowAlert("Restart", "The game must be restarted in order for quality changes to take effect", "OK");
                                           }

                                           var quality_ = AndroidQualitySettings.Quality;
                                           // Overrides the setting with the next tier, falling
                                           // back to tier 0 when Next returns a negative value.
                                           AndroidQualitySettings.OverrideQualitySetting(quality_.Tier.Next() >= 0 ? AndroidQualitySettings.Quality.Tier.Next() : 0);
                                       });

            yield return new Cheat(() => "postFX: " + qualityParams.postFX,
                                   delegate
                                       {
                                           qualityParams.postFX = qualityParams.postFX.Next();
                                           // The post-processing controller may be absent from the
                                           // scene; when it is present, it is refreshed to apply
                                           // the new mode.
                                           var postFX = Utils.FindObjectOfType<PostProcessController>();
                                           if (postFX != null)
                                           {
                                               postFX.Refresh();
                                           }
                                       });

            yield return new Cheat(() => "bloodEffect: " + qualityParams.bloodEffect,
                                       () => qualityParams.bloodEffect = !qualityParams.bloodEffect);

            // campaignMapLod uses the same LOD cycle as the shader LOD.
            yield return new Cheat(() => "campaignMapLod: " + qualityParams.campaignMapLod,
                                       () => qualityParams.campaignMapLod = GetNextLODLevel(qualityParams.campaignMapLod));

            yield return new Cheat(() => "uiAnimationsLod: " + qualityParams.uiAnimationsLod,
                                       () =>
                                       {
                                           // Cycles 0, 1, 2, 3 and back to 0, and also pushes the
                                           // new value into UIAnimation's global maximum LOD.
                                           qualityParams.uiAnimationsLod = qualityParams.uiAnimationsLod >= 3
                                               ? 0
                                               : qualityParams.uiAnimationsLod + 1;
                                           UIAnimation.UIAnimation.maximumLod = qualityParams.uiAnimationsLod;
                                       });
            

            yield return new Cheat(() => "complexWater: " + qualityParams.complexWater,
                                       () => qualityParams.complexWater = !qualityParams.complexWater);

            yield return new Cheat(() => "lensFlareFX: " + qualityParams.lensFlareFX,
                                       () => qualityParams.lensFlareFX = qualityParams.lensFlareFX.Next());

            yield return new Cheat(() => "shadowType: " + qualityParams.shadowType,
                                       () => qualityParams.shadowType = qualityParams.shadowType.Next());

            yield return new Cheat(() => "UI Cache: " + qualityParams.uiMenuCache,
                                       () => qualityParams.uiMenuCache = !qualityParams.uiMenuCache);

            yield return new Cheat(() => "Shader LOD: " + Shader.globalMaximumLOD,
                                       () =>
                                       {
                                           // Applies the new shader LOD globally at once and also
                                           // records it in the quality parameters.
                                           Shader.globalMaximumLOD = GetNextLODLevel(Shader.globalMaximumLOD);
                                           qualityParams.shadersLod = Shader.globalMaximumLOD;
                                       });

            // Cycles 0, 2, 4, 8, 0. From 0, 0/2+1 = 1 gives 2; from 2, 2/2+1 = 2 gives 4; from 4,
            // 4/2+1 = 3 gives 8; and 8 wraps to 0.
            yield return new Cheat(() => "AntiAliasing: " + QualitySettings.antiAliasing,
                                       () => QualitySettings.antiAliasing = QualitySettings.antiAliasing == 8
                                                                                    ? 0
                                                                                    : (int) Mathf.Pow(2, QualitySettings.antiAliasing / 2 + 1));

            // Steps the texture limit up by one per tap from 0 to 10, then wraps to 0.
            yield return new Cheat(() => "MasterTextureLimit: " + QualitySettings.masterTextureLimit,
                                       () => QualitySettings.masterTextureLimit = QualitySettings.masterTextureLimit >= 10
                                                                                          ? 0
                                                                                          : QualitySettings.masterTextureLimit + 1);

            yield return new Cheat(() => "BlendWeights: " + QualitySettings.blendWeights,
                                       () => QualitySettings.blendWeights = QualitySettings.blendWeights.Next());

            yield return new Cheat(() => "Low Memory Pressure: " + qualityParams.dispatchLowMemoryMessage,
                                       () => qualityParams.dispatchLowMemoryMessage = !qualityParams.dispatchLowMemoryMessage);

            yield return new Cheat(() => "Cache Clean on Load: " + qualityParams.cleanOnLevelLoad,
                                       () => qualityParams.cleanOnLevelLoad = !qualityParams.cleanOnLevelLoad);

            // Toggles every object whose name contains _door; they are found on first use.
            yield return new Cheat(() => "Doors hidden: " + DoorsHidden,
                                       () => DoorsHidden = !DoorsHidden);

            yield return new Cheat(() => "Volumetrics hidden: " + VolumetricsHidden,
                                       () => VolumetricsHidden = !VolumetricsHidden);

            // The label reports hidden when the PVP cut-scene object was never found, and in that
            // case the switch does nothing.
            yield return new Cheat(() => "PVP win hidden: " + IsPVPWinHidden(),
                                       () => SwitchPVPWin());
        }

        /// <summary>
        /// Advances a shader-style LOD: below 600 it adds 100, exactly 600 jumps to 650, and
        /// anything higher wraps to 200. Starting from 200, the cycle is 200, 300, 400, 500, 600,
        /// 650, 200.
        /// </summary>
        private static int GetNextLODLevel(int lod)
        {
            if (lod < 600)
            {
                lod += 100;
            }
            else if (lod == 600)
            {
                lod = 650;
            }
            else
            {
                lod = 200;
            }

            return lod;
        }

        private static bool DoorsHidden
        {
            get { return _doorsHidden; }
            set
            {
                _doorsHidden = value;
                // The list is collected once, on the first set, and reused afterwards, so doors
                // created later are not included.
                if (_doors == null)
                {
                    _doors = new List<Transform>(UnityEngine.Object.FindObjectsOfType<Transform>()).FindAll(t => t.name.Contains("_door"));
                }

                foreach (var door in _doors)
                {
                    door.gameObject.SetActive(!_doorsHidden);
                }
            }
        }
        
        private static bool VolumetricsHidden
        {
            get { return _volumetricsHidden; }
            set
            {
                _volumetricsHidden = value;
                // Same one-time collection as for doors, matching names that contain Volumetric.
                if (_volumetrics == null)
                {
                    _volumetrics = new List<Transform>(UnityEngine.Object.FindObjectsOfType<Transform>()).FindAll(t => t.name.Contains("Volumetric"));
                }

                foreach (var volumetric in _volumetrics)
                {
                    volumetric.gameObject.SetActive(!_volumetricsHidden);
                }
            }
        }

        private static bool IsPVPWinHidden()
        {
            if (_pvpWin == null)
            {
                _pvpWin = GameObject.Find("cutScenePVP_objects");
            }
            // Counts as hidden if the object is missing or itself inactive; activeSelf ignores the
            // parent's state.
            return _pvpWin == null || !_pvpWin.activeSelf;
        }

        private static void SwitchPVPWin()
        {
            if (_pvpWin != null)
            {
                _pvpWin.SetActive(!_pvpWin.activeSelf);
            }
        }
    }
}
