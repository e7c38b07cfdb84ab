/*
 * Downloads url into a stream obtained from streamFactory, reporting progress and yielding a
 * stream result.
 */
using System;
using System.IO;
using Zenmetor.AOps;

namespace Zenmetor.DownloadableFiles;

public delegate IFunc<IDownloadProgress, IDownloadToStreamResult> DownloadToStreamFactory(string url, Func<Stream> streamFactory);
