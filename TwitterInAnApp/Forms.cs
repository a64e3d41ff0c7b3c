/*
 * BasicAlert is a small borderless pop-up that counts NotificationParser.Notifications by kind and
 * shows a logo, a title and one label for each kind with a count above zero. A one-shot timer and
 * two slide animations run it in a cycle: Show starts the timer, the first tick slides the window
 * in, a three-second wait follows, and the next tick slides it out and hides it. CloneableList is
 * a List that copies its items into a new list. ColumnAnalyzer reads a page's HTML and, in each
 * ordinary tweet column holding more than Configuration.AutoPurgeTweets articles, runs script that
 * removes the articles past that count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TwitterInAnApp
{
	public class BasicAlert : Form
	{
        /// <summary>
        /// Read when GetLabel makes each label, so it must be set before Show or
        /// UpdateNotifications; a null value attaches nothing, and a later change does not reach
        /// labels already made.
        /// </summary>
        public EventHandler OnNotificationClicked { get; set; }

        #region Constructor and Initialization

        // Main Controls
        private Label _titleLabel = null;
		private PictureBox _logoBox = null;

		// Class Properties
		private Form _parentWindow = null;

		// Animation Specific
		private Transitions.Transition _currentAnimation = null;
		/// <summary>
		/// Decides what the next tick does: NotStarted slides in and becomes Waiting; Waiting
		/// slides out and goes back to NotStarted, ready for the next Show.
		/// </summary>
		private AnimationStatus _currentAnimationStatus = AnimationStatus.NotStarted;
		private enum AnimationStatus
		{
			NotStarted,
			Waiting
		}
		private System.Windows.Forms.Timer _animationTimer = new System.Windows.Forms.Timer();
		
		/// <summary>
		/// Constructor for the BasicNotification popup form.
		/// </summary>
		public BasicAlert()
		{
			InitializeComponent();

			_animationTimer					= new Timer();
			_animationTimer.Tick			+= _animationTimer_Tick;
		}

		private void _animationTimer_Tick(object sender, EventArgs e)
		{
			// Stopping first makes each Start give a single tick; in this class the timer is
			// started again only by Show and AnimationInComplete.
			_animationTimer.Stop();

			switch(_currentAnimationStatus)
			{
				case AnimationStatus.NotStarted:
					{
						_currentAnimationStatus = AnimationStatus.Waiting;
						AnimateIn();
						break;
					}
				case AnimationStatus.Waiting:
					{
						_currentAnimationStatus = AnimationStatus.NotStarted;
						AnimateOut();
						break;
					}
			}			
		}

		#endregion

        #region Window Handling Methods

        /// <summary>
        /// Prevent a form from getting the focus...
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Show the notification popup with rounded corners.
        /// </summary>
        public new void Show ( Form parentWindow )
		{
			try
			{
				_parentWindow			= parentWindow;
				// The designer turns on AutoSize with GrowAndShrink, which would size the form to
				// its content; turning it off lets the widths and heights set here hold.
				this.AutoSize			= false;
				FormBorderStyle			= FormBorderStyle.None;
				this.Width				= 200;
				this.Height				= 75;

				RenderNotification(); 
				
				Theme.ApplyTheme(this);

                this.BringToFront();
                this.TopMost = true;

                _titleLabel.Margin               = new Padding(5, 0, 5, 0);

                // Width is the title label's width, plus the 24-pixel logo, plus 20.
                this.Width = _titleLabel.Width + _logoBox.Width + 20;
                
                // Runs after the window width is set; the other labels take the flow panel's
                // width, and the height below is read from the panel after that.
                ResizeLabels();
                
                this.Height                      = flowControls.Height + 10;

                // With no argument, MoveWindow uses the _parentWindow stored above and parks the
                // window below the working area, so the slide-in starts off screen.
                MoveWindow();

                // Create 20px rounded corners
                this.Region = System.Drawing.Region.FromHrgn(CreateRoundRectRgn(0, 0, Width, Height, 20, 20));

                base.Show(); 

				// The Interval is either the Timer default of 100 ms or 100 again after
				// AnimationOutComplete, so the slide-in begins about a tenth of a second after
				// showing.
				_animationTimer.Start(); 
			}
			catch (Exception) { }
		}

		[System.Runtime.InteropServices.DllImport("Gdi32.dll", EntryPoint = "CreateRoundRectRgn")]
		private static extern IntPtr CreateRoundRectRgn
		(
			int nLeftRect,     // x-coordinate of upper-left corner
			int nTopRect,      // y-coordinate of upper-left corner
			int nRightRect,    // x-coordinate of lower-right corner
			int nBottomRect,   // y-coordinate of lower-right corner
			int nWidthEllipse, // width of ellipse
			int nHeightEllipse // height of ellipse    
		);  

		/// <summary>
		/// The parameter is object so that the method matches ParameterizedThreadStart, which lets
		/// a call from another thread run again on the form's thread through Invoke.
		/// </summary>
		public void MoveWindow ( object parentWindow = null )
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new System.Threading.ParameterizedThreadStart(MoveWindow), new[] { parentWindow });
			}
			else
			{
				Screen currentScreen = null;

				if (parentWindow != null)
				{
					currentScreen = System.Windows.Forms.Screen.FromControl((System.Windows.Forms.Control)parentWindow);
				}
				else
				{
					currentScreen = System.Windows.Forms.Screen.FromControl(_parentWindow);
				}

				var screenWidth = currentScreen.WorkingArea.Width;
				var screenHeight = currentScreen.WorkingArea.Height;

				// The working area's Top plus its Height is its bottom, so the window sits just
				// below the visible area. For example, a working area at Left 0 and 1920 wide,
				// with this form 200 wide, gives Left 1920 - 200 - 20 = 1700.
				this.Top = currentScreen.WorkingArea.Top + screenHeight;
				this.Left = currentScreen.WorkingArea.Left + screenWidth - this.Width - 20;

                TopMost = true;
			}
		}

		#endregion

		#region Animation Methods
		private void AnimationInComplete (object sender, Transitions.Transition.Args args)
		{
			_currentAnimation		= null;
			// Keeps the window up for three seconds; the next tick finds Waiting and slides it
			// out.
			_animationTimer.Interval = 3000;
			_animationTimer.Start();
		}

		private void AnimationOutComplete(object sender, Transitions.Transition.Args args)
		{
			_currentAnimation		= null;
			// Restores the short first delay for the next Show; the tick has already set the
			// status back to NotStarted.
			_animationTimer.Interval = 100;
			this.Hide();
		}

		private void AnimateIn()
		{
			Console.WriteLine("Animating In...");

			Screen currentScreen	= System.Windows.Forms.Screen.FromControl(_parentWindow);
			// Repositions first, so every slide starts from below the parent's current screen.
			MoveWindow();

			var screenHeight		= currentScreen.WorkingArea.Height;

			_currentAnimation = new Transitions.Transition(new Transitions.TransitionType_Acceleration(1000));
			_currentAnimation.TransitionCompletedEvent	+= (AnimationInComplete);
			_currentAnimation.add(this, "Top", currentScreen.WorkingArea.Top + screenHeight - this.Height);
			_currentAnimation.run();
		}

		private void AnimateOut()
		{
			Console.WriteLine("Animating Out...");

			Screen currentScreen = System.Windows.Forms.Screen.FromControl(_parentWindow);

			var screenHeight = currentScreen.WorkingArea.Height;

			_currentAnimation = new Transitions.Transition(new Transitions.TransitionType_Acceleration(1000));
			_currentAnimation.TransitionCompletedEvent	+= (AnimationOutComplete);
			// The target is one height past the bottom, so the window is fully out of sight when
			// AnimationOutComplete hides it.
			_currentAnimation.add(this, "Top", (currentScreen.WorkingArea.Top + screenHeight + this.Height));
			_currentAnimation.run();
		}

		#endregion

		#region Layout Methods

		private void ResizeLabels()
		{
			// Matching the exact Label type while descending gives the title and count labels in
			// the order they were added. The title keeps its size; the rest are fixed to the panel
			// width minus one, so their centred text spans the row.
			var controls = Forms.GetControlsRecursive(flowControls, true, typeof(Label)).ToArray();

			foreach (Label control in controls)
			{
				if( control != _titleLabel)
                {
                    control.AutoSize = false;
                    control.Width = flowControls.Width - 1;
				}
			}

			// The last label, which is the title itself when no counts show, gets 5 pixels of
			// bottom margin.
			var lastLabel = controls.LastOrDefault();

			if (lastLabel != null)
				lastLabel.Margin = new Padding(0, 0, 0, 5);
		}

		private void ClearControls()
		{
			Forms.ClearControls(flowControls);
		}

		private void RenderNotification()
		{
			// ClearControls disposes the old logo and labels, which takes them out of the panel,
			// before the new ones are built.
			ClearControls();

			flowControls.Padding		= new Padding(0);
			flowControls.Margin			= new Padding(0);
			flowControls.Controls.Clear();

            var location = new System.IO.FileInfo(System.Reflection.Assembly.GetEntryAssembly().Location);

            _logoBox					= new PictureBox()
			{
                Image					= System.Drawing.Image.FromFile(System.IO.Path.Combine(location.DirectoryName, "Images", "TwitterLogoNewActivity.ico")), 
				Size					= new System.Drawing.Size(24, 24),
				SizeMode				= PictureBoxSizeMode.StretchImage,
				Margin					= new Padding(5, 5, 0, 0)
			}; 

			flowControls.Controls.Add(_logoBox);
						
			_titleLabel					= GetLabel("New Activity", true, System.Drawing.ContentAlignment.MiddleCenter);
			_titleLabel.Margin          = new Padding(0, 0, 0, 0);
			
			flowControls.Controls.Add(_titleLabel);
			// A flow break after the title puts each count label on its own row below the logo and
			// title.
			flowControls.SetFlowBreak(_titleLabel, true);

			// Mentions and quoted tweets share one count, so 2 mentions and 1 quote tweet show as
			// "3 mentions".
			var totalReplies			= NotificationParser.Notifications.Count(notification => notification.Source == NotificationParser.Notification.Method.Mention) + 
										  NotificationParser.Notifications.Count(notification => notification.Source == NotificationParser.Notification.Method.QuoteTweet);
			var totalLikes				= NotificationParser.Notifications.Count(notification => notification.Source == NotificationParser.Notification.Method.Favourite);
			var totalFollows			= NotificationParser.Notifications.Count(notification => notification.Source == NotificationParser.Notification.Method.Follower);
			var totalRetweet			= NotificationParser.Notifications.Count(notification => notification.Source == NotificationParser.Notification.Method.Retweet);

			var totalMessages			= NotificationParser.Notifications.Count(notification => notification.Source == NotificationParser.Notification.Method.Message);
			var totalFacebook			= NotificationParser.Notifications.Count(notification => notification.Source == NotificationParser.Notification.Method.Facebook);

            Label label                 = null;

            // Labels are added in a fixed order (messages, mentions, followers, favorites,
            // retweets, Facebook), and only for counts above zero. The suffix gives "1 message"
            // but "2 messages". The leading line break adds an empty line above each count, and
            // MeasureText includes it in the label height.
            if (totalMessages > 0)
			{
				label					= GetLabel(string.Format("\r\n{0} message{1}", totalMessages, (totalMessages != 1 ? "s" : "")), false, System.Drawing.ContentAlignment.MiddleCenter);
				flowControls.Controls.Add(label);
				flowControls.SetFlowBreak(label, true);
			}

			if (totalReplies > 0)
			{
				label					= GetLabel(string.Format("\r\n{0} mention{1}", totalReplies, (totalReplies != 1 ? "s" : "")), false, System.Drawing.ContentAlignment.MiddleCenter);
				flowControls.Controls.Add(label);
				flowControls.SetFlowBreak(label, true);
			}

			if (totalFollows > 0)
			{
				label					= GetLabel(string.Format("\r\n{0} follower{1}", totalFollows, (totalFollows != 1 ? "s" : "")), false, System.Drawing.ContentAlignment.MiddleCenter);
				flowControls.Controls.Add(label);
				flowControls.SetFlowBreak(label, true);
			}

			if (totalLikes > 0)
			{
				label					= GetLabel(string.Format("\r\n{0} favorite{1}", totalLikes, (totalLikes != 1 ? "s" : "")), false, System.Drawing.ContentAlignment.MiddleCenter);
				flowControls.Controls.Add(label);
				flowControls.SetFlowBreak(label, true);
			}

			if (totalRetweet > 0)
			{
				label					= GetLabel(string.Format("\r\n{0} retweet{1}", totalRetweet, (totalRetweet != 1 ? "s" : "")), false, System.Drawing.ContentAlignment.MiddleCenter);
				flowControls.Controls.Add(label);
				flowControls.SetFlowBreak(label, true);
			}

			if (totalFacebook > 0)
			{
				label					= GetLabel(string.Format("\r\n{0} facebook notification{1}", totalFacebook, (totalFacebook != 1 ? "s" : "")), false, System.Drawing.ContentAlignment.MiddleCenter);
				flowControls.Controls.Add(label);
				flowControls.SetFlowBreak(label, true);
			}
		}

		private Label GetLabel (string text, bool fontBold, System.Drawing.ContentAlignment textAlign)
		{
			// Uses the form's font family and size, bold only when asked. Only the height comes
			// from the measured text; the width is set later by Show and ResizeLabels.
			System.Drawing.Font			labelFont = new System.Drawing.Font(this.Font.FontFamily, this.Font.Size, fontBold ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular);
			System.Drawing.Size			labelSize = TextRenderer.MeasureText(text, labelFont);

			Label						returnLabel	= new Label();
			returnLabel.AutoSize		= false;
			returnLabel.Anchor			= AnchorStyles.None;
			returnLabel.Height			= labelSize.Height;
			returnLabel.Text			= text;
			returnLabel.Font			= labelFont;
			returnLabel.Padding			= new Padding(0, 0, 0, 0);
			returnLabel.Margin			= new Padding(0, 0, 0, 0);
			returnLabel.TextAlign		= textAlign;

            returnLabel.Click += OnNotificationClicked;

            return returnLabel;
		}

		/// <summary>
		/// Rebuilds the labels only; the window size, region and timer stay as Show left them.
		/// </summary>
		internal void UpdateNotifications()
		{
			RenderNotification();
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.FlowLayoutPanel flowControls;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BasicAlert));
			this.flowControls = new System.Windows.Forms.FlowLayoutPanel();
			this.SuspendLayout();
			// 
			// flowControls
			// 
			this.flowControls.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.flowControls.AutoSize = true;
			this.flowControls.Location = new System.Drawing.Point(0, 0);
			this.flowControls.Margin = new System.Windows.Forms.Padding(0);
			this.flowControls.Name = "flowControls";
			this.flowControls.Size = new System.Drawing.Size(184, 36);
			this.flowControls.TabIndex = 0;
			// 
			// BasicAlert
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 14F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ClientSize = new System.Drawing.Size(184, 36);
			this.Controls.Add(this.flowControls);
			this.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BasicAlert";
			this.ShowInTaskbar = false;
			this.Text = "New Activity";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
    }
    #endregion

    /// <summary>
    /// Clone makes a new list holding the same items, so elements of a reference type are shared
    /// between the original and the copy.
    /// </summary>
    public class CloneableList<T> : List<T>, ICloneable<CloneableList<T>>, ICloneable
	{
                // The parameterless constructor will instantiate an empty CloneableList<T>.
        public CloneableList() { }

        // This method will populate a new CloneableList<T> with a generic Enumerable<T>
        public static CloneableList<T> ToCloneableList<T>(IEnumerable<T> source)
        {
            // Copy each item of the enumerable into a new list
            // This allows us to convert any Enumerable<T> object to a CloneableList<T>
            if (source == null) throw new Exception("Source cannot be null");

            var newList = new CloneableList<T>();
            foreach (var item in source)
                newList.Add(item);

            return newList;
        }

        // This constructor will populate a new CloneableList<T> with the data of a 
        // generic List<T>
        public CloneableList(List<T> sourceList)
		{
			// AddRange copies the items of sourceList, so later changes to that list do not show
			// here; a null list throws.
			this.AddRange(sourceList);
		}

		public CloneableList<T> Clone()
		{
			// ToCloneableList declares its own T, which hides the class's T; passing the class's T
			// here keeps the types in line.
			return CloneableList<T>.ToCloneableList<T>(this);
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}
	}

	static public class ColumnAnalyzer
	{
		/// <summary>
		/// Being async void, it returns to its caller at the first await, and the caller cannot
		/// wait for the remaining columns to finish.
		/// </summary>
		public static async void PurgeTwitterContent(CefSharp.IWebBrowser browser, string pageSource)
		{
			// Here we make the final delete Columns per the user's settings
			// Currently just remove old keys from the feed
			var pageDocument			= new HtmlAgilityPack.HtmlDocument();
			pageDocument.LoadHtml(pageSource);

			var currentColumns			= pageDocument.DocumentNode.Descendants("section").Where(section => section.Attributes["class"] != null && section.Attributes["class"].Value.ToLower().Contains("js-column"));

			foreach (HtmlAgilityPack.HtmlNode currentColumn in currentColumns)
			{
				bool				foundStream = false;
				bool				isMessage   = false;

				HtmlAgilityPack.HtmlNode header			= currentColumn.Descendants("h1").FirstOrDefault();
				HtmlAgilityPack.HtmlNode streamDetail	= currentColumn.Descendants("div").FirstOrDefault(element => element.Attributes["class"] != null && element.Attributes["class"].Value.ToLower().Contains("js-column-detail"));

				if (header != null)
					isMessage = ((header.Attributes["class"] != null) && (header.Attributes["class"].Value.Contains("messages")));

				if (streamDetail != null)
				{
					var stream			= streamDetail.Descendants("div").FirstOrDefault(span => span.Attributes["class"] != null && span.Attributes["class"].Value.Contains("js-detail-container"));
					foundStream			= stream != null;
				}

				// A column is left alone when its h1 class contains "messages", or when it holds a
				// js-detail-container inside its js-column-detail div.
				if (isMessage 
				||  foundStream)
				{
					// We don't worry about removing old keys from Messages and other Column streams...
					// Carry on...
					continue;
				}

				var tweetKeysCollection	= currentColumn.Descendants("article");
				var totalKeys			= tweetKeysCollection.Count();

				// A column with no more articles than the limit is left untouched.
				if (tweetKeysCollection.Count() > Configuration.AutoPurgeTweets)
				{
					List<string>		OldKeys			= new List<string>();
					int					keyCount		= 0;

					foreach (HtmlAgilityPack.HtmlNode tweetNode in tweetKeysCollection.Reverse())
					{
						// Example: 25 articles with AutoPurgeTweets set to 20. Walking from the
						// last article, keyCount 0 to 4 pass the test 25 - keyCount > 20 and
						// collect up to five keys; at keyCount 5 the test fails and the loop
						// stops. Articles with no data-key still move keyCount on, so fewer keys
						// can result.
						if ((totalKeys - keyCount) > Configuration.AutoPurgeTweets)
						{
							HtmlAgilityPack.HtmlAttribute tweetKeyAttribute = tweetNode.Attributes["data-key"];

							if (tweetKeyAttribute != null && !string.IsNullOrEmpty(tweetKeyAttribute.Value))
							{
								OldKeys.Add(tweetKeyAttribute.Value);
							}
							keyCount++;
						}
						else
						{
							// We have scanned the max number of tweets that are older than AutoPurgeTweets...
							break;
						}
					}

					if (OldKeys.Count > 0)
					{
						var oldTweetKeysCollection = new System.Text.StringBuilder();
						oldTweetKeysCollection.Append("[");

						foreach (string tweetKey in OldKeys)				
						{
							if (oldTweetKeysCollection.Length > 1)
							{
								oldTweetKeysCollection.Append(", ");
							}

							// Backslashes are doubled before quotes are escaped, so the key a'b
							// becomes 'a\'b', a valid single-quoted JavaScript string; keys are
							// joined as ['k1', 'k2'].
							oldTweetKeysCollection.Append(string.Format("'{0}'", tweetKey.Replace("\\", "\\\\").Replace("'", "\\'")));
						}

						oldTweetKeysCollection.Append("]");

						// Braces are doubled for string.Format, which leaves {0} as the only
						// placeholder; it takes the key array. The script empties and removes each
						// article whose data-key matches.
						string script = @"
							(function() 
								{{
									var activeLinks = $('link');
									var cssLocation = '';

									$.each({0}, function() {{

										var articleKey = this;

										$('article[data-key=' + articleKey + ']').empty().remove();
									}});

									return true; 
								}})
							
								();
							";

						string formattedScript = string.Format(script, oldTweetKeysCollection.ToString());

						// One script for each column runs in the main frame, and each is awaited
						// before the next column.
						await browser.GetMainFrame().EvaluateScriptAsync(formattedScript);
					}				
				}
			}

			pageDocument = null;
		}

		public static async void PurgeFacebookContent(CefSharp.IWebBrowser browser, string pageSource)
		{
			var pageDocument = new HtmlAgilityPack.HtmlDocument();
			pageDocument.LoadHtml(pageSource);

			var currentColumns = pageDocument.DocumentNode.Descendants("div").Where(section => section.Attributes["class"] != null && section.Attributes["class"].Value.ToLower().Contains("storystream"));

			foreach (var currentColumn in currentColumns)
			{
				var stories = currentColumn.Descendants("div").Where(element => element.Attributes["class"] != null && element.Attributes["class"].Value.ToLower().Contains("story-popup-metadata") == false);

				foreach (var story in stories)
				{
				}
			}

			pageDocument = null;
		}
	}
}
