/*
 * Wraps a stream download so that it ends as a file. The download opens the temporary file when it
 * needs its stream. On finish, the stream is closed, the file is moved to its final path, and the
 * result carries the download's size and eTag. Any failure deletes the temporary file and finishes
 * with the first exception.
 */
using System;
using System.IO;
using Zenmetor.AOps;

namespace Zenmetor.DownloadableFiles;

/// <summary>
/// Downloads into a temporary file and moves it to its path only once the whole file is written
/// and closed; a failed download leaves neither file.
/// </summary>
public class DownloadToFile : OperationBase.FuncBase<IDownloadToFileResult>, IFunc<IDownloadProgress, IDownloadToFileResult>
{
	private class Result : IDownloadToFileResult
	{
		public string filePath { get; set; }

		public long? size { get; set; }

		public string eTag { get; set; }
	}

	private readonly string _path;
	private readonly string _tempPath;
	private Stream _stream;
	private IFunc<IDownloadProgress, IDownloadToStreamResult> _download;

	public static IFunc<IDownloadProgress, IDownloadToFileResult> Create(string url, string path, string tempPath, DownloadToStreamFactory downloadFactory)
	{
		return new DownloadToFile(url, path, tempPath, downloadFactory);
	}

	private DownloadToFile(string url, string path, string tempPath, DownloadToStreamFactory downloadFactory)
	{
		_path = path;
		_tempPath = tempPath;
		_download = downloadFactory(url, OpenTempFile);
		_download.finished += OnDownloadFinished;
	}

	public IDownloadProgress progress
	{
		get { return _download.progress; }
	}

	private Stream OpenTempFile()
	{
		// Creates the temporary file's folder first. FileMode.Create truncates any file left from
		// an earlier attempt.
		Directory.CreateDirectory(Path.GetDirectoryName(_tempPath));
		_stream = new FileStream(_tempPath, FileMode.Create, FileAccess.ReadWrite);
		return _stream;
	}

	private void OnDownloadFinished()
	{
		Exception failure = _download.exception;
		if (_stream != null)
		{
			try
			{
				_stream.Dispose();
			}
			catch (Exception e)
			{
				// A dispose failure is reported only when the download itself succeeded, so the
				// download's own error is kept.
				failure = failure ?? new StreamDisposeExceptedException(e);
			}
		}

		try
		{
			if (failure == null)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(_path));
				// The move overwrites any existing file at the path, so the old copy stays in
				// place until the new one is complete.
				File.Move(_tempPath, _path, true);
				FinishWithResult(new Result { filePath = _path, size = _download.result.size, eTag = _download.result.eTag });
				return;
			}
		}
		catch (Exception e)
		{
			failure = e;
		}

		if (File.Exists(_tempPath))
		{
			File.Delete(_tempPath);
		}
		FinishWithException(failure);
	}

	protected override void CancelImplementation()
	{
		_download.Cancel();
	}
}
