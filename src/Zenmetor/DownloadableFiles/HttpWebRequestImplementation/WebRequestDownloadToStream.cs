using System;
using System.IO;
using System.Net;
using Zenmetor.AOps;
using Zenmetor.AOps.MainThreadCallbackPump;

namespace Zenmetor.DownloadableFiles.HttpWebRequestImplementation;

/// <summary>
/// Downloads url into the stream that streamFactory makes, through the web request download
/// that the factory makes; it finishes on the main thread, through the pump.
/// </summary>
public class WebRequestDownloadToStream : OperationBase.FuncBase<IDownloadToStreamResult>, IFunc<IDownloadProgress, IDownloadToStreamResult>
{
	private class Progress : IDownloadProgress
	{
		public long bytesDownloaded { get; set; }

		public long? bytesToDownload { get; set; }
	}

	private readonly IMainThreadCallbackPump _pump;
	private readonly IWebRequestDownload _download;

	public WebRequestDownloadToStream(string url, Func<Stream> streamFactory, WebRequestDownloadFactory downloadFactory, IMainThreadCallbackPump pump)
	{
		_pump = pump;
		_download = downloadFactory(url, streamFactory(), OnDownloadFinished);
	}

	public IDownloadProgress progress
	{
		get
		{
			return _download == null ? new Progress() : new Progress { bytesDownloaded = _download.bytesRead, bytesToDownload = _download.size };
		}
	}

	/// <summary>
	/// Runs on the download's thread, possibly before the constructor has returned.
	/// </summary>
	private void OnDownloadFinished(IWebRequestDownload download)
	{
		_pump.CallOnMainThread(() =>
		{
			if (download.exception != null)
			{
				FinishWithException(download.exception);
			}
			else
			{
				string eTag = download.headers == null ? null : download.headers[HttpResponseHeader.ETag];
				FinishWithResult(new WebRequestDownloadResult(download.downloadedData, download.size ?? download.bytesRead, String.IsNullOrEmpty(eTag) ? null : eTag));
			}
		});
	}

	protected override void CancelImplementation()
	{
		_download.Cancel();
		base.CancelImplementation();
	}
}
