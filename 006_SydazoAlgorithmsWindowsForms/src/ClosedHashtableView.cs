/*
 * Draws the cells of a ClosedHashtable as a grid of 100×20 boxes. Three-digit column indices run
 * across the top and each row's first cell index runs down the left. An occupied cell shows
 * "key/hash", and a deleted cell shows a red mark. The cell array is read by reflection from the
 * private field myHashtable. Each Paint resizes the shared bitmap to the picture box, clears it,
 * fills it through myClosedHashPaint and copies it to the screen.
 */
namespace Sydazo.Algorithms.Windows.Forms {

	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Reflection;

	/// <summary>
	/// ClosedHashtableクラスの要素を視覚化するユーザーコントロールです。
	/// </summary>
	public class ClosedHashtableView : VisualizationControl {

		/// <summary>
		/// The table being shown, or null when nothing is attached.
		/// </summary>
		private ClosedHashtable myTable;

		private IContainer components = null;

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public ClosedHashtableView() {
			// この呼び出しは、Windows.Forms フォーム デザイナで必要です。
			InitializeComponent();

			// PictureBoxのPaintイベントが発生した時に実行するイベントハンドラを追加します
			myPictureBox.Paint += new PaintEventHandler(this.myPictureBox_Paint);
		}

		/// <summary> 
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		public override Object Source {
			get {
				return myTable;
			}
			set {
				// Only a ClosedHashtable or null is accepted; any other type throws
				// ArgumentException before any state changes.
				if (value != null && !(value is ClosedHashtable)) {
					throw new System.ArgumentException();
				}
				myTable = (ClosedHashtable)value;
				mySetControlEnabled(myTable);
				myPictureBox.Refresh();
			}
		}

		private void myClosedHashPaint(Graphics g) {
			Font columnFont = new System.Drawing.Font("MS UI Gothic", 11F, FontStyle.Regular);
			Font deletedFont = new System.Drawing.Font("MS UI Gothic", 8F, FontStyle.Regular);
			Font rowFont = new System.Drawing.Font("Arial", 10F, FontStyle.Regular);

			// セルの矩形を管理
			ArrayList ary = new ArrayList();
			
			// 0 をセル幅に描画した時の横幅を計算する
			System.Drawing.StringFormat sf = new System.Drawing.StringFormat();
			System.Drawing.CharacterRange[] cha = new System.Drawing.CharacterRange[1];
			cha[0] = new System.Drawing.CharacterRange(0, 3);
			sf.SetMeasurableCharacterRanges(cha);
			RectangleF rectF = new System.Drawing.RectangleF(0.0F, 0.0F, 1000.0F, 1000.0F);
			// The width of "000" is used to centre the three-digit column headers on each
			// 100-pixel column.
			Region[] regions = g.MeasureCharacterRanges("000", rowFont, rectF, sf);
			RectangleF measuredRectF = regions[0].GetBounds(g);

			regions[0].Dispose();
			sf.Dispose();

			// 25 pixels are kept for the row labels and 10 for the margin. Example: a 376×184
			// bitmap gives (376-35)/100 = 3 columns and (184-30)/20+1 = 8 rows.
			int columnCapacity = (myBitmap.Width-25-10)/100;
			int rowCount = (myBitmap.Height-20-10)/20+1;

			// 配列の添字（列見出し）を描画
			for (int i=0; i<columnCapacity; i++) {
				// Centres the header on the column's middle, at 25+i*100+50.
				Point loc = new Point(
					25+i*100 + 50 - (int)measuredRectF.Width / 2,
					3
					);
				g.DrawString(String.Format("{0:D3}", i), rowFont, Brushes.Black, loc);
			}

			
			// 内部のハッシュテーブルを取得
			Type type = myTable.GetType();
			// InvokeMember with GetField returns the field's current array; it throws when no such
			// field exists.
			ClosedHashtable.Cell[] cArray =
				(ClosedHashtable.Cell[])type.InvokeMember(
					"myHashtable",
					BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField,
					null,
					myTable,
					null);

			// 行見出しを描画
			for (int i=0; i<rowCount; i++) {
				// Rows stop once their first index passes myTable.Cells.Length, while the inner
				// loop checks the reflected array's length.
				if (i*columnCapacity >= myTable.Cells.Length) {
					break;
				}
				// Example: with 3 columns, row 2 is labelled "006", the index of its first cell.
				String strValue = String.Format("{0:D3}", i*columnCapacity);
				Point loc = new Point(0, 20+i*20);
				g.DrawString(strValue, rowFont, Brushes.Black, loc);

				// この行の列を描画
				for (int j=0; j<columnCapacity; j++) {
					if (i*columnCapacity+j >= cArray.Length) {
						break;
					}

					// (textHeight-20)/2 moves each box up or down so the row label sits near the
					// box's vertical middle; with 16-pixel text, each box starts 2 pixels above
					// its row line.
					Point loc2 = new Point(25+j*100, 20+((int)measuredRectF.Height-20)/2 +i*20);
					Size size = new Size(100, 20);
					RectangleF rect = new Rectangle(loc2, size);
					ary.Add(rect);

					// Cells that are neither Deleted nor Occupied are drawn as empty boxes.
					switch (cArray[i*columnCapacity+j].CellState) {
						case ClosedHashtable.CellState.Deleted:
							loc2.Offset(5, 5);
							g.DrawString("削除済み", deletedFont, Brushes.Red, loc2);
							break;
						case ClosedHashtable.CellState.Occupied:
							// An occupied cell shows its key and hash value separated by "/".
							String strValue2 = cArray[i*columnCapacity+j].Word + "/" + cArray[i*columnCapacity+j].HashValue.ToString();
							loc2.Offset(2, 2);
							g.DrawString(strValue2, columnFont, Brushes.Black, loc2);
							break;
						default:
							break;
					}
				}
			}

			// DrawRectangles needs an array, so the collected ArrayList is copied into one.
			RectangleF[] rects = new RectangleF[ary.Count];
			ary.CopyTo(rects);
			using (Pen p = new Pen(Color.Black, 1.0F)) {
				// All cell outlines are drawn in one call after the text, using the rectangles
				// collected above. A view too small for one cell has none to draw.
				if (rects.Length > 0)
					g.DrawRectangles(p, rects);
			}

			columnFont.Dispose();
			deletedFont.Dispose();
			rowFont.Dispose();
		}

		private void myPictureBox_Paint(object sender, PaintEventArgs e) {
			if ( myBitmap == null) {
				myBitmap = new Bitmap(myPictureBox.Width, myPictureBox.Height);
			} else if (myBitmap.Size != myPictureBox.Size) {
				myBitmap.Dispose();
				myBitmap = new Bitmap(myPictureBox.Width, myPictureBox.Height);
			}

			// NULLがセットされていたら、このクラスは描画しない
			if (myTable == null) {
				// The bitmap is still resized when there is no table, but nothing is drawn onto
				// the screen.
				return;
			}

			// Bitmap => Graphics
			Graphics g = Graphics.FromImage( myBitmap );
			g.Clear( myPictureBox.BackColor );

			// ハードコピー時の画質を上げる
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
			
			// ビットマップ作成
			myClosedHashPaint(g);

			// ビットマップ描画
			Rectangle rect = new Rectangle(new Point(0,0), myBitmap.Size);
			// The bitmap was just sized to the picture box, so this draws it at 1:1.
			e.Graphics.DrawImage( myBitmap, rect );

			g.Dispose();
		}


	}

}
