/*
 * Starts a download from url to path and returns an async func reporting progress and yielding a
 * file result.
 */
using Zenmetor.AOps;

namespace Zenmetor.DownloadableFiles;

public delegate IFunc<IDownloadProgress, IDownloadToFileResult> DownloadToFileFactory(string url, string path);
