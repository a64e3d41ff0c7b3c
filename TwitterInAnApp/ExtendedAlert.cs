/*
 * The pop-up that lists notifications: each notification's HTML under a heading for its kind, shown
 * in an embedded browser with the stylesheets of the page it came from. Like BasicAlert it is a
 * borderless, topmost window with rounded corners that slides in from the bottom of the parent's
 * screen without taking the focus; its Close button slides it out.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using HtmlAgilityPack;
using Transitions;

namespace TwitterInAnApp
{
	/// <summary>
	/// Unlike BasicAlert it has no timer: after sliding in it stays up until AnimateOut runs, from
	/// the Close button or from a caller.
	/// </summary>
	public class ExtendedAlert : Form
	{
		[System.Runtime.InteropServices.DllImport("Gdi32.dll", EntryPoint = "CreateRoundRectRgn")]
		private static extern IntPtr CreateRoundRectRgn(int nLeftRect, int nTopRect, int nRightRect, int nBottomRect, int nWidthEllipse, int nHeightEllipse);

		/// <summary>
		/// Set by Show and read by both animations to find the screen to slide on, so Show must run
		/// before AnimateOut.
		/// </summary>
		private Form _parentWindow = null;
		private ChromiumWebBrowser _notificationBrowser = null;
		/// <summary>
		/// Joined link tags that go into the head of every render; stays empty when the page has no
		/// head.
		/// </summary>
		private string _styleSheets = string.Empty;
		private bool _isInitialized = false;
		private Label lblTitle;
		private Panel panBrowser;
		private Button btnClose;

		/// <summary>
		/// SetupWindow must have run before Show or UpdateNotifications, because rendering loads
		/// into the browser that SetupWindow creates.
		/// </summary>
		public bool IsInitialized
		{
			get { return _isInitialized; }
		}

		public ExtendedAlert()
		{
			InitializeComponent();
		}

		protected override bool ShowWithoutActivation
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Keeps the stylesheet links of the page's head, so the notifications show in the page's own
		/// styles, and makes the browser that shows them.
		/// </summary>
		public void SetupWindow(string pageSource)
		{
			var document = new HtmlAgilityPack.HtmlDocument();
			document.LoadHtml(pageSource ?? string.Empty);

			HtmlNode head = document.DocumentNode.Descendants("head").FirstOrDefault();

			if (head != null)
			{
				// rel is lowered and then searched, so "Stylesheet" and "alternate stylesheet"
				// also match; OuterHtml keeps each whole tag, href included.
				_styleSheets = string.Concat(head.Descendants("link")
					.Where(link => link.GetAttributeValue("rel", string.Empty).ToLower().Contains("stylesheet"))
					.Select(link => link.OuterHtml));
			}

			_notificationBrowser = new ChromiumWebBrowser(string.Empty)
			{
				RequestHandler = new RequestHandler(),
				Dock = DockStyle.Fill
			};

			panBrowser.Controls.Add(_notificationBrowser);

			_isInitialized = true;
		}

		public void Show(Form parentWindow, List<NotificationParser.Notification> notifications)
		{
			_parentWindow = parentWindow;

			// Renders and themes before placing the window. MoveWindow sets Top to the bottom of
			// the working area, so the window starts just off screen and AnimateIn slides it up.
			RenderNotifications(notifications);

			Theme.ApplyTheme(this);

			MoveWindow(parentWindow);

			// Create 20px rounded corners
			Region = Region.FromHrgn(CreateRoundRectRgn(0, 0, Width, Height, 20, 20));

			TopMost = true;

			if (!Visible)
			{
				Show();
			}

			AnimateIn();
		}

		public void UpdateNotifications(List<NotificationParser.Notification> notifications)
		{
			RenderNotifications(notifications);
		}

		/// <summary>
		/// Places the window just below the bottom right of the working area of the parent's screen.
		/// </summary>
		public void MoveWindow(Form parentWindow)
		{
			Rectangle workingArea = Screen.FromControl(parentWindow).WorkingArea;

			// With a working area whose right edge is 1920 and a window 400 wide, Left is 1920 -
			// 400 - 20 = 1500.
			Left = workingArea.Right - Width - 20;
			Top = workingArea.Bottom;
		}

		private void RenderNotifications(List<NotificationParser.Notification> notifications)
		{
			var html = new StringBuilder();

			html.AppendFormat("<html><head>{0}</head><body>", _styleSheets);

			foreach (NotificationParser.Notification notification in notifications)
			{
				// Only the heading is encoded; each notification's Html goes in as it is, so its
				// markup renders.
				html.AppendFormat("<section><h3>{0}</h3><article>{1}</article></section>", WebUtility.HtmlEncode(GetHeading(notification.Source)), notification.Html);
			}

			html.Append("</body></html>");

			// Loading under this address gives relative hrefs in the copied link tags a base to
			// resolve against.
			_notificationBrowser.LoadHtml(html.ToString(), "http://twitterinanapp/");
		}

		private static string GetHeading(NotificationParser.Notification.Method method)
		{
			switch (method)
			{
				case NotificationParser.Notification.Method.Mention:
					return "Mention";
				case NotificationParser.Notification.Method.QuoteTweet:
					return "Quoted Tweet";
				case NotificationParser.Notification.Method.Favourite:
					return "Favorite";
				case NotificationParser.Notification.Method.Follower:
					return "New Follower";
				case NotificationParser.Notification.Method.Retweet:
					return "Retweet";
				case NotificationParser.Notification.Method.Message:
					return "Message";
				case NotificationParser.Notification.Method.Facebook:
					return "Facebook";
				default:
					return "Notification";
			}
		}

		#region Animation Methods

		private void AnimateIn()
		{
			Rectangle workingArea = Screen.FromControl(_parentWindow).WorkingArea;

			var animation = new Transition(new TransitionType_Acceleration(1000));
			// Over one second, accelerating, Top moves to Bottom - Height, so the lower edge meets
			// the bottom of the working area.
			animation.add(this, "Top", workingArea.Bottom - Height);
			animation.run();
		}

		public void AnimateOut()
		{
			Rectangle workingArea = Screen.FromControl(_parentWindow).WorkingArea;

			var animation = new Transition(new TransitionType_Acceleration(1000));
			animation.TransitionCompletedEvent += AnimationOutComplete;
			// Moves Top a full height past the bottom, so the window is out of sight before
			// AnimationOutComplete hides it.
			animation.add(this, "Top", workingArea.Bottom + Height);
			animation.run();
		}

		private void AnimationOutComplete(object sender, Transition.Args args)
		{
			Hide();
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			AnimateOut();
		}

		#endregion

		#region Designer

		private void InitializeComponent()
		{
			lblTitle = new Label();
			panBrowser = new Panel();
			btnClose = new Button();
			SuspendLayout();

			// lblTitle
			lblTitle.Font = new Font("Verdana", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			lblTitle.Location = new Point(6, 6);
			lblTitle.Name = "lblTitle";
			lblTitle.Size = new Size(388, 18);
			lblTitle.Text = "New Activity";

			// panBrowser
			panBrowser.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			panBrowser.Location = new Point(6, 28);
			panBrowser.Name = "panBrowser";
			panBrowser.Size = new Size(388, 436);

			// btnClose
			btnClose.Anchor = AnchorStyles.Bottom;
			btnClose.Cursor = Cursors.Hand;
			btnClose.FlatStyle = FlatStyle.Flat;
			btnClose.Font = new Font("Verdana", 6F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			btnClose.Location = new Point(162, 470);
			btnClose.Name = "btnClose";
			btnClose.Size = new Size(75, 19);
			btnClose.Text = "Close";
			btnClose.Click += btnClose_Click;

			// ExtendedAlert
			ClientSize = new Size(400, 495);
			Controls.Add(lblTitle);
			Controls.Add(panBrowser);
			Controls.Add(btnClose);
			Font = new Font("Verdana", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			FormBorderStyle = FormBorderStyle.None;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ExtendedAlert";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			Text = "New Activity";
			ResumeLayout(false);
		}

		#endregion Designer
	}
}
