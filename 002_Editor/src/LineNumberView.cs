using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

using Brarevo.Services;

namespace Editor {
	public class LineNumberView : Panel {
		private int myVirtualTop = 0;
		private int myFontWidth, myFontHeight;

		public int VirtualTop {
			get {
				return myVirtualTop;
			}
			set {
				if (myVirtualTop != value) {
					myVirtualTop = value;
					Refresh();
				}
			}
		}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public LineNumberView() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		
			// パネルの内容が変わるときに再描画。
			// ちらつきが見られる WindowsMe 環境で試してみる。
			this.ResizeRedraw = true;

			SetStyle(ControlStyles.DoubleBuffer, false);
			SetStyle(ControlStyles.Opaque, false);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.Selectable, true);
		}

		public override Font Font {
			get { return base.Font; }
			set {
				base.Font = value;

				// Works on a clone of GenericTypographic, disposed after measuring, so the shared
				// instance is not altered. The clone measures trailing spaces, so the space has a width.
				using (StringFormat format = (StringFormat) StringFormat.Clone()) {
					format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
					string sample = " ";

					// N.B. ちょっとくらい文字が割れていても変ではないので、
					// そこは最速アルゴリズムで計算。
					CharacterRange[] ranges
						= new CharacterRange[1];
					ranges[0] = new CharacterRange(0, sample.Length);
					format.SetMeasurableCharacterRanges(ranges);

					Graphics grap = CreateGraphics();
					try {
						SizeF size = grap.MeasureString(sample, Font, 0x8000, format);
						// The truncated size of one space is used as the cell for every digit and
						// every row.
						myFontWidth = (int) size.Width;
						myFontHeight = (int) size.Height;
					} finally {
						if (grap != null) {
							grap.Dispose();
						}
					}
				}
			}
		}

		/// <summary>
		/// Gives the number of digits in i. For example, 9 gives 1, 10 gives 2 and 99 gives 2,
		/// since log10 of 100 is exactly 2.
		/// </summary>
		private int myGetFigures(int i) {
			// 0 を引くと -Infinity になるので。
			if (i == 0) {
				return 1;
			}

			return (int) Math.Ceiling(Math.Log10(i + 1));
		}

		public StringFormat StringFormat {
			get { return StringFormat.GenericTypographic; }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.Font = new Font("ＭＳ ゴシック", 
				9F, 
				System.Drawing.FontStyle.Regular, 
				System.Drawing.GraphicsUnit.Point, 
				((System.Byte)(128)));
		}
		#endregion

		protected override void OnPaint(PaintEventArgs e) {
			// Without a measured row height there is nothing to lay out, and the divisions below
			// would fail.
			if (myFontHeight == 0) {
				return;
			}
			// Width is sized for the page's row count plus one. For example, a height of 300 with
			// rows of 12 gives 25 rows, so 2 digits.
			int pageLineCount = Height / myFontHeight;
			int figures = myGetFigures(pageLineCount + 1);

			// Centers a block of that many digit cells.
			int leftMargin = (Width - myFontWidth * figures) / 2;

			// Maps the clip rectangle to scrolled row indices. For example, VirtualTop 120 with
			// rows of 12 and a clip top of 0 gives row 10, drawn as 11.
			int beginningNumber = (e.ClipRectangle.Top + myVirtualTop) / myFontHeight;
			int endNumber = (e.ClipRectangle.Bottom + myVirtualTop) / myFontHeight + 1;

			SolidBrush brush = new SolidBrush(ForeColor);
			for (int i = beginningNumber; i < endNumber; i++) {
				// Right-aligns the numbers by shifting them one cell per missing digit.
				int paddingLength = figures - myGetFigures(i + 1);
				string rendered = (i + 1).ToString();
				e.Graphics.DrawString(rendered, Font,
					brush,
					myFontWidth * paddingLength + leftMargin,
					i * myFontHeight - myVirtualTop);
			}
			brush.Dispose();

			// Dashed borders on both edges, drawn only over the clip range.
			Pen linePen = new Pen(Color.FromKnownColor(KnownColor.ControlDark));
			linePen.DashPattern = new float[] {2.0F, 2.0F};
			e.Graphics.DrawLine(linePen, 0, e.ClipRectangle.Top,
				0, e.ClipRectangle.Bottom);
			e.Graphics.DrawLine(linePen, Width - 1, e.ClipRectangle.Top,
				Width - 1, e.ClipRectangle.Bottom);
			linePen.Dispose();
		}
	}
}
