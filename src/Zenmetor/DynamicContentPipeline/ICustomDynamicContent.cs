/*
 * Content updater whose state is read through Progress, IsInProgress, Result, Error and
 * LastUpdateSize. Checks and updates take an A/B testing resolution, while Abort and
 * InvalidateLastCheckReport cancel work or drop the last check.
 */
using System;
using Zenmetor.ABTesting;

namespace Zenmetor.DynamicContentPipeline;

public interface ICustomDynamicContent
{
	float Progress { get; }

	bool IsInProgress { get; }

	bool Result { get; }

	Exception Error { get; }

	long LastUpdateSize { get; }

	void StartContentUpdate(ABTestingResolution resolution);

	void CheckForUpdates(ABTestingResolution resolution);

	void InvalidateLastCheckReport();

	void Abort();
}
