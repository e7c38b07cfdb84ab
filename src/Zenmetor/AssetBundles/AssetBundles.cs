using UnityEngine;

namespace Zenmetor.AssetBundles
{
    /// <summary>
    /// Loads an asset by its project path ("Assets/...") when the game runs on asset bundles. The bundles
    /// themselves are the engine's, and its stand-in opens none, so an asset is found where the project keeps
    /// it under Resources, as the engine loads it from there.
    /// </summary>
    public static class AssetBundles
    {
        const string ResourcesFolder = "Assets/Resources/";

        public static Object Load(string assetPath)
        {
            if (string.IsNullOrEmpty(assetPath) || !assetPath.StartsWith(ResourcesFolder))
            {
                return null;
            }
            string path = assetPath.Substring(ResourcesFolder.Length);
            int extension = path.LastIndexOf('.');
            return Resources.Load(extension < 0 ? path : path.Substring(0, extension));
        }
    }
}
