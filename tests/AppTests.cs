/*
 * Runs the main window end to end against a LocalServer, whose origin the stub browsers get
 * through the CEFSHARP_STUB_ORIGIN variable; pages are set under a path naming the site, such as
 * /tweetdeck.twitter.com/. Each test writes the settings INI through TestHost, starts the form
 * with Start, and reaches private fields and handlers by reflection through TestHost.GetField and
 * TestHost.Invoke. It polls with TestHost.WaitFor and ends with Stop, which halts the heartbeat
 * timer before closing. TestHost.CaptureScripts collects the scripts the app runs in its pages so
 * their text can be checked. What the app saved is read back from disk through
 * ConfigurationReader.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using TwitterInAnApp;
using Xunit;
using HiddenBrowser = CefSharp.OffScreen.ChromiumWebBrowser;
using MainForm = TwitterInAnApp.TwitterInAnApp;
using Reader = ConfigurationReader.ConfigurationReader;

public class AppTests
{
    private const string Timeline = "<html><head><link rel='stylesheet' href='https://ton.twimg.com/deck.css'></head><body>" +
        "<section class='js-column column-type-interactions' data-column='c1'><h1><span class='column-head-title'>Notifications</span>" +
        "<span class='attribution'>@me</span></h1>{0}</section>" +
        "<section class='js-column' data-column='c2'><h1 class='column-title'>Home</h1>" +
        "<article data-key='k3'></article><article data-key='k2'></article><article data-key='k1'></article></section></body></html>";

    private static string Article(string key)
    {
        // Article("mention_2") gives an article with data-key mention_2 and the text "text of
        // mention_2", which the extended alert test later looks for.
        return string.Format("<article data-key='{0}'><p>text of {0}</p></article>", key);
    }

    /// <summary>
    /// Starts the main window over the given server, with the settings the INI text gives.
    /// </summary>
    private static MainForm Start(LocalServer server, string iniText = "[Options]\r\nEnableCloseToTray=False\r\n")
    {
        // A null iniText leaves the settings file alone, so a test can start again with what the
        // previous run saved. The default text turns close-to-tray off; with it on, closing only
        // hides the window, as the options test shows.
        if (iniText != null)
        {
            TestHost.ResetSettings(iniText);
        }
        Environment.SetEnvironmentVariable("CEFSHARP_STUB_ORIGIN", server.Origin);
        var form = new MainForm();
        form.Show();
        return form;
    }

    /// <summary>
    /// Closes the window and stops its 5 s heartbeat, which would go on in this process after it.
    /// </summary>
    private static void Stop(MainForm form)
    {
        // The heartbeat is stopped before CloseApp, and the origin variable is cleared last so
        // browsers made after this test are not sent to a server that is about to be disposed.
        StopHeartbeat(form);
        TestHost.Invoke(form, "CloseApp");
        form.Dispose();
        Environment.SetEnvironmentVariable("CEFSHARP_STUB_ORIGIN", null);
    }

    /// <summary>
    /// _UIHandlingTimer is a private WinForms timer read by reflection; it is also stopped on its
    /// own where the form exits through its tray menu instead of Stop.
    /// </summary>
    private static void StopHeartbeat(MainForm form)
    {
        ((Timer)TestHost.GetField(form, "_UIHandlingTimer")).Stop();
    }

    /// <summary>
    /// Gives empty while the browser is loading, so a WaitFor on Contains stays false until a load
    /// has ended instead of reading a page mid-load.
    /// </summary>
    private static string Source(ChromiumWebBrowser browser)
    {
        return browser.IsLoading ? string.Empty : browser.GetMainFrame().GetSourceAsync().Result;
    }

    /// <summary>
    /// Starts once with no saved settings and all start options off, then again from what the first
    /// run saved.
    /// </summary>
    [Fact]
    public void TheFirstStartLoadsTheTargetPageWritesTheSettingsAndTheNextRestoresThePlace()
    {
        TestHost.ResetSettings();
        Configuration.EnableObserverMode = Configuration.StartMinimized = Configuration.StartMaximized = Configuration.AutoSizeToContent = false;
        Configuration.EnableCloseToTray = Configuration.EnableFacebook = false;
        Configuration.TargetSite = Configuration.DestinationSite.TweetDeck;
        string oldVersionFolder = Path.Combine(TestHost.Home, "Downloads", "twitterinanapp_" + Utilities.BuildVersion().Replace(".", "_"));
        Directory.CreateDirectory(oldVersionFolder);

        using (var server = new LocalServer())
        {
            server.Set("/tweetdeck.twitter.com/", "<html><body><p>home timeline</p></body></html>");
            var form = Start(server, null);
            var browser = (ChromiumWebBrowser)TestHost.GetField(form, "_twitterBrowser");

            Assert.True(TestHost.WaitFor(() => Source(browser).Contains("home timeline")));
            // The address has no trailing slash, though the server path for the page has one.
            Assert.Equal("https://tweetdeck.twitter.com", browser.Address);
            Assert.True(File.Exists(TestHost.SettingsFile));
            Assert.True(TestHost.WaitFor(() => !Directory.Exists(oldVersionFolder)));

            // Stop saves the place: LastWidth is expected as "900", and the second start must put
            // the window back at (30, 40) with width 900.
            form.Location = new Point(30, 40);
            form.Width = 900;
            Stop(form);
            Assert.Equal("900", Reader.GetSetting("Window", "LastWidth"));

            form = Start(server, null);
            Assert.Equal(new Point(30, 40), form.Location);
            Assert.Equal(900, form.Width);
            Stop(form);
        }
    }

    /// <summary>
    /// The value is flipped in memory after saving, so only a read from the file can make it true
    /// again.
    /// </summary>
    [Fact]
    public void SettingsSavedByConfigurationAreReadBackOnTheNextStart()
    {
        TestHost.ResetSettings();
        Configuration.EnableDarkTheme = false;
        Configuration.GetConfiguration();

        Configuration.EnableDarkTheme = true;
        Configuration.SaveConfiguration();
        Configuration.EnableDarkTheme = false;
        Configuration.GetConfiguration();

        Assert.True(Configuration.EnableDarkTheme);
    }

    [Fact]
    public void TheLoadedPageGetsItsScriptsAndCssHacks()
    {
        using (var server = new LocalServer())
        {
            server.Set("/tweetdeck.twitter.com/", string.Format(Timeline, Article("mention_1")));
            MainForm form = null;

            var scripts = TestHost.CaptureScripts(() =>
            {
                // HideConversationButtons=True is the option that should make the injected style
                // hide .js-show-detail.
                form = Start(server, "[Options]\r\nEnableCloseToTray=False\r\n[TweetDeck]\r\nHideConversationButtons=True\r\n");
                var browser = (ChromiumWebBrowser)TestHost.GetField(form, "_twitterBrowser");
                TestHost.WaitFor(() => Source(browser).Length > 0);
                // Runs UI work still queued after the first load, so the scripts it sends are
                // captured before the capture ends.
                Application.DoEvents();
            });
            Stop(form);

            // Each check matches one injected script by a distinctive piece of its text.
            Assert.Contains(scripts, script => script.Contains("return contentWidth + 24;"));
            Assert.Contains(scripts, script => script.Contains("twitterInAnAppMouseTracker"));
            Assert.Contains(scripts, script => script.Contains("twitterInAnAppInjection_DOMListener"));
            Assert.Contains(scripts, script => script.Contains("<style name=\"twitterInAnAppInjection_CSSHacks\">.js-show-detail { display: none !important; }"));
            Assert.Contains(scripts, script => script.Contains("audio/mp3"));
        }
    }

    /// <summary>
    /// Runs ApplyCSS and ClearCSS on a windowless browser, with no main window.
    /// </summary>
    [Fact]
    public void CssHacksHoldTheRulesOfTheOptionsThatAreOnAndClearRemovesThem()
    {
        TestHost.ResetSettings();
        // The last argument makes the stub create the browser and load about:blank on a worker
        // thread shortly after construction, hence the wait.
        var browser = new HiddenBrowser("about:blank", null, null, true);
        Assert.True(TestHost.WaitFor(() => browser.IsBrowserInitialized && !browser.IsLoading));

        Configuration.HideConversationButtons = false;
        Configuration.EnableConversationButtonFix = true;
        // With the fix on and hiding off, exactly one script is run, and it carries only the
        // pointer-events rule.
        var applied = TestHost.CaptureScripts(() => TwitterCSSHacks.ApplyCSS(browser));
        Assert.Contains(".js-show-detail * { pointer-events: none; }", Assert.Single(applied));
        Assert.DoesNotContain("display: none", applied[0]);

        Configuration.EnableConversationButtonFix = false;
        // With both options off, ApplyCSS runs no script at all.
        Assert.Empty(TestHost.CaptureScripts(() => TwitterCSSHacks.ApplyCSS(browser)));

        var cleared = TestHost.CaptureScripts(() => TwitterCSSHacks.ClearCSS(browser));
        // ClearCSS removes the style element by the same name ApplyCSS gives it.
        Assert.Contains("find('[name=\"twitterInAnAppInjection_CSSHacks\"]').remove()", Assert.Single(cleared));
    }

    /// <summary>
    /// Reads the private alert form's labels on each call, so polling with it sees every update.
    /// </summary>
    private static string[] AlertLabels(MainForm form)
    {
        var alert = (Form)TestHost.GetField(form, "_alertWindow");
        return Forms.GetControlsRecursive(alert, true, typeof(Label)).Select(label => label.Text.Trim()).ToArray();
    }

    [Fact]
    public void NewActivityOnBothPagesNotifiesAndThePageIsPurgedAndTestedOnDemand()
    {
        using (var server = new LocalServer())
        {
            // Facebook stories carry their key in data-dedupekey; the tests expect the newest one
            // saved under TimeStamps/Facebook.
            string stream = "<div class='storystream'>{0}</div>", story = "<article data-store='1' data-dedupekey='{0}'><p>story {0}</p></article>";
            server.Set("/tweetdeck.twitter.com/", string.Format(Timeline, Article("mention_1")));
            server.Set("/m.facebook.com/", string.Format(stream, string.Format(story, "k1")));
            MainForm form = null;
            NotifyIcon tray = null;

            var scripts = TestHost.CaptureScripts(() =>
            {
                form = Start(server, "[Options]\r\nEnableCloseToTray=False\r\nEnableFacebook=True\r\nAutoPurgeOnStartup=True\r\nAutoPurgeTweets=1\r\nNotifyWhenFocussed=True\r\n");
                tray = (NotifyIcon)TestHost.GetField(form, "notifyIcon1");
                // The private sound path is set by reflection before InitializePlayer runs, so the
                // player is set up with it.
                typeof(MainForm).GetField("_defaultNotificationSound", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(form, "notify.mp3");
                TestHost.Invoke(form, "InitializePlayer");

                // The first keys seen on each page, mention_1 and k1, must be stored before the
                // pages change; this wait allows 16000 ms.
                Assert.True(TestHost.WaitFor(() => Reader.GetSetting("TimeStamps", "Notifications_@me") == "mention_1" && Reader.GetSetting("TimeStamps", "Facebook") == "k1", 16000));
                // New items are put first, as each column lists newest first, so mention_2 and k2
                // count as new activity.
                server.Set("/tweetdeck.twitter.com/", string.Format(Timeline, Article("mention_2") + Article("mention_1")));
                server.Set("/m.facebook.com/", string.Format(stream, string.Format(story, "k2") + string.Format(story, "k1")));
                ((ChromiumWebBrowser)TestHost.GetField(form, "_twitterBrowser")).Reload();

                // Only the Twitter browser is reloaded here; the Facebook count is still awaited,
                // within 12000 ms.
                Assert.True(TestHost.WaitFor(() => AlertLabels(form).Contains("1 mention"), 12000));
                Assert.Equal("Twitter In An App - New activity", tray.Text);
                Assert.True(TestHost.WaitFor(() => AlertLabels(form).Contains("1 facebook notification"), 12000));
            });

            Assert.Equal("Auto-purge is: ON", ((ToolStripButton)TestHost.GetField(form, "btnAutoPurge")).Text);
            // With AutoPurgeTweets=1 and Home holding k3, k2, k1, the newest (k3) is kept and the
            // other two are purged, listed as ['k1', 'k2'].
            Assert.Contains(scripts, script => script.Contains("$.each(['k1', 'k2'], function()"));

            // The handler is called by reflection with null sender and arguments; the extended
            // alert must then show both mentions.
            TestHost.Invoke(form, "btnTestNotification_Click", null, null);
            var extendedAlert = (ExtendedAlert)TestHost.GetField(form, "_extendedAlertWindow");
            var alertBrowser = Forms.GetControlsRecursive(extendedAlert, true, typeof(ChromiumWebBrowser)).Cast<ChromiumWebBrowser>().Single();
            Assert.True(TestHost.WaitFor(() => Source(alertBrowser).Contains("text of mention_2") && Source(alertBrowser).Contains("text of mention_1")));
            Assert.True(extendedAlert.Visible);
            Stop(form);
        }
    }

    /// <summary>
    /// Checks that the purge script is still sent when a new mention leaves a flash pending.
    /// </summary>
    [Fact]
    public void APendingFlashDoesNotStopTheAutoPurge()
    {
        using (var server = new LocalServer())
        {
            string twoOlderPlainTweets = "<article data-key='k3'></article><article data-key='k2'></article>";
            // The replace drops k3 and k2 from the first page, so Home holds only k1 and one kept
            // tweet leaves nothing to purge on the first load.
            server.Set("/tweetdeck.twitter.com/", string.Format(Timeline.Replace(twoOlderPlainTweets, ""), Article("mention_1")));
            var form = Start(server, "[Options]\r\nEnableCloseToTray=False\r\nFlashOnMention=True\r\nAutoPurgeOnStartup=True\r\nAutoPurgeTweets=1\r\n");
            Assert.True(TestHost.WaitFor(() => Reader.GetSetting("TimeStamps", "Notifications_@me") == "mention_1", 8000));
            // The window is hidden before the second load; the capture ends once _doFlash turns
            // true, and by then the purge script must have been captured.
            form.Hide();

            var scripts = TestHost.CaptureScripts(() =>
            {
                server.Set("/tweetdeck.twitter.com/", string.Format(Timeline, Article("mention_2") + Article("mention_1")));
                ((ChromiumWebBrowser)TestHost.GetField(form, "_twitterBrowser")).Reload();
                // The full template comes back on the second load, so Home again holds k3, k2, k1
                // and the purge of ['k1', 'k2'] is expected.
                Assert.True(TestHost.WaitFor(() => (bool)TestHost.GetField(form, "_doFlash"), 12000));
            });
            Stop(form);

            Assert.Contains(scripts, script => script.Contains("$.each(['k1', 'k2'], function()"));
        }
    }

    [Fact]
    public void OptionsSavedFromTheToolbarAreAppliedAndTheTrayMenuShowsAndExits()
    {
        using (var server = new LocalServer())
        {
            server.Set("/tweetdeck.twitter.com/", "<html><body>deck</body></html>");
            var form = Start(server);
            // The timer is started before btnOptions_Click, so its tick is expected to run during
            // that call: it ticks three boxes on the options window and saves. The asserts after
            // the call read the applied state.
            var saver = new Timer { Interval = 300 };
            saver.Tick += (sender, e) =>
            {
                saver.Stop();
                var options = (Options)TestHost.GetField(form, "_optionsWindow");
                foreach (string box in new[] { "chkDarkTheme", "chkCloseToTray", "chkEnableObserverMode" })
                {
                    ((CheckBox)TestHost.GetField(options, box)).Checked = true;
                }
                TestHost.Invoke(options, "btnSave_Click", null, null);
            };
            saver.Start();

            TestHost.Invoke(form, "btnOptions_Click", null, null);

            Assert.Equal("Close to tray", ((ToolStripButton)TestHost.GetField(form, "btnClose")).Text);
            Assert.Equal("ToolstripRenderer", ((ToolStrip)TestHost.GetField(form, "toolStrip1")).Renderer.GetType().Name);
            // With the dark theme on, the form's back colour is expected to be #303236, compared
            // as ARGB.
            Assert.Equal(ColorTranslator.FromHtml("#303236").ToArgb(), form.BackColor.ToArgb());
            Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
            Assert.Equal("True", Reader.GetSetting("Options", "EnableObserverMode"));

            // Close-to-tray was just turned on, so Close only hides the form and leaves it
            // undisposed.
            form.Close();
            Assert.False(form.Visible);
            Assert.False(form.IsDisposed);
            ((ToolStripMenuItem)TestHost.GetField(form, "mnuShow")).PerformClick();
            Assert.True(form.Visible);
            // The exit below does not go through Stop, so the heartbeat and the origin variable
            // are handled here by hand.
            StopHeartbeat(form);
            ((ToolStripMenuItem)TestHost.GetField(form, "mnuExit")).PerformClick();
            // The exit is awaited with WaitFor, since the form need not be disposed by the time
            // PerformClick returns.
            Assert.True(TestHost.WaitFor(() => form.IsDisposed));
            Environment.SetEnvironmentVariable("CEFSHARP_STUB_ORIGIN", null);
        }
    }

    [Fact]
    public void TheAboutBoxShowsTheVersionAndOpensAgainAfterClosing()
    {
        using (var server = new LocalServer())
        {
            var form = Start(server);
            // The about form is one instance the main form holds. The same object must show again
            // after Close, so closing it must not dispose it.
            var about = (About)TestHost.GetField(form, "_aboutForm");

            TestHost.Invoke(form, "btnAbout_Click", null, null);
            Assert.True(about.Visible);
            Assert.Contains(Forms.GetControlsRecursive(about, true, typeof(Label)), label => label.Text == "Version " + Utilities.BuildVersion());

            about.Close();
            Assert.False(about.Visible);
            TestHost.Invoke(form, "btnAbout_Click", null, null);
            Assert.True(about.Visible);
            Stop(form);
        }
    }

    [Fact]
    public void TheVersionCheckFindsOnlyANewerVersion()
    {
        string file = Path.Combine(TestHost.Home, "version.txt");
        // The check address is a file URI, so no server is needed; the file holds the version on
        // its first line and the download link on its second.
        TestHost.ResetSettings("[AppSettings]\r\nVersionCheckUrl=" + new Uri(file).AbsoluteUri + "\r\n");

        File.WriteAllText(file, "99.1.0.0\r\nhttps://example.org/twitterinanapp_99_1_0_0.zip\r\n");
        var state = VersionChecker.CheckVersion();
        Assert.True(state.IsNewVersion);
        Assert.Equal("99.1.0.0", state.Version);
        Assert.Equal("https://example.org/twitterinanapp_99_1_0_0.zip", state.Url);

        File.WriteAllText(file, Utilities.BuildVersion() + "\r\nhttps://example.org/same.zip\r\n");
        // The running build's own version must not count as new.
        Assert.False(VersionChecker.CheckVersion().IsNewVersion);

        TestHost.ResetSettings();
        // Reset settings give no check address, and the check must then report no new version.
        Assert.False(VersionChecker.CheckVersion().IsNewVersion);
    }

    [Fact]
    public void TheNewVersionLinkDownloadsTheZipAndExtractsIt()
    {
        using (var server = new LocalServer())
        using (var zip = new MemoryStream())
        {
            // IsStreamOwner is false so disposing the writer leaves the memory stream open for
            // ToArray.
            using (var writer = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(zip) { IsStreamOwner = false })
            {
                byte[] text = System.Text.Encoding.UTF8.GetBytes("new version");
                // One entry sits in a subfolder, and the extraction must keep the docs/ path.
                foreach (string entry in new[] { "docs/notes.txt", "readme.txt" })
                {
                    writer.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry(entry));
                    writer.Write(text, 0, text.Length);
                }
            }
            server.Set("/releases/twitterinanapp_99_0_0_0.zip", zip.ToArray());
            server.Set("/version.txt", "99.0.0.0\r\n" + server.Origin + "/releases/twitterinanapp_99_0_0_0.zip");
            string extracted = Path.Combine(TestHost.Home, "Downloads", "twitterinanapp_99_0_0_0", "readme.txt");
            Directory.CreateDirectory(Path.Combine(TestHost.Home, "Downloads"));

            var form = Start(server, "[Options]\r\nEnableCloseToTray=False\r\n[AppSettings]\r\nVersionCheckUrl=" + server.Origin + "/version.txt\r\n");
            var link = (ToolStripLabel)TestHost.GetField(form, "lblNewVersion");
            // The version check runs on start; its result shows on the link as "v" plus the
            // version.
            Assert.True(TestHost.WaitFor(() => link.Text == "New version available: v99.0.0.0"));

            TestHost.Invoke(form, "btnVersionCheck_Click", null, null);

            Assert.True(TestHost.WaitFor(() => File.Exists(extracted)));
            Assert.Equal("new version", File.ReadAllText(extracted));
            Assert.Equal("new version", File.ReadAllText(Path.Combine(Path.GetDirectoryName(extracted), "docs", "notes.txt")));
            Stop(form);
        }
    }
}
