/*
 * Draws a chained hash table into an off-screen bitmap and copies that bitmap to the picture box
 * whenever the box paints. Setting Source stores the table, updates control state and refreshes
 * the box, which raises Paint. The Paint handler sizes and clears the bitmap, then calls myPaint.
 * myPaint reads the table's private bucket array by reflection and draws an index column, one cell
 * per bucket and each bucket's chain of nodes to the right. The last accessed bucket and element
 * are drawn in red.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.Drawing.Text;
using System.Drawing.Drawing2D;

namespace Sydazo.Algorithms.Windows.Forms
{
	/// <summary>開番地法ハッシュテーブルの可視化表示を行います。</summary>
	public class OpenHashtableView : VisualizationControl
	{
		/// <summary>可視化表示対象のハッシュテーブル。</summary>
		OpenHashtable myTable;
		System.ComponentModel.Container components = null;

		public OpenHashtableView()
		{
			InitializeComponent();
			// Drawing happens only in this handler, so any change to the table shows after Refresh
			// or another paint.
			myPictureBox.Paint += new System.Windows.Forms.PaintEventHandler(this.myPictureBox_Paint);
		}
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if( components != null ) components.Dispose();
			base.Dispose( disposing );
		}
		
		private void InitializeComponent()
		{
			this.Name = "UserControl1";
			this.Size = new System.Drawing.Size(264, 216);
		}

		private void myPaint(Graphics g)
		{
			Color blueColor = Color.Blue;
			Color blackColor = Color.Black;
			Brush blackBrush = Brushes.Black;
			Color redColor = Color.Red;
			Brush redBrush = Brushes.Red;
			// Counts the 26-pixel rows that fit below the 10-pixel top margin; a 216-pixel-high
			// bitmap gives (206 / 26) + 1 = 8 rows, which is then capped at the bucket count.
			int verticalCount = (myBitmap.Height - 10) / 26 + 1;

			// The field is looked up by name at run time, so renaming myBuckets in OpenHashtable
			// makes this call throw rather than fail to compile.
			Type type = myTable.GetType();
			
			// ハッシュテーブルからmyBucketsフィールド（内部用の配列）を取得する
			LinkedList[] lists =
				(LinkedList[])(type.InvokeMember("myBuckets",
				BindingFlags.GetField | BindingFlags.NonPublic | BindingFlags.Instance, null, myTable, null));

			if (verticalCount > lists.Length)
			{
				verticalCount = lists.Length;
			}

			Pen boldPen = new Pen(blackColor, 2);
			Pen boldRedPen = new Pen(redColor, 3);
			Pen boldBluePen = new Pen(blueColor, 3);
			boldBluePen.EndCap = LineCap.ArrowAnchor;
			Pen thinPen = new Pen(blackColor, 1);
			Pen thinRedPen = new Pen(redColor, 3);

			// 轴（インデックス）を表示する
			RectangleF indexRectF = new Rectangle(new Point(10, 10 + 4), new Size(25, 26));
			Font arialFont = new Font("Arial", 12);
			Font msuiFont = new Font("MS UI Gothic", 12);

			// １マスの領域を定義
			Rectangle rectangle = new Rectangle(new Point(10 + 25, 10), new Size(20, 26));

			Rectangle rectanglesRect = new Rectangle(new Point(10 + 25, 10), new Size(20, 26 * verticalCount));
			// A bold outer frame around all bucket cells, drawn before the per-row borders.
			g.DrawRectangle(boldPen, rectanglesRect);

			// 各ハッシュ値による枠線とインデックスを表示する
			for (int i = 0; i < verticalCount; i++)
			{
				string index = string.Format("{0:D2}", i);
				if (i == myTable.LastAccessBucketIndex)
				{//直近アクセスしたバケットはインデックスが赤字
					g.DrawString(index, arialFont, redBrush, indexRectF);
				}
				else
				{//それ以外のインデックスは黒字
					g.DrawString(index, arialFont, blackBrush, indexRectF);
				}
				indexRectF.Offset(0, 26);		// 軸の座標を修正
				
				if (i == myTable.LastAccessBucketIndex)
				{//直近アクセスしたバケットは赤枠
					g.DrawRectangle(thinRedPen, rectangle);
				}
				else if (Math.Abs(i - myTable.LastAccessBucketIndex) >= 2)
				{//直近アクセスしたバケットの隣条件でないバケットは線を細く
					g.DrawRectangle(thinPen, rectangle);
				}

				rectangle.Offset(0, 26);
			}

			// 各行のリストの内容と連結矢印を表示する
			for (int j = 0; j < verticalCount; j++)
			{
				// Each bucket holds the head node of its chain; a null bucket draws nothing.
				LinkedList list = lists[j];
				int w = 0;
				// Node w of row j is placed 120 pixels per step to the right. For w = 0 and j = 1,
				// the arrow runs from (45, 49) to (65, 49), the node box spans (65, 39) to (175,
				// 59), and the divider sits at x = 155. This leaves a 90-pixel text area and a
				// 20-pixel link part.
				while (list != null)
				{
					// 矢印の始点位置を特定
					Point startArrowPoint = new Point(35 + 10 + 120 * w, 23 + 26 * j);
					// 矢印の終点位置を特定
					Point endArrowPoint = new Point(startArrowPoint.X + 10 + 10, startArrowPoint.Y);
					// 短径リンクリスト枠の左上位置を特定
					Point outerRectLeftTop = new Point(endArrowPoint.X, endArrowPoint.Y - 10);
					// 短径リンクリスト枠のサイズを特定
					Size outerRectSize = new Size(110, 20);
					// 短径リンクリストの終点を特定
					Point nodeEndPoint = new Point(outerRectLeftTop.X + 90, outerRectLeftTop.Y);
					// 短径リンクリストの始点を特定
					Point nodeStartPoint = new Point(nodeEndPoint.X, nodeEndPoint.Y + 20);
					// 文字の描画開始位置を特定
					Point stringPoint = new Point(outerRectLeftTop.X, outerRectLeftTop.Y + 1);
					// 文字を描画する枠のサイズを特定
					Size stringRectSize = new Size(90, 20);
					
					// 最終アクセスノード内に存在したら
					if (list.Item == myTable.LastAccessElement.Item)
					{
						// 矢印の始点から終点にかけて太さがあり色が青い線を引く
						g.DrawLine(boldBluePen, startArrowPoint, endArrowPoint);
						// 終点から短径リンクリスト枠を太さがあり色が赤の線でを表示する
						g.DrawRectangle(boldRedPen, new Rectangle(outerRectLeftTop, outerRectSize));
						// 短径リスト枠内に太さがあり色が赤い線を引く
						g.DrawLine(thinRedPen, nodeStartPoint, nodeEndPoint);
						// 短径リスト枠内に文字を描く
						g.DrawString(list.Item, msuiFont, redBrush, new RectangleF(stringPoint, stringRectSize));
					}
					// 最終アクセスしたノードでないなら
					else 
					{
						// 矢印の始点から終点にかけて太さがあり色が青い線を引く
						g.DrawLine(boldBluePen, startArrowPoint, endArrowPoint);
						// 終点から短径リンクリスト枠を太さがあり色が黒の線でを表示する
						g.DrawRectangle(boldPen, new Rectangle(outerRectLeftTop, outerRectSize));
						// 短径リスト枠内に細色が黒い線を引く
						g.DrawLine(thinPen, nodeStartPoint, nodeEndPoint);
						// 短径リスト枠内に文字を描く
						g.DrawString(list.Item, msuiFont, blackBrush, new RectangleF(stringPoint, stringRectSize));
					}
					
					// 次のノードへ進む
					list = list.Next;
					w++;	// 折り返し処理用の枠内位置加算
				}
			}

			// 用いた描画用ツール類を、 対応する Dispose メソッドを使ってすべて処理してしまいます
			arialFont.Dispose();
			msuiFont.Dispose();
			boldPen.Dispose();
			boldRedPen.Dispose();
			boldBluePen.Dispose();
			thinPen.Dispose();
			thinRedPen.Dispose();
		}

		public override object Source
		{
			get
			{
				return myTable;
			}
			set
			{
				// Null is accepted and clears the view, because the Paint handler returns before
				// drawing.
				if (value != null && !(value is OpenHashtable))
				{
					throw new ArgumentException();	// 例外の発生
				}
				myTable = (OpenHashtable)value;
				mySetControlEnabled(value);		// コントロールの使用可否指定
				myPictureBox.Refresh();			// ピクチャーボックスを再描画
			}
		}

		private void myPictureBox_Paint(object sender, PaintEventArgs e)
		{
			// The bitmap always matches the picture box size, so the coordinates in myPaint map
			// one to one onto the box.
			if (myBitmap == null)
			{	// 非常事態（NULL）
				myBitmap = new Bitmap(myPictureBox.Width, myPictureBox.Height);
			}
			else if (myBitmap.Size != myPictureBox.Size)
			{	// ビットマップサイズがピクチャーボックスのサイズでないかったら破棄して再生成する
				myBitmap.Dispose();		// 解放
				myBitmap = new Bitmap(myPictureBox.Width, myPictureBox.Height);
			}

			if (myTable == null)
			{	// ハッシュテーブルがないなら終わり
				return;
			}


			// 編集先（編集したデータはビットマップに記録されます）
			Graphics g = Graphics.FromImage(myBitmap);
			// The bitmap is reused between paints, so without clearing it the old chains would
			// remain under the new ones.
			g.Clear(myPictureBox.BackColor);
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

			//エントリーの可視化呼び出し
			myPaint(g);

			// ビットマップを指定位置に描画する
			Rectangle destination = new Rectangle(new Point(0, 0), myBitmap.Size);
			e.Graphics.DrawImage(myBitmap, destination);

			// Only the Graphics object is released here; the bitmap is kept for the next paint.
			g.Dispose();
		}
	}
}
