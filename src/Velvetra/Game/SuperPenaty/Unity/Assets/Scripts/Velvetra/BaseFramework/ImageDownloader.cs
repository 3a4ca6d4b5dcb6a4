/*
 * Downloads an image by starting a WWW request and running a coroutine on a host MonoBehaviour.
 * When the request ends, the coroutine passes the texture to OnDownloadImageCompleted or logs the
 * error, then disposes the request.
 */
using UnityEngine;
using System.Collections;
namespace Velvetra.Game.SuperPenaty.Unity.Assets.Scripts.Velvetra.BaseFramework
{
    public class ImageDownloader
    {
        #region "Delegates"

        public delegate void DownloadImageCompleted(Texture2D image);

        #endregion

        #region events

        /// <summary>
        /// A plain delegate field, so assigning to it replaces any earlier handler.
        /// </summary>
        public DownloadImageCompleted OnDownloadImageCompleted;

        #endregion

        #region constructors

        public ImageDownloader(MonoBehaviour monoBehaviour)
        {
            Debug.Log("Image");
            _monoBehavior = monoBehaviour;
        }

        #endregion

        #region public methods

        public void DownloadImage(string url)
        {
            // WWW starts the request as soon as it is constructed.
            _downloader = new WWW(url);

            if (_monoBehavior == null)
            {
                // Without a host, any active MonoBehaviour found in the scene is used. If none
                // exists, the StartCoroutine call below throws.
                _monoBehavior = Object.FindObjectOfType<MonoBehaviour>();
            }
            // The coroutine stops if the host's GameObject is deactivated or destroyed, and then
            // no callback follows.
            _monoBehavior.StartCoroutine(DownloadRoutine());
        }

        public ImageDownloader Clone()
        {
            // Copies only the host; the handler and the request are not carried over.
            return new ImageDownloader(_monoBehavior);
        }

        #endregion

        #region Core methods

        private IEnumerator DownloadRoutine()
        {
            // This run keeps its own request, even if DownloadImage starts another meanwhile.
            var downloader = _downloader;

            // Yielding the WWW suspends the coroutine until the request finishes, whether it
            // succeeded or failed.
            yield return downloader;

            Debug.Log("Download completed");

            // The error and URL are read before Dispose, which releases the request.
            var error = downloader.error;
            var url = downloader.url;
            if (string.IsNullOrEmpty(error))
            {
                // Without a subscriber the texture is never read; the texture is read before
                // Dispose, below, because it comes from the request.
                if (OnDownloadImageCompleted != null)
                {
                    OnDownloadImageCompleted.Invoke(downloader.texture);
                }
            }
            else
            {
                Debug.Log("Problem when download " + url + ": " + error);
                Debug.Log("Are you sure you are trying download an image?");
            }

            // The request is let go however it ended.
            downloader.Dispose();
        }

        #endregion

        #region private fields

        private MonoBehaviour _monoBehavior;
        private WWW _downloader;

        #endregion
    }
}
