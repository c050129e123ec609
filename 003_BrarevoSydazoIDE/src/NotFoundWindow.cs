using System;
using System.Drawing;
using System.Windows.Forms;

namespace Brarevo.SydazoIDE
{
	/// <summary>
	/// The balloon shown under the find box when a search finds nothing; it hides itself after Timeout ms.
	/// </summary>
	public class NotFoundWindow : Form
	{
		private Timer myTimer = new Timer();

		public NotFoundWindow()
		{
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			TopMost = true;
			BackColor = SystemColors.Info;
			ClientSize = new Size(200, 24);
			Label label = new Label();
			label.Dock = DockStyle.Fill;
			label.TextAlign = ContentAlignment.MiddleCenter;
			label.Text = "見つかりませんでした。";
			Controls.Add(label);
			myTimer.Tick += new EventHandler(myTimer_Tick);
		}

		/// <summary>
		/// How long the balloon stays, in milliseconds.
		/// </summary>
		public int Timeout
		{
			get { return myTimer.Interval; }
			set { myTimer.Interval = value; }
		}

		/// <summary>
		/// Shows the balloon just under <paramref name="control"/> without taking the focus.
		/// </summary>
		public void Show(Control control)
		{
			Location = control.PointToScreen(new Point(0, control.Height));
			myTimer.Stop();
			myTimer.Start();
			base.Show();
		}

		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}

		private void myTimer_Tick(object sender, EventArgs e)
		{
			myTimer.Stop();
			Hide();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				myTimer.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
