/*
 * Keeps a static list of registered config files and exposes one content object that either checks
 * them for changes or downloads them, each as a coroutine. A file has fixed addresses or an
 * A/B-tested name resolved at fetch time. A fetch tries the addresses in turn through the platform
 * networking. An update retries the failed files only when the handler asks for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Zenmetor.ABTesting;
using Zenmetor.AOps.Coroutines;
using Zenmetor.Platform;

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

			public bool retryRequested { get; private set; }

			public void Fail(Exception exception)
			{
				this.exception = exception;
			}

			public void Retry()
			{
				retryRequested = true;
			}
		}

		private class DownloadableFile
		{
			public string[] urls;
			public string abTestedName;
			public string localPath;
		}

		/// <summary>
		/// Called once for each round of an update that leaves failed files. With no handler, the
		/// update fails after its first failing round.
		/// </summary>
		public static Action<Resolver> OnDownloadingFailed;

		internal static readonly ICustomDynamicContent content = new Content();

		/// <summary>
		/// Where an A/B-tested name that is no full address is looked for.
		/// </summary>
		internal static ContentLayout layout = new ContentLayout((string[])null);

		private static readonly CoroutineStarter _coroutineStarter = new CoroutineStarter();

		/// <summary>
		/// Both coroutines work on a copy of this list, so registering or clearing files mid-run
		/// only affects the next run, while Progress divides by the live count.
		/// </summary>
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

		/// <summary>
		/// A check fetches every file beside its local copy and finds an update where the two
		/// differ or there is no local copy; an update fetches every file to its local path.
		/// </summary>
		private class Content : ICustomDynamicContent
		{
			/// <summary>
			/// _checked turns CheckForUpdates into a no-op until InvalidateLastCheckReport or an
			/// update clears it. _current is the networking handle of the running download, or zero
			/// when there is none.
			/// </summary>
			private bool _checked;
			private bool _aborted;
			private int _done;
			private uint _current;

			public float Progress
			{
				get
				{
					// Example: with 4 files, 1 done and the current file at 250 of 1000 bytes,
					// progress is (1 + 0.25) / 4 = 0.3125. With no registered files, progress
					// reads as complete.
					long size = _current == 0 ? -1 : Networking.GetDownloadSizeForFile(_current);
					float part = size > 0 ? (float)Networking.GetDownloadProgressForFile(_current) / size : 0f;
					return _files.Count == 0 ? 1f : Math.Min(1f, (_done + part) / _files.Count);
				}
			}

			public bool IsInProgress { get; private set; }

			public bool Result { get; private set; }

			public Exception Error { get; private set; }

			public long LastUpdateSize { get; private set; }

			public void StartContentUpdate(ABTestingResolution resolution)
			{
				Begin();
				_coroutineStarter.StartCoroutine(Update(resolution));
			}

			public void CheckForUpdates(ABTestingResolution resolution)
			{
				// A finished, unaborted check is cached, so a second call starts nothing and
				// leaves IsInProgress and Result as they were.
				if (_checked)
				{
					return;
				}
				Begin();
				_coroutineStarter.StartCoroutine(Check(resolution));
			}

			public void InvalidateLastCheckReport()
			{
				_checked = false;
			}

			public void Abort()
			{
				_aborted = true;
				if (_current != 0)
				{
					Networking.CancelDownloadingFile(_current);
				}
			}

			private void Begin()
			{
				IsInProgress = true;
				Result = false;
				Error = null;
				_aborted = false;
				_done = 0;
			}

			private IEnumerator Check(ABTestingResolution resolution)
			{
				bool changed = false;
				foreach (var file in _files.ToArray())
				{
					var info = new CheckReport.FileInfo { Filename = file.localPath };
					// Fetched beside the local copy so the local file stays untouched. It is
					// deleted afterwards whether or not it arrived.
					string checkPath = file.localPath + ".check";
					yield return Fetch(file, resolution, checkPath, info);
					// A file with no local copy needs the update even when the check could not
					// fetch it, so that the update reports the failure.
					if (!File.Exists(file.localPath))
					{
						changed = true;
					}
					else if (info.onlineState == CheckReport.FileInfo.OnlineState.UpToDate)
					{
						// Compared byte for byte. A failed fetch for a file that exists locally
						// counts as no change.
						changed |= !File.ReadAllBytes(checkPath).AsSpan().SequenceEqual(File.ReadAllBytes(file.localPath));
					}
					if (File.Exists(checkPath))
					{
						File.Delete(checkPath);
					}
					_done++;
				}
				// An aborted check is not cached, so the next CheckForUpdates runs again.
				_checked = !_aborted;
				Result = changed;
				IsInProgress = false;
			}

			private IEnumerator Update(ABTestingResolution resolution)
			{
				LastUpdateSize = 0;
				var pending = new List<DownloadableFile>(_files);
				while (true)
				{
					var infos = new List<CheckReport.FileInfo>();
					var failed = new List<DownloadableFile>();
					foreach (var file in pending)
					{
						var info = new CheckReport.FileInfo { Filename = file.localPath };
						yield return Fetch(file, resolution, file.localPath, info);
						infos.Add(info);
						if (info.onlineState == CheckReport.FileInfo.OnlineState.UpToDate)
						{
							LastUpdateSize += new System.IO.FileInfo(file.localPath).Length;
							_done++;
						}
						else
						{
							failed.Add(file);
						}
					}
					// An abort ends the loop without asking the handler. Result is then false
					// unless every file still came down.
					if (failed.Count == 0 || _aborted)
					{
						Result = failed.Count == 0;
						break;
					}

					var resolver = new Resolver(new CheckReport { Files = infos.ToArray() });
					if (OnDownloadingFailed != null)
					{
						OnDownloadingFailed(resolver);
					}
					// Fail wins over Retry: with an exception set, that exception becomes the
					// Error even if a retry was also asked for.
					if (!resolver.retryRequested || resolver.exception != null)
					{
						Error = resolver.exception ?? new BadInternetConnectionException("Custom configs are not downloaded");
						break;
					}
					// Only the files that failed this round are fetched again, after waiting one
					// frame.
					pending = failed;
					yield return null;
				}
				// Any update clears the cached check, so the next CheckForUpdates compares again.
				_checked = false;
				IsInProgress = false;
			}

			/// <summary>
			/// Tries the file's addresses in turn until one gives the file at path.
			/// </summary>
			private IEnumerator Fetch(DownloadableFile file, ABTestingResolution resolution, string path, CheckReport.FileInfo info)
			{
				string[] urls = file.urls;
				if (file.abTestedName != null)
				{
					string address;
					// An A/B name missing from the resolution gives no addresses and so NoUrl. A
					// well-formed absolute address is used alone, and anything else is expanded
					// through layout.
					urls = resolution == null || resolution.Data == null || !resolution.Data.TryGetValue(file.abTestedName, out address) ? null
						: Uri.IsWellFormedUriString(address, UriKind.Absolute) ? new[] { address } : layout.Append(address);
				}
				info.onlineState = CheckReport.FileInfo.OnlineState.NoUrl;
				if (urls == null || urls.Length == 0)
				{
					yield break;
				}

				foreach (string url in urls)
				{
					info.LastTriedUrl = url;
					try
					{
						// Any IOException here, whether from creating the folder or from starting
						// the download, is reported as out of disk space and stops trying further
						// addresses.
						Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
						_current = Networking.DownloadFileToPath(url, path);
					}
					catch (IOException)
					{
						info.onlineState = CheckReport.FileInfo.OnlineState.DiskOutOfFreeSpace;
						yield break;
					}
					while (Networking.GetDownloadStateForFile(_current) != Networking.DownloadState.Completed)
					{
						yield return null;
					}
					string error = Networking.GetDownloadErrorForFile(_current);
					Networking.RemoveDownload(_current);
					_current = 0;
					info.onlineState = StateOf(error);
					// Success stops the loop, and so does an abort. Otherwise the next address is
					// tried, and the reported state reflects the last address tried.
					if (error == null || _aborted)
					{
						yield break;
					}
				}
			}

			private static CheckReport.FileInfo.OnlineState StateOf(string error)
			{
				// Classifies the error by its text. The offline check comes first, so any error
				// while offline is NoInternetConnection, and an unmatched error is
				// NoServerResponse.
				if (error == null) return CheckReport.FileInfo.OnlineState.UpToDate;
				if (Networking.connectionStatus == Networking.InternetConnectionStatus.Offline) return CheckReport.FileInfo.OnlineState.NoInternetConnection;
				if (error.Contains("404") || error.Contains("Could not find")) return CheckReport.FileInfo.OnlineState.NoContentFound;
				if (error.Contains("403") || error.Contains("denied")) return CheckReport.FileInfo.OnlineState.NoAccess;
				if (error.Contains("space")) return CheckReport.FileInfo.OnlineState.DiskOutOfFreeSpace;
				return CheckReport.FileInfo.OnlineState.NoServerResponse;
			}
		}
	}
}
