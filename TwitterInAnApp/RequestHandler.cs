/*
 * Steers the embedded browser's navigation and resource loading. Navigations outside a fixed set
 * of allowed hosts are cancelled, and absolute http or https links among them are opened with the
 * system's default handler instead. Allowed navigations set the host window's large icon. A
 * stylesheet whose URL ends in twitterinanappcustom.css is blocked, and the remaining callbacks
 * return false or do nothing.
 */
using System.Diagnostics;
using CefSharp;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using System;

namespace TwitterInAnApp
{
    //http://cefsharp.github.io/api/31.0.0/html/T_CefSharp_IRequestHandler.htm
    public class RequestHandler : IRequestHandler
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetWindowText(IntPtr hwnd, String lpString);

        /// <summary>
        /// Window message that sets a window's icon; ICON_BIG in wParam selects the large icon and
        /// ICON_SMALL the small one.
        /// </summary>
        const Int32 WM_SETICON = 0x0080;
        const Int32 ICON_SMALL = 0;
        const Int32 ICON_BIG = 1;

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hwnd, int message, int wParam, IntPtr lParam);

        /// <summary>
        /// Loads the icon from Images under the application path and sends its handle to the
        /// browser host's window. Any exception, such as one from a missing or unreadable icon
        /// file, is swallowed so that navigation goes on regardless.
        /// </summary>
        private void SetWindowIcon(IBrowser browser)
        {//Pass Window Handle to SendMessage, Message = WM_SETICON, wParam = 1, lParam = icon handle
            try
            {
                var windowHandle = browser.GetHost().GetWindowHandle();

                var iconPath = System.IO.Path.Combine(ApplicationUtility.ApplicationPath(),
                    "Images\\TwitterLogoTransparent.ico");

                var twitterIcon = new Icon(iconPath);

                SendMessage(windowHandle, WM_SETICON, ICON_BIG, twitterIcon.Handle);
            }
            catch (Exception)
            {
            }
        }

        public bool GetAuthCredentials(IWebBrowser browserControl, IBrowser browser, IFrame frame, bool isProxy,
            string host, int port, string realm, string scheme,
            IAuthCallback callback)
        {
            return false;
        }

        public bool OnBeforeBrowse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request,
            bool isRedirect)
        {
            var retVal = false;

            if (!request.Url.ToLower().Contains("tweetdeck")
                && !request.Url.ToLower().Contains("twitter.com")
                && !request.Url.ToLower().Contains("twimg.com")
                && !request.Url.ToLower().Contains("html5test.com")
                && !request.Url.ToLower().Contains("youtube.co"))
            {
                if (request.Url.ToLower() != "chrome-devtools://devtools/inspector.html"
                    && request.Url.ToLower() != "http://twitterinanapp/"
                    && !request.Url.ToLower().Contains("facebook.com")
                    && !request.Url.Contains("chrome://")
                    && !request.Url.Contains("vine.co"))
                {
                    // Only web links are handed to the default browser
                    Uri uri;
                    // Only absolute http and https URLs are started, so other schemes such as
                    // mailto are cancelled without being opened. Process.Start hands the URL to
                    // the shell's default handler.
                    if (Uri.TryCreate(request.Url, UriKind.Absolute, out uri)
                        && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                    {
                        Process.Start(request.Url);
                    }
                    retVal = true;

                    // A popup browser whose navigation was cancelled has nothing left to show, so
                    // it is closed with force.
                    if (browser.IsPopup)
                    {
                        browser.CloseBrowser(true);
                    }
                }
            }
            
            // The icon is set again on every allowed navigation, not only the first.
            if (!retVal)
            {
                SetWindowIcon(browser);
            }

            return retVal;
        }

        public CefReturnValue OnBeforeResourceLoad(IWebBrowser browserControl, IBrowser browser, IFrame frame,
            IRequest request,
            IRequestCallback callback)
        {
            var retVal = CefReturnValue.Continue;

            // Only URLs ending exactly in twitterinanappcustom.css are cancelled; the match is
            // case-sensitive, and every other resource continues.
            if (request.Url.EndsWith("twitterinanappcustom.css"))
            {
                // Cancel loading of twitterinanappcustom.css stylesheet
                retVal = CefReturnValue.Cancel;
            }

            return retVal;
        }

        /// <summary>
        /// Like the other bool callbacks below, this returns false and leaves the decision to CEF.
        /// </summary>
        public bool OnCertificateError(IWebBrowser browserControl, IBrowser browser, CefErrorCode errorCode,
            string requestUrl, ISslInfo sslInfo,
            IRequestCallback callback)
        {
            return false;
        }

        public bool OnOpenUrlFromTab(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition,
            bool userGesture)
        {
            return false;
        }

        public void OnPluginCrashed(IWebBrowser browserControl, IBrowser browser, string pluginPath)
        {
        }

        public bool OnProtocolExecution(IWebBrowser browserControl, IBrowser browser, string url)
        {
            return false;
        }

        public bool OnQuotaRequest(IWebBrowser browserControl, IBrowser browser, string originUrl, long newSize,
            IRequestCallback callback)
        {
            return false;
        }

        public void OnRenderProcessTerminated(IWebBrowser browserControl, IBrowser browser, CefTerminationStatus status)
        {
        }

        public void OnRenderViewReady(IWebBrowser browserControl, IBrowser browser)
        {
        }

        public void OnResourceLoadComplete(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request,
            IResponse response, UrlRequestStatus status,
            long receivedContentLength)
        {
        }

        public void OnResourceRedirect(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request,
            ref string newUrl)
        {
        }

        public bool OnResourceResponse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request,
            IResponse response)
        {
            return false;
        }
    }
}
