using System.IO;
using UnityEngine;
using Zenmetor.DynamicContentPipeline;

namespace DLC
{
    /// <summary>
    /// Registers the super pack that the A/B test resolution names ("superpack") with the custom
    /// configs, so the content update downloads it beside the reference configs, and reads the
    /// downloaded copy back.
    /// </summary>
    public class SuperPacksProvider : ISuperPacksProvider
    {
        public const string SUPER_PACK_NAME = "superpack";

        public static string LocalPath
        {
            get { return Path.Combine(Application.temporaryCachePath, SUPER_PACK_NAME); }
        }

        public void RegisterSuperPacksForDownloading(Zenmetor.ABTesting.ABTestingResolution resolution)
        {
            if (resolution != null && resolution.Data != null && resolution.Data.ContainsKey(SUPER_PACK_NAME))
            {
                CustomConfigs.RegisterABTestedDownloadableFile(SUPER_PACK_NAME, LocalPath);
            }
        }

        /// <summary>
        /// Null when no super pack was downloaded.
        /// </summary>
        public SuperPack ReadDownloadedSuperPack()
        {
            return File.Exists(LocalPath) ? SuperPack.FromJson(File.ReadAllText(LocalPath)) : null;
        }
    }
}
