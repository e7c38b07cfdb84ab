using UnityEngine;

namespace Zenmetor.AssetBundles
{
    /// <summary>
    /// Loads an asset by its project path ("Assets/...") when the game runs on asset bundles. The bundles
    /// themselves are the engine's, and its stand-in opens none, so an asset is found under Resources, where the
    /// project keeps it ("Assets/Resources/A/b.prefab" as "A/b") or ships its bundles' assets ("Assets/B/c.prefab"
    /// as "B/c").
    /// </summary>
    public static class AssetBundles
    {
        const string ResourcesFolder = "Assets/Resources/";
        const string AssetsFolder = "Assets/";

        public static Object Load(string assetPath)
        {
            if (string.IsNullOrEmpty(assetPath) || !assetPath.StartsWith(AssetsFolder))
            {
                return null;
            }
            string path = assetPath.Substring(assetPath.StartsWith(ResourcesFolder) ? ResourcesFolder.Length : AssetsFolder.Length);
            int extension = path.LastIndexOf('.');
            return Resources.Load(extension < 0 ? path : path.Substring(0, extension));
        }
    }
}
