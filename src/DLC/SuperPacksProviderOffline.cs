using System.IO;

namespace DLC
{
    /// <summary>
    /// Offline nothing is downloaded: only a super pack that an earlier online start left on disk
    /// is read.
    /// </summary>
    public class SuperPacksProviderOffline : ISuperPacksProvider
    {
        public void RegisterSuperPacksForDownloading(Zenmetor.ABTesting.ABTestingResolution resolution)
        {
        }

        public SuperPack ReadDownloadedSuperPack()
        {
            string path = SuperPacksProvider.LocalPath;
            return File.Exists(path) ? SuperPack.FromJson(File.ReadAllText(path)) : null;
        }
    }
}
