/*
 * In-flight file check: status, response headers, optional size, any exception, and Cancel.
 */
using System;

namespace Zenmetor.DownloadableFiles.HttpWebRequestImplementation;

public interface IWebRequestCheck
{
	FileStatus status { get; }

	System.Net.WebHeaderCollection headers { get; }

	long? size { get; }

	Exception exception { get; }

	void Cancel();
}
