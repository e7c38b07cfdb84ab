/*
 * In-flight download: headers, optional total size, bytes read, the downloaded data stream, any
 * exception, and Cancel.
 */
using System;
using System.IO;

namespace Zenmetor.DownloadableFiles.HttpWebRequestImplementation;

public interface IWebRequestDownload
{
	System.Net.WebHeaderCollection headers { get; }

	long? size { get; }

	long bytesRead { get; }

	Stream downloadedData { get; }

	Exception exception { get; }

	void Cancel();
}
