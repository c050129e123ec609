/*
 * Wraps a SourceTextBox with a 16-pixel margin on its left, where breakpoint icons and a
 * current-position arrow are painted beside their lines. Every text change rebuilds myOffset,
 * which holds the character offset where each line starts. The margin painting, ShowLine and
 * margin clicks all turn a line number into a screen y through that table. Breakpoints come from a
 * BreakpointManager set from outside: a left click in the margin removes the breakpoint under the
 * pointer or adds one for the clicked line, and the manager's Changed event repaints the margin.
 * Editing, caret and selection members pass straight to the text box, whose selection, text and
 * link events are raised again as this control's own.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using Brarevo.Services;
using Sydazo.Windows.Debugger;
namespace Brarevo.SydazoIDE
{
	/// <summary>
	/// SourceView の概要の説明です。
	/// </summary>
	public class SourceView : UserControl
	{
		private PictureBox pictureBox1;
		private string myFileName = "";
		private SourceTextBox textView1;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Starts empty, so no icon is drawn and margin clicks do nothing until the first
		/// TextChanged fills it.
		/// </summary>
		private int[] myOffset = new int[0];	// ノード番号が要素 - 1、値は Offset のオフセットを表す
		private LinkClickedEventHandler myLinkClicked;

		/// <summary>
		/// The four margin icons are read from embedded resources for each instance and drawn at x
		/// = 0 and the line's y; the click hit box in pictureBox1_MouseDown assumes they are 16 by
		/// 16 pixels.
		/// </summary>
		private Bitmap myRightBitmap = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(@"Brarevo.SydazoIDE.icon.right.png"));
		private Bitmap myBreakValidBitmap = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(@"Brarevo.SydazoIDE.icon.valid.png"));
		private Bitmap myBreakEnabledBitmap = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(@"Brarevo.SydazoIDE.icon.enabled.png"));
		private Bitmap myBreakDisabledBitmap = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(@"Brarevo.SydazoIDE.icon.disabled.png"));

		private EventHandler mySourceChanged;
		private EventHandler mySelectionChanged;
		
		public SourceView()
		{
			// この呼び出しはデザイナで必要です。
			InitializeComponent();

			// These hooks can only be set after InitializeComponent, because that is where
			// textView1 and pictureBox1 are created.
			textView1.SelectionChanged += new EventHandler(textView1_SelectionChanged);
			textView1.TextChanged += new EventHandler(textView1_TextChanged);
			textView1.LinkClicked += new LinkClickedEventHandler(textView1_LinkClicked);
			pictureBox1.Paint += new PaintEventHandler(pictureBox1_Paint);
			pictureBox1.MouseDown += new MouseEventHandler(pictureBox1_MouseDown);
			textView1.VScroll += new EventHandler(textView1_VScroll);
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
				// Detaching stops the manager from calling myBPM_Changed on a control that has
				// been disposed.
				if (myBPM != null)
					myBPM.Changed -= new EventHandler(myBPM_Changed);
			}
			base.Dispose(disposing);
		}

		#region コンポーネント デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.textView1 = new SourceTextBox();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Left;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(16, 304);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// textView1
			// 
			this.textView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Controls.Add(this.textView1);
			this.Controls.Add(this.pictureBox1);
			this.Name = "SourceView";
			this.Size = new System.Drawing.Size(472, 304);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Clicks on links inside the text box reach subscribers through textView1_LinkClicked and
		/// then OnLinkClicked.
		/// </summary>
		public event LinkClickedEventHandler LinkClicked
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				myLinkClicked += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				myLinkClicked -= value;
			}
		}

		private void OnLinkClicked(LinkClickedEventArgs e)
		{
			if (myLinkClicked != null)
				myLinkClicked(this, e);
		}

		private void textView1_LinkClicked(object sender, LinkClickedEventArgs e)
		{
			OnLinkClicked(e);
		}

		public override System.Windows.Forms.ContextMenu ContextMenu
		{
			get
			{
				return textView1.ContextMenu;
			}
			set
			{
				textView1.ContextMenu = value;
			}
		}

		public void Undo()
		{
			textView1.Undo();
		}

		public bool CanUndo
		{
			get
			{
				return textView1.CanUndo;
			}
		}

		public void Redo()
		{
			textView1.Redo();
		}

		public bool CanRedo
		{
			get
			{
				return textView1.CanRedo;
			}
		}

		public void Paste()
		{
			textView1.Paste();
		}

		public void SelectAll()
		{
			textView1.SelectAll();
		}

		public void ClearUndo()
		{
			textView1.ClearUndo();
		}

		public string SelectedText
		{
			get
			{
				return textView1.SelectedText;
			}
			set
			{
				textView1.SelectedText = value;
			}
		}

		public int SelectionStart
		{
			get
			{
				return textView1.SelectionStart;
			}
			set
			{
				textView1.SelectionStart = value;
			}
		}


		/// <summary>
		/// Collapses the selection, so the caret stays at SelectionStart.
		/// </summary>
		public void CancelSelection()
		{
			textView1.SelectionLength = 0;
		}

		public bool ReadOnly
		{
			set
			{
				textView1.ReadOnly = value;
			}
			get
			{
				return textView1.ReadOnly;
			}
		}

		public int GetCaretLine()
		{
			return textView1.GetCaretLine();
		}

		public int GetCaretOffset()
		{
			return textView1.GetCaretOffset();
		}

		public int GetCaretColumn()
		{
			return textView1.GetCaretColumn();
		}

		/// <summary>
		/// Returns the number of lines, not the length of one line: for example 3 for the text
		/// "a\nb\nc".
		/// </summary>
		public int GetLineLength()
		{
			return textView1.Lines.Length;
		}

		public int Find(string toFind, int startOffset, RichTextBoxFinds f)
		{
			return textView1.Find(toFind, startOffset, f);
		}

		public event EventHandler SourceChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				mySourceChanged += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				mySourceChanged -= value;
			}
		}

		public event EventHandler SelectionChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				mySelectionChanged += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				mySelectionChanged -= value;
			}
		}

		/// <summary>
		/// Handlers get null as their EventArgs and must not read from it.
		/// </summary>
		private void OnSourceChanged()
		{
			if (mySourceChanged != null)
				mySourceChanged(this, null);
		}

		private void OnSelectionChanged()
		{
			if (mySelectionChanged != null)
				mySelectionChanged(this, null);
		}

		public override string Text
		{
			get
			{
				return textView1.Text;
			}
			set
			{
				textView1.Text = value;
			}
		}

		public bool CurrentMarkEnabled
		{
			set
			{
				myCurrentMarkEnabled = value;
			}
		}

		public string FileName
		{
			get
			{
				return myFileName;
			}
			set
			{
				myFileName = value;
			}
		}

		public int SelectionLength
		{
			get
			{
				return textView1.SelectionLength;
			}
		}

		bool myCurrentMarkEnabled = false;	// これが偽の場合は current Mark 用の場所は計算しない
		int myCurrentMarkLineNumber = 0;		// current Mark を表示する行番号＊ pictureBox1_Paint も対応すること
		/// <summary>
		/// lineNumber is 1-based and must lie between 1 and myOffset.Length, otherwise the array
		/// index throws. The method moves the caret to the start of that line and scrolls it into
		/// view. Only when isCurrentMarkSync is true does the arrow move to this line. The margin
		/// is then painted at once.
		/// </summary>
		public void ShowLine(int lineNumber, bool isCurrentMarkSync)
		{
			// １行表示する
			textView1.SelectionStart = myOffset[lineNumber - 1];
			textView1.SelectionLength = 0;
			textView1.Focus();
			textView1.ScrollToCaret();

			// 現在位置アイコンの描画・更新
			if (isCurrentMarkSync)
				myCurrentMarkLineNumber = lineNumber;

			pictureBox1.Invalidate(pictureBox1.ClientRectangle);
			pictureBox1.Update();
		}

		private void pictureBox1_Paint(object sender, PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(pictureBox1.BackColor);
			// ブレーク位置アイコンの描画
			if (myBPM != null && myBPM.Breakpoints != null)
			{
				foreach (Breakpoint b in myBPM.Breakpoints)
				{
					// Skips breakpoints of other files (file names are compared ignoring case) and
					// any whose line lies past the current text. An enabled valid breakpoint gets
					// the valid icon, an enabled invalid one gets the enabled icon, and a disabled
					// one gets the disabled icon.
					if (b.Position.LineNumber <= myOffset.Length && b.FileName.ToLower() == myFileName.ToLower())
					{
						// The y comes from the line's start offset, so the icon follows scrolling;
						// lines scrolled above the view get a negative y and are clipped.
						int y = textView1.GetPositionFromCharIndex(myOffset[b.Position.LineNumber - 1]).Y;

						if (b.Enabled)
						{
							if (b.Valid)
							{
								g.DrawImage(myBreakValidBitmap, new Point(0, y));
							}
							else
							{
								g.DrawImage(myBreakEnabledBitmap, new Point(0, y));
							}
						}
						else
						{
							g.DrawImage(myBreakDisabledBitmap, new Point(0, y));
						}
					}
				}
			}

			// 現在位置アイコンの描画
			if (myCurrentMarkEnabled && myCurrentMarkLineNumber > 0 && myCurrentMarkLineNumber <= myOffset.Length)
			{
				// myOffset は表示される要素ごとにセットされる位置オフセット
				int y = textView1.GetPositionFromCharIndex(myOffset[myCurrentMarkLineNumber - 1]).Y;
				g.DrawImage(myRightBitmap, new Point(0, y));
			}
		}

		/// <summary>
		/// Returns the screen y of the text box's top edge.
		/// </summary>
		private int myComputePosition()
		{
			return this.textView1.RectangleToScreen(new Rectangle(new Point(0, 0),
				new Size(this.textView1.Width, this.textView1.Height))).Top;
		}

		private void textView1_VScroll(object sender, EventArgs e)
		{
			// The icons follow the lines, so the margin is drawn again at the new scroll position.
			pictureBox1.Invalidate();
		}

		/// <summary>
		/// While this is null, no breakpoints are drawn and margin clicks do nothing.
		/// </summary>
		BreakpointManager myBPM;
		public BreakpointManager BreakpointManager
		{
			set
			{
				// The previous manager is detached, so only the current one repaints the margin.
				if (myBPM != null)
					myBPM.Changed -= new EventHandler(myBPM_Changed);
				myBPM = value;
				if (myBPM != null)
					myBPM.Changed += new EventHandler(myBPM_Changed);
			}
		}

		private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button != System.Windows.Forms.MouseButtons.Left)
				return;

			// With no text there is no line to put a breakpoint on.
			if (this.FileName == string.Empty || myOffset.Length == 0)
				return;

			// Clicks below the icon row of the last line are ignored. For example, if the last
			// line starts at y 200, any click with e.Y above 216 returns.
			int bottom = textView1.GetPositionFromCharIndex(myOffset[myOffset.Length - 1]).Y + 16;
			if (bottom < e.Y)
				return;
			
			if (myBPM != null && myBPM.Breakpoints != null)
			{
				// ブレーク位置の削除
				foreach (Breakpoint b in myBPM.Breakpoints)
				{
					// A click inside a breakpoint's 16 by 16 box removes the first such breakpoint
					// and returns, so a single click never removes two breakpoints and never adds
					// one.
					if (b.Position.LineNumber <= myOffset.Length)
					{
						int y = textView1.GetPositionFromCharIndex(myOffset[b.Position.LineNumber - 1]).Y;
						Rectangle r = new Rectangle(new Point(0, y), new Size(16, 16));
						if (r.Contains(e.X, e.Y))
						{
							// ブレーク位置の削除
							myBPM.Remove(b);
							return;
						}
					}
				}

				// ブレーク位置の追加
				if (this.myFileName != string.Empty)
				{
					// The margin's pointer position is given to the text box, and both controls
					// start at the same top edge, so the y picks the line beside the click.
					// GetLineFromCharIndex is 0-based, so a click beside the third line gives 2,
					// which becomes LogicalPosition(3, 0) for a new enabled breakpoint.
					int index = textView1.GetCharIndexFromPosition(new Point(e.X, e.Y));
					int lineNumber = textView1.GetLineFromCharIndex(index);
					myBPM.Add(new Breakpoint(myFileName, new LogicalPosition(lineNumber + 1, 0), true));
				}
			}
		}

		/// <summary>
		/// Any change in the manager repaints the whole margin; Update paints it now instead of
		/// waiting for the message loop.
		/// </summary>
		private void myBPM_Changed(object sender, EventArgs e)
		{			
			// 更新
			pictureBox1.Invalidate(pictureBox1.Bounds);
			pictureBox1.Update();
		}

		private void textView1_TextChanged(object sender, EventArgs e)
		{
			// For the lines "ab", "c" and "" the offsets are 0, 3 and 5. The last line has no next
			// line, so the loop stops one short. An empty text gives an empty table.
			// OnSourceChanged runs after the table is rebuilt, so handlers already see the new
			// offsets.
			string[] lines = textView1.Lines;
			myOffset = new int[lines.Length];
			for (int i = 0; i < lines.Length - 1; i++)
			{
				myOffset[i + 1] = myOffset[i] + lines[i].Length + 1;	// 改行コード分として + 1
			}
			OnSourceChanged();
		}

		private void textView1_SelectionChanged(object sender, EventArgs e)
		{
			OnSelectionChanged();
		}
	}
}
