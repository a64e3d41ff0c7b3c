/*
 * Lets the browser download files: each download continues under the file name the page suggests,
 * with the save dialog shown, and progress updates are ignored.
 */
using CefSharp;

namespace TwitterInAnApp
{
    //http://cefsharp.github.io/api/31.0.0/html/T_CefSharp_IDownloadHandler.htm
    public class DownloadHandler : IDownloadHandler
    {
        public void OnBeforeDownload(IBrowser browser, DownloadItem downloadItem,
            IBeforeDownloadCallback callback)
        {
            // A callback that is already disposed can no longer be continued.
            if (!callback.IsDisposed)
            {
                using (callback)
                {
                    callback.Continue(downloadItem.SuggestedFileName, true);
                }
            }
        }

        public void OnDownloadUpdated(IBrowser browser, DownloadItem downloadItem,
            IDownloadItemCallback callback)
        {
        }
    }
}
