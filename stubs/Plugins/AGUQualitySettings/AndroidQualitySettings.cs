// Stands in for the maker's native plugin wrapper AGUQualitySettings (the device's quality tier): see README.md.
/// <summary>The tier the plugin measured for the device; here none was measured.</summary>
public static class AndroidQualitySettings
{
    public static class Quality
    {
        /// <summary>1 (very low) to 6 (super high); 0 when the device is not known.</summary>
        public static int Tier
        {
            get { return 0; }
        }

        /// <summary>True when the tier is a guess rather than a measurement.</summary>
        public static bool Fallback
        {
            get { return true; }
        }
    }
}
