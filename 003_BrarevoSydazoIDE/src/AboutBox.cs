using System;
using System.Drawing;
using System.Windows.Forms;

namespace Brarevo.SydazoIDE
{
	/// <summary>
	/// The about dialog: the version information view and an OK button.
	/// </summary>
	public class AboutBox : Form
	{
		public AboutBox()
		{
			Text = "バージョン情報";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(316, 140);
			VersionInfoView info = new VersionInfoView();
			info.SetBounds(10, 10, 296, 88);
			Button ok = new Button();
			ok.SetBounds(231, 105, 75, 25);
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			AcceptButton = ok;
			CancelButton = ok;
			Controls.AddRange(new Control[] { info, ok });
		}
	}
}
