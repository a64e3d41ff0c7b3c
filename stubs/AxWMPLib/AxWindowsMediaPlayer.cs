/*
 * Plain stand-in for the Windows Media Player ActiveX control (a device, not served here). It keeps
 * the URL and shows it as text; play, pause and stop keep a state; the clip's duration and position
 * stay 0 and no error is reported.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace AxWMPLib
{
	public class AxWindowsMediaPlayer : Control, ISupportInitialize
	{
		public class Media
		{
			public double duration { get { return 0; } }
		}

		public class PlayerControls
		{
			public double currentPosition { get; set; }
			public Media currentItem { get; } = new Media();
			public string playState { get; private set; } = "stopped";

			public void play() { playState = "playing"; }
			public void pause() { playState = "paused"; }
			public void stop() { playState = "stopped"; }
		}

		public class PlayerError
		{
			public int errorCount { get { return 0; } }
		}

		private string _url = string.Empty;

		public AxHost.State OcxState { get; set; }
		public string uiMode { get; set; }
		public bool stretchToFit { get; set; }
		public PlayerControls Ctlcontrols { get; } = new PlayerControls();
		public PlayerError Error { get; } = new PlayerError();

		public string URL
		{
			get { return _url; }
			set
			{
				_url = value;
				Text = value;
				Invalidate();
			}
		}

		public void BeginInit() { }

		public void EndInit() { }

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			TextRenderer.DrawText(e.Graphics, _url, Font, ClientRectangle, ForeColor, TextFormatFlags.WordBreak);
		}
	}
}
