/*
 * Download result that adds the stream holding the downloaded data.
 */
using System.IO;

namespace Zenmetor.DownloadableFiles;

public interface IDownloadToStreamResult : IDownloadResult
{
	Stream downloadedData { get; }
}
