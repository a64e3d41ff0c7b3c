/*
 * Stand-in for CefSharp.WinForms' ChromiumWebBrowser control. It loads its address once its handle
 * is created, so the handlers set after construction are in place, raises its events on its UI
 * thread, and paints its address and the text of its page; no page menu is shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
	public class ChromiumWebBrowser : Control, IWebBrowser
	{
		private readonly BrowserCore _core;
		private string _initialAddress;
		private bool _browserCreated;

		public ChromiumWebBrowser(string address)
		{
			_initialAddress = address;
			_core = new BrowserCore(this, action =>
			{
				if (IsHandleCreated)
				{
					BeginInvoke(action);
				}
				else
				{
					action();
				}
			}, args =>
			{
				Invalidate();
				if (LoadingStateChanged != null)
				{
					LoadingStateChanged(this, args);
				}
			}, () => Handle);
		}

		public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

		public string Address { get { return _core.Address ?? _initialAddress; } }
		public bool IsLoading { get { return _core.IsLoading; } }
		public bool IsBrowserInitialized { get { return _core.IsBrowserInitialized; } }
		public IRequestHandler RequestHandler { get; set; }
		public IDownloadHandler DownloadHandler { get; set; }
		public IContextMenuHandler MenuHandler { get; set; }
		public BrowserSettings BrowserSettings { get; set; }

		public void Load(string url)
		{
			if (_browserCreated)
			{
				_core.Load(url);
			}
			else
			{
				_initialAddress = url;
			}
		}

		public IBrowser GetBrowser()
		{
			return _core;
		}

		public IFrame GetMainFrame()
		{
			return _core.MainFrame;
		}

		public void Stop()
		{
			_core.Stop();
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			if (!_browserCreated)
			{
				_browserCreated = true;
				_core.Load(_initialAddress);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			string text = string.Format("{0}\r\n\r\n{1}", Address, _core.GetPageText());
			TextRenderer.DrawText(e.Graphics, text, Font, ClientRectangle, ForeColor, TextFormatFlags.WordBreak);
		}
	}
}
