using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The identifiers the build and the environment give the game: its codes on the servers, the A/B
/// test it was resolved into, the ad zones of its environment, and the values its endpoint is
/// configured with.
/// </summary>
public class IDs
{
	public string envName = string.Empty;
	public string gameCode = string.Empty;
	public string cgsCode = string.Empty;
	public string telbetoStore = string.Empty;
	public string telbetoIDHash = string.Empty;
	public string leaderboardReferenceName = string.Empty;
	public string adColonyMoreGamesZoneID = string.Empty;
	public string SecretInfoText = string.Empty;
	public bool isMoPubEnabled;

	public string abTestingVariantID = string.Empty;
	public string abTestingReferenceID = string.Empty;
	public string abTestingReferenceURL = string.Empty;
	public string abTestingReferenceOverrideURL = string.Empty;

	/// <summary>
	/// A value of the endpoint's configuration, given to the build as one of its properties; null
	/// when the build has none.
	/// </summary>
	public static string EndPointConfigValue(string key)
	{
		return AJavaTools.Properties.GetProperty(key, null);
	}

	/// <summary>
	/// What the ids of this platform's IAPs add to the plain id: an underscore and the name of
	/// the platform the IAPs are sold on (Amazon's for an Amazon build, else Android's).
	/// </summary>
	public static string GetPlatformPostfix()
	{
		return AJavaTools.Properties.IsBuildAmazon() ? "_amazon" : "_android";
	}

	/// <summary>
	/// The zone of this environment among an offer's zones: the first whose id names it.
	/// </summary>
	public string FindEndPointZoneId(IEnumerable<string> zoneIds)
	{
		return zoneIds.FirstOrDefault(id => id.Contains(envName.ToLower()));
	}
}
