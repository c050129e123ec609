/*
 * Paints the linked list into a cached bitmap sized to the PictureBox, one column at a time, with
 * an arrow from the end of each column to the top of the next. The bitmap is then copied onto the
 * control.
 */
namespace Sydazo.Algorithms.Windows.Forms {

	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public partial class LinkedListView {

		/// <summary>
		/// PictureBoxのPaintイベントで、リストを列ごとに myBitmap に描画し、それを表示します。
		/// </summary>
		/// <param name="sender">イベント送出者</param>
		/// <param name="e">イベント引数</param>
		private void myPictureBox_Paint(object sender, PaintEventArgs e) {
			// With no list, the bitmap is freed and only the background is shown.
			if (myRoot == null) {
				if (myBitmap != null) {
					myBitmap.Dispose();
				}
				myBitmap = null;
				e.Graphics.Clear(this.BackColor);
				return;
			}
			// The bitmap is kept between paints and rebuilt only when it is missing or the box was
			// resized.
			if (myBitmap == null || myBitmap.Size != myPictureBox.Size) {
				if (myBitmap != null) {
					myBitmap.Dispose();
				}
				myBitmap = new Bitmap(myPictureBox.Width, myPictureBox.Height);
			}
			// This runs before the walks along Next below, which stop only at rest or null.
			myDetectAndRemoveLoop(myRoot);
			using (Graphics g = Graphics.FromImage(myBitmap)) {
				g.Clear(this.BackColor);
				LinkedList node = myRoot;
				int x = LeftMargin;
				// 収まらなかったノードは右隣の列へ続け、列の間を矢印で結びます
				while (node != null && x + ColWidth <= myBitmap.Width - RightMargin) {
					LinkedList rest = myUpdateBitmap(g, node, new Rectangle(x, TopMargin, ColWidth, myBitmap.Height - BottomMargin));
					int count = 0;
					for (LinkedList n = node; n != rest; n = n.Next) {
						count++;
					}
					// A column that fits no node would leave node unchanged and loop forever, so
					// drawing stops.
					if (count == 0) {
						break;
					}
					if (rest != null && x + 2 * ColWidth + ColMargin <= myBitmap.Width - RightMargin) {
						// y is the middle of the column's last node; for example, with count 3 it
						// is the third node's centre. The arrow leads to the first node of the
						// next column.
						int y = TopMargin + (count - 1) * (ListHeight + ListMargin) + ListHeight / 2;
						myDrawArrowPoint(g, new Point(x + ColWidth, y), new Point(x + ColWidth + ColMargin, TopMargin + ListHeight / 2));
					}
					node = rest;
					x += ColWidth + ColMargin;
				}
			}
			e.Graphics.DrawImage(myBitmap, new Rectangle(new Point(0, 0), myBitmap.Size));
		}
	}

}
