/*
 * Creates a check for url and calls the given callback with that check when finished.
 */
using System;

namespace Zenmetor.DownloadableFiles.HttpWebRequestImplementation;

public delegate IWebRequestCheck WebRequestCheckFactory(string url, Action<IWebRequestCheck> onWebRequestCheckFinished);
