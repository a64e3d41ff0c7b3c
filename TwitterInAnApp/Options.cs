/*
 * Shows the settings dialog: each time it is shown, every control is filled from the static
 * Configuration properties, and Save writes them all back, persists them with SaveConfiguration,
 * and hides the form with an OK result. Several CheckedChanged and SelectedIndexChanged handlers
 * keep dependent options consistent by toggling Enabled and clearing boxes that become
 * unavailable. Because setting Checked or SelectedIndex from code raises the same events when the
 * value changes, loading and the handlers themselves cascade through these rules.
 */
using System;
using System.Windows.Forms;

namespace TwitterInAnApp
{
    public partial class Options : Form
    {
        public Options()
        {
            InitializeComponent();
            // Loading happens on Shown rather than in the constructor, so a form that was hidden
            // by Save and shown again re-reads the current configuration.
            Shown += new EventHandler(Options_Shown);
            // Hooked after InitializeComponent, so the index -1 to n change made while loading
            // runs this handler and applies the destination rule to the loaded values.
            cboDestination.SelectedIndexChanged += new EventHandler(cboDestination_SelectedIndexChanged);
            lblVersion.Text = string.Format("v{0}", Utilities.BuildVersion());
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Escape closes without touching Configuration; returning true marks the key as
            // handled so it goes no further.
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        void cboDestination_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only index 0, the first combo item ("TweetDeck"), allows flash and notify; for the
            // other two destinations both are disabled.
            chkFlashWindowOnMention.Enabled = cboDestination.SelectedIndex == 0;
            chkNotifyOnMention.Enabled = cboDestination.SelectedIndex == 0;
            
            if (!chkFlashWindowOnMention.Enabled)
                chkFlashWindowOnMention.Checked = false;
            if (!chkNotifyOnMention.Enabled)
                chkNotifyOnMention.Checked = false;
        }

        void Options_Shown(object sender, EventArgs e)
        {
            chkEnableCache.Checked = Configuration.EnableBrowserCache;
            chkDarkTheme.Checked = Configuration.EnableDarkTheme;
            chkCloseToTray.Checked = Configuration.EnableCloseToTray;
            chkFlashWindowOnMention.Checked = Configuration.FlashOnMention;
            chkExtendedNotifications.Checked = Configuration.ExtendedNotifications;
            chkNotifyWhenFocussed.Checked = Configuration.NotifyWhenFocussed;
            chkNotifyOnMention.Checked = Configuration.NotifyOnMention;
            chkStartMinimized.Checked = Configuration.StartMinimized;
            // When this changes the index, the destination handler runs after the flash and notify
            // values above were loaded, so a non-TweetDeck target clears them again.
            cboDestination.SelectedIndex = (int)Configuration.TargetSite;
            chkAutoSizeOnStartup.Checked = Configuration.AutoSizeToContent;
            chkEnableSounds.Checked = Configuration.EnableSounds;
            chkAutoHideToolbar.Checked = Configuration.AutoHideToolbar;
            chkEnableObserverMode.Checked = Configuration.EnableObserverMode;
            chkStartMaximized.Checked = Configuration.StartMaximized;
            chkAutoPurgeOnStartup.Checked = Configuration.AutoPurgeOnStartup;
            // The designer caps the spinner at 200, and assigning a larger stored value throws
            // rather than clamping.
            numAutoPurge.Value = Configuration.AutoPurgeTweets;
            chkEnableDevTools.Checked = Configuration.EnableDevTools;
            chkEnableFacebook.Checked = Configuration.EnableFacebook;
            chkConversationButtonFix.Checked = Configuration.EnableConversationButtonFix;
            chkRemoveConversationLink.Checked = Configuration.RemoveConversationLink;
            chkHideConversationButtons.Checked = Configuration.HideConversationButtons;
            chkIncludeHashtagsInReply.Checked = Configuration.IncludeHashTagsInReplies;
            chkEnableVideo.Checked = Configuration.EnableVideoSupport;
            chkPreparseURLs.Checked = Configuration.PreParseVideoURLs;
            chkShowMenuConfirmations.Checked = Configuration.ShowMenuConfirmations;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            Configuration.EnableCloseToTray = chkCloseToTray.Checked;
            Configuration.EnableBrowserCache = chkEnableCache.Checked;
            Configuration.EnableDarkTheme = chkDarkTheme.Checked;
            Configuration.NotifyOnMention = chkNotifyOnMention.Checked;
            Configuration.FlashOnMention = chkFlashWindowOnMention.Checked;
            Configuration.StartMinimized = chkStartMinimized.Checked;
            Configuration.AutoSizeToContent = chkAutoSizeOnStartup.Checked;
            Configuration.EnableSounds = chkEnableSounds.Checked;
            Configuration.AutoHideToolbar = chkAutoHideToolbar.Checked;
            Configuration.EnableObserverMode = chkEnableObserverMode.Checked;
            Configuration.NotifyWhenFocussed = chkNotifyWhenFocussed.Checked;
            Configuration.StartMaximized = chkStartMaximized.Checked;
            Configuration.AutoPurgeTweets = (int)numAutoPurge.Value;
            Configuration.AutoPurgeOnStartup = chkAutoPurgeOnStartup.Checked;
            Configuration.ExtendedNotifications = chkExtendedNotifications.Checked; 
            Configuration.EnableDevTools = chkEnableDevTools.Checked;
            Configuration.EnableFacebook = chkEnableFacebook.Checked;
            Configuration.EnableConversationButtonFix = chkConversationButtonFix.Checked;
            Configuration.RemoveConversationLink = chkRemoveConversationLink.Checked;
            Configuration.HideConversationButtons = chkHideConversationButtons.Checked;
            Configuration.IncludeHashTagsInReplies = chkIncludeHashtagsInReply.Checked;
            Configuration.EnableVideoSupport = chkEnableVideo.Checked;
            Configuration.PreParseVideoURLs = chkPreparseURLs.Checked;
            Configuration.ShowMenuConfirmations = chkShowMenuConfirmations.Checked;
            
            // The cast assumes the combo item order matches the DestinationSite enum values, since
            // the index is stored directly, and Options_Shown casts it back the same way.
            Configuration.TargetSite = (Configuration.DestinationSite)cboDestination.SelectedIndex;

            Configuration.SaveConfiguration();

            // Callers can tell Save from Escape by the OK result, and hiding rather than closing
            // lets the same instance be shown again.
            this.DialogResult = DialogResult.OK;
            this.Hide();
        }

        private void chkNotifyOnMention_CheckedChanged(object sender, EventArgs e)
        {
            // Both sub-options only make sense while notifications are on, so they follow this box
            // and are cleared when it is turned off.
            chkNotifyWhenFocussed.Enabled = chkNotifyOnMention.Checked;
            chkExtendedNotifications.Enabled = chkNotifyOnMention.Checked;

            if (!chkNotifyOnMention.Checked)
            {
                chkNotifyWhenFocussed.Checked=false;
                chkExtendedNotifications.Checked=false;
            }
        }

        /// <summary>
        /// Observer Mode forces Start Maximized and excludes Start Minimized and Auto-size, while
        /// Minimized and Maximized exclude each other. Enabled states are computed first, then
        /// Checked values are corrected; each correction raises a CheckedChanged that re-enters
        /// this method and recomputes them. Example: ticking Observer with neither start box set
        /// disables both start boxes and Auto-size, then checks Maximized, which re-enters and
        /// clears Auto-size.
        /// </summary>
        void CheckMinimizedMaximizeState()
        {
            chkStartMaximized.Enabled = !chkEnableObserverMode.Checked && !chkStartMinimized.Checked;
            chkStartMinimized.Enabled = !chkEnableObserverMode.Checked && !chkStartMaximized.Checked;
            // Observer Mode is locked while Start Minimized is ticked, so the two cannot be set
            // together from the UI.
            chkEnableObserverMode.Enabled = !chkStartMinimized.Checked;
            chkAutoSizeOnStartup.Enabled = !chkEnableObserverMode.Checked && !chkStartMaximized.Checked;

            if (chkEnableObserverMode.Checked)
            {
                chkStartMinimized.Checked = false;
                chkStartMaximized.Checked = true;
                chkAutoSizeOnStartup.Checked = false;
            }

            if (chkStartMinimized.Checked)
            {
                chkStartMaximized.Checked = false;
                chkEnableObserverMode.Checked = false;
            }

            if (chkStartMaximized.Checked)
            {
                chkStartMinimized.Checked = false;
                chkAutoSizeOnStartup.Checked = false;
            }
        }
        private void chkStartMinimized_CheckedChanged(object sender, EventArgs e)
        {
            CheckMinimizedMaximizeState();
        }

        private void chkStartMaximized_CheckedChanged(object sender, EventArgs e)
        {
            CheckMinimizedMaximizeState();
        }

        private void chkEnableObserverMode_CheckedChanged(object sender, EventArgs e)
        {
            CheckMinimizedMaximizeState();
        }

        private void chkEnableVideo_CheckedChanged(object sender, EventArgs e)
        {
            // Pre-parsing is tied to video support; turning video off disables it and clears it so
            // it is saved as false.
            chkPreparseURLs.Enabled = chkEnableVideo.Checked;

            if (!chkPreparseURLs.Enabled)
                chkPreparseURLs.Checked = false;
        }
    }
}
