/*
 * Shows a borderless, always-on-top pop-up with rounded corners over a parent form and plays a
 * looping clip, or a loading GIF, in an embedded Windows Media Player control. Show loads the
 * media, places the window one window height below the centred spot and starts the animation
 * timer. The first tick slides the window up to centre, and a tick 3 s later only resets the
 * status. The player timer polls every 10 ms to rewind near the end, and the Close button stops
 * that polling and slides the window down before hiding it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using Transitions;

namespace TwitterInAnApp
{
	public class VideoPlayer : Form
	{
		[DllImport("Gdi32.dll", EntryPoint = "CreateRoundRectRgn")]
		private static extern nint CreateRoundRectRgn(int nLeftRect, int nTopRect, int nRightRect, int nBottomRect, int nWidthEllipse, int nHeightEllipse);

		private const int WM_MOUSEMOVE = 0x200;

		/// <summary>
		/// Drives _animationTimer_Tick: NotStarted means the next tick starts the slide-in, and
		/// Waiting means the slide-in has run and the next tick returns to NotStarted.
		/// </summary>
		private enum AnimationStatus
		{
			NotStarted,
			Waiting
		}

		private Form _parentWindow = null;
		private Transition _currentAnimation = null;
		private AnimationStatus _currentAnimationStatus = AnimationStatus.NotStarted;
		private Timer _animationTimer = new Timer();
		private Timer _playerTimer = new Timer();
		private int _currentNotificationIndex = -1;
		/// <summary>
		/// Set by the Close button and cleared by Show; while true, the player timer stops
		/// rescheduling itself.
		/// </summary>
		private bool _closing = false;
		private IContainer components = null;
		private Panel panVideoPlayer;
		private Button btnClose;
		private PictureBox pictureBox1;
		private AxWMPLib.AxWindowsMediaPlayer mediaPlayer;
		private bool _isInitialized;
		private EventHandler _onNotificationClicked;

		public bool IsInitialized
		{
			get { return _isInitialized; }
			set { _isInitialized = value; }
		}

		public EventHandler OnNotificationClicked
		{
			get { return _onNotificationClicked; }
			set { _onNotificationClicked = value; }
		}

		public VideoPlayer()
		{
			InitializeComponent();

			// The interval keeps the Timer default of 100 ms until an animation completes and sets
			// it to 3000 or 100.
			_animationTimer = new Timer();
			_animationTimer.Tick += _animationTimer_Tick;

			_playerTimer.Interval = 10;
			_playerTimer.Tick += _playerTimer_Tick;
		}

		/// <summary>
		/// Loops the clip by polling: the timer is stopped first and restarted only when not
		/// closing, so a Close that sets _closing ends the polling. With a duration of 8.0 s, the
		/// clip is rewound to 0 once the position reaches 7.5 s.
		/// </summary>
		private async void _playerTimer_Tick(object sender, EventArgs e)
		{
			_playerTimer.Stop();

			if (mediaPlayer != null)
			{
				if (!_closing)
				{
					if (mediaPlayer.Ctlcontrols.currentItem.duration > 0 && mediaPlayer.Ctlcontrols.currentPosition >= mediaPlayer.Ctlcontrols.currentItem.duration - 0.5)
					{
						mediaPlayer.Ctlcontrols.pause();
						mediaPlayer.Ctlcontrols.currentPosition = 0;
						mediaPlayer.Ctlcontrols.play();
					}
					_playerTimer.Start();
				}
			}
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		protected override void WndProc(ref Message m)
		{
			int msg = m.Msg;
			if (msg == WM_MOUSEMOVE)
			{
			}
			base.WndProc(ref m);
		}

		private void _animationTimer_Tick(object sender, EventArgs e)
		{
			_animationTimer.Stop();

			switch (_currentAnimationStatus)
			{
				case AnimationStatus.NotStarted:
					_currentAnimationStatus = AnimationStatus.Waiting;
					AnimateIn();
					break;

				case AnimationStatus.Waiting:
					_currentAnimationStatus = AnimationStatus.NotStarted;					
					break;
			}
		}

		/// <summary>
		/// Lets the pop-up appear without taking focus from the parent window.
		/// </summary>
		protected override bool ShowWithoutActivation
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Calls made while the window is visible swap the media in place without moving or
		/// re-animating the window; only a hidden window is repositioned, shown and handed to the
		/// animation timer.
		/// </summary>
		public async void Show(Form parentWindow, string videoURL)
		{
			_closing = false;
			_currentNotificationIndex = -1;
			_parentWindow = parentWindow;

			this.AutoSize = false;
			this.FormBorderStyle = FormBorderStyle.None;
			
			Theme.ApplyTheme(this);

			this.BringToFront();			
			this.TopMost = true;

			if (!this.Visible)
			{
				MoveWindow(parentWindow);
			}

			mediaPlayer.uiMode = "none";
			mediaPlayer.BackColor = SystemColors.Control;

			// An empty URL loads loading.gif from the Images folder under the application path,
			// unstretched so the animation keeps its own size.
			if (!String.IsNullOrEmpty(videoURL))
			{
				mediaPlayer.URL = videoURL;
				mediaPlayer.stretchToFit = true;
			}
			else
			{
				mediaPlayer.stretchToFit = false;

				string loadingImagePath = Path.Combine(ApplicationUtility.ApplicationPath(), "Images\\loading.gif");
				mediaPlayer.URL = loadingImagePath;
			}

			// Polling starts only when the player reports no errors after the URL is set.
			if (mediaPlayer.Error.errorCount == 0)
			{
				_playerTimer.Start();
			}

			// Clips the form to a rectangle with 20-pixel rounded corners, recomputed from the
			// current size on each call.
			this.Region = System.Drawing.Region.FromHrgn(CreateRoundRectRgn(0, 0, this.Width, this.Height, 20, 20));
						
			if (!this.Visible)
			{
				this.Show();
				_animationTimer.Start();
			}
		}

		/// <summary>
		/// Replaces the playing media without touching position or animation; as in Show, polling
		/// resumes only when the player reports no errors.
		/// </summary>
		public void ShowVideo(string videoUrl)
		{
			mediaPlayer.Ctlcontrols.stop();
			mediaPlayer.stretchToFit = true;
			mediaPlayer.URL = videoUrl;

			if (mediaPlayer.Error.errorCount == 0)
			{
				_playerTimer.Start();
			}
		}
		
		/// <summary>
		/// Centres the window horizontally and puts its top one window height below the centred
		/// spot where AnimateIn ends. For a parent 800 high and a window 441 high, the top is
		/// parent top + 620, and the slide ends at parent top + 179.
		/// </summary>
		public void MoveWindow(Form parentWindow)
		{
			this.Location = new Point(parentWindow.Location.X + (parentWindow.Width - this.Width) / 2, parentWindow.Location.Y + (parentWindow.Height + this.Height) / 2);
		}

		/// <summary>
		/// After the slide-in, the timer fires once more after 3 s to return the status to
		/// NotStarted.
		/// </summary>
		private void AnimationInComplete(object sender, Transition.Args args)
		{
			_currentAnimation = null;
			_animationTimer.Interval = 3000;
			_animationTimer.Start();
		}

		/// <summary>
		/// Restores the 100 ms delay so the next Show slides in quickly, then hides the form.
		/// </summary>
		private void AnimationOutComplete(object sender, Transition.Args args)
		{
			_currentAnimation = null;
			_animationTimer.Interval = 100;			
			this.Hide();
		}

		/// <summary>
		/// Repositions from the parent first so the slide starts from the offset spot even if the
		/// parent moved, then moves Top to the centred value over 1000 ms with acceleration.
		/// </summary>
		private void AnimateIn()
		{
			Console.WriteLine("Animating In...");

			MoveWindow(_parentWindow);

			int endTop = _parentWindow.Top + (_parentWindow.Height - this.Height) / 2;

			_currentAnimation = new Transition(new TransitionType_Acceleration(1000));
			_currentAnimation.TransitionCompletedEvent += AnimationInComplete;			
			_currentAnimation.add(this, "Top", endTop);
			_currentAnimation.run();
		}

		/// <summary>
		/// Moves Top to the parent's top plus this window's height over 1000 ms;
		/// AnimationOutComplete then hides the form.
		/// </summary>
		public void AnimateOut()
		{
			Console.WriteLine("Animating Out...");

			Screen screen = Screen.FromControl(_parentWindow);
			int startTop = _parentWindow.Top;

			_currentAnimation = new Transition(new TransitionType_Acceleration(1000));
			_currentAnimation.TransitionCompletedEvent += AnimationOutComplete;
			_currentAnimation.add(this, "Top", startTop + this.Height);
			_currentAnimation.run();
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			// Setting _closing before stopping playback keeps the player timer from restarting.
			_closing = true;
			mediaPlayer.Ctlcontrols.stop();
			AnimateOut();			
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			if (disposing)
			{
				_playerTimer.Dispose();
				_animationTimer.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VideoPlayer));
			this.panVideoPlayer = new System.Windows.Forms.Panel();
			this.mediaPlayer = new AxWMPLib.AxWindowsMediaPlayer();
			this.btnClose = new System.Windows.Forms.Button();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.panVideoPlayer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.mediaPlayer)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// panVideoPlayer
			// 
			this.panVideoPlayer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.panVideoPlayer.Controls.Add(this.mediaPlayer);
			this.panVideoPlayer.Enabled = false;
			this.panVideoPlayer.Location = new System.Drawing.Point(6, 28);
			this.panVideoPlayer.Name = "panVideoPlayer";
			this.panVideoPlayer.Size = new System.Drawing.Size(611, 377);
			this.panVideoPlayer.TabIndex = 1;
			// 
			// mediaPlayer
			// 
			this.mediaPlayer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mediaPlayer.Enabled = true;
			this.mediaPlayer.Location = new System.Drawing.Point(0, 0);
			this.mediaPlayer.Name = "mediaPlayer";
			this.mediaPlayer.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mediaPlayer.OcxState")));
			this.mediaPlayer.Size = new System.Drawing.Size(611, 377);
			this.mediaPlayer.TabIndex = 0;
			// 
			// btnClose
			// 
			this.btnClose.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnClose.Font = new System.Drawing.Font("Verdana", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnClose.Location = new System.Drawing.Point(266, 411);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 19);
			this.btnClose.TabIndex = 5;
			this.btnClose.Text = "Close";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(6, 6);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(16, 16);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 6;
			this.pictureBox1.TabStop = false;
			// 
			// VideoPlayer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(624, 441);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.panVideoPlayer);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "VideoPlayer";
			this.ShowInTaskbar = false;
			this.Text = "ExtendedNotifyWindow";
			this.panVideoPlayer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.mediaPlayer)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
