/*
 * Base control for all views: a picture box fills the control above a bottom panel that holds a
 * label, a selector combo box and a clipboard copy button. Subclasses override Source and draw
 * into the protected myBitmap. This base keeps the copy button enabled only while Source is
 * non-null, repaints the picture box when it is resized, copies myBitmap to the clipboard and
 * disposes it.
 */
namespace Sydazo.Algorithms.Windows.Forms {
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// 視覚化用コントロールのベースクラスです。
	/// </summary>
	public class VisualizationControl : System.Windows.Forms.UserControl {

		/// <summary> 
		/// 必要なデザイナ変数です。 
		/// </summary>
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Subclasses attach their own Paint handlers here and draw onto it.
		/// </summary>
		protected System.Windows.Forms.PictureBox myPictureBox;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The bitmap shared with subclasses, which create and replace it; this class copies it to
		/// the clipboard and disposes it.
		/// </summary>
		protected System.Drawing.Bitmap myBitmap = null;
		private System.Windows.Forms.Button button1;

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public VisualizationControl() {
			// この呼び出しは、Windows.Forms フォーム デザイナで必要です。
			InitializeComponent();

			// PictureBoxのサイズが変更された時に、PictureBoxを更新するためのイベントハンドラを
			// 追加します。
			this.myPictureBox.SizeChanged += new EventHandler(this.myPictureBox_SizeChanged);
			// PictureBoxのPaintイベントが発生した時に実行するイベントハンドラを追加します
			myPictureBox.Paint += new PaintEventHandler(this.myPictureBox_Paint);
		}

		/// <summary>
		/// 視覚化対象インスタンスがアタッチされているか確認します。
		/// </summary>
		/// <remarks>
		/// このプロパティは、Source プロパティが設定されているかを確認する方法を提供します。
		/// </remarks>
		public bool Activated {
			// Depends on the subclass's Source override; the base Source always returns null.
			get {
				if (Source == null) {
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// この視覚化コントロールが視覚化するデータコレクションを親オブジェクトに結び付けるために用いれます。
		/// </summary>
		/// <remarks>
		/// 視覚化する対象が何であるかを親オブジェクトから "一方的に" 更新するためのプロパティメンバかつ、
		/// どのコレクションを視覚化しているのか親オブジェクトから参照するためのプロパティメンバ名です。
		/// </remarks>
		virtual public Object Source {
			// The base keeps no source: the getter returns null and the setter ignores the value.
			get { return null; }
			set {}	
		}

		/// <summary>
		/// 視覚化する前に視覚化対象を指定するために使用するコンボボックスです。
		/// </summary>
		public ComboBox ComboBox {
			// Exposed so the parent can fill and read the selector.
			get { return comboBox1; }
		}

		/// <summary> 
		/// 使用されているリソースに後処理を行います。
		/// </summary>
		protected override void Dispose( bool disposing ) {

			// 内部のビットマップをビットマップを破棄します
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
			this.panel1 = new System.Windows.Forms.Panel();
			this.button1 = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.myPictureBox = new System.Windows.Forms.PictureBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Window;
			this.panel1.Controls.Add(this.button1);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.comboBox1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 184);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(376, 32);
			this.panel1.TabIndex = 0;
			// 
			// button1
			// 
			this.button1.BackColor = System.Drawing.SystemColors.Control;
			this.button1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button1.Location = new System.Drawing.Point(200, 4);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(160, 24);
			this.button1.TabIndex = 2;
			this.button1.Text = "画像をクリップボードにコピー";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// label1
			// 
			this.label1.Dock = System.Windows.Forms.DockStyle.Left;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(32, 32);
			this.label1.TabIndex = 1;
			this.label1.Text = "対象";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// comboBox1
			// 
			this.comboBox1.Location = new System.Drawing.Point(32, 5);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(152, 20);
			this.comboBox1.TabIndex = 0;
			// 
			// myPictureBox
			// 
			this.myPictureBox.BackColor = System.Drawing.SystemColors.Window;
			this.myPictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.myPictureBox.Location = new System.Drawing.Point(0, 0);
			this.myPictureBox.Name = "myPictureBox";
			this.myPictureBox.Size = new System.Drawing.Size(376, 184);
			this.myPictureBox.TabIndex = 1;
			this.myPictureBox.TabStop = false;
			// 
			// VisualizationControl
			// 
			this.Controls.Add(this.myPictureBox);
			this.Controls.Add(this.panel1);
			this.Name = "VisualizationControl";
			this.Size = new System.Drawing.Size(376, 216);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// PictureBoxのサイズが変更された時に、PictureBoxを再描画します。
		/// </summary>
		/// <param name="sender">イベント送出者</param>
		/// <param name="e">イベント引数</param>
		private void myPictureBox_SizeChanged(object sender, System.EventArgs e) {
			// Refresh repaints at once, so every Paint handler, including the subclass ones that
			// rebuild the bitmap, runs at the new size.
			myPictureBox.Refresh();
		}

		/// <summary>
		/// 渡されたオブジェクトの有無に応じて、対象選択用のコントロールの有効/無効を切り替えます。
		/// </summary>
		/// <param name="o">Source変数にセットされたオブジェクトを渡します</param>
		protected void mySetControlEnabled(object o) {
			// Null disables the label and combo box and empties the combo box's items. A non-null
			// object enables them but keeps the existing items.
			bool activated = !(o == null);
			label1.Enabled = activated;
			if (!activated) {
				comboBox1.SelectedIndex = -1;
				comboBox1.Items.Clear();
			}
			comboBox1.Enabled = activated;
		}

		/// <summary>
		/// クリップボードにビットマップデータをコピーするためのメソッドです。
		/// </summary>
		/// <param name="sender">コピーを指示したオブジェクト（VisualizationControl）</param>
		/// <param name="e">イベントのパラメータ</param>
		private void button1_Click(object sender, System.EventArgs e) {
			// With copy set to true, the image stays on the clipboard after the application exits.
			Clipboard.SetDataObject(myBitmap, true);
		}

		private void myPictureBox_Paint(object sender, PaintEventArgs e) {
			// Runs on every picture box paint, so the copy button follows whether a source is
			// attached.
			if ( Source != null ) {
				button1.Enabled = true;
			} else {
				button1.Enabled = false;
			}
			button1.Refresh();
		}

	}

}
