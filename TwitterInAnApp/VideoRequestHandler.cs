/*
 * Supplies a CefSharp request handler for the video browser that declines every hook, so each
 * browser event keeps the library's default outcome. The only state it keeps is IsRedirect, the
 * redirect flag from the latest OnBeforeBrowse call.
 */
namespace TwitterInAnApp
{
    using CefSharp;

    public class VideoRequestHandler : IRequestHandler
    {
        private bool _isRedirect;
        /// <summary>
        /// Overwritten on each OnBeforeBrowse call, so it only reflects the most recent navigation
        /// the handler saw.
        /// </summary>
        public bool IsRedirect
        {
            get { return _isRedirect; }
            set { _isRedirect = value; }
        }

        /// <summary>
        /// Returning false supplies no credentials, so pages that ask for authentication are not
        /// answered.
        /// </summary>
        public bool GetAuthCredentials(IWebBrowser browserControl, IBrowser browser, IFrame frame, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback)
        {
            return false;
        }

        /// <summary>
        /// Returning false lets the navigation go ahead; the redirect flag is only recorded.
        /// </summary>
        public bool OnBeforeBrowse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, bool isRedirect)
        {
            IsRedirect = isRedirect;

            return false;
        }

        public CefReturnValue OnBeforeResourceLoad(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            // Continue lets each resource load at once, without pausing for the callback.
            return CefReturnValue.Continue;
        }

        public bool OnCertificateError(IWebBrowser browserControl, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
        {
            // Returning false means the request is not continued past a certificate error.
            return false;
        }

        public bool OnOpenUrlFromTab(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture)
        {
            // Returning false keeps the default handling for links opened from a tab.
            return false;
        }

        public void OnPluginCrashed(IWebBrowser browserControl, IBrowser browser, string pluginPath)
        {
        
        }

        public bool OnProtocolExecution(IWebBrowser browserControl, IBrowser browser, string url)
        {
            // Returning false means external protocol URLs are not handed to the operating system.
            return false;
        }

        public bool OnQuotaRequest(IWebBrowser browserControl, IBrowser browser, string originUrl, long newSize, IRequestCallback callback)
        {
            // Returning false declines storage quota requests.
            return false;
        }

        public void OnRenderProcessTerminated(IWebBrowser browserControl, IBrowser browser, CefTerminationStatus status)
        {
        
        }

        public void OnRenderViewReady(IWebBrowser browserControl, IBrowser browser)
        {
        
        }

        public void OnResourceLoadComplete(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength)
        {
            
        }

        public void OnResourceRedirect(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, ref string newUrl)
        {
            
        }

        public bool OnResourceResponse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response)
        {
            // Returning false leaves each request unchanged after its response arrives.
            return false;
        }
    }
}
