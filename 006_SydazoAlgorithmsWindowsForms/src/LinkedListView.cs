/*
 * Draws a LinkedList as a vertical column of 20-pixel boxes. Each box has a pointer cell on the
 * left and the node's text on the right, and blue arrows join one pointer cell to the next. The
 * fixed layout values come from the constants and from read-only properties. myUpdateBitmap walks
 * the list from a given node and draws boxes until the list ends or the next box would not fit; it
 * then returns the first node it did not draw. myDetectAndRemoveLoop finds the first node the list
 * reaches twice and calls Delete on the node just before it. Source accepts only a LinkedList or
 * null.
 */
namespace Sydazo.Algorithms.Windows.Forms {

	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;

	/// <summary>
	/// Sydazo.Algorithms.LinkedList クラスの要素をビットマップ化するクラスです。
	/// </summary>
	public partial class LinkedListView : VisualizationControl {

		/// <summary>
		/// 垂直 (上側) の余白を示す値
		/// </summary>
		const int TopMargin = 10;
		/// <summary>
		/// 左側の余白を示す値
		/// </summary>
		const int LeftMargin = 10;
		/// <summary>
		/// 右側の余白を示す値
		/// </summary>
		const int RightMargin = 10;
		/// <summary>
		/// 下側の余白を示す値
		/// </summary>
		const int BottomMargin = 0;


		/// <summary>
		/// このビューが表示するデータコレクションです
		/// </summary>
		private LinkedList myRoot;

		/// <summary>
		/// Designer component container, disposed in Dispose.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The base constructor has already hooked its own Paint handler, so both handlers run on
		/// each picture box paint, the base one first.
		/// </summary>
		public LinkedListView() {
			// この呼び出しは、Windows.Forms フォーム デザイナで必要です。
			InitializeComponent();

			// PictureBoxのPaintイベントが発生した時に実行するイベントハンドラを追加します
			myPictureBox.Paint += new PaintEventHandler(this.myPictureBox_Paint);
		}

		/// <summary>
		/// このプロパティは、メインフォームからソートするデータをセットするためのインターフェース
		/// として使用されます。
		/// </summary>
		override public Object Source {
			get { return myRoot; }
			set {
				// Any other type is rejected before the field changes; null detaches the list and
				// clears the combo box.
				if (value != null && !(value is LinkedList)) {
					throw new ArgumentException();
				}
				myRoot = (LinkedList)value;
				mySetControlEnabled(value);
				myPictureBox.Refresh();
			}
		}

		/// <summary> 
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// This runs even when disposing is false, so the bitmap is released on both disposal
			// paths.
			if ( myBitmap != null ) {
				myBitmap.Dispose();
			}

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
			this.SuspendLayout();
			// 
			// myPictureBox
			// 
			this.myPictureBox.Name = "myPictureBox";
			// 
			// LinkedListView
			// 
			this.AutoScroll = true;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Name = "LinkedListView";
			this.Size = new System.Drawing.Size(320, 256);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// モジュール単位でのリストの高さを指定するプロパティです。
		/// </summary>
		public int ListHeight {
			// Box height; the arrow and loop arithmetic assume 20 here.
			get {
				return 20;
			}
		}

		/// <summary>
		/// モジュール単位での矢印を含んだポインタを含むリストの矢印の部分のみの、横幅を指定するプロパティです。
		/// </summary>
		public int PointerWidth {
			// Width of the pointer cell at the left of each box; arrows start from its horizontal
			// centre.
			get {
				return 20;
			}
		}

		/// <summary>
		/// モジュール単位でのリストの縦方向の隙間の大きさを指定するプロパティです。
		/// </summary>
		public int ListMargin {
			// Vertical gap between boxes, so each box starts ListHeight+ListMargin = 30 pixels
			// below the last.
			get {
				return 10;
			}
		}

		/// <summary>
		/// リストの列の横幅を指定するプロパティです。
		/// </summary>
		public int ColWidth {
			get {
				return 120;
			}
		}

		/// <summary>
		/// リスト列と列の間の隙間を指定するプロパティです。
		/// </summary>
		public int ColMargin {
			get {
				return 20;
			}
		}

		/// <summary>
		/// 対象のリストオブジェクトを解析し、Bitmap処理系で用いることのできるGraphicsクラス上に
		/// リストを描画します。
		/// </summary>
		/// <param name="g">描画先のグラフィックスオブジェクト</param>
		/// <param name="root">描画するリストの先頭（ルートノード）となるオブジェクト</param>
		/// <param name="rect">領域を示すのに使用されるRectangle構造体</param>
		/// <returns>リストがControl内に収まりきらなかった時に、残りのノードを返します</returns>
		private LinkedList myUpdateBitmap(Graphics g, LinkedList root, Rectangle rect) {
			// 初期化
			Rectangle viewRect = new Rectangle(rect.X, rect.Y, rect.Width, ListHeight);

			// Both the font and the pen are disposed by their using blocks on every return path.
			using (Font font = new Font("MS UI Gothic", 12, FontStyle.Regular)) {

				using (Pen blackPen = new Pen(Color.Black, 2)) {
					// The loop stops when the list ends or the next box's bottom would exceed
					// rect.Height. Example: with rect.Y 0 and height 184, boxes start at 0, 30 …
					// 150 (bottoms up to 170); the next would end at 200, so six nodes are drawn.
					LinkedList nextNode = root;

					// PictureBoxに描画できるルートのノードを順次描画していく
					while (nextNode != null && viewRect.Bottom <= rect.Height) {
						// The text starts just right of the pointer cell and 2 pixels below the
						// box top.
						RectangleF rectText = new RectangleF(
							new PointF(
								viewRect.Left + PointerWidth,
								viewRect.Y + 2
								),
							new Size(
								viewRect.Width - PointerWidth,
								viewRect.Height
								)
							);
						Rectangle rectArrow = new Rectangle(
							viewRect.Location,
							new Size(PointerWidth, viewRect.Height)
							);
			
						// A node whose Item equals String.Empty is drawn as a lone pointer cell
						// with the 2-pixel pen. Other nodes get a 2-pixel full box, green text and
						// a 1-pixel pointer cell.
						if (nextNode.Item != String.Empty) {
							// 1つ以上ノードが存在したら、文字とポインタの描画の両方を行う
							g.DrawRectangle( blackPen, viewRect );
							g.DrawString( nextNode.Item, font, Brushes.Green, rectText.X, rectText.Y );
							g.DrawRectangle( Pens.Black, rectArrow );
						} else {
							// 0リストであったら、ポインタの描画のみ
							g.DrawRectangle( blackPen, rectArrow );
						}

						// 次のノードの描画のために、矢印を引き、次のノードの描画位置へオフセットを構える
						if ((nextNode.Next != null) && viewRect.Bottom + ListHeight + ListMargin <= rect.Height) {
							// The arrow is drawn only when the next box will also fit. The target
							// is offset by ListHeight/2+ListMargin = 20, so the arrow runs from
							// the pointer centre (y+10) to y+30, the top of the next box.
							myDrawArrow(g, rectArrow, new Rectangle( rectArrow.X, rectArrow.Y + (ListHeight / 2) + ListMargin, rectArrow.Width, rectArrow.Height  ) );
						}
						viewRect.Offset(0, ListHeight + ListMargin);
						
						nextNode = nextNode.Next;
					}
					// Returns null when every node fit.
					return nextNode;	// 全て表示できなくなったノードを返す
				}
				
			}
		}

		/// <summary>
		/// 「始点 => 終点」の矢印を描画します。
		/// </summary>
		/// <param name="g">描画対象のGraphicsオブジェクト</param>
		/// <param name="from">矢印の始点となる場所が収められた矩形情報</param>
		/// <param name="to">矢印の終点となる場所が収められた矩形情報</param>
		private void myDrawArrow(Graphics g, Rectangle from, Rectangle to) {
			// 矢印端子の設定を行います
			using ( Pen pen = new Pen(Color.Blue, 3) ) {
				// ArrowAnchor puts the arrowhead at the end point, the box being pointed to.
				pen.EndCap = LineCap.ArrowAnchor;
				g.DrawLine( pen,
					new Point(from.X + (PointerWidth / 2), from.Y + (ListHeight / 2)),
					new Point(to.X + (PointerWidth / 2), to.Y + (ListHeight / 2))
					);
			}
		}

		/// <summary>
		/// 「始点 => 終点」の矢印を描画します。
		/// </summary>
		/// <param name="g">描画対象のGraphicsオブジェクト</param>
		/// <param name="from">矢印の始点となる場所を示すPoint構造体</param>
		/// <param name="to">矢印の終点となる場所を示すPoint構造体</param>
		private void myDrawArrowPoint(Graphics g, Point from, Point to) {
			// 矢印端子の設定を行います
			using ( Pen pen = new Pen(Color.Blue, 3) ) {
				pen.EndCap = LineCap.ArrowAnchor;
				g.DrawLine( pen, from, to );
			}
		}

		/// <summary>
		/// リストにループがあるか否かを調べ、ループがあればループの原因となるノードを削除するメソッドです。
		/// </summary>
		/// <param name="root">リストのルートノードとなるLinkedListオブジェクト</param>
		/// <returns>引数で渡されたルートノード</returns>
		private LinkedList myDetectAndRemoveLoop(LinkedList root) {
			// Keeps every visited node. Contains is a linear search, so the walk takes quadratic
			// time in the list length. Example: for A→B→C→B, the stack holds A, B, C when B comes
			// up again, so C is popped and deleted. Only the first repeat is handled, and the same
			// root reference is returned.
			Stack stack = new Stack();
			for (LinkedList tmp = root; tmp!=null; tmp=tmp.Next) {
				if (stack.Contains(tmp)) {
					LinkedList nodeToDelete = (LinkedList)stack.Pop();
					nodeToDelete.Delete();
					break;
				} else {
					stack.Push(tmp);
				}
			}
			return root;
		}

	}

}
