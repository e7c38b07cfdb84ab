/*
 * Common result data: an optional size and an eTag string.
 */
namespace Zenmetor.DownloadableFiles;

public interface IDownloadResult
{
	long? size { get; }

	string eTag { get; }
}
