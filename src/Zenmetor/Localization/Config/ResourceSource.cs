/*
 * Where localization resources load from; None is 0 and the default, and AssetBundle (2) and
 * AssetBundles (4) are separate values.
 */
namespace Zenmetor.Localization.Config;

public enum ResourceSource
{
	None,
	Resources,
	AssetBundle,
	StreamingAssets,
	AssetBundles
}
