/*
 * Download result that adds the path of the written file.
 */
namespace Zenmetor.DownloadableFiles;

public interface IDownloadToFileResult : IDownloadResult
{
	string filePath { get; }
}
