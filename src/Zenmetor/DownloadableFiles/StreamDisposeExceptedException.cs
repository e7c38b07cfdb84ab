using System;

namespace Zenmetor.DownloadableFiles;

/// <summary>
/// The download was written, but closing the file failed (for example on a full disk), so the
/// file is not complete.
/// </summary>
public class StreamDisposeExceptedException : Exception
{
	public StreamDisposeExceptedException(Exception disposeException) : base("Stream dispose failed: " + disposeException.Message, disposeException)
	{
		this.disposeException = disposeException;
	}

	public Exception disposeException { get; private set; }
}
