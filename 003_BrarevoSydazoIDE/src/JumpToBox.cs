using System;
using System.Drawing;
using System.Windows.Forms;

namespace Brarevo.SydazoIDE
{
	/// <summary>
	/// The jump to line dialog: a line number from 1 to MaxLines, OK and Cancel.
	/// </summary>
	public class JumpToBox : Form
	{
		private Label myLabel = new Label();
		private NumericUpDown myNumber = new NumericUpDown();
		private Button myOK = new Button();
		private Button myCancel = new Button();

		public JumpToBox()
		{
			Text = "指定行へジャンプ";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(240, 80);
			myLabel.SetBounds(10, 14, 110, 20);
			myNumber.SetBounds(120, 10, 110, 20);
			myNumber.Minimum = 1;
			myOK.SetBounds(70, 45, 75, 25);
			myOK.Text = "OK";
			myOK.DialogResult = DialogResult.OK;
			myCancel.SetBounds(155, 45, 75, 25);
			myCancel.Text = "キャンセル";
			myCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = myOK;
			CancelButton = myCancel;
			Controls.AddRange(new Control[] { myLabel, myNumber, myOK, myCancel });
			MaxLines = 1;
		}

		/// <summary>
		/// The last line the box allows.
		/// </summary>
		public int MaxLines
		{
			get { return (int)myNumber.Maximum; }
			set
			{
				myNumber.Maximum = value;
				myLabel.Text = "行番号 (1 - " + value + ")";
			}
		}

		/// <summary>
		/// The line shown when the box opens.
		/// </summary>
		public int DefaultLine
		{
			get { return (int)myNumber.Value; }
			set { myNumber.Value = value; }
		}

		/// <summary>
		/// The chosen line, 1-based, as text.
		/// </summary>
		public string NumberString
		{
			get { return ((int)myNumber.Value).ToString(); }
		}
	}
}
