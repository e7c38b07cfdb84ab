namespace Zenmetor.UnityBuildSystem
{
    /// <summary>
    /// What the build system stamps into a build: the bundle's id and versions and the build's tag.
    /// </summary>
    public static class BuildInfo
    {
        public const string bundleId = "com.zenmetor.contractkiller3";
        public const string bundleVersion = "6.1.0";
        public const string bundleShortVersionString = "6.1.0";
        public const string buildTag = "";
    }
}
