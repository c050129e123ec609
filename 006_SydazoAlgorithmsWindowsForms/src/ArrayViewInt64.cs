namespace Sydazo.Algorithms.Windows.Forms {
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// 整数型一次元配列（int[]）の要素を視覚化するユーザーコントロールです。
	/// </summary>
	public class ArrayViewInt64 : VisualizationControl {

		private int[] myArray = null;
		private bool myBitmapIsLargerThanControl = false;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public ArrayViewInt64() {
			// この呼び出しは、Windows.Forms フォーム デザイナで必要です。
			InitializeComponent();

			// PictureBoxのPaintイベントが発生した時に実行するイベントハンドラを追加します
			myPictureBox.Paint += new PaintEventHandler(this.myPictureBox_Paint);
			myPictureBox.SizeChanged += new EventHandler(this.myPictureBox_SizeChanged);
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
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Name = "ArrayViewInt64";
			this.Size = new System.Drawing.Size(192, 192);
		}
		#endregion

		/// <summary>
		/// このプロパティは、メインフォームからソートするデータをセットするためのインターフェース
		/// として使用されます。
		/// </summary>
		override public Object Source {

			get {
				return myArray;
			}

			set {
				this.myArray = (int[]) value;
				mySizeCompare();
				mySetControlEnabled(value);
				myPictureBox.Refresh();
			}
		}

		/// <summary>
		/// PictureBoxのサイズが変更された時に、PictureBoxのサイズとデータの個数を比較し直します。
		/// </summary>
		/// <param name="sender">イベント送出者</param>
		/// <param name="e">イベント引数</param>
		private void myPictureBox_SizeChanged(object sender, System.EventArgs e) {
			mySizeCompare();
		}

		/// <summary>
		/// PictureBoxのサイズとソートされるデータの個数を調べ、これを描画アルゴリズムに反映させます。
		/// </summary>
		private void mySizeCompare() {
			if (myPictureBox != null && myArray != null) {
				// With fewer pixels than elements, each element gets one pixel column and the
				// bitmap is wider than the control. It is then squeezed into the picture box when
				// drawn.
				if (this.myPictureBox.Width < myArray.Length) {
					this.myBitmapIsLargerThanControl = true;
				} else {
					this.myBitmapIsLargerThanControl = false;
				}
			}
		}

		private void updateBitmap() {
			if ( myArray != null && myArray.Length != 0 ) {
				if ( myBitmap == null ) {
					if ( myBitmapIsLargerThanControl ) {
						// One pixel per element. For example, 500 elements give a bitmap 500 wide,
						// whatever the control width.
						myBitmap = new Bitmap(myArray.Length, myPictureBox.Size.Height);
					} else {
						myBitmap = new Bitmap(myPictureBox.Size.Width, myPictureBox.Size.Height);
					}
				} else {
					if ( myPictureBox.Size != myBitmap.Size ) {
						myBitmap.Dispose();
						if ( myBitmapIsLargerThanControl ) {
							myBitmap = new Bitmap(myArray.Length, myPictureBox.Size.Height);
						} else {
							myBitmap = new Bitmap(myPictureBox.Size.Width, myPictureBox.Size.Height);
						}
					}
				}
				myArrayPaint(myBitmap);
			} else {
				if ( myBitmap != null ) {
					myBitmap.Dispose();
				}
				// A null or empty array leaves no bitmap, and the paint handler then just clears
				// the background.
				myBitmap = null;
			}
		}


		/// <summary>
		/// PictureBoxのPaintイベントが発生した時に実行されるイベントハンドラです。
		/// </summary>
		private void myPictureBox_Paint(object sender, PaintEventArgs e) {
			updateBitmap();

			if ( myBitmap != null ) {
				Rectangle rect = new Rectangle( new Point(0, 0), myPictureBox.Size);
				Rectangle srcRect = new Rectangle( new Point(0, 0), myBitmap.Size );

				// The bitmap is scaled to the picture box, so an oversized bitmap is shrunk to
				// fit.
				e.Graphics.DrawImage( myBitmap, rect, srcRect, GraphicsUnit.Pixel );
			} else {
				e.Graphics.Clear(this.BackColor);
			}
		}

		/// <summary>
		/// 配列の要素を視覚化します
		/// </summary>
		private void myArrayPaint(Bitmap bitmap) {
			// bitmapからGraphicsオブジェクトを生成
			Graphics g = Graphics.FromImage( bitmap );
			g.Clear(this.BackColor);

			// 描画する色のため、ソートするデータの最大値を検索します。
			int maxValue = int.MinValue;
			// The colours and bar heights are relative to the largest value, so the tallest bar
			// always reaches the top.
			foreach (int i in myArray) {
				if (i > maxValue) {
					maxValue = i; 
				}
			}

			// 配列の要素を描画します。
			int width = 0;
			int height = myPictureBox.Size.Height;

			int top = 0;
			int leftMargin = 0;

			if (myBitmapIsLargerThanControl) {
				width = 1;
				leftMargin = 0;
			} else {
				// Integer division drops the remainder, which is split as a margin on both sides.
				// For example, width 100 and 30 elements give bars 3 wide and a left margin of
				// (100 - 90) / 2 = 5.
				width = (this.myPictureBox.Width / myArray.Length);
				leftMargin = (this.myPictureBox.Width - (width*myArray.Length)) / 2;
			}

			for (int i=0; i<myArray.Length; i++) {
				int val = myArray[i];
				float intensity = 0.0f;
				// The intensity is the value's fraction of the maximum. With max 200 and val 50
				// this gives 0.25, a colour of (63, 0, 191), and a bar top at 75% of the height.
				// A value of 0 or less, or a maximum of 0 or less (a fresh int[5]), gives 0.
				intensity = maxValue > 0 ? Math.Max(0f, (float)(val) / (float)maxValue) : 0f;
				Color color = Color.FromArgb( (int)(intensity*255), 0, (int)(255f-intensity*255) );

				// The rectangle extends past the bottom and is clipped by the bitmap.
				top = (int)(height*(1-intensity));
				
				Rectangle rect = new Rectangle( new Point(leftMargin + i*width, top), new Size(width, height) );
				using (SolidBrush brush = new SolidBrush( color )) {
					g.FillRectangle(brush, rect);
				}
			}

			g.Dispose();
		}
	}

}
