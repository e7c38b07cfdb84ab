/*
 * Downloads a URL to a file and reports Success or Fail. The private constructor is reached only
 * through the two static factories. They place the target under the persistent or temporary cache
 * folder, and the temp path under temporaryCachePath/tempDownloadPath. Start chains the deletion
 * of any existing target file with the download. The download's web requests are built by
 * DownloadFactory and WebRequestFactory on one shared static pump, and failures are checked for a
 * disk-full IOException.
 */
using System;
using System.IO;
using Zenmetor.AOps;
using Zenmetor.Crittercism;
using Zenmetor.DownloadableFiles;
using Zenmetor.DownloadableFiles.HttpWebRequestImplementation;
using Zenmetor.AOps.Coroutines;
using Zenmetor.AOps.MainThreadCallbackPump;
using UnityEngine;

public class DownloadToFileAction : SuccessableAction
{
    private IFunc<IDownloadProgress, IDownloadToFileResult> _asyncFunc;

    private string _downloadUrl;
    private string _toPath;
    private string _tempPath;

    private static CoroutineCallbackPump _pump = new CoroutineCallbackPump(new CoroutineStarter());

    public Exception failException { get; private set; }

    private DownloadToFileAction(string downloadUrl, string toPath, string tempPath)
    {
        this._downloadUrl = downloadUrl;
        this._toPath = toPath;
        this._tempPath = tempPath;
    }

    public static DownloadToFileAction DownloadToPeristentPath(string downloadUrl, string path)
    {
        // With path "a/b.bin", the target is persistentDataPath/a/b.bin and the temp path is
        // temporaryCachePath/tempDownloadPath/a/b.bin.
        string abstractPath = Path.Combine(Application.persistentDataPath, path);
        string abstractTempPath = Path.Combine(Application.temporaryCachePath, "tempDownloadPath");
        abstractTempPath = Path.Combine(abstractTempPath, path);
        return new DownloadToFileAction(downloadUrl, abstractPath, abstractTempPath);
    }

    public static DownloadToFileAction DownloadToTempCachePath(string downloadUrl, string path)
    {
        string abstractPath = Path.Combine(Application.temporaryCachePath, path);
        string abstractTempPath = Path.Combine(Application.temporaryCachePath, "tempDownloadPath");
        abstractTempPath = Path.Combine(abstractTempPath, path);
        return new DownloadToFileAction(downloadUrl, abstractPath, abstractTempPath);
    }


    public override void Start()
    {
        base.Start();

        // The progress reported is that of the download step only, taken from the second
        // operation.
        _asyncFunc = Operation.FromAction(() =>
        {
            if (File.Exists(_toPath))
            {
                File.Delete(_toPath);
            }
        }).ChainWithResult(op => DownloadToFile.Create(_downloadUrl, _toPath, _tempPath, DownloadFactory)).WithProgress((op1, op2) => op2.progress);

        _asyncFunc.Finally(op =>
        {
            // When the operation ends without finishing, neither Success nor Fail is called here.
            if (op.isFinished)
            {
                // A download with no exception but a null or zero size still fails, as "Bad file
                // result".
                if (op.exception == null && op.result.size != null && op.result.size.Value > 0)
                {
                    Success();
                }
                else
                {
                    failException = op.exception ?? new Exception("Bad file result");
                    Fail();
                }
            }

            // failException is set only in the failing branch above, so the breadcrumb is left
            // only after a failure.
            if (failException != null && IsDiskFull(failException))
            {
                Env.crittercism.LeaveBreadcrumb("misc_conf_disk_full");
            }
        });
    }

    public override void Terminate()
    {
        base.Terminate();
        _asyncFunc.Cancel();
    }

    private IFunc<IDownloadProgress, IDownloadToStreamResult> DownloadFactory(string url, Func<Stream> streamFactory)
    {
        return new WebRequestDownloadToStream(url, streamFactory, WebRequestFactory, _pump);
    }

    private IWebRequestDownload WebRequestFactory(string url, Stream writeToStream, Action<IWebRequestDownload> onWebRequestDownloadFinished)
    {
        return new WebRequestDownload(url, writeToStream, onWebRequestDownloadFinished);
    }

    private static bool IsDiskFull(Exception ex)
    {
        // Only an IOException raised while disposing the stream, wrapped in
        // StreamDisposeExceptedException, can count; any other exception returns false.
        StreamDisposeExceptedException streamExceptedException = ex as StreamDisposeExceptedException;
        if (streamExceptedException == null)
        {
            return false;
        }

        IOException ioException = streamExceptedException.disposeException as IOException;
        if (ioException == null)
        {
            return false;
        }

        // Only the low 16 bits of the HRESULT are compared; for 0x80070027 the mask leaves 0x27
        // and the method returns true.
        int errorHResult = System.Runtime.InteropServices.Marshal.GetHRForException(ioException) & 0xFFFF;

        return errorHResult == 0x27;
    }
}
