using System;
using System.Collections.Generic;

namespace Zenmetor.DynamicContentPipeline
{
	/// <summary>
	/// The configuration files the game registers for download beside its asset bundles: each one
	/// from a list of addresses, or from the address the A/B test resolution gives its name, to a
	/// local path. A failed download is reported with a check report of every file's state.
	/// </summary>
	public static class CustomConfigs
	{
		public class CheckReport
		{
			public class FileInfo
			{
				public enum OnlineState
				{
					Unknown,
					UpToDate,
					NoUrl,
					NoInternetConnection,
					NoServerResponse,
					NotSupportedServerResponse,
					NoContentFound,
					NoAccess,
					BadInternetConnection,
					DiskOutOfFreeSpace
				}

				public string Filename;
				public string LastTriedUrl;
				public OnlineState onlineState;
			}

			public FileInfo[] Files;
		}

		/// <summary>
		/// Handed to OnDownloadingFailed, which decides with what the download fails.
		/// </summary>
		public class Resolver
		{
			public CheckReport checkReport { get; private set; }
			public Exception exception { get; private set; }

			public Resolver(CheckReport checkReport)
			{
				this.checkReport = checkReport;
			}

			public void Fail(Exception exception)
			{
				this.exception = exception;
			}
		}

		private class DownloadableFile
		{
			public string[] urls;
			public string abTestedName;
			public string localPath;
		}

		public static Action<Resolver> OnDownloadingFailed;

		private static readonly List<DownloadableFile> _files = new List<DownloadableFile>();

		public static void RegisterDownloadableFile(string[] urls, string localPath)
		{
			_files.Add(new DownloadableFile { urls = urls, localPath = localPath });
		}

		public static void RegisterABTestedDownloadableFile(string abTestedName, string localPath)
		{
			_files.Add(new DownloadableFile { abTestedName = abTestedName, localPath = localPath });
		}

		public static void UnregisterAll()
		{
			_files.Clear();
		}
	}
}
