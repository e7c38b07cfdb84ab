/*
 * Progress counts; bytesToDownload is a nullable long, so callers must handle a missing total.
 */
namespace Zenmetor.DownloadableFiles;

public interface IDownloadProgress
{
	long bytesDownloaded { get; }

	long? bytesToDownload { get; }
}
