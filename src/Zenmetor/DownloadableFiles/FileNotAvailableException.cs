using System;

namespace Zenmetor.DownloadableFiles;

/// <summary>
/// The server answered, but has no such file (an error status such as 404).
/// </summary>
public class FileNotAvailableException : Exception
{
	public FileNotAvailableException() : base("File is not available")
	{
	}
}
