/*
 * Stand-in for CefSharp.OffScreen's ChromiumWebBrowser: a browser with no window. It is created on
 * a worker thread a moment after construction, as Chromium creates its browsers apart, so the
 * handlers attached after construction are in place; it raises its events on that thread.
 */
using System;
using System.Threading.Tasks;

namespace CefSharp.OffScreen
{
	public class ChromiumWebBrowser : IWebBrowser
	{
		private readonly BrowserCore _core;

		public ChromiumWebBrowser(string address, BrowserSettings browserSettings, RequestContext requestContext, bool automaticallyCreateBrowser)
		{
			_core = new BrowserCore(this, action => action(), args =>
			{
				if (LoadingStateChanged != null)
				{
					LoadingStateChanged(this, args);
				}
			}, () => IntPtr.Zero);

			if (automaticallyCreateBrowser)
			{
				Task.Delay(50).ContinueWith(task => _core.Load(address));
			}
		}

		public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

		public string Address { get { return _core.Address; } }
		public bool IsLoading { get { return _core.IsLoading; } }
		public bool IsBrowserInitialized { get { return _core.IsBrowserInitialized; } }
		public IRequestHandler RequestHandler { get; set; }
		public IDownloadHandler DownloadHandler { get; set; }
		public IContextMenuHandler MenuHandler { get; set; }

		public void Load(string url)
		{
			_core.Load(url);
		}

		public IBrowser GetBrowser()
		{
			return _core;
		}

		public IFrame GetMainFrame()
		{
			return _core.MainFrame;
		}

		/// <summary>
		/// Ends the browser: a load still under way is dropped.
		/// </summary>
		public void Dispose()
		{
			_core.Stop();
		}
	}
}
