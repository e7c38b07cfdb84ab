/*
 * On Start, downloads url into a memory stream and shows the loading indicator until the download
 * finishes. The bytes are then decoded into a new texture assigned to targetTexture. All instances
 * share one static callback pump, driven by a coroutine, which delivers the finish callback.
 * OnDestroy cancels a download still running and destroys the texture made here.
 */
using System.IO;
using UnityEngine;
using Zenmetor.AOps.Coroutines;
using Zenmetor.AOps.MainThreadCallbackPump;
using Zenmetor.DownloadableFiles.HttpWebRequestImplementation;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Downloads the image at url into targetTexture, with loadingIndicator shown meanwhile. A
    /// failed download leaves the texture as it was.
    /// </summary>
    public class DownloadableUITexture : MonoBehaviour
    {
        public UITexture targetTexture;
        public GameObject loadingIndicator;
        public string url;

        private static CoroutineCallbackPump _pump = new CoroutineCallbackPump(new CoroutineStarter());

        private WebRequestDownloadToStream _download;
        private Texture2D _texture;

        void Start()
        {
            if (loadingIndicator != null)
            {
                loadingIndicator.SetActive(true);
            }
            // Each download gets a fresh MemoryStream, which OnDownloaded reads in full; url is
            // read only here, so later changes have no effect.
            _download = new WebRequestDownloadToStream(url, () => new MemoryStream(), (u, stream, onFinished) => new WebRequestDownload(u, stream, onFinished), _pump);
            _download.finished += OnDownloaded;
        }

        private void OnDownloaded()
        {
            // Unity's equality treats a destroyed component as null, so a callback arriving after
            // destruction returns early.
            if (this == null)
            {
                return;
            }
            if (loadingIndicator != null)
            {
                loadingIndicator.SetActive(false);
            }
            if (_download.exception == null && targetTexture != null)
            {
                // A 1x1 placeholder; LoadImage replaces its size and pixels with those of the
                // decoded image.
                _texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                _texture.LoadImage(((MemoryStream)_download.result.downloadedData).ToArray());
                targetTexture.mainTexture = _texture;
            }
        }

        void OnDestroy()
        {
            if (_download != null && !_download.isFinished)
            {
                _download.Cancel();
            }
            if (_texture != null)
            {
                // Only the texture created here is destroyed; one assigned elsewhere is left
                // alone.
                Destroy(_texture);
            }
        }
    }
}
