/*
 * Drives the Options dialog through its private controls, reached by reflection, and checks both
 * the rules that tie the boxes together and what saving writes. Each test first resets the
 * settings folder through TestHost, so every dialog opens from defaults or from values the test
 * sets before building it.
 */
using System.Windows.Forms;
using TwitterInAnApp;
using Xunit;
using Reader = ConfigurationReader.ConfigurationReader;

public class OptionsTests
{
    private static CheckBox Box(Options options, string name)
    {
        return (CheckBox)TestHost.GetField(options, name);
    }

    [Fact]
    public void ObserverModeAndTheStartStatesFollowTheirRules()
    {
        TestHost.ResetSettings();
        using (var options = new Options())
        {
            CheckBox minimized = Box(options, "chkStartMinimized"), maximized = Box(options, "chkStartMaximized"), observer = Box(options, "chkEnableObserverMode");

            // Checking minimized after maximized is expected to clear maximized and to disable
            // both maximized and observer mode.
            maximized.Checked = true;
            minimized.Checked = true;
            Assert.False(maximized.Checked);
            Assert.False(maximized.Enabled);
            Assert.False(observer.Enabled);

            // With minimized cleared, turning observer mode on is expected to force maximized on
            // and to lock minimized off.
            minimized.Checked = false;
            observer.Checked = true;
            Assert.True(maximized.Checked);
            Assert.False(minimized.Checked);
            Assert.False(minimized.Enabled);
        }
    }

    [Fact]
    public void TheDestinationNotifyAndVideoBoxesClearTheBoxesThatDependOnThem()
    {
        TestHost.ResetSettings();
        using (var options = new Options())
        {
            // Every box starts checked, so each later step can show a dependent box being cleared.
            foreach (string name in new[] { "chkNotifyOnMention", "chkFlashWindowOnMention", "chkExtendedNotifications", "chkNotifyWhenFocussed", "chkEnableVideo", "chkPreparseURLs" })
            {
                Box(options, name).Checked = true;
            }

            Box(options, "chkNotifyOnMention").Checked = false;
            Assert.False(Box(options, "chkExtendedNotifications").Checked);
            Assert.False(Box(options, "chkNotifyWhenFocussed").Checked);

            Box(options, "chkNotifyOnMention").Checked = true;
            ((ComboBox)TestHost.GetField(options, "cboDestination")).SelectedIndex = 1;
            // Destination index 1 is expected to clear the mention notification and to disable the
            // flash-on-mention box.
            Assert.False(Box(options, "chkNotifyOnMention").Checked);
            Assert.False(Box(options, "chkFlashWindowOnMention").Enabled);

            Box(options, "chkEnableVideo").Checked = false;
            Assert.False(Box(options, "chkPreparseURLs").Checked);
        }
    }

    [Fact]
    public void SaveWritesTheBoxesIntoTheConfigurationAndTheIni()
    {
        TestHost.ResetSettings();
        // Both are set false before the dialog is built, so the boxes load unchecked and only the
        // save can make these values true.
        Configuration.EnableDarkTheme = false;
        Configuration.HideConversationButtons = false;
        using (var options = new Options())
        {
            ((ComboBox)TestHost.GetField(options, "cboDestination")).SelectedIndex = 0;
            Box(options, "chkDarkTheme").Checked = true;
            Box(options, "chkHideConversationButtons").Checked = true;
            ((NumericUpDown)TestHost.GetField(options, "numAutoPurge")).Value = 20;

            // Runs the private save handler directly with a null sender and null arguments,
            // without showing the dialog.
            typeof(Options).GetMethod("btnSave_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(options, new object[] { null, null });

            Assert.Equal(DialogResult.OK, options.DialogResult);
        }

        Assert.True(Configuration.EnableDarkTheme);
        Assert.Equal(20, Configuration.AutoPurgeTweets);
        // Dark theme and the purge count land in the Options section, while the
        // conversation-button flag goes to TweetDeck; values are stored as their string forms.
        Assert.Equal("True", Reader.GetSetting("Options", "EnableDarkTheme"));
        Assert.Equal("True", Reader.GetSetting("TweetDeck", "HideConversationButtons"));
        Assert.Equal("20", Reader.GetSetting("Options", "AutoPurgeTweets"));
    }
}
