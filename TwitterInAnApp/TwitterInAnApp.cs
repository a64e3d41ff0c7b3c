/*
 * Hosts two embedded Chromium browsers in a WinForms window that can live in the system tray: one
 * shows the Twitter site picked in Configuration, the other mobile Facebook. The constructor sets
 * up and starts CEF, creates both browsers, places them with SetupUI and wires the tray, menu and
 * toolbar events. A one-second timer runs UpdateUI on every fifth tick. UpdateUI reads both pages'
 * HTML and asks NotificationParser for new activity, then swaps the tray icon, plays a sound,
 * flashes the window, shows an alert or purges columns. After each Twitter page load, injected
 * JavaScript measures the columns, hides or restores page chrome for observer mode and finds the
 * page's notification sound. The toolbar slides in and out under two timers, and at startup a
 * background check can offer, download, unzip and launch a newer setup.
 */
using System;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using CefSharp;
using CefSharp.WinForms;
using HtmlAgilityPack;
using ICSharpCode.SharpZipLib.Zip;
using VorTechS.PhatHack_Media_Player;
using Transitions;
using Timer = System.Windows.Forms.Timer;

namespace TwitterInAnApp
{
	/// <summary>
	/// Main window: it owns the browsers, timers and alert windows below and hands itself to helper
	/// windows through MoveWindow and to VideoHandler as Owner.
	/// </summary>
	public class TwitterInAnApp : Form
	{
		#region Fields

		/// <summary>
		/// Created on first use by ShowSettings and reused; btnClose_Click closes it and clears the
		/// reference.
		/// </summary>
		private Options _optionsWindow = null;

		/// <summary>
		/// Built once GetBrowserNotificationSound has found a sound URL; stopped and cleared only
		/// when the form really closes.
		/// </summary>
		private MediaPlayer _player = null;

		/// <summary>
		/// Exposed to page script under the name "videohandler" by RegisterAsyncJsObject in the
		/// constructor.
		/// </summary>
		private VideoHandler _videoHandler = null;

		private ChromiumWebBrowser _twitterBrowser = null;

		private ChromiumWebBrowser _facebookBrowser = null;

		private Dictionary<string, string> _videoURLs = new Dictionary<string, string>();

		/// <summary>
		/// Heartbeat timer created by SetupMentionTimer; its ticks drive notification polling
		/// through UpdateUI.
		/// </summary>
		private Timer _UIHandlingTimer = null;

		/// <summary>
		/// One-shot countdown of 5 seconds, restarted on toolbar hover; when it fires, the toolbar
		/// slides away if auto-hide is on.
		/// </summary>
		private Timer _animationTimer = new Timer();

		/// <summary>
		/// Hover delay: the toolbar appears only after the pointer has rested 500 ms on the tracker
		/// strip.
		/// </summary>
		private Timer _toolbarTimer = new Timer();

		/// <summary>
		/// While false, a user close is cancelled (and the window may go to the tray); CloseApp and
		/// SetupAppBehaviour set it to true so Close really exits.
		/// </summary>
		private bool _allowClose = false;

		/// <summary>
		/// Set from FlashOnMention when activity arrives; while true, every UpdateUI pass flashes
		/// the window again, until BrowserActivated clears it.
		/// </summary>
		private bool _doFlash = false;

		/// <summary>
		/// Set at Load when starting minimized in tray mode; the first Activated event then hides
		/// the window and clears the flag.
		/// </summary>
		private bool _startupHide = false;

		/// <summary>
		/// Passed by ref into both NotificationParser calls, so the parser can change it; while
		/// true, new activity is announced even when the app has focus.
		/// </summary>
		private bool _isStartupCheck = true;

		/// <summary>
		/// Counts heartbeat ticks from 0 to 5; reaching 5 triggers a Facebook reload and an
		/// UpdateUI pass, so work happens about every five seconds.
		/// </summary>
		private int _notificationElapsedTimer = 0;

		/// <summary>
		/// URL of the page's mp3 notification sound, found by GetBrowserNotificationSound and given
		/// to the player as its only track.
		/// </summary>
		private string _defaultNotificationSound = string.Empty;
	
		private BasicAlert _alertWindow = null;
	
		private ExtendedAlert _extendedAlertWindow = null;

		private VideoPlayer _videoPlayer = null;

		private About _aboutForm = null;

		/// <summary>
		/// State to restore when the window comes back from the tray; captured just before a
		/// minimize or close system command.
		/// </summary>
		private FormWindowState _previousState = FormWindowState.Normal;
	
		/// <summary>
		/// True from ShowToolbar until the next transition completes; it makes transition_completed
		/// keep the toolbar layout and stops the hover timer from starting a second show.
		/// </summary>
		private bool _isAnimating = false;

		#endregion Fields

		#region Properties

		/// <summary>
		/// Panel that holds the splitter and, when Facebook is off, the Twitter browser directly.
		/// </summary>
		public Panel VideoBrowserPanel
		{
			get
			{
				return panBrowser;
			}
		}
	#endregion Properties

		#region Events
		#region Methods

		/// <summary>
		/// Records the window state before a system minimize or close, so ShowApp can restore it.
		/// </summary>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		protected override void WndProc (ref Message m)
		{
			const int WM_SYSCOMMAND = 0x0112;
			const int WM_KEYDOWN = 0x0100;
			const int SC_MINIMIZE = 0xF020;
			const int SC_CLOSE = 0xF060;

			if (m.Msg == WM_SYSCOMMAND) {
				// WM_SYSCOMMAND puts extra flags in the low four bits of wParam, so they are
				// masked off before comparing; for example 0xF022 & 0xFFF0 gives 0xF020,
				// SC_MINIMIZE.
				int command = m.WParam.ToInt32() & 0xfff0;
				if (command == SC_MINIMIZE || command == SC_CLOSE) {
					_previousState = WindowState;
				}
			}
			
			// The message always goes on to the base class, so minimize and close still take place
			// as usual.
			base.WndProc (ref m);
		}

		#endregion Events
		/// <summary>
		/// Order matters here: configuration is read first because theme, cache and URLs depend on
		/// it, and Cef.Initialize must run before any ChromiumWebBrowser is constructed.
		/// </summary>
		public TwitterInAnApp()
		{
			InitializeComponent();

			try
			{
				// A failure to read configuration is swallowed, leaving whatever values
				// Configuration already holds.
				Configuration.GetConfiguration();
			}
			catch (Exception)
			{
			}

			try
			{
				// debug.log is looked up relative to the working directory and removed on each
				// start; any error is ignored.
				if (File.Exists("debug.log"))
				{
					File.Delete("debug.log");
				}
			}
			catch (Exception)
			{
				//ignore
			}

			Load += TwitterInAnApp_Load;

			Theme.ApplyTheme(this);

			Theme.ApplyTheme(lblNewVersion);

			var settings = new CefSettings();

			string cachePath = Configuration.GetUserBrowserCachePath();

			#region Create Browser cache folder

			// The folder is created even when the browser cache is off, because the cookie store
			// below is also pointed at it.
			if (!Directory.Exists(cachePath))
			{
				try
				{
					Directory.CreateDirectory(cachePath);
				}
				catch (Exception ex)
				{
					throw ex;
				}
			}

			// Only with EnableBrowserCache does CEF keep its disk cache here; otherwise CachePath
			// is left unset.
			if (Configuration.EnableBrowserCache)
			{
				settings.CachePath = cachePath;
			}

#endregion

			// Requests that use the "custom" scheme are served by CustomSchemeHandlerFactory.
			settings.RegisterScheme(new CefCustomScheme
			{
				SchemeName = "custom",
				SchemeHandlerFactory = new CustomSchemeHandlerFactory()
			});

			// Chromium's remote debugger listens on port 8088.
			settings.RemoteDebuggingPort = 8088;

			// Chromium switches: GPU off, insecure content allowed on secure pages, media streams
			// on, plugin loading logged.
			settings.CefCommandLineArgs.Add("disable-gpu", "1");
			settings.CefCommandLineArgs.Add("allow-running-insecure-content", "unsafe-url");
			settings.CefCommandLineArgs.Add("enable-media-stream", "1");
			settings.CefCommandLineArgs.Add("debug-plugin-loading", "debug-plugin-loading");

			Cef.OnContextInitialized = delegate
			{
				//NOTE: This method must be called on the CEF UI thread, hence why it is inside the OnContextInitialized.
				ICookieManager cookieManager = Cef.GetGlobalCookieManager();
				// Cookies are stored under the same cachePath; the second argument asks CEF to
				// keep session cookies as well.
				cookieManager.SetStoragePath(cachePath, true);
			};

			Cef.Initialize(settings, true, false);

			// Both browsers let pages loaded from file URLs reach other files and origins; only
			// the Twitter one gets plugins and a context menu handler tied to this form.
			_twitterBrowser = new ChromiumWebBrowser(GetTwitterTargetURL())
			{
				DownloadHandler = new DownloadHandler(),
				RequestHandler = new RequestHandler(),
				MenuHandler = new MenuHandler() { OwnerForm = this },
				BrowserSettings = new BrowserSettings() { FileAccessFromFileUrls = CefState.Enabled,
					UniversalAccessFromFileUrls = CefState.Enabled,
					Plugins = CefState.Enabled
				}
			};

			// GetFacebookTargetURL returns an empty string for every target except TweetDeck, so
			// in other modes this browser starts without an address.
			_facebookBrowser = new ChromiumWebBrowser(GetFacebookTargetURL())
			{
				DownloadHandler = new DownloadHandler(),
				RequestHandler = new RequestHandler(),
				BrowserSettings = new BrowserSettings()
				{
					FileAccessFromFileUrls = CefState.Enabled,
					UniversalAccessFromFileUrls = CefState.Enabled
				}
			};

			VideoAnalyzer.Initialize(this);

			// SetupUI needs both browsers to exist already, so it comes after their creation.
			SetupUI();

			_twitterBrowser.LoadingStateChanged += _twitterBrowser_LoadingStateChanged;
			_facebookBrowser.LoadingStateChanged += _facebookBrowser_LoadingStateChanged;

			BindAnimationFunctions();

			_videoHandler = new VideoHandler() { Owner = this };

			// Page script can reach _videoHandler as "videohandler"; its methods are called
			// asynchronously from JavaScript.
			_twitterBrowser.RegisterAsyncJsObject("videohandler", _videoHandler);

			_twitterBrowser.BringToFront();

			SetupMentionTimer();

			// Arguments false, false apply tray and close behaviour and the theme without
			// reloading the page or re-measuring it.
			SetupAppBehaviour(false, false);

			notifyIcon1.MouseDown += NotifyIcon1OnMouseDown;

			notifyIcon1.MouseMove += notifyIcon1_MouseMove;

			// The balloon, the Show menu item and a left click on the tray icon all lead to
			// ShowApp.
			notifyIcon1.BalloonTipClicked += (sender, e) =>
			{
				ShowApp();
			};

			mnuShow.Click += (sender, e) =>
			{
				ShowApp();
			};

			mnuExit.Click += (sender, e) =>
			{
				CloseApp();
			};

			mnuSettings.Click += (sender, e) =>
			{
				ShowSettings();
			};

			toolStrip1.Cursor = Cursors.Hand;

			panMouseTracker.Click += panMouseTracker_Click;

			// Alert windows are created once here and reused; MoveWindow receives this form.
			_alertWindow = new BasicAlert();
			_alertWindow.OnNotificationClicked += OnNotificationClicked;
			_alertWindow.MoveWindow(this);

			// The video player exists only when a media player is installed; ShowVideoPlayer tests
			// the same condition before using it.
			if (Configuration.IsMediaPlayerInstalled())
			{
				_videoPlayer = new VideoPlayer();
				_videoPlayer.MoveWindow(this);
			}

			_aboutForm = new About();
			_aboutForm.MoveWindow(this);

			_extendedAlertWindow = new ExtendedAlert();
			_extendedAlertWindow.MoveWindow(this);

			if (Configuration.EnableDarkTheme)
			{
				toolStrip1.Renderer = new ToolstripRenderer();
			}

			if (Configuration.AutoPurgeOnStartup)
			{
				// ToggleAutoPurge flips btnAutoPurge.Checked and, when it becomes checked, runs
				// UpdateUI at once.
				ToggleAutoPurge();
			}

			// Does not block the constructor: folder cleanup and the version query run on pool
			// threads.
			CheckForNewVersion();

			EnableDevTools();
		}

		/// <summary>
		/// A click on the tracker strip shows the toolbar at once, skipping the hover delay.
		/// </summary>
		private void panMouseTracker_Click (object sender, EventArgs e)
		{
			ShowToolbar();
		}

		/// <summary>
		/// Can run again after the Facebook setting changes, so it first takes each browser out of
		/// a splitter panel before adding it where it belongs. The Facebook browser always sits in
		/// Panel2; the Twitter browser goes to Panel1 when Facebook is on, or straight into
		/// panBrowser with the splitter hidden.
		/// </summary>
		private void SetupUI()
		{
			var facebookControlParent = _facebookBrowser.Parent;
			var twitterControlParent = _twitterBrowser.Parent;

			if (facebookControlParent is SplitterPanel)
			{
				splitterMain.Panel2.Controls.Remove(_facebookBrowser);
			}

			if (twitterControlParent is SplitterPanel)
			{
				splitterMain.Panel1.Controls.Remove(_twitterBrowser);
			}
			else
			{
				this.Controls.Remove(_twitterBrowser);
			}

			splitterMain.SplitterWidth = 5;

			splitterMain.Panel2.Controls.Add(_facebookBrowser);

			if (Configuration.EnableFacebook)
			{
				// Twitter gets 70% of the form width; for a form 1000 px wide the splitter sits at
				// 700.
				splitterMain.SplitterDistance = System.Convert.ToInt32(0.70 * Width);
				splitterMain.Panel1.Controls.Add(_twitterBrowser);
				_facebookBrowser.Visible = true;
				splitterMain.Visible = true;
			}
			else
			{
				_facebookBrowser.Visible = false;
				panBrowser.Controls.Add(_twitterBrowser);
				splitterMain.Visible = false;
			}

			_twitterBrowser.Dock = DockStyle.Fill;
			_facebookBrowser.Dock = DockStyle.Fill;
		}

		void _facebookBrowser_LoadingStateChanged (object sender, LoadingStateChangedEventArgs e)
		{
			// CEF raises LoadingStateChanged off the UI thread, so the handler re-posts itself
			// with BeginInvoke. It runs on each change of loading state, start and end.
			if (InvokeRequired)
			{
				BeginInvoke(new EventHandler<LoadingStateChangedEventArgs>(_facebookBrowser_LoadingStateChanged), sender, e);
			}
			else
			{
				AfterFacebookDocumentLoaded();

				// Scans for notifications right away instead of waiting for the next heartbeat.
				UpdateUI();
			}
		}

		private void TwitterInAnApp_Load (object sender, EventArgs e)
		{
			// A stored -1 means "not saved"; Resize writes -1 for the size while AutoSizeToContent
			// is on, so only the position is restored then.
			if (Configuration.LastLeft != -1 && Configuration.LastTop != -1)
			{
				Location = new Point(Configuration.LastLeft, Configuration.LastTop);
			}

			if (Configuration.LastHeight != -1)
			{
				Height = Configuration.LastHeight;
			}

			if (Configuration.LastWidth != -1)
			{
				Width = Configuration.LastWidth;
			}
			
			// In tray mode, starting minimized means hiding on first activation rather than
			// minimizing.
			if (Configuration.StartMinimized)
			{
				if (Configuration.EnableCloseToTray)
				{
					_startupHide = true;
				}
				else
				{
					WindowState = FormWindowState.Minimized;
				}
			}
			else if (Configuration.StartMaximized)
			{
				WindowState = FormWindowState.Maximized;
			}

			// These handlers are attached only after bounds are restored, so restoring Location
			// and size does not write the same values straight back to configuration.
			Resize += TwitterInAnApp_Resize;

			FormClosing += TwitterInAnApp_FormClosing;

			Activated += TwitterInAnApp_Activated;

			LocationChanged += OnLocationChanged;
		}

		private void OnLocationChanged (object sender, EventArgs eventArgs)
		{
			// Position is saved only in the normal state, so maximized or minimized coordinates
			// never overwrite the last normal position.
			if (WindowState != FormWindowState.Maximized && WindowState != FormWindowState.Minimized)
			{
				Configuration.LastTop = Top;
				Configuration.LastLeft = Left;

				Configuration.SaveConfiguration();
			}
		}

		private void notifyIcon1_MouseMove (object sender, MouseEventArgs e)
		{
			// Hovering over the tray icon pops the basic alert when neither alert is showing and
			// notifications are pending.
			if ((_alertWindow == null || !_alertWindow.Visible) && (_extendedAlertWindow == null || !_extendedAlertWindow.Visible) && NotificationParser.Notifications.Count > 0)
			{
				_alertWindow.Show(this);
			}
		}

		private void OnNotificationClicked (object sender, EventArgs eventArgs)
		{
			// Clicking the alert hides it and brings the main window up.
			_alertWindow.Hide();

			ShowApp();
		}

		private void InitializePlayer()
		{
			try
			{
				// The player gets a one-track playlist holding the page's sound URL, starts at
				// index 0 and does not repeat, so the sound plays once per notification.
				var audioFiles = new string[1];
				audioFiles[0] = _defaultNotificationSound;

				_player = new MediaPlayer("licensee@mail.example",
					"LICENSE_KEY_PLACEHOLDER",
						audioFiles, 0);

				_player.Initialise();

				_player.RepeatMode(MediaPlayer.Repeat_Mode.OFF, false);
			}
			catch (Exception)
			{
			}
		}

		private async void _twitterBrowser_LoadingStateChanged (object sender, LoadingStateChangedEventArgs e)
		{
			// Refresh is disabled on every loading change; AfterDocumentLoaded re-enables it only
			// once it has measured a positive width.
			EnableRefresh(false);

			if (!e.IsLoading)
			{
				AfterDocumentLoaded();
				// The sound lookup runs after every load, but the player is built only the first
				// time a URL is found.
				GetBrowserNotificationSound();

				if (Configuration.EnableObserverMode)
				{
					EnableObserverMode();
				}
			}
		}

		private async void InjectLocalCSSFile()
		{
			string cssRef = "<link rel=\"stylesheet\" type=\"text/css\" href=\"file://twitterinanappcustom.css\">";

			// Doubled braces escape string.Format, giving literal braces in the script; the script
			// needs jQuery on the page.
			string script = string.Format("(function() {{ $('head').append('{0}'); return true;}}) ();", cssRef);

			await _twitterBrowser.GetMainFrame().EvaluateScriptAsync(script);
		}

		/// <summary>
		/// Takes object so it fits ParameterizedThreadStart and can re-invoke itself on the UI
		/// thread. Anything whose text parses to a positive int sets Width: 1134 sets 1134, while
		/// null, "abc" or 0 change nothing.
		/// </summary>
		private async void SetWindowWidth (object intWidth)
		{
			var callBack = new ParameterizedThreadStart(SetWindowWidth);

			if (InvokeRequired )
			{
				Invoke(callBack, intWidth);
			}
			else
			{
				if (intWidth != null)
				{
					string strWidth = intWidth.ToString();

					int width = 0;

					int.TryParse(strWidth, out width);

					if (width > 0)
					{
						Width = width;
					}
				}
			}
		}

		/// <summary>
		/// Same self-marshalling pattern as SetWindowWidth; values that are not bool are ignored.
		/// </summary>
		private async void EnableRefresh (object isEnabled)
		{
			var callBack = new ParameterizedThreadStart(EnableRefresh);

			if (InvokeRequired)
			{
				Invoke(callBack, isEnabled);
			}
			else
			{
				if (isEnabled is bool)
				{
					btnRefresh.Enabled = (bool)isEnabled;
				}
			}
		}

		/// <summary>
		/// Stops flashing, puts back the normal tray icon from the Images folder next to the
		/// executable, and replaces the notification list with an empty one, dropping all pending
		/// notifications.
		/// </summary>
		private void BrowserActivated()
		{
			_doFlash = false;

			FileInfo info = new FileInfo(Assembly.GetEntryAssembly().Location);

			notifyIcon1.Icon = Images.LoadIcon(string.Format("{0}\\{1}", info.Directory, @"Images\TwitterLogoTransparent.ico"));

			NotificationParser.Notifications = new List<NotificationParser.Notification>();
		}

		/// <summary>
		/// Also resets the tray tooltip and animates the extended alert away if it is showing.
		/// </summary>
		public void ResetNotificationState()
		{
			BrowserActivated();

			notifyIcon1.Text = Properties.Resources.NoNewActivityText;

			if (_extendedAlertWindow != null && _extendedAlertWindow.Visible)
			{
				_extendedAlertWindow.AnimateOut();
			}
		}

		private void TwitterInAnApp_Activated (object sender, EventArgs e)
		{
			// The first activation after a tray-mode minimized start hides the window; later
			// activations only reset notifications.
			if (_startupHide)
			{
				_startupHide = false;
				Hide();
			}

			ResetNotificationState();
		}

		private void TwitterInAnApp_FormClosing (object sender, FormClosingEventArgs e)
		{
			// A user close is cancelled unless _allowClose is set; in tray mode the window is
			// hidden either way. Other close reasons, such as Windows shutting down, are never
			// cancelled here.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = !_allowClose;

				if (Configuration.EnableCloseToTray)
				{
					Hide();
				}
			}

			if (!e.Cancel)
			{
				// Teardown runs only when the close goes ahead: CEF is shut down, alerts closed,
				// the tray icon removed and the player stopped.
				Cef.Shutdown();

				if (_extendedAlertWindow != null)
				{
					_extendedAlertWindow.Close();

					_extendedAlertWindow = null;
				}

				if (_alertWindow != null)
				{
					_alertWindow.Close();

					_alertWindow = null;
				}

				notifyIcon1.Icon = null;
				notifyIcon1.Dispose();

				if (_player != null)
				{
					_player.StopPlaying(true);
					_player = null;
				}
				
				GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);

				GC.WaitForPendingFinalizers();
			}
		}

		private void CloseApp()
		{
			// Forces a real exit even in tray mode, because FormClosing then leaves Cancel false.
			_allowClose = true;

			Close();
		}

		private void NotifyIcon1OnMouseDown(object sender,
											MouseEventArgs mouseEventArgs)
		{
			// Only the left button shows the app; the right button opens the context menu set in
			// SetupAppBehaviour.
			if (mouseEventArgs.Button == MouseButtons.Left)
			{
				ShowApp();
			}
		}

		private void ShowApp()
		{
			if (!Visible)
			{
				Show();
			}

			// Observer mode always comes back maximized; otherwise the state from before
			// minimizing returns, so a window minimized from maximized comes back maximized.
			if (Configuration.EnableObserverMode)
			{
				WindowState = FormWindowState.Maximized;
			}
			else
			{
				WindowState = _previousState;
			}

			BringToFront();

			Activate();

			notifyIcon1.Text = Properties.Resources.NoNewActivityText;
		}

		/// <summary>
		/// Takes a snapshot of the settings, shows the reused options dialog modally and, on OK,
		/// applies only what changed. On cancel only the dev tools buttons are refreshed; if the
		/// dialog is already visible nothing happens.
		/// </summary>
		private void ShowSettings()
		{
			if (_optionsWindow == null)
			{
				_optionsWindow = new Options();
			}

			Theme.ApplyTheme(_optionsWindow);

			var originalTargetSite = Configuration.TargetSite;
			var originalContentSizeSetting = Configuration.AutoSizeToContent;
			var originalToolbarSetting = Configuration.AutoHideToolbar;
			var originalThemeSetting = Configuration.EnableDarkTheme;
			var originalObserverMode = Configuration.EnableObserverMode;
			var originalEnableFacebook = Configuration.EnableFacebook;
			var originalRemoveConversationLink = Configuration.RemoveConversationLink;
			var originalIncludeHashTags = Configuration.IncludeHashTagsInReplies;

			if (!_optionsWindow.Visible)
			{
				var dr = _optionsWindow.ShowDialog();

				if (dr == DialogResult.OK)
				{
					// The page reloads only if the target site changed; it is re-measured only if
					// auto-size changed.
					SetupAppBehaviour(Configuration.TargetSite != originalTargetSite, Configuration.AutoSizeToContent != originalContentSizeSetting);

					if (originalToolbarSetting && !Configuration.AutoHideToolbar)
					{
						ShowToolbar();
					}
					else if (!originalToolbarSetting && Configuration.AutoHideToolbar)
					{
						HideToolbar();
					}

					// Turning the dark theme off drops the custom renderer; while it is on, a new
					// renderer is set on every OK.
					if (originalThemeSetting && !Configuration.EnableDarkTheme)
					{
						toolStrip1.Renderer = null;
					}
					else if (Configuration.EnableDarkTheme)
					{
						toolStrip1.Renderer = new ToolstripRenderer();
					}
			
					if (Configuration.EnableDarkTheme != originalThemeSetting)
					{
						TwitterInjection.SwitchTheme(_twitterBrowser, Configuration.EnableDarkTheme ? "dark" : "light");
					}

					// Entering observer mode hides page chrome, makes the window borderless and
					// maximized, shows the toolbar and starts the 5-second countdown that hides it
					// again.
					if (!originalObserverMode && Configuration.EnableObserverMode)
					{
						EnableObserverMode();
						ShowToolbar();
						_animationTimer.Start();
					}
					else if (originalObserverMode && !Configuration.EnableObserverMode)
					{
						DisableObserverMode();
						ShowToolbar();
						HideToolbar();
					}

					// Changes to reply formatting need a full page reload; any other OK just
					// clears and re-applies the CSS tweaks.
					if (originalRemoveConversationLink != Configuration.RemoveConversationLink || originalIncludeHashTags != Configuration.IncludeHashTagsInReplies)
					{
						btnRefresh_Click(null, null);
					}
					else
					{
						TwitterCSSHacks.ClearCSS(_twitterBrowser);
						TwitterCSSHacks.ApplyCSS(_twitterBrowser);
					}

					// Moves the browsers between layouts when Facebook was switched on or off.
					if (Configuration.EnableFacebook != originalEnableFacebook)
					{
						SetupUI();
					}
				}

				EnableDevTools();
			}
		}

		public void ShowVideoPlayer(object tweetId)
		{
			if (Configuration.IsMediaPlayerInstalled())
			{
				// The tweet id is turned into a string to look up its URL in
				// VideoAnalyzer.TrackedVideoUrls; ids that are not tracked are ignored silently.
				if (VideoAnalyzer.TrackedVideoUrls.ContainsKey(tweetId.ToString()))
				{
					_videoPlayer.Show(this, VideoAnalyzer.TrackedVideoUrls[tweetId.ToString()]);
				}
			}
			else
			{
				MessageBox.Show("Unable to play video, as Windows Media Player is not installed.", "Video Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void EnableDevTools()
		{
			// The Facebook dev tools button needs both dev tools and Facebook enabled.
			btnFacebookDevTools.Visible = Configuration.EnableDevTools && Configuration.EnableFacebook;
			btnDevTools.Visible = Configuration.EnableDevTools;
			separatorDevTools.Visible = Configuration.EnableDevTools;
		}

		private void TwitterInAnApp_Resize(object sender, EventArgs e)
		{
			// In tray mode, minimizing hides the window from the taskbar.
			if (WindowState == FormWindowState.Minimized && Configuration.EnableCloseToTray)
			{
				Hide();
			}

			if (WindowState != FormWindowState.Maximized && WindowState != FormWindowState.Minimized)
			{
				// Size is saved only in the normal state; with AutoSizeToContent it is stored as
				// -1 so Load does not restore it.
				if (!Configuration.AutoSizeToContent)
				{
					Configuration.LastWidth = Width;
					Configuration.LastHeight = Height;
				}
				else
				{
					Configuration.LastWidth = -1;
					Configuration.LastHeight = -1;
				}

				Configuration.SaveConfiguration();
			}
		}

		private void SetupMentionTimer()
		{
			_UIHandlingTimer = new Timer();

			// One-second ticks; the real work happens on every fifth one.
			_UIHandlingTimer.Interval = 1000;

			_UIHandlingTimer.Tick += _mentionTimer_Tick;

			_UIHandlingTimer.Start();
		}

		private async void _mentionTimer_Tick(object sender, EventArgs e)
		{
			// Stopped during the tick and restarted at the end, so an awaited UpdateUI cannot
			// overlap the next tick. Ticks 1 to 4 only count; tick 5 resets the count to 0,
			// reloads Facebook if its browser is ready, and scans.
			_UIHandlingTimer.Stop();

			_notificationElapsedTimer += 1;

			if (_notificationElapsedTimer == 5)
			{
				_notificationElapsedTimer = 0;

				if (Configuration.EnableFacebook)
				{
					if (_facebookBrowser.IsBrowserInitialized)
					{					
						_facebookBrowser.Reload(); //Force Refresh
					}
				}

				await UpdateUI();
			}

			_UIHandlingTimer.Start();
		}

		#region CefSharp Injection

		private async void GetBrowserNotificationSound()
		{
			// The script is built line by line; the tabs and line breaks are layout only. It walks
			// every source element and returns the src of the last one typed audio/mp3.
			string script = "\r\n";
			script += "\t\t\t";
			script += "\r\n";
			script += "\t\t\t(function() { ";
			script += "\r\n";
			script += "\t\t\t";
			script += "\r\n";
			script += "\t\t\tvar contentWidth = 0; ";
			script += "\r\n";
			script += "\t\t\tvar soundTypes = $('source'); ";
			script += "\r\n";
			script += "\t\t\tvar soundType = '';";
			script += "\r\n";
			script += "\r\n";
			script += "\t\t\t$.each(soundTypes, function () {";
			script += "\r\n";
			script += "\t\t\t\tsoundType = $(this).attr('type');";
			script += "\r\n";
			script += "\r\n";
			script += "\t\t\t\tif (soundType == 'audio/mp3') {";
			script += "\r\n";
			script += "\t\t\t\t\tsourceSound = $(this).attr('src');";
			script += "\r\n";
			script += "\t\t\t\t}";
			script += "\r\n";
			script += "\t\t\t});";
			script += "\r\n";
			script += "\t\t\t";
			script += "\r\n";
			script += "\t\t\treturn sourceSound; ";
			script += "\r\n";
			script += "\t\t\t\t";
			script += "\r\n";
			script += "\t\t\t}) ";
			script += "\r\n";
			script += "\t\t\t";
			script += "\r\n";
			script += "\t\t\t();";

			var response = await _twitterBrowser.GetMainFrame().EvaluateScriptAsync(script);

			// On success the result text becomes the sound URL, and the player is created if it
			// does not exist yet.
			if (response.Success)
			{
				_defaultNotificationSound = response.Result.ToString();

				if (_player == null)
				{
					InitializePlayer();
				}
			}
		}

		private async void AfterFacebookDocumentLoaded()
		{
		}

		private async void AfterDocumentLoaded()
		{
			#region Code

			// The script adds up outerWidth(true), margins included, of the app header and of each
			// column, then adds 24. For example, a 60 px header and three 350 px columns give 60 +
			// 1050 + 24 = 1134.
			string script = "\r\n";
			script += "\r\n";
			script += "\t\t\t(function() \r\n";
			script += "\t\t\t{\r\n";
			script += "\t\t\t\tvar contentWidth = 0;\r\n";
			script += "\r\n";
			script += "\t\t\t\tvar composeColumn = $('.js-app-header');\r\n";
			script += "\t\t\t\tvar contentColumns = $('.js-column');\r\n";
			script += "\r\n";
			script += "\t\t\t\tif (composeColumn.length > 0)\r\n";
			script += "\t\t\t\t{\r\n";
			script += "\t\t\t\t\tcontentWidth += $(composeColumn).outerWidth(true);\r\n";
			script += "\t\t\t\t}\r\n";
			script += "\r\n";
			script += "\t\t\t\tif (contentColumns.length > 0)\r\n";
			script += "\t\t\t\t{\r\n";
			script += "\r\n";
			script += "\t\t\t\t\t$.each(contentColumns, function(){\r\n";
			script += "\t\t\t\t\t\tcontentWidth += $(this).outerWidth(true);\r\n";
			script += "\t\t\t\t\t});\r\n";
			script += "\t\t\t\t}\r\n";
			script += "\t\t\t\t\r\n";
			script += "\t\t\t\treturn contentWidth + 24; \r\n";
			script += "\t\t\t})\r\n";
			script += "\t\t\t\t\t\t\r\n";
			script += "\t\t\t();\r\n";
			script += "\r\n";
			script += "\t\t\t";

			#endregion

			var response = await _twitterBrowser.GetMainFrame().EvaluateScriptAsync(script);

			// Result is null when the script fails, for example when the page has no jQuery; then
			// the window is not resized and refresh stays disabled.
			if (response != null && response.Result != null)
			{
				string strWidth = response.Result.ToString();

				int width = 0;

				int.TryParse(strWidth, out width);

				if (width > 0)
				{
					EnableRefresh(true);

					// Width follows the content only with auto-size on and outside observer mode,
					// which keeps the window maximized.
					if (Configuration.AutoSizeToContent && !Configuration.EnableObserverMode)
					{
						SetWindowWidth(width);
					}
				}
			}

			// CSS tweaks and injections are applied after every load, whatever the measurement
			// gave.
			TwitterCSSHacks.ApplyCSS(_twitterBrowser);
			TwitterInjection.PerformInjections(_twitterBrowser);
		}

		private async void EnableObserverMode()
		{
			#region Observer Mode Code

			// Hides the header and drawer with visibility, so they keep their layout space, and
			// moves the content to left 0; the border change runs first on the UI thread.
			string script = "\r\n";
			script += "\r\n";
			script += "\t\t\t(function() \r\n";
			script += "\t\t\t{\r\n";
			script += "\t\t\t\tvar composeColumn = $('.js-app-header');\r\n";
			script += "\t\t\t\tvar accountManagerColumn = $('.js-drawer');\r\n";
			script += "\t\t\t\tvar jsContent = $('.js-app-content');\r\n";
			script += "\r\n";
			script += "\t\t\t\tif (composeColumn.length > 0)\r\n";
			script += "\t\t\t\t{\r\n";
			script += "\t\t\t\t\t$(composeColumn).css('visibility', 'hidden');\r\n";
			script += "\t\t\t\t}\r\n";
			script += "\r\n";
			script += "\t\t\t\tif (accountManagerColumn.length > 0)\r\n";
			script += "\t\t\t\t{\r\n";
			script += "\t\t\t\t\t$(accountManagerColumn).css('visibility', 'hidden');\r\n";
			script += "\t\t\t\t}\r\n";
			script += "\r\n";
			script += "\t\t\t\tif (jsContent.length > 0)\r\n";
			script += "\t\t\t\t{\r\n";
			script += "\t\t\t\t\t$(jsContent).css('left', '0px');\r\n";
			script += "\t\t\t\t}\r\n";
			script += "\t\t\t\t\t\t\r\n";
			script += "\t\t\t\treturn composeColumn != null;\r\n";
			script += "\t\t\t})\r\n";
			script += "\t\t\t\t\t\t\r\n";
			script += "\t\t\t();\r\n";
			script += "\r\n";
			script += "\t\t\t";

			#endregion Observer Mode Code

			EnableObserverModeBorder();

			await _twitterBrowser.GetMainFrame().EvaluateScriptAsync(script);
		}

		private void EnableObserverModeBorder()
		{
			// May be reached from a non-UI continuation, so it re-invokes itself through Invoke.
			if (InvokeRequired)
			{
				ThreadStart callBack = EnableObserverModeBorder;

				Invoke(callBack);
			}
			else
			{
				FormBorderStyle = FormBorderStyle.None;
				WindowState = FormWindowState.Maximized;	
			}
		}

		private void DisableObserverModeBorder()
		{
			// Same marshalling as EnableObserverModeBorder; restores a sizable, normal window.
			if (InvokeRequired)
			{
				ThreadStart callBack = DisableObserverModeBorder;

				Invoke(callBack);
			}
			else
			{
				FormBorderStyle = FormBorderStyle.Sizable;
				WindowState = FormWindowState.Normal;
			}
		}

		private async void DisableObserverMode()
		{
			#region Observer Mode Code

			// Reverses observer mode: an empty visibility removes the inline style, and the
			// content goes back to left 50px.
			string script = "\r\n";
			script += "\r\n";
			script += "\t\t\t(function() \r\n";
			script += "\t\t\t{\r\n";
			script += "\t\t\t\tvar composeColumn = $('.js-app-header');\r\n";
			script += "\t\t\t\tvar accountManagerColumn = $('.js-drawer');\r\n";
			script += "\t\t\t\tvar jsContent = $('.js-app-content');\r\n";
			script += "\r\n";
			script += "\t\t\t\tif (composeColumn.length > 0)\r\n";
			script += "\t\t\t\t{\r\n";
			script += "\t\t\t\t\t$(composeColumn).css('visibility', '');\r\n";
			script += "\t\t\t\t}\r\n";
			script += "\r\n";
			script += "\t\t\t\tif (accountManagerColumn.length > 0)\r\n";
			script += "\t\t\t\t{\r\n";
			script += "\t\t\t\t\t$(accountManagerColumn).css('visibility', '');\r\n";
			script += "\t\t\t\t}\r\n";
			script += "\r\n";
			script += "\t\t\t\tif (jsContent.length > 0)\r\n";
			script += "\t\t\t\t{\r\n";
			script += "\t\t\t\t\t$(jsContent).css('left', '50px');\r\n";
			script += "\t\t\t\t}\r\n";
			script += "\t\t\t\t\t\t\r\n";
			script += "\t\t\t\treturn composeColumn != null;\r\n";
			script += "\t\t\t})\r\n";
			script += "\r\n";
			script += "\t\t\t();\r\n";
			script += "\r\n";
			script += "\t\t\t";

			#endregion Observer Mode Code

			DisableObserverModeBorder();

			await _twitterBrowser.GetMainFrame().EvaluateScriptAsync(script);
		}

		private async void CheckCSSInjection()
		{
			// The script returns the href of the last link whose href contains "custom.css", or an
			// empty string when none does.
			string script = "\r\n";
			script += "\r\n";
			script += "\t\t\t(function() \r\n";
			script += "\t\t\t{\r\n";
			script += "\t\t\t\tvar activeLinks = $('link');\r\n";
			script += "\t\t\t\tvar cssLocation = '';\r\n";
			script += "\r\n";
			script += "\t\t\t\t$.each(activeLinks, function() {\r\n";
			script += "\r\n";
			script += "\t\t\t\t\tvar linkRef = $(this).attr('href');\r\n";
			script += "\r\n";
			script += "\t\t\t\t\tif (linkRef.indexOf('custom.css') > -1) {\r\n";
			script += "\t\t\t\t\t\tcssLocation = linkRef;\r\n";
			script += "\t\t\t\t\t}\r\n";
			script += "\t\t\t\t});\r\n";
			script += "\r\n";
			script += "\t\t\t\treturn cssLocation; \r\n";
			script += "\t\t\t})\r\n";
			script += "\t\t\t\t\t\t\r\n";
			script += "\t\t\t();\r\n";
			script += "\r\n";
			script += "\t\t\t";

			await _twitterBrowser.GetMainFrame().EvaluateScriptAsync(script);
		}

		/// <summary>
		/// One notification pass. It reads HTML only from browsers that are ready and not loading,
		/// and parses each non-empty page. New activity is announced unless the app has focus,
		/// NotifyWhenFocussed is off and the startup check is over. Any exception is swallowed so
		/// the heartbeat keeps going.
		/// </summary>
		private async Task UpdateUI()
		{
			try
			{
				string homeSource = string.Empty;

				string facebookSource = string.Empty;

				bool hasNewTwitterNotifications = false;

				bool hasNewFbNotifications = false;

				if (_twitterBrowser.IsBrowserInitialized && !_twitterBrowser.IsLoading)
				{
					homeSource = await _twitterBrowser.GetBrowser().MainFrame.GetSourceAsync();
				}

				if (_facebookBrowser.IsBrowserInitialized && !_facebookBrowser.IsLoading)
				{
					facebookSource = await _facebookBrowser.GetBrowser().MainFrame.GetSourceAsync();
				}

				if (!string.IsNullOrEmpty(homeSource))
				{
					hasNewTwitterNotifications = NotificationParser.HasNewTwitterNotifications(homeSource, ref _isStartupCheck, false);
				}

				if (!string.IsNullOrEmpty(facebookSource))
				{
					hasNewFbNotifications = NotificationParser.HasNewFacebookNotifications(facebookSource, ref _isStartupCheck, false);
				}

				// Read after both parsers ran, so any change they made through the ref parameter
				// is seen.
				bool isStartupCheck = _isStartupCheck;

				if (hasNewTwitterNotifications || hasNewFbNotifications)
				{
					if (!Configuration.NotifyWhenFocussed && ApplicationUtility.ApplicationIsActivated() && !isStartupCheck)
					{
						//Don't notify
						//if the application is in focus AND NotifyWhenFocussed is false
					}
					else
					{
						// The tray icon and tooltip change only when the parser actually left
						// notifications in the list.
						if (NotificationParser.Notifications.Count > 0)
						{
							FileInfo info = new FileInfo(Assembly.GetEntryAssembly().Location);
								
							notifyIcon1.Icon = Images.LoadIcon(string.Format("{0}\\{1}", info.Directory, @"Images\TwitterLogoNewActivity.ico"));

							notifyIcon1.Text = Properties.Resources.NewActivityText;
						}

						_doFlash = Configuration.FlashOnMention;

						if (Configuration.NotifyOnMention)
						{
							PlayNotification();

							if (Configuration.ExtendedNotifications)
							{
								if (!_extendedAlertWindow.IsInitialized)
								{
									// The extended alert is set up once, from the Twitter page
									// source of the first pass that needs it.
									_extendedAlertWindow.SetupWindow(homeSource);
								}

								if (!_extendedAlertWindow.Visible)
								{
									_extendedAlertWindow.Show(this, NotificationParser.Notifications);
								}
								else
								{
									_extendedAlertWindow.UpdateNotifications(NotificationParser.Notifications);
								}
							}
							else
							{
								if (!_alertWindow.Visible)
								{
									_alertWindow.Show(this);
								}
								else
								{
									_alertWindow.UpdateNotifications();
								}
							}
						}
					}

					// Configuration is saved whenever new activity was found, whether or not it
					// was announced.
					Configuration.SaveConfiguration();
				}

				// While the app has focus, pending notifications are cleared on each pass, so none
				// pile up.
				if (NotificationParser.Notifications.Count > 0 && ApplicationUtility.ApplicationIsActivated())
				{
					BrowserActivated(); //Reset Notifications
				}

				//reflash
				if (_doFlash)
				{
					// Repeats on every pass until BrowserActivated clears _doFlash.
					FlashWindow.Flash(this);
				}

				//NOTE: Some minimal UI processing can occur on each heartbeat event
				if (btnAutoPurge.Checked)
				{
					// Auto-purge runs on every pass with the same page sources just read, which
					// may be empty for a browser that was still loading.
					ColumnAnalyzer.PurgeTwitterContent(_twitterBrowser, homeSource);

					if (Configuration.EnableFacebook)
					{
						ColumnAnalyzer.PurgeFacebookContent(_facebookBrowser, facebookSource);
					}
				}
			}
			catch (Exception)
			{
				//Handle Parse Errors
			}
		}

		#endregion CefSharp Injection


		private void PlayNotification()
		{
			try
			{
				// Stays silent with no player, no sound URL or sounds disabled; index 0 is the
				// only track in the playlist.
				if (_player != null && !string.IsNullOrEmpty(_defaultNotificationSound) && Configuration.EnableSounds)
				{
					_player.StartPlaying(0);
				}
			}
			catch (Exception)
			{
				//Ignore issue and don't play	
			}
		}

		private void btnOptions_Click(object sender, EventArgs e)
		{
			ShowSettings();
		}

		#endregion Methods

		#region Configuration

		/// <summary>
		/// Only the TweetDeck target gets a Facebook URL; every other target yields an empty
		/// string.
		/// </summary>
		private string GetFacebookTargetURL()
		{
			string url = string.Empty;

			switch (Configuration.TargetSite)
			{
				case Configuration.DestinationSite.TweetDeck:
					url = "https://m.facebook.com";
					break;
			}
			return url;
		}

		/// <summary>
		/// A target not listed here yields an empty string.
		/// </summary>
		private string GetTwitterTargetURL()
		{
			string url = string.Empty;

			switch (Configuration.TargetSite)
			{
				case Configuration.DestinationSite.TweetDeck:
					url = "https://tweetdeck.twitter.com";
					break;

				case Configuration.DestinationSite.Mobile:
					url = "https://mobile.twitter.com";
					break;

				case Configuration.DestinationSite.Twitter:
					url = "https://twitter.com";
					break;

				case Configuration.DestinationSite.BrowserSupportTestSite:
					url = "http://html5test.com/";
					break;
			}
			return url;
		}

		#endregion Configuration
		 
		/// <summary>
		/// Tray mode relabels the close button and blocks real closes; exit mode lets Close exit
		/// and makes sure the window is visible.
		/// </summary>
		private void SetupAppBehaviour(bool refreshTargetUrl, bool refreshContentSize)
		{
			notifyIcon1.ContextMenuStrip = mnuAppMenu;

			if (Configuration.EnableCloseToTray)
			{
				btnClose.Text = Properties.Resources.CloseButtonText;
				_allowClose = false;

				if (Visible && WindowState == FormWindowState.Minimized)
				{
					Hide();
				}
			}
			else
			{
				btnClose.Text = Properties.Resources.ExitButtonText;
				_allowClose = true;

				if (!Visible)
				{
					Show();
				}
			}

			Theme.ApplyTheme(this);

			Theme.ApplyTheme(lblNewVersion);

			// Same URL mapping as GetTwitterTargetURL; an empty URL means no reload.
			if (refreshTargetUrl)
			{
				string url = string.Empty;

				switch (Configuration.TargetSite)
				{
					case Configuration.DestinationSite.TweetDeck:
						url = "https://tweetdeck.twitter.com";
						break;

					case Configuration.DestinationSite.Mobile:
						url = "https://mobile.twitter.com";
						break;

					case Configuration.DestinationSite.Twitter:
						url = "https://twitter.com";
						break;

					case Configuration.DestinationSite.BrowserSupportTestSite:
						url = "http://html5test.com/";
						break;
				}

				if (!string.IsNullOrEmpty(url))
				{
					_twitterBrowser.Load(url);
				}
			}

			// Re-measuring is skipped when the page is reloading, because the loading handler will
			// measure again anyway.
			if (!refreshTargetUrl && refreshContentSize)
			{
				AfterDocumentLoaded();

				AfterFacebookDocumentLoaded();
			}
		}



		/// <summary>
		/// Closes the options window first; Close may then still be cancelled by FormClosing in
		/// tray mode.
		/// </summary>
		private void btnClose_Click(object sender, EventArgs e)
		{
			if (_optionsWindow != null)
			{
				_optionsWindow.Close();
				_optionsWindow = null;
			}

			Close();
		}

		private void btnAbout_Click(object sender, EventArgs e)
		{
			_aboutForm.Show(this, Utilities.BuildVersion());
		}

		private void btnDevTools_Click(object sender, EventArgs e)
		{
			_twitterBrowser.ShowDevTools();
		}

		/// <summary>
		/// The tracker strip stands in for the toolbar while it is hidden. Hovering it starts the
		/// 500 ms show delay, and leaving early cancels it. Hovering the toolbar restarts the
		/// 5-second hide countdown, which is also started here if auto-hide is on.
		/// </summary>
		private void BindAnimationFunctions()
		{
			panMouseTracker.BackColor = Color.Yellow;

			panMouseTracker.MouseEnter += Navigation_MouseEnter;

			panMouseTracker.MouseLeave += Navigation_MouseLeave;

			toolStrip1.MouseHover += OnMouseHover;

			toolStrip1.MouseLeave += ResetAnimationTimer;

			_toolbarTimer.Interval = 500;

			_toolbarTimer.Tick += _toolbarTimer_Tick;

			_animationTimer.Interval = 5000;

			_animationTimer.Tick += _accordionAnimation_Tick;

			ResetAnimationTimer(this, null);
		}

		private void Navigation_MouseLeave (object sender, EventArgs e)
		{
			if (_toolbarTimer.Enabled)
			{
				_toolbarTimer.Stop();
			}
		}

		private void _toolbarTimer_Tick (object sender, EventArgs e)
		{
			// One-shot: shows the toolbar unless a show is already running, then stops the hide
			// countdown so the toolbar stays until the pointer hovers over it or leaves it.
			_toolbarTimer.Stop();

			if (!_isAnimating && Configuration.AutoHideToolbar)
			{
				ShowToolbar();
			}

			CancelAnimationTimer(null, null);
		}

		private void _accordionAnimation_Tick(object sender, EventArgs e)
		{
			// One-shot: hides the toolbar when auto-hide is on.
			_animationTimer.Stop();

			if (Configuration.AutoHideToolbar)
			{
				HideToolbar();
			}
		}

		private void Navigation_MouseEnter (object sender, EventArgs e)
		{
			if (Configuration.AutoHideToolbar)
			{
				_toolbarTimer.Start();
			}
		}

		private void OnMouseHover(object sender, EventArgs eventArgs)
		{
			ResetAnimationTimer(sender, eventArgs);
		}

		private void ShowToolbar()
		{
			_toolbarTimer.Stop();

			panMouseTracker.Visible = false;

			Theme.ApplyTheme(this);
			Theme.ApplyTheme(lblNewVersion);

			// Slides toolStrip1 to Top 0 over 500 ms with acceleration; _isAnimating stays true
			// until the transition completes.
			var transition = new Transition(new TransitionType_Acceleration(500));

			transition.TransitionCompletedEvent += transition_completed;

			transition.add(toolStrip1, "Top", 0);
			toolStrip1.BringToFront();
			transition.run();

			_isAnimating = true;
		}

		private void HideToolbar()
		{
			// Top -18 slides the toolbar out of view; _isAnimating is not set, so on completion
			// the hidden layout is applied.
			var transition = new Transition(new TransitionType_Acceleration(500));

			transition.TransitionCompletedEvent += transition_completed;

			transition.add(toolStrip1, "Top", -18);
			toolStrip1.BringToFront();
			transition.run();
		}

		private void transition_completed (object sender, Transition.Args e)
		{
			// When hidden under auto-hide, the browser panel starts 4 px down, below the tracker
			// strip. Otherwise it sits one pixel into the toolbar, so with Top 0 and Height 25 it
			// starts at 24.
			if (Configuration.AutoHideToolbar && !_isAnimating)
			{
				panBrowser.Top = 4;
				panMouseTracker.Visible = true;
				toolStrip1.SendToBack();

				panMouseTracker.BringToFront();
			}
			else
			{
				panBrowser.Top = toolStrip1.Top + toolStrip1.Height - 1;
				panBrowser.BringToFront();
			}

			// The panel fills the form height less its top and 40 px; an 800 px form with Top 24
			// gives 736.
			panBrowser.Height = Height - panBrowser.Top - 40;
			_twitterBrowser.Height = panBrowser.Height;

			_isAnimating = false;
		}

		private void CancelAnimationTimer(object sender, EventArgs eventArgs)
		{
			_animationTimer.Stop();
		}

		private void ResetAnimationTimer(object sender, EventArgs eventArgs)
		{
			// Restarts the 5-second countdown when auto-hide is on; otherwise just stops it.
			if (Configuration.AutoHideToolbar)
			{
				CancelAnimationTimer(null, null);
				_animationTimer.Start();
			}
			else
			{
				CancelAnimationTimer(null, null);
			}
		}

		private void btnRefresh_Click(object sender, EventArgs e)
		{
			// A reload fires the loading handler again, which re-measures the page and re-applies
			// CSS and injections.
			_twitterBrowser.Reload();
		}

		private void ToggleAutoPurge()
		{
			btnAutoPurge.Checked = !btnAutoPurge.Checked;
			// When it turns on, a scan and purge run at once instead of waiting for the heartbeat.
			btnAutoPurge.Text = btnAutoPurge.Checked ? "Auto-purge is: ON" : "Auto-purge is: OFF";

			if (btnAutoPurge.Checked)
			{
				UpdateUI();
			}
		}

		private void btnAutoPurge_Click(object sender, EventArgs e)
		{
			ToggleAutoPurge();
		}

		private void mnuResetWindow_Click(object sender, EventArgs e)
		{
			// Brings the window back and centres it on the screen.
			ShowApp();
			CenterToScreen();
		}

		private async void btnTestNotification_Click(object sender, EventArgs e)
		{
			// Parses the live page with a throwaway startup flag, so _isStartupCheck is untouched,
			// and shows the extended alert whatever the notification settings say.
			string source = await _twitterBrowser.GetBrowser().MainFrame.GetSourceAsync();

			if (!_extendedAlertWindow.IsInitialized)
			{
				_extendedAlertWindow.SetupWindow(source);
			}

			bool isStartup = false;

			NotificationParser.HasNewTwitterNotifications(source, ref isStartup, true);

			_extendedAlertWindow.Show(this, NotificationParser.Notifications);
		}

		#region New version check

		private async void CheckForNewVersion()
		{
			// Deletes Downloads\twitterinanapp_ plus the version with dots as underscores, so
			// 1.2.3 gives twitterinanapp_1_2_3; a failed delete is ignored.
			await Task.Run(() =>
			{
				var appVersion = Utilities.BuildVersion();

				var appFolder = string.Format("twitterinanapp_{0}", appVersion.Replace(".", "_"));

				var localPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

				var fullPath = Path.Combine(localPath, string.Format("Downloads\\{0}", appFolder));

				if (Directory.Exists(fullPath))
				{
					try
					{
						Directory.Delete(fullPath, true);
					}
					catch (Exception)
					{
						//Ignore if can't delete
					}
				}
			});

			// The continuation after this await runs back on the UI context, where the label can
			// be changed; Tag keeps the version state for the click handler.
			VersionChecker.VersionState versionCheck = await Task.Run(() => VersionChecker.CheckVersion());

			if (versionCheck.IsNewVersion)
			{
				lblNewVersion.Text = string.Format("New version available: v{0}", versionCheck.Version);
				lblNewVersion.Visible = true;
				lblNewVersion.Tag = versionCheck;
			}
		}

		private void btnVersionCheck_Click(object sender, EventArgs e)
		{
			// A disabled label raises no further clicks, so a second download cannot start.
			lblNewVersion.Enabled = false;

			var versionState = lblNewVersion.Tag as VersionChecker.VersionState;

			if (versionState != null)
			{
				DownloadNewVersion(versionState);
			}
		}

		private async void DownloadNewVersion(VersionChecker.VersionState downloadInfo)
		{
			await Task.Run(() => BeginDownload(downloadInfo));
		}

		private void BeginDownload(VersionChecker.VersionState downloadInfo)
		{
			// Downloads to the user's Downloads folder under the last segment of the URL path, so
			// .../files/app_2_0.zip becomes Downloads/app_2_0.zip. The VersionState goes along as
			// the user token for the completion handler.
			Thread thread = new Thread(() =>
			{
				var localPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

				var downloadPath = Path.Combine(localPath, "Downloads/{0}");

				var cleanPath = new Uri(downloadInfo.Url).PathAndQuery.Replace('/', Path.DirectorySeparatorChar);

				var file = new FileInfo(cleanPath);
				var client = new WebClient();
				client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
				client.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadFileCompleted);
				client.DownloadFileAsync(new Uri(downloadInfo.Url), string.Format(downloadPath, file.Name), downloadInfo);
			});

			thread.Start();
		}

		private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			// Progress arrives off the UI thread and is posted to the label with BeginInvoke.
			this.BeginInvoke((MethodInvoker)delegate
			{
				lblNewVersion.Text = string.Format("Downloading: {0} %", e.ProgressPercentage);
			});
		}

		private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
		{
			((WebClient)sender).Dispose();

			// Works out the same target path as BeginDownload, then unzips into a folder named
			// after the zip without its extension, so Downloads\app_2_0.zip unpacks into
			// Downloads\app_2_0.
			this.BeginInvoke((MethodInvoker)delegate
			{
				var downloadInfo = e.UserState as VersionChecker.VersionState;

				if (e.Error != null)
				{
					MessageBox.Show(string.Format("Failed to download file: {0}", downloadInfo.Url), "Download Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					try
					{
						var localPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

						var targetPath = Path.Combine(localPath, "Downloads/{0}");

						var cleanPath = new Uri(downloadInfo.Url).PathAndQuery.Replace('/', Path.DirectorySeparatorChar);

						var downloadedFile = new FileInfo(cleanPath);

						var downloadedPath = new FileInfo(string.Format(targetPath, downloadedFile.Name));

						string fileName = downloadedPath.FullName.Substring(0, downloadedPath.FullName.IndexOf(downloadedPath.Extension));

						if (downloadedPath.Exists)
						{
							using (var stream = new ZipInputStream(File.OpenRead(downloadedPath.FullName)))
							{
								ZipEntry entry;

								while ((entry = stream.GetNextEntry()) != null)
								{
									// Directory entries have an empty file name and are skipped;
									// file entries are copied 2048 bytes at a time until Read
									// returns 0.
									string directoryName = fileName;

									string pathToZip = Path.GetFileName(entry.Name);

									if (directoryName.Length > 0)
									{
										if (!Directory.Exists(directoryName))
										{
											Directory.CreateDirectory(directoryName);
										}
									}

									if (pathToZip != "")
									{
										string basePath = Path.GetFullPath(directoryName).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;

										string entryPath = Path.GetFullPath(Path.Combine(directoryName, entry.Name));

										// An entry whose resolved path lands outside the target
										// folder, such as one named ..\x, is skipped.
										if (!entryPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
										{
											continue;
										}

										// Creates parent folders for nested entries before the
										// file is written.
										Directory.CreateDirectory(Path.GetDirectoryName(entryPath));

										using (var streamWriter = File.Create(entryPath))
										{
											int size = 2048;

											byte[] data = new byte[size];

											while (true)
											{
												size = stream.Read(data, 0, data.Length);

												if (size > 0)
												{
													streamWriter.Write(data, 0, size);
												}
												else
												{
													break;
												}
											}
										}
									}
								}
							}

							//now we can install
							if (File.Exists(fileName + "\\setup.exe"))
							{
								// Only when the archive holds a setup.exe at its top level does it
								// tell the user, start the installer and exit through CloseApp, so
								// tray mode cannot keep the app running.
								MessageBox.Show(String.Format("Twitter In An App version {0} has been downloaded and will now be installed.", downloadInfo.Version), "Ready to install new version", MessageBoxButtons.OK, MessageBoxIcon.Information);

								Process.Start(fileName + "\\setup.exe");

								CloseApp();
							}
						}
					}
					catch (Exception)
					{
						throw;
					}
				}
			});
		}

		private static string CreateFilenameFromUri(System.Uri uri)
		{
			char[] invalids = System.IO.Path.GetInvalidFileNameChars();
			System.Text.StringBuilder builder = new System.Text.StringBuilder(uri.OriginalString.Length);
			char c;
			int i;

			for (i = 0; i < uri.OriginalString.Length; i++)
			{
				c = uri.OriginalString[i];
				builder.Append(Array.IndexOf(invalids, c) < 0 ? c : '_');
			}

			return builder.ToString();

		}
	#endregion

		private void btnFacebookDevTools_Click(object sender, EventArgs e)
		{
			_facebookBrowser.ShowDevTools();
		}

		private void btnPlugins_Click(object sender, EventArgs e)
		{
			// Loading the plugin list fires the Twitter loading handler like any other page.
			_twitterBrowser.Load("about:plugins");
		}

		#region Designer

		private System.ComponentModel.IContainer components = null;

		private NotifyIcon notifyIcon1;
		private ContextMenuStrip mnuAppMenu;
		private ToolStripMenuItem mnuShow;
		private ToolStripSeparator mnuSeparator0;
		private ToolStripMenuItem mnuExit;
		private ToolStripSeparator mnuSeparator1;
		private ToolStripMenuItem mnuSettings;
		private Panel panBrowser;
		private ToolStripSeparator toolStripSeparator5;
		private ToolStripMenuItem mnuResetWindow;
		private ToolStripButton btnClose;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripButton btnOptions;
		private ToolStripButton btnAbout;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripButton btnDevTools;
		private ToolStripSeparator separatorDevTools;
		private ToolStripButton btnRefresh;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripButton btnAutoPurge;
		private ToolStrip toolStrip1;
		private ToolStripLabel labelSplitter;
		private ToolStripLabel lblNewVersion;
		private ToolStripButton btnTestNotification;
		private SplitContainer splitterMain;
		private ToolStripButton btnFacebookDevTools;
		private ToolStripButton btnPlugins;
		private Panel panMouseTracker;

		/// <summary>
		/// components owns the tray icon and its context menu, so both are disposed here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the controls, applies localized resources and wires the designer-bound click
		/// handlers while layout is suspended; the toolbar items and menu entries are added in
		/// display order.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(TwitterInAnApp));
			notifyIcon1 = new NotifyIcon(components);
			mnuAppMenu = new ContextMenuStrip(components);
			mnuShow = new ToolStripMenuItem();
			mnuSeparator0 = new ToolStripSeparator();
			mnuSettings = new ToolStripMenuItem();
			toolStripSeparator5 = new ToolStripSeparator();
			mnuResetWindow = new ToolStripMenuItem();
			mnuSeparator1 = new ToolStripSeparator();
			mnuExit = new ToolStripMenuItem();
			panBrowser = new Panel();
			splitterMain = new SplitContainer();
			btnClose = new ToolStripButton();
			toolStripSeparator1 = new ToolStripSeparator();
			btnOptions = new ToolStripButton();
			btnAbout = new ToolStripButton();
			toolStripSeparator2 = new ToolStripSeparator();
			btnDevTools = new ToolStripButton();
			separatorDevTools = new ToolStripSeparator();
			btnRefresh = new ToolStripButton();
			toolStripSeparator4 = new ToolStripSeparator();
			btnAutoPurge = new ToolStripButton();
			toolStrip1 = new ToolStrip();
			btnFacebookDevTools = new ToolStripButton();
			btnPlugins = new ToolStripButton();
			labelSplitter = new ToolStripLabel();
			lblNewVersion = new ToolStripLabel();
			btnTestNotification = new ToolStripButton();
			panMouseTracker = new Panel();
			mnuAppMenu.SuspendLayout();
			panBrowser.SuspendLayout();
			((ISupportInitialize)splitterMain).BeginInit();
			splitterMain.SuspendLayout();
			toolStrip1.SuspendLayout();
			SuspendLayout();

			// notifyIcon1
			resources.ApplyResources(notifyIcon1, "notifyIcon1");

			// mnuAppMenu
			mnuAppMenu.Items.AddRange(new ToolStripItem[] {
				mnuShow,
				mnuSeparator0,
				mnuSettings,
				toolStripSeparator5,
				mnuResetWindow,
				mnuSeparator1,
				mnuExit });
			mnuAppMenu.Name = "mnuAppMenu";
			resources.ApplyResources(mnuAppMenu, "mnuAppMenu");

			// mnuShow
			mnuShow.Name = "mnuShow";
			resources.ApplyResources(mnuShow, "mnuShow");

			// mnuSeparator0
			mnuSeparator0.Name = "mnuSeparator0";
			resources.ApplyResources(mnuSeparator0, "mnuSeparator0");

			// mnuSettings
			mnuSettings.Name = "mnuSettings";
			resources.ApplyResources(mnuSettings, "mnuSettings");

			// toolStripSeparator5
			toolStripSeparator5.Name = "toolStripSeparator5";
			resources.ApplyResources(toolStripSeparator5, "toolStripSeparator5");

			// mnuResetWindow
			mnuResetWindow.Name = "mnuResetWindow";
			resources.ApplyResources(mnuResetWindow, "mnuResetWindow");
			mnuResetWindow.Click += mnuResetWindow_Click;

			// mnuSeparator1
			mnuSeparator1.Name = "mnuSeparator1";
			resources.ApplyResources(mnuSeparator1, "mnuSeparator1");

			// mnuExit
			mnuExit.Name = "mnuExit";
			resources.ApplyResources(mnuExit, "mnuExit");

			// panBrowser
			resources.ApplyResources(panBrowser, "panBrowser");
			panBrowser.Controls.Add(splitterMain);
			panBrowser.Name = "panBrowser";

			// splitterMain
			resources.ApplyResources(splitterMain, "splitterMain");
			splitterMain.Name = "splitterMain";

			// btnClose
			resources.ApplyResources(btnClose, "btnClose");
			btnClose.Name = "btnClose";
			btnClose.Padding = new Padding(10, 0, 0, 0);
			btnClose.Click += btnClose_Click;

			// toolStripSeparator1
			toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");

			// btnOptions
			resources.ApplyResources(btnOptions, "btnOptions");
			btnOptions.Name = "btnOptions";
			btnOptions.Padding = new Padding(10, 0, 0, 0);
			btnOptions.Click += btnOptions_Click;

			// btnAbout
			btnAbout.Alignment = ToolStripItemAlignment.Right;
			resources.ApplyResources(btnAbout, "btnAbout");
			btnAbout.Margin = new Padding(0, 1, 10, 2);
			btnAbout.Name = "btnAbout";
			btnAbout.Padding = new Padding(10, 0, 0, 0);
			btnAbout.Click += btnAbout_Click;

			// toolStripSeparator2
			toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");

			// btnDevTools
			resources.ApplyResources(btnDevTools, "btnDevTools");
			btnDevTools.Name = "btnDevTools";
			btnDevTools.Padding = new Padding(10, 0, 0, 0);
			btnDevTools.Click += btnDevTools_Click;

			// separatorDevTools
			separatorDevTools.Name = "separatorDevTools";
			resources.ApplyResources(separatorDevTools, "separatorDevTools");

			// btnRefresh
			resources.ApplyResources(btnRefresh, "btnRefresh");
			btnRefresh.Name = "btnRefresh";
			btnRefresh.Padding = new Padding(10, 0, 0, 0);
			btnRefresh.Click += btnRefresh_Click;

			// toolStripSeparator4
			toolStripSeparator4.Name = "toolStripSeparator4";
			resources.ApplyResources(toolStripSeparator4, "toolStripSeparator4");

			// btnAutoPurge
			resources.ApplyResources(btnAutoPurge, "btnAutoPurge");
			btnAutoPurge.Name = "btnAutoPurge";
			btnAutoPurge.Padding = new Padding(10, 0, 0, 0);
			btnAutoPurge.Click += btnAutoPurge_Click;

			// toolStrip1
			resources.ApplyResources(toolStrip1, "toolStrip1");
			toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
			toolStrip1.Items.AddRange(new ToolStripItem[] {
				btnClose,
				toolStripSeparator1,
				btnOptions,
				btnAbout,
				toolStripSeparator2,
				btnDevTools,
				btnFacebookDevTools,
				separatorDevTools,
				btnRefresh,
				toolStripSeparator4,
				btnAutoPurge,
				btnPlugins,
				labelSplitter,
				lblNewVersion,
				btnTestNotification });
			toolStrip1.Name = "toolStrip1";
			toolStrip1.RenderMode = ToolStripRenderMode.Professional;

			// btnFacebookDevTools
			resources.ApplyResources(btnFacebookDevTools, "btnFacebookDevTools");
			btnFacebookDevTools.Name = "btnFacebookDevTools";
			btnFacebookDevTools.Padding = new Padding(10, 0, 0, 0);
			btnFacebookDevTools.Click += btnFacebookDevTools_Click;

			// btnPlugins
			btnPlugins.Alignment = ToolStripItemAlignment.Right;
			resources.ApplyResources(btnPlugins, "btnPlugins");
			btnPlugins.Margin = new Padding(0, 1, 10, 2);
			btnPlugins.Name = "btnPlugins";
			btnPlugins.Padding = new Padding(10, 0, 0, 0);
			btnPlugins.Click += btnPlugins_Click;

			// labelSplitter
			labelSplitter.Alignment = ToolStripItemAlignment.Right;
			labelSplitter.Name = "labelSplitter";
			labelSplitter.Padding = new Padding(10, 0, 10, 0);
			resources.ApplyResources(labelSplitter, "labelSplitter");

			// lblNewVersion
			lblNewVersion.Alignment = ToolStripItemAlignment.Right;
			resources.ApplyResources(lblNewVersion, "lblNewVersion");
			lblNewVersion.IsLink = true;
			lblNewVersion.Name = "lblNewVersion";
			lblNewVersion.Click += btnVersionCheck_Click;

			// btnTestNotification
			resources.ApplyResources(btnTestNotification, "btnTestNotification");
			btnTestNotification.Name = "btnTestNotification";
			btnTestNotification.Padding = new Padding(10, 0, 0, 0);
			btnTestNotification.Click += btnTestNotification_Click;

			// panMouseTracker
			resources.ApplyResources(panMouseTracker, "panMouseTracker");
			panMouseTracker.BackColor = SystemColors.Control;
			panMouseTracker.Cursor = Cursors.Hand;
			panMouseTracker.Name = "panMouseTracker";

			// TwitterInAnApp
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(panMouseTracker);
			Controls.Add(panBrowser);
			Controls.Add(toolStrip1);
			Name = "TwitterInAnApp";
			mnuAppMenu.ResumeLayout(false);
			panBrowser.ResumeLayout(false);
			((ISupportInitialize)splitterMain).EndInit();
			splitterMain.ResumeLayout(false);
			toolStrip1.ResumeLayout(false);
			toolStrip1.PerformLayout();
			ResumeLayout(false);
		}

		#endregion Designer

	}
}
