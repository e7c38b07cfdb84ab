using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Zenmetor.ABTesting;
using Zenmetor.AOps.Coroutines;
using Zenmetor.Platform;
using Zenmetor.UnityBuildSystem;

namespace Zenmetor.DynamicContentPipeline
{
	/// <summary>
	/// The content pipeline of the game's start: a check reads the forced-update notice under the
	/// content address (ForcedUpdate.xml, whose Obsolete and Deprecated elements name the bundle
	/// versions that must or should update), resolves A/B testing and asks the custom content
	/// (CustomConfigs) whether it changed; an update then lets the forced-update handlers stop
	/// it, and downloads the custom content. Each run ends with one of OnSuccess, OnFail or a
	/// stopping forced-update handler, and is reported to OnAnalyticSender.
	/// </summary>
	public static class DynamicContent
	{
		public enum CheckOptions { Immediate }

		public enum UpdateOptions { FromScratch, ABTestingFromOnLastCheckReport }

		public enum UpdateScope { AssetBundles, CustomDynamicContent }

		public interface ICheckReport
		{
			ABTestingResolution newABTestingResolution { get; }

			bool isBinaryObsolete { get; }

			bool isBinaryDeprecated { get; }

			ICustomDynamicContent[] newCustomDynamicContent { get; }
		}

		private class CheckReport : ICheckReport
		{
			public ABTestingResolution newABTestingResolution { get; set; }

			public bool isBinaryObsolete { get; set; }

			public bool isBinaryDeprecated { get; set; }

			public ICustomDynamicContent[] newCustomDynamicContent { get; set; }
		}

		public static Action<ForcedUpdateResolver> OnObsoleteForcedUpdate;

		public static Action<ForcedUpdateResolver> OnDeprecatedForcedUpdate;

		public static Action<Exception> OnFail;

		public static Action OnSuccess;

		public static event Action<ICheckReport> onCheckFinished;

		public static Action<string, string, string, string, int?, int?, Dictionary<string, string>> OnAnalyticSender;

		/// <summary>
		/// The share of Progress that each scope's progress fills.
		/// </summary>
		public static readonly Dictionary<UpdateScope, float> ProgressMeterSplitting = new Dictionary<UpdateScope, float>
		{
			{ UpdateScope.AssetBundles, 1f },
			{ UpdateScope.CustomDynamicContent, 1f }
		};

		/// <summary>
		/// The resolution of the last update that had one; null until then.
		/// </summary>
		public static ABTestingResolution ABTestingResolution { get; private set; }

		private static readonly CoroutineStarter _coroutineStarter = new CoroutineStarter();
		private static IABTestingResolver _resolver;
		private static CheckReport _lastCheckReport;
		private static bool _inProgress;

		public static float Progress
		{
			get { return Mathf.Clamp01(ProgressMeterSplitting[UpdateScope.CustomDynamicContent] * CustomConfigs.content.Progress); }
		}

		public static void Init(string baseUrl, IABTestingResolver resolver)
		{
			CustomConfigs.layout = new ContentLayout(baseUrl);
			_resolver = resolver;
			_lastCheckReport = null;
			CustomConfigs.content.InvalidateLastCheckReport();
		}

		public static bool IsUpdateInProgress()
		{
			return _inProgress;
		}

		public static void CheckForUpdates(CheckOptions options)
		{
			_inProgress = true;
			_coroutineStarter.StartCoroutine(RunCheck());
		}

		public static void StartContentUpdate(UpdateOptions options)
		{
			_inProgress = true;
			_coroutineStarter.StartCoroutine(RunUpdate(options));
		}

		private static IEnumerator RunCheck()
		{
			yield return Check();
			_inProgress = false;
			if (onCheckFinished != null)
			{
				onCheckFinished(_lastCheckReport);
			}
		}

		private static IEnumerator Check()
		{
			var report = new CheckReport();
			string path = Path.Combine(Application.temporaryCachePath, "ForcedUpdate.xml");
			foreach (string url in CustomConfigs.layout.GetUrlToForcedUpdate())
			{
				uint id = Networking.DownloadFileToPath(url, path);
				while (Networking.GetDownloadStateForFile(id) != Networking.DownloadState.Completed)
				{
					yield return null;
				}
				string error = Networking.GetDownloadErrorForFile(id);
				Networking.RemoveDownload(id);
				if (error == null)
				{
					XElement notice = XDocument.Load(path).Root;
					report.isBinaryObsolete = notice.Elements("Obsolete").Any(e => e.Value.Trim() == BuildInfo.bundleVersion);
					report.isBinaryDeprecated = notice.Elements("Deprecated").Any(e => e.Value.Trim() == BuildInfo.bundleVersion);
					break;
				}
			}

			report.newABTestingResolution = _resolver == null ? null : _resolver.Resolve();

			CustomConfigs.content.CheckForUpdates(report.newABTestingResolution);
			while (CustomConfigs.content.IsInProgress)
			{
				yield return null;
			}
			report.newCustomDynamicContent = CustomConfigs.content.Result ? new[] { CustomConfigs.content } : new ICustomDynamicContent[0];
			_lastCheckReport = report;
		}

		private static IEnumerator RunUpdate(UpdateOptions options)
		{
			if (options == UpdateOptions.FromScratch || _lastCheckReport == null)
			{
				yield return Check();
			}
			var report = _lastCheckReport;
			_lastCheckReport = null;

			if ((report.isBinaryObsolete && Stopped(OnObsoleteForcedUpdate)) || (report.isBinaryDeprecated && Stopped(OnDeprecatedForcedUpdate)))
			{
				yield break;
			}

			if (report.newABTestingResolution != null)
			{
				ABTestingResolution = report.newABTestingResolution;
			}

			var content = CustomConfigs.content;
			content.StartContentUpdate(ABTestingResolution);
			while (content.IsInProgress)
			{
				yield return null;
			}
			_inProgress = false;

			if (OnAnalyticSender != null)
			{
				OnAnalyticSender("DCP_CONTENT_UPDATE", "dcp", "content_update", content.Result ? "success" : "fail", null, (int)(content.LastUpdateSize >> 10), null);
			}

			if (content.Result)
			{
				if (OnSuccess != null) OnSuccess();
			}
			else if (OnFail != null)
			{
				OnFail(content.Error);
			}
		}

		/// <summary>
		/// The handler runs with the pipeline idle, so it may start the next step; the update
		/// goes on only if the handler leaves the pipeline running.
		/// </summary>
		private static bool Stopped(Action<ForcedUpdateResolver> handler)
		{
			var resolver = new ForcedUpdateResolver();
			_inProgress = false;
			if (handler != null)
			{
				handler(resolver);
			}
			_inProgress = !resolver.pipelineStopped;
			return resolver.pipelineStopped;
		}
	}
}
