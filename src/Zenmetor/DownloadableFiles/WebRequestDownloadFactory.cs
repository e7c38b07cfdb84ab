/*
 * Starts a download of url written into writeToStream, and calls back with that download when
 * finished.
 */
using System;
using System.IO;
using Zenmetor.DownloadableFiles.HttpWebRequestImplementation;

namespace Zenmetor.DownloadableFiles;

public delegate IWebRequestDownload WebRequestDownloadFactory(string url, Stream writeToStream, Action<IWebRequestDownload> onWebRequestDownloadFinished);
