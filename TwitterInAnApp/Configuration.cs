using ConfigurationReader;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
namespace TwitterInAnApp
{
    /// <summary>
    /// Configuration setting helper class that reads and 
    /// and writes settings to and from a 'settings.ini' file in a 
    /// user's folder (under special folders)
    /// </summary>
    public static class Configuration
    {
        #region variables

        private static bool _enableDarkTheme = false;
        private static bool _enableBrowserCache = true;
        private static bool _enableCloseToTray = false;
        private static bool _notifyOnMention = true;
        private static bool _notifyWhenFocussed = false;
        private static bool _flashOnMention = true;
        private static bool _startMinimized = false;
        private static bool _startMaximized = false;
        private static bool _autosizeOnStartup = false;
        private static bool _autoPurgeOnStartup = false;
        private static bool _enableSounds = true;
        private static bool _autohideToolbar = true;
        private static bool _enableObserverMode = false;
        private static bool _extendedNotifications = false;
        private static bool _enableFacebook = false;
        private static bool _enableDevTools = false;
        private static bool _enableConversationButtonFix = false;
        private static bool _removeConversationLink = false;
        private static bool _hideConversationButtons = false;
        private static bool _includeHashtagsInReplies = true;
        private static bool _enableVideoSupport = true;
        private static bool _preParseVideoURLs = false;
        private static bool _showMenuConfirmations = true;
        private static int _settingsVersion = -1;
        private static int _autoPurgeTweets = 50;
        private static int _lastWidth = -1;
        private static int _lastHeight = -1;
        private static int _lastTop = -1;
        private static int _lastLeft = -1;
        private static DestinationSite _destinationSite = DestinationSite.TweetDeck;
        private static string _installedMPVersion = null;

        private static Dictionary<string, string> _trackedNotificationContainers = new Dictionary<string, string>();

        /// <summary>
        /// Class to track the internal and exposed notifications in streams.
        /// Timestamps are stored in a TimeStamps section, but don't require a 
        /// complete settings reload. They are object lifetime persistant, so
        /// if you keep one open for a very long time its behaviour may have 
        /// unexpected results.
        /// </summary>
        public static class NotificationsTracker
        {
            private static void CheckKey(string containerId)
            {
                if (_trackedNotificationContainers.ContainsKey(containerId) == false)
                {
                    var value = ConfigurationReader.ConfigurationReader.GetSetting("TimeStamps", string.Format(containerId));
                    _trackedNotificationContainers.Add(containerId, value);
                }
            }

            /// <summary>
            /// Get the last timestamp identifier for a container
            /// </summary>
            /// <param name="containerId">Container name/column name</param>
            /// <returns>The timestamp identifier, could be anything seeing as its 
            /// recognised by whatever website your scraping</returns>
            public static string GetLastDataKey(string containerId)
            {
                var timestamp = string.Empty;
                CheckKey(containerId);
                _trackedNotificationContainers.TryGetValue(containerId, out timestamp);
                return timestamp;
            }

            /// <summary>
            /// Set the last timestamp identifier for a container
            /// </summary>
            /// <param name="containerId">Container name/column name</param>
            /// <param name="timestamp">The timestamp identifier, could be anything seeing as its 
            /// recognised by whatever website your scraping</param>
            public static void SetLastDataKey(string containerId, string timestamp)
            {
                CheckKey(containerId);
                _trackedNotificationContainers[containerId] = timestamp;
                ConfigurationReader.ConfigurationReader.SaveSetting("TimeStamps", containerId, timestamp);
            }
        }

        /// <summary>
        /// The sites that can be rendered
        /// </summary>
        public enum DestinationSite
        {
            TweetDeck,
            Twitter,
            Mobile,
            BrowserSupportTestSite
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the target site to render.
        /// specify TweetDeck, Twitter or Mobile.
        /// </summary>
        public static DestinationSite TargetSite
        {
            get
            {
                return _destinationSite;
            }
            set
            {
                _destinationSite = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the taskbar icon should flash when a tweet mentioning you arrives in Tweetdeck.
        /// </summary>
        public static bool FlashOnMention
        {
            get
            {
                return _flashOnMention;
            }
            set
            {
                _flashOnMention = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether we show the icon notification when a mention arrives
        /// </summary>
        public static bool NotifyOnMention
        {
            get
            {
                return _notifyOnMention;
            }
            set
            {
                _notifyOnMention = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether application notifications are only shown when it is not focussed
        /// </summary>
        public static bool NotifyWhenFocussed
        {
            get
            {
                return _notifyWhenFocussed;
            }
            set
            {
                _notifyWhenFocussed = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to apply the dark theme to the main window.
        /// </summary>
        public static bool EnableDarkTheme
        {
            get
            {
                return _enableDarkTheme;
            }
            set
            {
                _enableDarkTheme = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to start minimized to the tray.
        /// </summary>
        public static bool StartMinimized
        {
            get
            {
                return _startMinimized;
            }
            set
            {
                _startMinimized = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to start maximsed
        /// </summary>
        public static bool StartMaximized
        {
            get
            {
                return _startMaximized;
            }
            set
            {
                _startMaximized = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use the browser cache.
        /// </summary>
        public static bool EnableBrowserCache
        {
            get
            {
                return _enableBrowserCache;
            }
            set
            {
                _enableBrowserCache = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to close to the system tray instead exiting.
        /// </summary>
        public static bool EnableCloseToTray
        {
            get
            {
                return _enableCloseToTray;
            }
            set
            {
                _enableCloseToTray = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to auto size to the screen work area at startup.
        /// </summary>
        public static bool AutoSizeToContent
        {
            get
            {
                return _autosizeOnStartup;
            }
            set
            {
                _autosizeOnStartup = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to the app toolbar should auto hide.
        /// </summary>
        public static bool AutoHideToolbar
        {
            get
            {
                return _autohideToolbar;
            }
            set
            {
                _autohideToolbar = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to play sounds.
        /// </summary>
        public static bool EnableSounds
        {
            get
            {
                return _enableSounds;
            }
            set
            {
                _enableSounds = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether observer mode is enabled.
        /// </summary>
        public static bool EnableObserverMode
        {
            get
            {
                return _enableObserverMode;
            }
            set
            {
                _enableObserverMode = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of tweets to keep before highest id and dispose the rest.
        /// </summary>
        public static int AutoPurgeTweets
        {
            get
            {
                return _autoPurgeTweets;
            }
            set
            {
                _autoPurgeTweets = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to auto purge tweets on startup.
        /// </summary>
        public static bool AutoPurgeOnStartup
        {
            get
            {
                return _autoPurgeOnStartup;
            }
            set
            {
                _autoPurgeOnStartup = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether extended notifications are enabled.
        /// </summary>
        public static bool ExtendedNotifications
        {
            get
            {
                return _extendedNotifications;
            }
            set
            {
                _extendedNotifications = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Facebook support is enabled.
        /// </summary>
        public static bool EnableFacebook
        {
            get
            {
                return _enableFacebook;
            }
            set
            {
                _enableFacebook = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the browcser developer tools (inspector) is enabled.
        /// </summary>
        public static bool EnableDevTools
        {
            get
            {
                return _enableDevTools;
            }
            set
            {
                _enableDevTools = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the TweetDeck conversation button mouse click bug patch is enabled.
        /// </summary>
        public static bool EnableConversationButtonFix
        {
            get
            {
                return _enableConversationButtonFix;
            }
            set
            {
                _enableConversationButtonFix = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to removed the conversations index link in the toolbar.
        /// </summary>
        public static bool RemoveConversationLink
        {
            get
            {
                return _removeConversationLink;
            }
            set
            {
                _removeConversationLink = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to hide the conversation buttons in the toolbar.
        /// </summary>
        public static bool HideConversationButtons
        {
            get
            {
                return _hideConversationButtons;
            }
            set
            {
                _hideConversationButtons = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to insert any other hashtags in the conversation because TweetDeck strips them out.
        /// </summary>
        public static bool IncludeHashTagsInReplies
        {
            get
            {
                return _includeHashtagsInReplies;
            }
            set
            {
                _includeHashtagsInReplies = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether video support is enabled.
        /// </summary>
        public static bool EnableVideoSupport
        {
            get
            {
                return _enableVideoSupport;
            }
            set
            {
                _enableVideoSupport = value;
            }
        }

        /// <summary>
        /// Part of the video support, gets or sets a value indicating whether video URLs inside tweets are parsed in advance.
        /// </summary>
        public static bool PreParseVideoURLs
        {
            get
            {
                return _preParseVideoURLs;
            }
            set
            {
                _preParseVideoURLs = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show the 'do you really want to do this' messages.
        /// </summary>
        public static bool ShowMenuConfirmations
        {
            get
            {
                return _showMenuConfirmations;
            }
            set
            {
                _showMenuConfirmations = value;
            }
        }

        /// <summary>
        /// Gets or sets the last width value, persisted on startup, so we can override any future app dimensions
        /// </summary>
        public static int LastWidth
        {
            get
            {
                return _lastWidth;
            }
            set
            {
                _lastWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets the last height value, persisted on startup, so we can override any future app dimensions
        /// and put the app back to its last known size.
        /// </summary>
        public static int LastHeight
        {
            get
            {
                return _lastHeight;
            }
            set
            {
                _lastHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets where the top of the window should be
        /// </summary>
        public static int LastTop
        {
            get
            {
                return _lastTop;
            }
            set
            {
                _lastTop = value;
            }
        }

        /// <summary>
        /// Gets or sets where the left side of the window should be - can be a negative number to preserve multiple screens
        /// </summary>
        public static int LastLeft
        {
            get
            {
                return _lastLeft;
            }
            set
            {
                _lastLeft = value;
            }
        }

        #endregion

        /// <summary>
        /// Get the user's path name.
        /// Currently this is under C:\Users\(username)\Documents\TwitterInAnApp\
        /// </summary>
        /// <returns>A user's document folder path stringified</returns>
        public static string GetApplicationUserPath()
        {
            return string.Format(@"{0}\TwitterInAnApp\", System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));
        }

        /// <summary>
        /// Get the user's location for the browser cache
        /// </summary>
        /// <returns>A string representing the cache path</returns>
        public static string GetUserBrowserCachePath()
        {
            return string.Format(@"{0}\TwitterInAnApp\Cache\", System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));
        }

        /// <summary>
        /// Check if the media player is installed by looking in the windows registry
        /// </summary>
        /// <returns>True/false if the media player in installed</returns>
        public static bool IsMediaPlayerInstalled()
        {
            if (_installedMPVersion == null)
            {
                try
                {
                    var mpPlayerKeys = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\MediaPlayer\PlayerUpgrade", false);
                    if (mpPlayerKeys != null)
                    {
                        _installedMPVersion = (string)mpPlayerKeys.GetValue("PlayerVersion");
                        mpPlayerKeys.Close();
                    }
                    else
                    {   // empty string for required media player version
                        // indicates we dont want that check at all
                        _installedMPVersion = string.Empty;
                    }
                }
                catch (Exception)
                {
                    // couldnt access it, so dont require it.
                    _installedMPVersion = string.Empty;
                }
            }

            return !string.IsNullOrEmpty(_installedMPVersion);
        }

        /// <summary>
        /// Retrieves the app configuration, or creates it if there is none 
        /// or its in a previous incompatible format.
        /// </summary>
        public static void GetConfiguration()
        {
            ConfigurationReader.ConfigurationReader.Initialize("TwitterInAnApp"); // get the folder we're going to access configuration

            if (File.Exists(string.Format("{0}\\Settings.INI", string.Format(GetApplicationUserPath()))))
            {   // config exists

                int.TryParse(ConfigurationReader.ConfigurationReader.GetSetting("Mentions", "SettingsVersion", "-1"), out _settingsVersion);
                Enum.TryParse<DestinationSite>(ConfigurationReader.ConfigurationReader.GetSetting("Options", "TargetSite", "TweetDeck"), out _destinationSite);
                int.TryParse(ConfigurationReader.ConfigurationReader.GetSetting("Options", "AutoPurgeTweets", "50"), out _autoPurgeTweets);
                int.TryParse(ConfigurationReader.ConfigurationReader.GetSetting("Window", "LastWidth", "-1"), out _lastWidth);
                int.TryParse(ConfigurationReader.ConfigurationReader.GetSetting("Window", "LastHeight", "-1"), out _lastHeight);
                int.TryParse(ConfigurationReader.ConfigurationReader.GetSetting("Window", "LastLeft", "-1"), out _lastLeft);
                int.TryParse(ConfigurationReader.ConfigurationReader.GetSetting("Window", "LastTop", "-1"), out _lastTop);

                _enableDarkTheme = ConfigurationReader.ConfigurationReader.GetSetting("Options", "EnableDarkTheme", "false").ToLower() == "true";
                _enableBrowserCache = ConfigurationReader.ConfigurationReader.GetSetting("Options", "EnableBrowserCache", "true").ToLower() == "true";
                _enableCloseToTray = ConfigurationReader.ConfigurationReader.GetSetting("Options", "EnableCloseToTray", "true").ToLower() == "true";
                _flashOnMention = ConfigurationReader.ConfigurationReader.GetSetting("Options", "FlashOnMention", "true").ToLower() == "true";
                _notifyOnMention = ConfigurationReader.ConfigurationReader.GetSetting("Options", "NotifyOnMention", "true").ToLower() == "true";
                _notifyWhenFocussed = ConfigurationReader.ConfigurationReader.GetSetting("Options", "NotifyWhenFocussed", "false").ToLower() == "true";
                _startMinimized = ConfigurationReader.ConfigurationReader.GetSetting("Options", "StartMinimized", "false").ToLower() == "true";
                _startMaximized = ConfigurationReader.ConfigurationReader.GetSetting("Options", "StartMaximized", "false").ToLower() == "true";
                _autosizeOnStartup = ConfigurationReader.ConfigurationReader.GetSetting("Options", "AutoSizeOnStartup", "false").ToLower() == "true";
                _enableSounds = ConfigurationReader.ConfigurationReader.GetSetting("Options", "EnableSounds", "true").ToLower() == "true";
                _autohideToolbar = ConfigurationReader.ConfigurationReader.GetSetting("Options", "AutohideToolbar", "true").ToLower() == "true";
                _autoPurgeOnStartup = ConfigurationReader.ConfigurationReader.GetSetting("Options", "AutoPurgeOnStartup", "false").ToLower() == "true";
                _extendedNotifications = ConfigurationReader.ConfigurationReader.GetSetting("Options", "ExtendedNotifications", "false").ToLower() == "true";
                _enableFacebook = ConfigurationReader.ConfigurationReader.GetSetting("Options", "EnableFacebook", "false").ToLower() == "true";
                _enableDevTools = ConfigurationReader.ConfigurationReader.GetSetting("Options", "EnableDevTools", "false").ToLower() == "true";
                _includeHashtagsInReplies = ConfigurationReader.ConfigurationReader.GetSetting("Options", "IncludeHashTagsInReplies", "true").ToLower() == "true";
                _enableVideoSupport = ConfigurationReader.ConfigurationReader.GetSetting("Options", "EnableVideoSUpport", "true").ToLower() == "true";
                _preParseVideoURLs = ConfigurationReader.ConfigurationReader.GetSetting("Options", "PreParseVideoURLs", "false").ToLower() == "true";
                _showMenuConfirmations = ConfigurationReader.ConfigurationReader.GetSetting("Options", "ShowMenuConfirmations", "true").ToLower() == "true";

                _enableConversationButtonFix = ConfigurationReader.ConfigurationReader.GetSetting("TweetDeck", "EnableConversationButtonFix", "false").ToLower() == "true";
                _removeConversationLink = ConfigurationReader.ConfigurationReader.GetSetting("TweetDeck", "RemoveConversationLink", "false").ToLower() == "true";
                _hideConversationButtons = ConfigurationReader.ConfigurationReader.GetSetting("TweetDeck", "HideConversationButtons", "false").ToLower() == "true";

                // support for observer modes starts with version 1.
                if (_settingsVersion > 0)
                {
                    _enableObserverMode = ConfigurationReader.ConfigurationReader.GetSetting("Options", "EnableObserverMode", "false").ToLower() == "true";
                }
                else
                {
                    _enableObserverMode = false;
                }

                if (_settingsVersion == -1)
                {   // no version stored yet, so stamp version 1 and save
                    _settingsVersion = 1;
                    SaveConfiguration();
                }
            }
            else
            {   // config dosent exist
                _settingsVersion = 1;
                SaveConfiguration(); // new config with default options.
            }
        }

        /// <summary>
        /// Save the application and user configuration settings
        /// </summary>
        public static void SaveConfiguration()
        {
            ConfigurationReader.ConfigurationReader.SaveSetting("Options", "EnableDarkTheme", _enableDarkTheme.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("Options", "EnableBrowserCache", _enableBrowserCache.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("Options", "EnableCloseToTray", _enableCloseToTray.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("Options", "FlashOnMention", _flashOnMention.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("Options", "NotifyOnMention", _notifyOnMention.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("Options", "NotifyWhenFocussed", _notifyWhenFocussed.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("Options", "StartMinimized", _startMinimized.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("Options", "StartMaximized", _startMaximized.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("Options", "TargetSite", _destinationSite.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("Options", "AutoSizeOnStartup", _autosizeOnStartup.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("Options", "EnableSounds", _enableSounds.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("Options", "AutohideToolbar", _autohideToolbar.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("Options", "EnableObserverMode", _enableObserverMode.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("Mentions", "SettingsVersion", _settingsVersion.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("Options", "AutoPurgeTweets", _autoPurgeTweets.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("Options", "AutoPurgeOnStartup", _autoPurgeOnStartup.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("Options", "ExtendedNotifications", _extendedNotifications.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("Options", "EnableFacebook", _enableFacebook.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("Options", "EnableDevTools", _enableDevTools.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("Options", "IncludeHashTagsInReplies", _includeHashtagsInReplies.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("Options", "EnableVideoSUpport", _enableVideoSupport.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("Options", "PreParseVideoURLs", _preParseVideoURLs.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("Options", "ShowMenuConfirmations", _showMenuConfirmations.ToString());

            ConfigurationReader.ConfigurationReader.SaveSetting("TweetDeck", "EnableConversationButtonFix", _enableConversationButtonFix.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("TweetDeck", "RemoveConversationLink", _removeConversationLink.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("TweetDeck", "HideConversationButtons", _hideConversationButtons.ToString());

            ConfigurationReader.ConfigurationReader.SaveSetting("Window", "LastWidth", _lastWidth.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("Window", "LastHeight", _lastHeight.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("Window", "LastLeft", _lastLeft.ToString());
            ConfigurationReader.ConfigurationReader.SaveSetting("Window", "LastTop", _lastTop.ToString());
        }
    }
}
