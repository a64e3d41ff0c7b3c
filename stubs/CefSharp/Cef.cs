/*
 * Stand-in for CefSharp's global Cef object and its settings: Initialize keeps the settings (the
 * registered schemes answer custom addresses), runs OnContextInitialized and returns true; the
 * cookie manager keeps its storage path. No Chromium process is started.
 */
using System;
using System.Collections.Generic;

namespace CefSharp
{
	public class CefCustomScheme
	{
		public string SchemeName { get; set; }
		public ISchemeHandlerFactory SchemeHandlerFactory { get; set; }
	}

	public class CefSettings
	{
		public CefSettings()
		{
			CefCommandLineArgs = new Dictionary<string, string>();
			CefCustomSchemes = new List<CefCustomScheme>();
		}

		public string CachePath { get; set; }
		public int RemoteDebuggingPort { get; set; }
		public Dictionary<string, string> CefCommandLineArgs { get; private set; }
		public List<CefCustomScheme> CefCustomSchemes { get; private set; }

		public void RegisterScheme(CefCustomScheme scheme)
		{
			CefCustomSchemes.Add(scheme);
		}
	}

	public interface ICookieManager
	{
		bool SetStoragePath(string path, bool persistSessionCookies);
	}

	public static class Cef
	{
		private class CookieManager : ICookieManager
		{
			public string StoragePath { get; private set; }

			public bool SetStoragePath(string path, bool persistSessionCookies)
			{
				StoragePath = path;
				return true;
			}
		}

		private static readonly CookieManager GlobalCookieManager = new CookieManager();
		private static CefSettings _settings = new CefSettings();

		public static Action OnContextInitialized { get; set; }

		/// <summary>
		/// performDependencyCheck and shutdownOnProcessExit are ignored here, whereas CefSharp
		/// checks its dependencies when the first is true.
		/// </summary>
		public static bool Initialize(CefSettings settings, bool performDependencyCheck, bool shutdownOnProcessExit)
		{
			_settings = settings;
			if (OnContextInitialized != null)
			{
				OnContextInitialized();
			}
			return true;
		}

		/// <summary>
		/// Does nothing in this stub; CefSharp's Shutdown ends CEF and its browsers.
		/// </summary>
		public static void Shutdown() { }

		public static ICookieManager GetGlobalCookieManager()
		{
			return GlobalCookieManager;
		}

		internal static ISchemeHandlerFactory FindSchemeHandlerFactory(string schemeName)
		{
			CefCustomScheme scheme = _settings.CefCustomSchemes.Find(item => string.Equals(item.SchemeName, schemeName, StringComparison.OrdinalIgnoreCase));
			return scheme == null ? null : scheme.SchemeHandlerFactory;
		}
	}
}
