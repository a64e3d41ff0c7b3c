/*
 * Stand-in for the browser that CefSharp's controls wrap: it fetches pages and runs no script.
 * A load asks the request handler first, then answers a registered scheme from its factory, or
 * fetches an http, https or file address with WebClient off the calling thread (an http(s) one
 * from CEFSHARP_STUB_ORIGIN/<host><path> where that variable is set). Text becomes the main
 * frame's source; an attachment or other content goes to the download handler. Scripts are written
 * to standard output as "script: ..." lines and answered with an unsuccessful response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CefSharp
{
	internal class BrowserCore : IBrowser, IBrowserHost, IFrame
	{
		private readonly IWebBrowser _owner;
		private readonly Action<Action> _post;
		private readonly Action<LoadingStateChangedEventArgs> _raise;
		private readonly Func<IntPtr> _windowHandle;
		private readonly Dictionary<string, object> _jsObjects = new Dictionary<string, object>();
		private int _loadNumber;
		private string _source = string.Empty;

		/// <param name="post">Runs an action on the thread that the owner raises its events on.</param>
		public BrowserCore(IWebBrowser owner, Action<Action> post, Action<LoadingStateChangedEventArgs> raise, Func<IntPtr> windowHandle)
		{
			_owner = owner;
			_post = post;
			_raise = raise;
			_windowHandle = windowHandle;
		}

		public string Address { get; private set; }
		public bool IsLoading { get; private set; }
		public bool IsBrowserInitialized { get; private set; }
		public IFrame MainFrame { get { return this; } }
		public bool IsPopup { get { return false; } }

		public List<long> GetFrameIdentifiers()
		{
			return new List<long> { 1 };
		}

		public IFrame GetFrame(long identifier)
		{
			return identifier == 1 ? this : null;
		}

		public IBrowserHost GetHost()
		{
			return this;
		}

		public IntPtr GetWindowHandle()
		{
			return _windowHandle();
		}

		public void CloseBrowser(bool forceClose) { }

		public Task<string> GetSourceAsync()
		{
			return Task.FromResult(_source);
		}

		public Task<JavascriptResponse> EvaluateScriptAsync(string script)
		{
			Console.WriteLine("script: " + Regex.Replace(script ?? string.Empty, @"\s+", " ").Trim());
			return Task.FromResult(new JavascriptResponse { Success = false, Message = "The browser stand-in has no script engine." });
		}

		public void RegisterAsyncJsObject(string name, object instance)
		{
			_jsObjects[name] = instance;
		}

		public void Reload()
		{
			Load(Address);
		}

		public void Stop()
		{
			_loadNumber++;
			IsLoading = false;
		}

		public void LoadHtml(string html, string url)
		{
			Start(url, () => html);
		}

		public void Load(string url)
		{
			var request = new Request { Url = url ?? string.Empty };
			Start(url, () => Fetch(request));
		}

		/// <summary>
		/// Begins a load apart, as Chromium does: the page, its address and IsLoading change through
		/// the owner's thread, and a newer load or Stop supersedes this one.
		/// </summary>
		private void Start(string url, Func<string> read)
		{
			int number = ++_loadNumber;
			Task.Run(() =>
			{
				_post(() =>
				{
					if (number == _loadNumber)
					{
						Address = url;
						IsLoading = true;
						IsBrowserInitialized = true;
						_raise(new LoadingStateChangedEventArgs(true));
					}
				});

				string source = string.Empty;
				try
				{
					source = read();
				}
				catch (Exception) { }

				_post(() =>
				{
					if (number == _loadNumber)
					{
						if (source != null)
						{
							_source = source;
						}
						IsLoading = false;
						_raise(new LoadingStateChangedEventArgs(false));
					}
				});
			});
		}

		/// <summary>
		/// The page's text; null where the load was cancelled and the page stays as it was.
		/// </summary>
		private string Fetch(Request request)
		{
			IRequestHandler handler = _owner.RequestHandler;
			if (handler != null && (handler.OnBeforeBrowse(_owner, this, this, request, false) ||
				handler.OnBeforeResourceLoad(_owner, this, this, request, null) == CefReturnValue.Cancel))
			{
				return null;
			}

			Uri uri;
			if (!Uri.TryCreate(request.Url, UriKind.Absolute, out uri))
			{
				return string.Empty;
			}

			ISchemeHandlerFactory factory = Cef.FindSchemeHandlerFactory(uri.Scheme);
			if (factory != null)
			{
				IResourceHandler resource = factory.Create(this, this, uri.Scheme, request);
				if (resource == null)
				{
					return string.Empty;
				}
				using (var reader = new StreamReader(resource.Stream))
				{
					return reader.ReadToEnd();
				}
			}

			if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeFile)
			{
				return string.Empty;
			}

			string origin = Environment.GetEnvironmentVariable("CEFSHARP_STUB_ORIGIN");
			string address = request.Url;
			if (!string.IsNullOrEmpty(origin) && uri.Scheme != Uri.UriSchemeFile)
			{
				address = string.Format("{0}/{1}{2}", origin.TrimEnd('/'), uri.Host, uri.PathAndQuery);
			}

			using (var client = new WebClient())
			{
				byte[] data = client.DownloadData(address);
				string contentType = client.ResponseHeaders == null ? null : client.ResponseHeaders["Content-Type"];
				string disposition = client.ResponseHeaders == null ? null : client.ResponseHeaders["Content-Disposition"];

				if ((disposition != null && disposition.Contains("attachment")) || !IsText(contentType, uri))
				{
					Download(request.Url, disposition, data);
					return null;
				}
				return Encoding.UTF8.GetString(data);
			}
		}

		private static bool IsText(string contentType, Uri uri)
		{
			if (!string.IsNullOrEmpty(contentType) && !contentType.Contains("octet-stream"))
			{
				return contentType.StartsWith("text/") || contentType.Contains("html") || contentType.Contains("xml") ||
					contentType.Contains("json") || contentType.Contains("javascript");
			}
			string extension = Path.GetExtension(uri.AbsolutePath).ToLowerInvariant();
			return extension.Length == 0 || ResourceHandler.GetMimeType(extension).StartsWith("text/");
		}

		private void Download(string url, string disposition, byte[] data)
		{
			IDownloadHandler handler = _owner.DownloadHandler;
			if (handler == null)
			{
				return;
			}
			Match name = Regex.Match(disposition ?? string.Empty, "filename=\"?([^\";]+)");
			var item = new DownloadItem
			{
				Url = url,
				SuggestedFileName = name.Success ? name.Groups[1].Value : Path.GetFileName(new Uri(url).AbsolutePath)
			};
			handler.OnBeforeDownload(this, item, new BeforeDownloadCallback(data));
		}

		private class BeforeDownloadCallback : IBeforeDownloadCallback
		{
			private readonly byte[] _data;

			public BeforeDownloadCallback(byte[] data)
			{
				_data = data;
			}

			public bool IsDisposed { get; private set; }

			/// <summary>
			/// Writes the bytes to the path; a bare file name lands in ~/Downloads.
			/// </summary>
			public void Continue(string downloadPath, bool showDialog)
			{
				if (!Path.IsPathRooted(downloadPath))
				{
					string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
					Directory.CreateDirectory(folder);
					downloadPath = Path.Combine(folder, downloadPath);
				}
				File.WriteAllBytes(downloadPath, _data);
			}

			public void Dispose()
			{
				IsDisposed = true;
			}
		}

		/// <summary>
		/// Opens a plain window holding the page source.
		/// </summary>
		public void ShowDevTools()
		{
			var form = new Form { Text = "Developer Tools - " + Address, Width = 800, Height = 600 };
			form.Controls.Add(new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Text = _source });
			form.Show();
		}

		/// <summary>
		/// The text of the page with scripts, styles and tags stripped.
		/// </summary>
		public string GetPageText()
		{
			string text = Regex.Replace(_source, @"<(script|style)[^>]*>.*?</\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
			text = Regex.Replace(text, "<[^>]*>", " ");
			return Regex.Replace(WebUtility.HtmlDecode(text), @"\s+", " ").Trim();
		}
	}

	public static class WebBrowserExtensions
	{
		public static void Reload(this IWebBrowser browser)
		{
			Core(browser).Reload();
		}

		public static void LoadHtml(this IWebBrowser browser, string html, string url)
		{
			Core(browser).LoadHtml(html, url);
		}

		public static void ShowDevTools(this IWebBrowser browser)
		{
			Core(browser).ShowDevTools();
		}

		public static void RegisterAsyncJsObject(this IWebBrowser browser, string name, object instance)
		{
			Core(browser).RegisterAsyncJsObject(name, instance);
		}

		private static BrowserCore Core(IWebBrowser browser)
		{
			return (BrowserCore)browser.GetBrowser();
		}
	}
}
