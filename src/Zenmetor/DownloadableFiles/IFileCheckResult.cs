/*
 * Check outcome: online status, optional size and eTag.
 */
namespace Zenmetor.DownloadableFiles;

public interface IFileCheckResult
{
	FileStatus onlineStatus { get; }

	long? size { get; }

	string eTag { get; }
}
