/*
 * Draws a binary tree into the shared bitmap and paints that bitmap onto the picture box. Setting
 * Source stores the root node, switches the selector controls and refreshes the control. Each
 * Paint first makes myBitmap match the picture box size, then redraws the whole tree through
 * updateBitmap. paintToGraphics then recurses: each child gets half of its parent's width and the
 * height left below one node row. With no source, the bitmap is disposed and the area is cleared.
 */
namespace Sydazo.Algorithms.Windows.Forms {
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// 二分木クラス（BinaryTreeNodeBase）の要素を視覚化するコントロールです。
	/// </summary>
	public class BinaryTreeView : VisualizationControl {

		/// <summary>
		/// 二分木クラスの要素を描画する際のノードの横幅です。
		/// </summary>
		const int myNodeWidth = 24;
		/// <summary>
		/// 二分木クラスの要素を描画する際のノードの高さです。
		/// </summary>
		const int myNodeHeight = 22;
		/// <summary>
		/// 一定の位置に見やすいように二分木クラスの要素を描画するために必要な、定数値のパディングです。
		/// </summary>
		const int myNodePadding = 2;

		/// <summary>
		/// The tooltip asks the user to widen the view, because paintToGraphics stops drawing
		/// children once a subtree's area is narrower than 50 pixels.
		/// </summary>
		private System.Windows.Forms.ToolTip toolTip1;
		/// <summary>
		/// Owns the tooltip, which Dispose releases.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// このビューが表示する二分木のルートノードです。
		/// </summary>
		private BinaryTreeNodeBase mySource;

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public BinaryTreeView() {
			// この呼び出しは、Windows.Forms フォーム デザイナで必要です。
			InitializeComponent();

			// PictureBoxのPaintイベントが発生した時に実行するイベントハンドラを追加します
			myPictureBox.Paint += new PaintEventHandler(myPictureBox_Paint);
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
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			this.toolTip1.SetToolTip(this.myPictureBox, "すべてのノードが表示されない場合は、横幅を広げてみて下さい");
			this.Name = "BinaryTreeView";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// PictureBoxが更新された時に、このイベントハンドラが呼ばれます。Paintイベントで
		/// 更新された場合、e.Graphicsオブジェクトに対して描画したり、新しいBitmapオブジェクトを
		/// 作成した場合は、それをmyBitmapにセットします。
		/// </summary>
		/// <param name="sender">イベント送出者</param>
		/// <param name="e">イベント引数</param>
		private void myPictureBox_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
			// 二分木クラスのオブジェクトを取得します
			if ( mySource != null ) {

				// 描画先となるビットマップオブジェクトにNULLが代入されていたら、ここで初期化します
				if (myBitmap == null) {
					// The bitmap is kept at exactly the picture box size, so the DrawImage call
					// below copies it pixel for pixel without scaling.
					myBitmap = new Bitmap(myPictureBox.Size.Width, myPictureBox.Size.Height);
				} else {
					// ビットマップサイズとコントロールサイズの食い違いがないかチェックします
					if (myPictureBox.Size != myBitmap.Size) {
						// もし、食い違いがあったなら、新しいビットマップオブジェクトを作ります
						myBitmap.Dispose();
						// After a resize, the old bitmap is disposed before it is replaced, so its
						// GDI+ memory is freed.
						myBitmap = new Bitmap(myPictureBox.Size.Width, myPictureBox.Size.Height);
					}
				}
				// The tree is redrawn on every paint, even when the size has not changed, so
				// changes to the nodes since the last paint appear.
				updateBitmap(myBitmap);

			} else {
				if (myBitmap !=null ) {
					myBitmap.Dispose();
				}
				// A null bitmap tells the drawing step below to clear the area instead.
				myBitmap = null;

			}

			// 画像を描画
			if (myBitmap != null ) {
				Rectangle rect = new Rectangle(new Point(0,0), myPictureBox.Size);
				Rectangle srcRect = new Rectangle(new Point(0,0), myBitmap.Size);
				e.Graphics.DrawImage( myBitmap, rect, srcRect, GraphicsUnit.Pixel );
			} else {
				e.Graphics.Clear(this.BackColor);
			}
		}

		/// <summary>
		/// The cast throws InvalidCastException for anything that is not a BinaryTreeNodeBase; null
		/// is accepted and empties the view.
		/// </summary>
		public override Object Source {
			get {
				return mySource;
			}
			set {
				mySource = (BinaryTreeNodeBase)value;
				mySetControlEnabled(value);
				this.Refresh();
			}
		}

		/// <summary>
		/// Needs mySource to be non-null; the Paint handler checks this before calling.
		/// </summary>
		private void updateBitmap(Bitmap bitmap) {
			// 矩形情報構築
			Rectangle rect = new Rectangle(new Point(0,0), bitmap.Size);

			// ノードルートからビューを作成
			// Graphicsクラス
			using (Graphics g = Graphics.FromImage( bitmap )) {
				g.Clear( this.BackColor );
				Font font = new Font("MS UI Gothic", 8, FontStyle.Regular );
				// 図形を滑らかに出力できるように設定
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

				// 値が int.MinValue のノードは描画せず、その右側の部分木を描画します
				if (mySource.Value == int.MinValue) {
					// A hidden int.MinValue root with no right child leaves the bitmap blank.
					if (mySource.Right!=null) {
						paintToGraphics(mySource.Right, g, font, rect);
					}
				} else {
					paintToGraphics(mySource, g, font, rect);
				}
				font.Dispose();
			}
		}

		/// <summary>
		/// 二分木構造のコレクションを描画する際に再帰的に呼び出されるメソッドです。
		/// </summary>
		/// <param name="node">ルートのBinaryTreeNodeクラスオブジェクト</param>
		/// <param name="g">描画先のGraphicsクラスオブジェクト</param>
		/// <param name="font">ノードに描画する文字に適用するフォントクラスオブジェクト</param>
		/// <param name="rect">描画領域を示すのに使用されるRectangle構造体</param>
		private void paintToGraphics(BinaryTreeNodeBase node, Graphics g, Font font, Rectangle rect) {
			// The pens are created on each recursive call and disposed at its end.
			Pen gray = new Pen(Color.Gray, 1);
			Pen blue = new Pen(Color.Blue, 1);
			Pen red = new Pen(Color.Red, 1);

			// これから描画すべき矩形
			Rectangle rectLeft = new Rectangle(
				rect.Left,
				rect.Top + myNodeHeight,
				rect.Width / 2,
				rect.Height - myNodeHeight
				);
			// Example: a 400-wide rect gives two 200-wide child areas, at Left and at Left+200,
			// each starting 22 pixels lower and 22 pixels shorter.
			Rectangle rectRight = new Rectangle(
				rect.Left + rect.Width / 2,
				rect.Top + myNodeHeight,
				rect.Width / 2,
				rect.Height - myNodeHeight
				);
			
			// ノードの描画
			g.DrawEllipse(
				gray,
				rect.Left + (rect.Width - myNodeWidth) / 2,
				rect.Top,
				myNodeWidth,
				myNodeHeight
				);

			// ノード内の数字の描画
			// 文字列の大きさを測定し、ノードの中央に来るように描画します
			String strN = node.ToString();
			System.Drawing.StringFormat sf = new System.Drawing.StringFormat();
			System.Drawing.CharacterRange[] cha = new System.Drawing.CharacterRange[1];
			// Only the first three characters are measured, and the text is centred by their
			// width.
			cha[0] = new System.Drawing.CharacterRange(0, 3);
			sf.SetMeasurableCharacterRanges(cha);
			RectangleF rectF = new System.Drawing.RectangleF(0.0F, 0.0F, 1000.0F, 1000.0F);
			System.Drawing.Region[] regions = g.MeasureCharacterRanges(strN, font, rectF, sf);
			RectangleF measuredRectF = regions[0].GetBounds(g);
			regions[0].Dispose();
			sf.Dispose();
			// The offset 11 is half of myNodeHeight, so the text's vertical centre sits on the
			// ellipse's centre line.
			g.DrawString(
				strN,
				font,
				Brushes.Black,
				rect.Left + rect.Width/2 - (measuredRectF.Width / 2f),
				rect.Top + 11 - (measuredRectF.Height / 2f)
				);

			// With a 400-pixel root area, the widths run 400, 200, 100, 50, 25, so five levels are
			// drawn and nodes in 25-wide areas get no children.
			if (rect.Width >= 50) {

				// 左側描画
				if (node.Left != null ) {
					paintToGraphics(node.Left, g, font, rectLeft);
					// The red line runs from just left of the ellipse (12 is half of myNodeWidth),
					// at mid-height, to above the left child's centre, which lies a quarter of the
					// way across this rect. It is drawn after the recursion, so it lies over the
					// subtree.
					g.DrawLine(red, rect.Left + rect.Width / 2 - 12 - 1, rect.Top + 11, rect.Left + rect.Width / 4, rectLeft.Top-1);
				}
 
				// 右側描画
				if (node.Right != null ) {
					paintToGraphics(node.Right, g, font, rectRight);
					// Mirrors the left link: it starts just right of the ellipse and ends above
					// the right child's centre, three quarters of the way across.
					g.DrawLine(blue, rect.Left + rect.Width / 2 + 12 + 1, rect.Top + 11, rect.Left + rect.Width * 3 / 4, rectRight.Top-1);
				}

			}

			// 後始末
			gray.Dispose();
			blue.Dispose();
			red.Dispose();
		}
	}

}
