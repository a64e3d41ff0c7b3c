namespace TwitterInAnApp
{
    partial class Options
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Options));
            this.chkEnableCache = new System.Windows.Forms.CheckBox();
            this.lblRestartRequired = new System.Windows.Forms.Label();
            this.chkDarkTheme = new System.Windows.Forms.CheckBox();
            this.chkCloseToTray = new System.Windows.Forms.CheckBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.chkFlashWindowOnMention = new System.Windows.Forms.CheckBox();
            this.chkNotifyOnMention = new System.Windows.Forms.CheckBox();
            this.chkStartMinimized = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cboDestination = new System.Windows.Forms.ComboBox();
            this.chkAutoSizeOnStartup = new System.Windows.Forms.CheckBox();
            this.chkEnableSounds = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.chkAutoHideToolbar = new System.Windows.Forms.CheckBox();
            this.chkEnableObserverMode = new System.Windows.Forms.CheckBox();
            this.chkNotifyWhenFocussed = new System.Windows.Forms.CheckBox();
            this.chkStartMaximized = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.chkAutoPurgeOnStartup = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.numAutoPurge = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.chkExtendedNotifications = new System.Windows.Forms.CheckBox();
            this.chkEnableDevTools = new System.Windows.Forms.CheckBox();
            this.chkEnableFacebook = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.chkConversationButtonFix = new System.Windows.Forms.CheckBox();
            this.chkRemoveConversationLink = new System.Windows.Forms.CheckBox();
            this.chkHideConversationButtons = new System.Windows.Forms.CheckBox();
            this.chkIncludeHashtagsInReply = new System.Windows.Forms.CheckBox();
            this.chkEnableVideo = new System.Windows.Forms.CheckBox();
            this.chkPreparseURLs = new System.Windows.Forms.CheckBox();
            this.lblVersion = new System.Windows.Forms.Label();
            this.chkShowMenuConfirmations = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.numAutoPurge)).BeginInit();
            this.SuspendLayout();
            // 
            // chkEnableCache
            // 
            this.chkEnableCache.AutoSize = true;
            this.chkEnableCache.Location = new System.Drawing.Point(17, 101);
            this.chkEnableCache.Name = "chkEnableCache";
            this.chkEnableCache.Size = new System.Drawing.Size(297, 17);
            this.chkEnableCache.TabIndex = 0;
            this.chkEnableCache.Text = "Enable Browser Cache (Remember Me Login) *";
            this.chkEnableCache.UseVisualStyleBackColor = true;
            // 
            // lblRestartRequired
            // 
            this.lblRestartRequired.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblRestartRequired.Font = new System.Drawing.Font("Verdana", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRestartRequired.Location = new System.Drawing.Point(204, 388);
            this.lblRestartRequired.Name = "lblRestartRequired";
            this.lblRestartRequired.Size = new System.Drawing.Size(224, 13);
            this.lblRestartRequired.TabIndex = 1;
            this.lblRestartRequired.Text = "* Restart Required for option to take effect";
            // 
            // chkDarkTheme
            // 
            this.chkDarkTheme.AutoSize = true;
            this.chkDarkTheme.Location = new System.Drawing.Point(17, 122);
            this.chkDarkTheme.Name = "chkDarkTheme";
            this.chkDarkTheme.Size = new System.Drawing.Size(139, 17);
            this.chkDarkTheme.TabIndex = 2;
            this.chkDarkTheme.Text = "Enable Dark Theme";
            this.chkDarkTheme.UseVisualStyleBackColor = true;
            // 
            // chkCloseToTray
            // 
            this.chkCloseToTray.AutoSize = true;
            this.chkCloseToTray.Location = new System.Drawing.Point(17, 145);
            this.chkCloseToTray.Name = "chkCloseToTray";
            this.chkCloseToTray.Size = new System.Drawing.Size(104, 17);
            this.chkCloseToTray.TabIndex = 3;
            this.chkCloseToTray.Text = "Close To Tray";
            this.chkCloseToTray.UseVisualStyleBackColor = true;
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.Location = new System.Drawing.Point(512, 388);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(89, 27);
            this.btnSave.TabIndex = 4;
            this.btnSave.Text = "&Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // chkFlashWindowOnMention
            // 
            this.chkFlashWindowOnMention.AutoSize = true;
            this.chkFlashWindowOnMention.Location = new System.Drawing.Point(17, 231);
            this.chkFlashWindowOnMention.Name = "chkFlashWindowOnMention";
            this.chkFlashWindowOnMention.Size = new System.Drawing.Size(149, 17);
            this.chkFlashWindowOnMention.TabIndex = 5;
            this.chkFlashWindowOnMention.Text = "Flash On New Activity";
            this.chkFlashWindowOnMention.UseVisualStyleBackColor = true;
            // 
            // chkNotifyOnMention
            // 
            this.chkNotifyOnMention.AutoSize = true;
            this.chkNotifyOnMention.Location = new System.Drawing.Point(17, 210);
            this.chkNotifyOnMention.Name = "chkNotifyOnMention";
            this.chkNotifyOnMention.Size = new System.Drawing.Size(153, 17);
            this.chkNotifyOnMention.TabIndex = 6;
            this.chkNotifyOnMention.Text = "Notify On New Activity";
            this.chkNotifyOnMention.UseVisualStyleBackColor = true;
            this.chkNotifyOnMention.CheckedChanged += new System.EventHandler(this.chkNotifyOnMention_CheckedChanged);
            // 
            // chkStartMinimized
            // 
            this.chkStartMinimized.AutoSize = true;
            this.chkStartMinimized.Location = new System.Drawing.Point(397, 38);
            this.chkStartMinimized.Name = "chkStartMinimized";
            this.chkStartMinimized.Size = new System.Drawing.Size(114, 17);
            this.chkStartMinimized.TabIndex = 7;
            this.chkStartMinimized.Text = "Start Minimized";
            this.chkStartMinimized.UseVisualStyleBackColor = true;
            this.chkStartMinimized.CheckedChanged += new System.EventHandler(this.chkStartMinimized_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 43);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(96, 13);
            this.label1.TabIndex = 8;
            this.label1.Text = "Twitter Version:";
            // 
            // cboDestination
            // 
            this.cboDestination.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDestination.FormattingEnabled = true;
            this.cboDestination.Items.AddRange(new object[] {
            "TweetDeck",
            "Twitter",
            "Mobile"});
            this.cboDestination.Location = new System.Drawing.Point(114, 40);
            this.cboDestination.Name = "cboDestination";
            this.cboDestination.Size = new System.Drawing.Size(192, 21);
            this.cboDestination.TabIndex = 9;
            // 
            // chkAutoSizeOnStartup
            // 
            this.chkAutoSizeOnStartup.AutoSize = true;
            this.chkAutoSizeOnStartup.Location = new System.Drawing.Point(397, 84);
            this.chkAutoSizeOnStartup.Name = "chkAutoSizeOnStartup";
            this.chkAutoSizeOnStartup.Size = new System.Drawing.Size(143, 17);
            this.chkAutoSizeOnStartup.TabIndex = 10;
            this.chkAutoSizeOnStartup.Text = "Auto-size on Startup";
            this.chkAutoSizeOnStartup.UseVisualStyleBackColor = true;
            // 
            // chkEnableSounds
            // 
            this.chkEnableSounds.AutoSize = true;
            this.chkEnableSounds.Location = new System.Drawing.Point(17, 256);
            this.chkEnableSounds.Name = "chkEnableSounds";
            this.chkEnableSounds.Size = new System.Drawing.Size(110, 17);
            this.chkEnableSounds.TabIndex = 11;
            this.chkEnableSounds.Text = "Enable Sounds";
            this.chkEnableSounds.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Verdana", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(14, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(111, 13);
            this.label2.TabIndex = 12;
            this.label2.Text = "General Options";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Verdana", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(14, 187);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(129, 13);
            this.label3.TabIndex = 13;
            this.label3.Text = "Monitoring Options";
            // 
            // chkAutoHideToolbar
            // 
            this.chkAutoHideToolbar.AutoSize = true;
            this.chkAutoHideToolbar.Location = new System.Drawing.Point(206, 124);
            this.chkAutoHideToolbar.Name = "chkAutoHideToolbar";
            this.chkAutoHideToolbar.Size = new System.Drawing.Size(127, 17);
            this.chkAutoHideToolbar.TabIndex = 14;
            this.chkAutoHideToolbar.Text = "Auto-hide Toolbar";
            this.chkAutoHideToolbar.UseVisualStyleBackColor = true;
            // 
            // chkEnableObserverMode
            // 
            this.chkEnableObserverMode.AutoSize = true;
            this.chkEnableObserverMode.Location = new System.Drawing.Point(206, 256);
            this.chkEnableObserverMode.Name = "chkEnableObserverMode";
            this.chkEnableObserverMode.Size = new System.Drawing.Size(155, 17);
            this.chkEnableObserverMode.TabIndex = 15;
            this.chkEnableObserverMode.Text = "Enable Observer Mode";
            this.chkEnableObserverMode.UseVisualStyleBackColor = true;
            this.chkEnableObserverMode.CheckedChanged += new System.EventHandler(this.chkEnableObserverMode_CheckedChanged);
            // 
            // chkNotifyWhenFocussed
            // 
            this.chkNotifyWhenFocussed.AutoSize = true;
            this.chkNotifyWhenFocussed.Location = new System.Drawing.Point(206, 233);
            this.chkNotifyWhenFocussed.Name = "chkNotifyWhenFocussed";
            this.chkNotifyWhenFocussed.Size = new System.Drawing.Size(103, 17);
            this.chkNotifyWhenFocussed.TabIndex = 16;
            this.chkNotifyWhenFocussed.Text = "Always Notify";
            this.chkNotifyWhenFocussed.UseVisualStyleBackColor = true;
            // 
            // chkStartMaximized
            // 
            this.chkStartMaximized.AutoSize = true;
            this.chkStartMaximized.Location = new System.Drawing.Point(397, 61);
            this.chkStartMaximized.Name = "chkStartMaximized";
            this.chkStartMaximized.Size = new System.Drawing.Size(118, 17);
            this.chkStartMaximized.TabIndex = 17;
            this.chkStartMaximized.Text = "Start Maximized";
            this.chkStartMaximized.UseVisualStyleBackColor = true;
            this.chkStartMaximized.CheckedChanged += new System.EventHandler(this.chkStartMaximized_CheckedChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Verdana", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(394, 12);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(108, 13);
            this.label4.TabIndex = 19;
            this.label4.Text = "Startup Options";
            // 
            // chkAutoPurgeOnStartup
            // 
            this.chkAutoPurgeOnStartup.AutoSize = true;
            this.chkAutoPurgeOnStartup.Location = new System.Drawing.Point(397, 107);
            this.chkAutoPurgeOnStartup.Name = "chkAutoPurgeOnStartup";
            this.chkAutoPurgeOnStartup.Size = new System.Drawing.Size(172, 17);
            this.chkAutoPurgeOnStartup.TabIndex = 20;
            this.chkAutoPurgeOnStartup.Text = "Auto-purge on Startup **";
            this.chkAutoPurgeOnStartup.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label5.Font = new System.Drawing.Font("Verdana", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(204, 407);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(224, 13);
            this.label5.TabIndex = 21;
            this.label5.Text = "** Not recommended";
            // 
            // numAutoPurge
            // 
            this.numAutoPurge.Location = new System.Drawing.Point(160, 340);
            this.numAutoPurge.Maximum = new decimal(new int[] {
            200,
            0,
            0,
            0});
            this.numAutoPurge.Name = "numAutoPurge";
            this.numAutoPurge.Size = new System.Drawing.Size(50, 21);
            this.numAutoPurge.TabIndex = 22;
            this.numAutoPurge.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(27, 344);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(127, 13);
            this.label6.TabIndex = 23;
            this.label6.Text = "Auto-purge tweets to";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(216, 344);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(71, 13);
            this.label7.TabIndex = 24;
            this.label7.Text = "per column";
            // 
            // chkExtendedNotifications
            // 
            this.chkExtendedNotifications.AutoSize = true;
            this.chkExtendedNotifications.Enabled = false;
            this.chkExtendedNotifications.Location = new System.Drawing.Point(206, 210);
            this.chkExtendedNotifications.Name = "chkExtendedNotifications";
            this.chkExtendedNotifications.Size = new System.Drawing.Size(173, 17);
            this.chkExtendedNotifications.TabIndex = 25;
            this.chkExtendedNotifications.Text = "Show Notification Content";
            this.chkExtendedNotifications.UseVisualStyleBackColor = true;
            // 
            // chkEnableDevTools
            // 
            this.chkEnableDevTools.AutoSize = true;
            this.chkEnableDevTools.Location = new System.Drawing.Point(206, 145);
            this.chkEnableDevTools.Name = "chkEnableDevTools";
            this.chkEnableDevTools.Size = new System.Drawing.Size(124, 17);
            this.chkEnableDevTools.TabIndex = 26;
            this.chkEnableDevTools.Text = "Enable Dev Tools";
            this.chkEnableDevTools.UseVisualStyleBackColor = true;
            // 
            // chkEnableFacebook
            // 
            this.chkEnableFacebook.AutoSize = true;
            this.chkEnableFacebook.Enabled = false;
            this.chkEnableFacebook.Location = new System.Drawing.Point(17, 78);
            this.chkEnableFacebook.Name = "chkEnableFacebook";
            this.chkEnableFacebook.Size = new System.Drawing.Size(228, 17);
            this.chkEnableFacebook.TabIndex = 27;
            this.chkEnableFacebook.Text = "Enable Facebook (Experimental) **";
            this.chkEnableFacebook.UseVisualStyleBackColor = true;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Verdana", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new System.Drawing.Point(394, 187);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(131, 13);
            this.label8.TabIndex = 28;
            this.label8.Text = "TweetDeck Tweaks";
            // 
            // chkConversationButtonFix
            // 
            this.chkConversationButtonFix.AutoSize = true;
            this.chkConversationButtonFix.Location = new System.Drawing.Point(395, 210);
            this.chkConversationButtonFix.Name = "chkConversationButtonFix";
            this.chkConversationButtonFix.Size = new System.Drawing.Size(163, 17);
            this.chkConversationButtonFix.TabIndex = 29;
            this.chkConversationButtonFix.Text = "Conversation Button Fix";
            this.chkConversationButtonFix.UseVisualStyleBackColor = true;
            // 
            // chkRemoveConversationLink
            // 
            this.chkRemoveConversationLink.AutoSize = true;
            this.chkRemoveConversationLink.Location = new System.Drawing.Point(395, 254);
            this.chkRemoveConversationLink.Name = "chkRemoveConversationLink";
            this.chkRemoveConversationLink.Size = new System.Drawing.Size(180, 17);
            this.chkRemoveConversationLink.TabIndex = 30;
            this.chkRemoveConversationLink.Text = "Remove Conversation Link";
            this.chkRemoveConversationLink.UseVisualStyleBackColor = true;
            // 
            // chkHideConversationButtons
            // 
            this.chkHideConversationButtons.AutoSize = true;
            this.chkHideConversationButtons.Location = new System.Drawing.Point(395, 231);
            this.chkHideConversationButtons.Name = "chkHideConversationButtons";
            this.chkHideConversationButtons.Size = new System.Drawing.Size(208, 17);
            this.chkHideConversationButtons.TabIndex = 31;
            this.chkHideConversationButtons.Text = "Auto-hide Conversation Buttons";
            this.chkHideConversationButtons.UseVisualStyleBackColor = true;
            // 
            // chkIncludeHashtagsInReply
            // 
            this.chkIncludeHashtagsInReply.AutoSize = true;
            this.chkIncludeHashtagsInReply.Location = new System.Drawing.Point(395, 277);
            this.chkIncludeHashtagsInReply.Name = "chkIncludeHashtagsInReply";
            this.chkIncludeHashtagsInReply.Size = new System.Drawing.Size(183, 17);
            this.chkIncludeHashtagsInReply.TabIndex = 32;
            this.chkIncludeHashtagsInReply.Text = "Include Hashtags in Replies";
            this.chkIncludeHashtagsInReply.UseVisualStyleBackColor = true;
            // 
            // chkEnableVideo
            // 
            this.chkEnableVideo.AutoSize = true;
            this.chkEnableVideo.Location = new System.Drawing.Point(17, 279);
            this.chkEnableVideo.Name = "chkEnableVideo";
            this.chkEnableVideo.Size = new System.Drawing.Size(149, 17);
            this.chkEnableVideo.TabIndex = 33;
            this.chkEnableVideo.Text = "Enable Video Support";
            this.chkEnableVideo.UseVisualStyleBackColor = true;
            this.chkEnableVideo.CheckedChanged += new System.EventHandler(this.chkEnableVideo_CheckedChanged);
            // 
            // chkPreparseURLs
            // 
            this.chkPreparseURLs.AutoSize = true;
            this.chkPreparseURLs.Enabled = false;
            this.chkPreparseURLs.Location = new System.Drawing.Point(206, 279);
            this.chkPreparseURLs.Name = "chkPreparseURLs";
            this.chkPreparseURLs.Size = new System.Drawing.Size(150, 17);
            this.chkPreparseURLs.TabIndex = 34;
            this.chkPreparseURLs.Text = "Pre-parse Video URLs";
            this.chkPreparseURLs.UseVisualStyleBackColor = true;
            // 
            // lblVersion
            // 
            this.lblVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblVersion.Font = new System.Drawing.Font("Verdana", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblVersion.Location = new System.Drawing.Point(20, 396);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(101, 19);
            this.lblVersion.TabIndex = 35;
            this.lblVersion.Text = "label1";
            this.lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // chkShowMenuConfirmations
            // 
            this.chkShowMenuConfirmations.AutoSize = true;
            this.chkShowMenuConfirmations.Location = new System.Drawing.Point(16, 302);
            this.chkShowMenuConfirmations.Name = "chkShowMenuConfirmations";
            this.chkShowMenuConfirmations.Size = new System.Drawing.Size(175, 17);
            this.chkShowMenuConfirmations.TabIndex = 36;
            this.chkShowMenuConfirmations.Text = "Show Menu Confirmations";
            this.chkShowMenuConfirmations.UseVisualStyleBackColor = true;
            // 
            // Options
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(615, 423);
            this.Controls.Add(this.chkShowMenuConfirmations);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.chkPreparseURLs);
            this.Controls.Add(this.chkEnableVideo);
            this.Controls.Add(this.chkIncludeHashtagsInReply);
            this.Controls.Add(this.chkHideConversationButtons);
            this.Controls.Add(this.chkRemoveConversationLink);
            this.Controls.Add(this.chkConversationButtonFix);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.chkEnableFacebook);
            this.Controls.Add(this.chkEnableDevTools);
            this.Controls.Add(this.chkExtendedNotifications);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.numAutoPurge);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.chkAutoPurgeOnStartup);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.chkStartMaximized);
            this.Controls.Add(this.chkNotifyWhenFocussed);
            this.Controls.Add(this.chkEnableObserverMode);
            this.Controls.Add(this.chkAutoHideToolbar);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.chkEnableSounds);
            this.Controls.Add(this.chkAutoSizeOnStartup);
            this.Controls.Add(this.cboDestination);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.chkStartMinimized);
            this.Controls.Add(this.chkNotifyOnMention);
            this.Controls.Add(this.chkFlashWindowOnMention);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.chkCloseToTray);
            this.Controls.Add(this.chkDarkTheme);
            this.Controls.Add(this.lblRestartRequired);
            this.Controls.Add(this.chkEnableCache);
            this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Options";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Options";
            ((System.ComponentModel.ISupportInitialize)(this.numAutoPurge)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox chkEnableCache;
        private System.Windows.Forms.Label lblRestartRequired;
        private System.Windows.Forms.CheckBox chkDarkTheme;
        private System.Windows.Forms.CheckBox chkCloseToTray;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.CheckBox chkFlashWindowOnMention;
        private System.Windows.Forms.CheckBox chkNotifyOnMention;
        private System.Windows.Forms.CheckBox chkStartMinimized;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cboDestination;
        private System.Windows.Forms.CheckBox chkAutoSizeOnStartup;
        private System.Windows.Forms.CheckBox chkEnableSounds;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox chkAutoHideToolbar;
        private System.Windows.Forms.CheckBox chkEnableObserverMode;
        private System.Windows.Forms.CheckBox chkNotifyWhenFocussed;
        private System.Windows.Forms.CheckBox chkStartMaximized;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox chkAutoPurgeOnStartup;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.NumericUpDown numAutoPurge;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox chkExtendedNotifications;
        private System.Windows.Forms.CheckBox chkEnableDevTools;
        private System.Windows.Forms.CheckBox chkEnableFacebook;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.CheckBox chkConversationButtonFix;
        private System.Windows.Forms.CheckBox chkRemoveConversationLink;
        private System.Windows.Forms.CheckBox chkHideConversationButtons;
        private System.Windows.Forms.CheckBox chkIncludeHashtagsInReply;
        private System.Windows.Forms.CheckBox chkEnableVideo;
        private System.Windows.Forms.CheckBox chkPreparseURLs;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.CheckBox chkShowMenuConfirmations;
    }
}
