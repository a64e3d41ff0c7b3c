/*
 * A small fixed dialog with the program's name and version. Closing it hides it, so it opens again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TwitterInAnApp
{
	public class About : Form
	{
		private Label lblTitle;
		private Label lblVersion;
		private Button btnClose;

		public About()
		{
			InitializeComponent();

			FormClosing += About_FormClosing;
		}

		/// <summary>
		/// Only a close by the user is cancelled and turned into Hide, so the same instance can be
		/// shown again; closes for other reasons, such as the application exiting, go ahead.
		/// </summary>
		private void About_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
		}

		public void Show(Form owner, string version)
		{
			lblVersion.Text = string.Format("Version {0}", version);

			Theme.ApplyTheme(this);

			MoveWindow(owner);

			if (!Visible)
			{
				Show(owner);
			}

			BringToFront();
		}

		public void MoveWindow(Form parent)
		{
			// Centres over the parent: a parent at Left 100 and 600 wide, with this dialog 320
			// wide, gives Left 100 + (600 - 320) / 2 = 240; Top works the same way with heights.
			Location = new Point(parent.Left + (parent.Width - Width) / 2, parent.Top + (parent.Height - Height) / 2);
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			Hide();
		}

		#region Designer

		private void InitializeComponent()
		{
			lblTitle = new Label();
			lblVersion = new Label();
			btnClose = new Button();
			SuspendLayout();

			// lblTitle
			lblTitle.Font = new Font("Verdana", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			lblTitle.Location = new Point(12, 15);
			lblTitle.Name = "lblTitle";
			lblTitle.Size = new Size(276, 24);
			lblTitle.Text = "Twitter In An App";
			lblTitle.TextAlign = ContentAlignment.MiddleCenter;

			// lblVersion
			lblVersion.Location = new Point(12, 45);
			lblVersion.Name = "lblVersion";
			lblVersion.Size = new Size(276, 20);
			lblVersion.TextAlign = ContentAlignment.MiddleCenter;

			// btnClose
			btnClose.Location = new Point(112, 78);
			btnClose.Name = "btnClose";
			btnClose.Size = new Size(75, 23);
			btnClose.Text = "Close";
			btnClose.Click += btnClose_Click;

			// About
			AcceptButton = btnClose;
			CancelButton = btnClose;
			ClientSize = new Size(300, 113);
			Controls.Add(lblTitle);
			Controls.Add(lblVersion);
			Controls.Add(btnClose);
			Font = new Font("Verdana", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "About";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			Text = "About";
			ResumeLayout(false);
		}

		#endregion Designer
	}
}
