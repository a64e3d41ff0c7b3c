/*
 * Wraps an offscreen Chromium browser that has its own request context and an 11-second lifespan.
 * The constructor starts the lifespan timer, then creates the browser on a thread-pool task. Each
 * time a load finishes, the loaded callback receives the browser and key on another task. When the
 * timer fires, it calls the timeout callback and then disposes the browser and request context.
 */
using CefSharp;
using CefSharp.OffScreen;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;

namespace OffScreenBrowser
{
    public class Browser
    {
        /// <summary>
        /// Null until LoadUrl runs on its task, which also sets _requestContext.
        /// </summary>
        private IWebBrowser _browser;
        private RequestContext _requestContext;
        private string _browserKey;
        private Timer _lifespanTimer;
    
        public delegate void BrowserLoaded(IWebBrowser sender, string browserKey);
        private BrowserLoaded _onBrowserLoaded;
        public BrowserLoaded OnBrowserLoaded
        {
            get => _onBrowserLoaded;
            set => _onBrowserLoaded = value;
        }
    
        public delegate void TimeOut(Browser instance);
        private TimeOut _onTimeout;
        public TimeOut OnTimeout {
            get => _onTimeout;
            set => _onTimeout = value;
        }
    
        public Browser(string offscreenUrl, string browserKey, BrowserLoaded onBrowserLoaded) {
            _browser = null;
            _browserKey = string.Empty;
            // default lifespan of 11 sec
            _lifespanTimer = new Timer
            {
                Interval = 11000
            };
            
            _browserKey = browserKey;
            _lifespanTimer.Elapsed += _lifespanTimer_Elapsed;
            // The timer counts from construction, not from load completion, so a slow load uses up
            // part of the same 11 seconds.
            _lifespanTimer.Start();
            OnBrowserLoaded = onBrowserLoaded;
            // The constructor returns before the browser exists, because creation runs on this
            // task.
            Task.Run(() => this.LoadUrl(offscreenUrl));
        }

        // lifespan: at its end the browser and its request context are released
        private void _lifespanTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _lifespanTimer.Stop();
            if (OnTimeout != null)
            {
                // The timeout callback runs before disposal, so it can still reach the browser.
                OnTimeout(this);
            }
            _browser.Dispose();
            _requestContext.Dispose();
        }

        private async void LoadUrl(string offscreenUrl)
        {
            var browserSettings = new BrowserSettings();
            // One frame per second keeps offscreen rendering cost low.
            browserSettings.WindowlessFrameRate = 1;
            var requestContextSettings = new RequestContextSettings();
            // Each instance gets its own request context, which is disposed together with the
            // browser when the lifespan ends.
            _requestContext = new RequestContext(requestContextSettings);
            
            _browser = new ChromiumWebBrowser(offscreenUrl, browserSettings, _requestContext, true);
            _browser.LoadingStateChanged += BrowserOnLoadingStateChanged;
        }
        
        private void BrowserOnLoadingStateChanged(object sender, LoadingStateChangedEventArgs loadingStateChangedEventArgs)
        {
            // The callback fires every time loading stops, so a page that navigates again triggers
            // it more than once.
            if (!loadingStateChangedEventArgs.IsLoading)
            {
                Task.Run(() =>
                {
                    if (OnBrowserLoaded != null)
                    {
                        OnBrowserLoaded(_browser, _browserKey);
                    }
                });
            }
        }
    }
}
