// Stands in for the maker's native plugin wrapper AGUQualitySettings (the device's quality tier): see README.md.
/// <summary>
/// The tier the plugin measured for the device; here none was measured, until a cheat overrides it
/// for the rest of the run.
/// </summary>
public static class AndroidQualitySettings
{
    public class DeviceQuality
    {
        public DeviceQuality(int tier, bool fallback)
        {
            Tier = tier;
            Fallback = fallback;
        }

        /// <summary>1 (very low) to 6 (super high); 0 when the device is not known.</summary>
        public int Tier { get; private set; }

        /// <summary>True when the tier is a guess rather than a measurement.</summary>
        public bool Fallback { get; private set; }

        public override string ToString()
        {
            return Tier + (Fallback ? " (fallback)" : "");
        }
    }

    public static DeviceQuality Quality { get; private set; } = new DeviceQuality(0, true);

    /// <summary>Sets the tier as if measured; a tier outside 1 to 6 leaves the device unknown.</summary>
    public static void OverrideQualitySetting(int tier)
    {
        Quality = tier >= 1 && tier <= 6 ? new DeviceQuality(tier, false) : new DeviceQuality(0, true);
    }
}
