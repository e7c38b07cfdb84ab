/*
 * Checks a url and returns an async func that yields its IFileCheckResult.
 */
using Zenmetor.AOps;

namespace Zenmetor.DownloadableFiles;

public delegate IFunc<IFileCheckResult> FileCheckFactory(string url);
