/*
 * Stand-in for CefSharp, the embedded Chromium browser (not served by any registry here): the
 * handler interfaces, settings and value types that the program's files name. Types that the
 * handlers' signatures name and that nothing calls stay empty. No renderer is rebuilt here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace CefSharp
{
	public interface IWebBrowser : IDisposable
	{
		event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
		string Address { get; }
		bool IsLoading { get; }
		bool IsBrowserInitialized { get; }
		IRequestHandler RequestHandler { get; set; }
		IDownloadHandler DownloadHandler { get; set; }
		IContextMenuHandler MenuHandler { get; set; }
		void Load(string url);
		IBrowser GetBrowser();
		IFrame GetMainFrame();
	}

	public interface IBrowser
	{
		IFrame MainFrame { get; }
		bool IsPopup { get; }
		List<long> GetFrameIdentifiers();
		IFrame GetFrame(long identifier);
		IBrowserHost GetHost();
		void CloseBrowser(bool forceClose);
	}

	public interface IBrowserHost
	{
		IntPtr GetWindowHandle();
	}

	public interface IFrame
	{
		Task<string> GetSourceAsync();
		Task<JavascriptResponse> EvaluateScriptAsync(string script);
	}

	public interface IRequest
	{
		string Url { get; }
	}

	public class Request : IRequest
	{
		public string Url { get; set; }
	}

	/// <summary>
	/// Holds only two of the many callbacks CefSharp's IRequestHandler declares, so an
	/// implementation here needs none of the others.
	/// </summary>
	public interface IRequestHandler
	{
		bool OnBeforeBrowse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, bool isRedirect);
		CefReturnValue OnBeforeResourceLoad(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback);
	}

	public interface IDownloadHandler
	{
		void OnBeforeDownload(IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);
	}

	public interface IBeforeDownloadCallback : IDisposable
	{
		bool IsDisposed { get; }
		void Continue(string downloadPath, bool showDialog);
	}

	public class DownloadItem
	{
		public string Url { get; set; }
		public string SuggestedFileName { get; set; }
	}

	public interface IContextMenuHandler { }

	public interface IContextMenuParams
	{
		string LinkUrl { get; }
		string SourceUrl { get; }
		bool HasImageContents { get; }
	}

	public interface IMenuModel
	{
		bool AddSeparator();
		bool AddItem(CefMenuCommand commandId, string label);
	}

	public interface ISchemeHandlerFactory
	{
		IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request);
	}

	public interface IResourceHandler
	{
		Stream Stream { get; }
		string MimeType { get; }
	}

	/// <summary>
	/// Answers a request with a stream of the given MIME type.
	/// </summary>
	public class ResourceHandler : IResourceHandler
	{
		private static readonly Dictionary<string, string> MimeTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ ".css", "text/css" }, { ".htm", "text/html" }, { ".html", "text/html" }, { ".js", "application/javascript" },
			{ ".txt", "text/plain" }, { ".gif", "image/gif" }, { ".png", "image/png" }, { ".jpg", "image/jpeg" }, { ".ico", "image/x-icon" }
		};

		public Stream Stream { get; set; }
		public string MimeType { get; set; }

		public static ResourceHandler FromFilePath(string fileName, string mimeType)
		{
			return new ResourceHandler { Stream = File.OpenRead(fileName), MimeType = mimeType };
		}

		/// <summary>
		/// Knows only nine extensions, each with its leading dot; any other extension, and null,
		/// gives application/octet-stream, while CefSharp's table is far larger.
		/// </summary>
		public static string GetMimeType(string extension)
		{
			string mimeType;
			return MimeTypes.TryGetValue(extension ?? string.Empty, out mimeType) ? mimeType : "application/octet-stream";
		}
	}

	public class JavascriptResponse
	{
		public bool Success { get; set; }
		public object Result { get; set; }
		public string Message { get; set; }
	}

	public class LoadingStateChangedEventArgs : EventArgs
	{
		public LoadingStateChangedEventArgs(bool isLoading)
		{
			IsLoading = isLoading;
		}

		public bool IsLoading { get; private set; }
	}

	public class BrowserSettings
	{
		public CefState FileAccessFromFileUrls { get; set; }
		public CefState UniversalAccessFromFileUrls { get; set; }
		public CefState Plugins { get; set; }
		public int WindowlessFrameRate { get; set; }
	}

	public class RequestContextSettings { }

	public class RequestContext : IDisposable
	{
		public RequestContext(RequestContextSettings settings) { }

		public void Dispose() { }
	}

	public enum CefState { Default, Enabled, Disabled }
	public enum CefReturnValue { Cancel, Continue, ContinueAsync }
	/// <summary>
	/// These enums hold one or a few members, while CefSharp's CefMenuCommand, CefErrorCode and the
	/// others hold many more, so only the values named here exist.
	/// </summary>
	public enum CefMenuCommand { NotFound = -1 }
	public enum CefEventFlags { None = 0 }
	public enum CefErrorCode { None = 0 }
	public enum CefTerminationStatus { AbnormalTermination }
	public enum WindowOpenDisposition { Unknown }
	public enum UrlRequestStatus { Unknown }

	public interface IRequestCallback { }
	public interface IAuthCallback { }
	public interface ISslInfo { }
	public interface IResponse { }
	public interface IDownloadItemCallback { }
	public interface IRunContextMenuCallback { }
}
