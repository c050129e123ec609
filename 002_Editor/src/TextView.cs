/*
 * Hosts a TextArea with a line number view, a breakpoint gutter and scroll bars on the right and
 * bottom, and forwards editing calls to the TextArea. Scroll bar values are pixel offsets. The
 * vertical one goes through VirtualTop, which snaps to whole lines and moves the text, line
 * numbers and gutter together. The horizontal one sets the text area's X offset directly. Caret
 * moves and document edits first rescroll or resize the bars and are then raised again as this
 * control's own events. The gutter shows and toggles the breakpoints of an assigned
 * BreakpointManager that belong to the current FileName.
 */
namespace Editor {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using System.Diagnostics;

	using Brarevo.Services;
	using Microsoft.Win32;

	using Sydazo.Windows.Debugger;
	public class TextView : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Wheel delta of one standard wheel notch, used to count notches.
		/// </summary>
		private const int myWheelDelta=120;
		private const int myLRMargin = 2;
		private System.Windows.Forms.Panel myPanelBracket;
		private Editor.LineNumberView lineNumberView1;
		private System.Windows.Forms.Panel myPanelIcon;
		private System.Windows.Forms.VScrollBar vScrollBar;
		private Editor.TextArea myTextArea;
		private System.Windows.Forms.Panel myPanelBorder;
		private System.Windows.Forms.Panel myPanelMain;
		private System.Windows.Forms.HScrollBar hScrollBar;
		private System.Drawing.Bitmap myArrowBitmap;
		private System.Drawing.Bitmap myBreakValidBitmap;
		private System.Drawing.Bitmap myBreakEnabledBitmap;
		private System.Drawing.Bitmap myBreakDisabledBitmap;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// With null, the gutter ignores clicks and draws no breakpoint icons.
		/// </summary>
		private Sydazo.Windows.Debugger.BreakpointManager myBPM;

		/// <summary>
		/// Only the VirtualTop setter assigns it, so it stays a multiple of LineHeight.
		/// </summary>
		private int myVirtualTop=0;

		public TextView()
		{
			// このメソッド呼び出しは、 Windows.Forms フォーム デザイナで必要です。
			InitializeComponent();
			AdjustScrollBars();
			// EventHandlerの登録
			this.MouseWheel +=new MouseEventHandler(TextView_MouseWheel);
			this.Resize += new EventHandler(TextView_Resize);

			vScrollBar.ValueChanged += new EventHandler(vScrollBar_ValueChanged);
			hScrollBar.ValueChanged += new EventHandler(hScrollBar_ValueChanged);

			myTextArea.DocumentChanged += new System.EventHandler(this.myTextArea_DocumentChanged);
			myTextArea.CaretPositionChanged +=new EventHandler(myTextArea_CaretPositionChanged);

			myTextArea.AllowDrop=true;
			myTextArea.DragDrop +=new DragEventHandler(myTextArea_DragDrop);
			myTextArea.DragEnter +=new DragEventHandler(myTextArea_DragEnter);

			myPanelIcon.MouseDown +=new MouseEventHandler(myPanelIcon_MouseDown);
			myPanelIcon.Paint +=new PaintEventHandler(myPanelIcon_Paint);
			myPanelBracket.Paint +=new PaintEventHandler(myPanelBracket_Paint);

			ResizeRedraw = true;

			this.SetStyle(ControlStyles.DoubleBuffer,false);
			this.SetStyle(ControlStyles.Opaque,false);
			this.SetStyle(ControlStyles.ResizeRedraw,true);
			this.SetStyle(ControlStyles.Selectable,true);

			lineNumberView1.Font=this.myTextArea.Font;
			// Wide enough for the LineHeight-2 icon that myPanelIcon_Paint draws at x=3.
			myPanelIcon.Width = myTextArea.LineHeight+4;

			// -1 means no arrow, since the paint draws it only for values of 0 or more.
			myCurrentMarkLineNumber=-1;
		}

		/// <summary> 
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// A bitmap that was never assigned is left alone.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// Unsubscribes before myPanelIcon is disposed and nulled below, because
				// myBPM_Changed would otherwise call Invalidate on it.
				if(myBPM != null)
					myBPM.Changed -= new EventHandler(myBPM_Changed);
				// Bitmaps assigned through Arrow and the Breakpoint* properties are owned here
				// from then on and disposed with the control.
				if(myArrowBitmap != null)
					myArrowBitmap.Dispose();
				myArrowBitmap = null;
				if(myBreakDisabledBitmap != null)
					myBreakDisabledBitmap.Dispose();
				myBreakDisabledBitmap = null;
				if(myBreakEnabledBitmap != null)
					myBreakEnabledBitmap.Dispose();
				myBreakEnabledBitmap = null;
				if(myBreakValidBitmap != null)
					myBreakValidBitmap.Dispose();
				myBreakValidBitmap = null;

				myPanelBracket.Dispose();
				myPanelBracket = null;
				lineNumberView1.Dispose();
				lineNumberView1 = null;
				myPanelIcon.Dispose();
				myPanelIcon = null;
				vScrollBar.Dispose();
				vScrollBar = null;
				hScrollBar.Dispose();
				hScrollBar = null;
				myTextArea.Dispose();
				myTextArea = null;
				myPanelBorder.Dispose();
				myPanelBorder = null;
				myPanelMain.Dispose();
				myPanelMain = null;
			}
			base.Dispose( disposing );
		}

		public int VisibleLineCount
		{
			get
			{
				return myTextArea.VisibleLineCount;
			}
		}

		/// <summary>
		/// Drawn at CurrentMarkLineNumber; assigning neither disposes the previous bitmap nor
		/// repaints the gutter.
		/// </summary>
		public System.Drawing.Bitmap Arrow
		{
			get
			{
				return myArrowBitmap;
			}
			set
			{
				myArrowBitmap = value;
			}
		}

		public System.Drawing.Bitmap BreakpointValid
		{
			get
			{
				return myBreakValidBitmap;
			}
			set
			{
				myBreakValidBitmap = value;
			}
		}

		public System.Drawing.Bitmap BreakpointEnabled
		{
			get
			{
				return myBreakEnabledBitmap;
			}
			set
			{
				myBreakEnabledBitmap = value;
			}
		}

		public System.Drawing.Bitmap BreakpointDisabled
		{
			get
			{
				return myBreakDisabledBitmap;
			}
			set
			{
				myBreakDisabledBitmap = value;
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			this.myPanelBorder = new System.Windows.Forms.Panel();
			this.hScrollBar = new System.Windows.Forms.HScrollBar();
			this.vScrollBar = new System.Windows.Forms.VScrollBar();
			this.myPanelMain = new System.Windows.Forms.Panel();
			this.myTextArea = new Editor.TextArea();
			this.myPanelBracket = new System.Windows.Forms.Panel();
			this.lineNumberView1 = new Editor.LineNumberView();
			this.myPanelIcon = new System.Windows.Forms.Panel();
			this.myPanelBorder.SuspendLayout();
			this.myPanelMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// myPanelBorder
			// 
			this.myPanelBorder.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.myPanelBorder.Controls.Add(this.hScrollBar);
			this.myPanelBorder.Controls.Add(this.vScrollBar);
			this.myPanelBorder.Controls.Add(this.myPanelMain);
			this.myPanelBorder.Dock = System.Windows.Forms.DockStyle.Fill;
			this.myPanelBorder.Location = new System.Drawing.Point(0, 0);
			this.myPanelBorder.Name = "myPanelBorder";
			this.myPanelBorder.Size = new System.Drawing.Size(824, 456);
			this.myPanelBorder.TabIndex = 0;
			// 
			// hScrollBar
			// 
			this.hScrollBar.Location = new System.Drawing.Point(320, 424);
			this.hScrollBar.Name = "hScrollBar";
			this.hScrollBar.TabIndex = 12;
			// 
			// vScrollBar
			// 
			this.vScrollBar.Location = new System.Drawing.Point(776, 208);
			this.vScrollBar.Name = "vScrollBar";
			this.vScrollBar.TabIndex = 11;
			// 
			// myPanelMain
			// 
			this.myPanelMain.Controls.Add(this.myTextArea);
			this.myPanelMain.Controls.Add(this.myPanelBracket);
			this.myPanelMain.Controls.Add(this.lineNumberView1);
			this.myPanelMain.Controls.Add(this.myPanelIcon);
			this.myPanelMain.Location = new System.Drawing.Point(0, 0);
			this.myPanelMain.Name = "myPanelMain";
			this.myPanelMain.Size = new System.Drawing.Size(752, 408);
			this.myPanelMain.TabIndex = 10;
			// 
			// myTextArea
			// 
			this.myTextArea.AllowDrop = true;
			this.myTextArea.BackColor = System.Drawing.SystemColors.Window;
			this.myTextArea.CaretBlinkInterval = 600;
			this.myTextArea.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.myTextArea.Dock = System.Windows.Forms.DockStyle.Fill;
			this.myTextArea.Location = new System.Drawing.Point(56, 0);
			this.myTextArea.Name = "myTextArea";
			this.myTextArea.Size = new System.Drawing.Size(696, 408);
			this.myTextArea.TabIndex = 13;
			this.myTextArea.TabWidth = 4;
			this.myTextArea.VirtualTop = new System.Drawing.Point(0, 0);
			// 
			// myPanelBracket
			// 
			this.myPanelBracket.BackColor = System.Drawing.SystemColors.Window;
			this.myPanelBracket.Dock = System.Windows.Forms.DockStyle.Left;
			this.myPanelBracket.Location = new System.Drawing.Point(48, 0);
			this.myPanelBracket.Name = "myPanelBracket";
			this.myPanelBracket.Size = new System.Drawing.Size(8, 408);
			this.myPanelBracket.TabIndex = 12;
			// 
			// lineNumberView1
			// 
			this.lineNumberView1.BackColor = System.Drawing.SystemColors.Control;
			this.lineNumberView1.Dock = System.Windows.Forms.DockStyle.Left;
			this.lineNumberView1.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.lineNumberView1.Location = new System.Drawing.Point(16, 0);
			this.lineNumberView1.Name = "lineNumberView1";
			this.lineNumberView1.Size = new System.Drawing.Size(32, 408);
			this.lineNumberView1.TabIndex = 11;
			this.lineNumberView1.VirtualTop = 0;
			// 
			// myPanelIcon
			// 
			this.myPanelIcon.BackColor = System.Drawing.SystemColors.Control;
			this.myPanelIcon.Dock = System.Windows.Forms.DockStyle.Left;
			this.myPanelIcon.Location = new System.Drawing.Point(0, 0);
			this.myPanelIcon.Name = "myPanelIcon";
			this.myPanelIcon.Size = new System.Drawing.Size(16, 408);
			this.myPanelIcon.TabIndex = 10;
			// 
			// TextView
			// 
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.myPanelBorder);
			this.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.Name = "TextView";
			this.Size = new System.Drawing.Size(824, 456);
			this.myPanelBorder.ResumeLayout(false);
			this.myPanelMain.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Targets column 0, so the horizontal part of ScrollToLogicalPosition brings the start of
		/// the line into view.
		/// </summary>
		public void ScrollToLine(int lineNumber,bool isCaretSync )
		{
			this.ScrollToLogicalPosition(new LogicalPosition(lineNumber,0),isCaretSync); //キャレットの位置に同期させるのなら、true
		}

		public void ScrollToLine(int lineNumber )
		{
			ScrollToLine(lineNumber,false);
		}

		public Sydazo.Windows.Debugger.BreakpointManager BreakpointManager
		{
			get{ return myBPM; }
			// The previous manager is detached first, so each assignment leaves one subscription.
			set
				{
					if( myBPM != null )
						myBPM.Changed -= new EventHandler(myBPM_Changed);
					myBPM = value;
					if( myBPM != null )
				{
					myBPM.Changed +=new EventHandler(myBPM_Changed);
				}
				}
		}

		/// <summary>
		/// Any change repaints the whole gutter, since icons on any line may have been added,
		/// removed or changed state.
		/// </summary>
		private void myBPM_Changed(object sender, EventArgs e)
		{
			// ブレイクポイント描写
			this.myPanelIcon.Invalidate(myPanelIcon.ClientRectangle);
		}

		public event System.EventHandler CaretPositionChanged;
		private void OnCaretPositionChanged()
		{
			if (CaretPositionChanged != null)
				CaretPositionChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Scrolls before raising the event, so subscribers already see the caret's line in view.
		/// </summary>
		private void myTextArea_CaretPositionChanged(object sender,EventArgs e)
		{
			ScrollToCaret();
			this.OnCaretPositionChanged();
		}



		/// <summary>
		/// テキストエディタのファイル文字列を行ごとに格納した文字列配列です
		/// </summary>
		public string[] Lines
		{
			// Each read allocates a new array and fetches every line's text, so each Lines.Length
			// in the gutter handlers pays that cost again.
			get
			{
				string[] lineList = new string[myTextArea.Document.Lines.Count];
				for( int i = 0; i < lineList.Length; i++ )
					lineList[i] = myTextArea.Document.LineNumberToText(i);
				return lineList;
			}
		}
		/// <summary>
		/// Redoが可能かどうか
		/// </summary>
		public bool CanRedo
		{
			get
			{
				return myTextArea.CanRedo;
			}
		}

		/// <summary>
		/// Undoが可能かどうか
		/// </summary>
		public bool CanUndo
		{
			get
			{
				return myTextArea.CanUndo;
			}
		}
		/// <summary>
		/// 一つのアンドゥを行います
		/// </summary>
		public void Undo()
		{
			myTextArea.Undo();
		}

		/// <summary>
		/// Undoスタックをクリアします
		/// </summary>
		public void ClearUndo()
		{
			myTextArea.ClearUndo();
		}

		/// <summary>
		/// 選択した範囲をクリップポードにコピーします
		/// </summary>
		public void Copy()
		{
			myTextArea.Copy();
		}

		/// <summary>
		/// 選択した範囲をクリップボードにコピー後、削除を行います
		/// </summary>
		public void Cut()
		{
			myTextArea.Cut();
		}

		/// <summary>
		/// 一つのリドゥを行います
		/// </summary>
		public void Redo()
		{
			myTextArea.Redo();
		}

		/// <summary>
		/// クリップボードの内容を挿入します
		/// </summary>
		public void Paste()
		{
			myTextArea.Paste();
		}

		/// <summary>
		/// ドキュメント全体を選択状態にします
		/// </summary>
		public void SelectAll()
		{
			myTextArea.SelectAll();
		}

		/// <summary>
		/// ドキュメントのオブジェクトを取得します
		/// </summary>
		public Editor.Document Document
		{
			get
			{
				return myTextArea.Document;
			}
		}

		/// <summary>
		///  テキスト内にある文字列の検索を行います
		/// </summary>
		/// <param name="toFind">検索対象の文字列</param>
		/// <param name="start">検索開始インデックス</param>
		/// <param name="f">検索オプションを定義するFind列挙体の値</param>
		/// <returns>指定した文字列が現在のコントロールで見つかった場合は、文字列内の最初の文字位置が返ます。見つからなかった場合は -1</returns>
		/// <remarks>
		/// <para>
		/// TextArea.Find()を呼び出します
		/// </para>
		/// </remarks>
		public int Find(string toFind,int start,RichTextBoxFinds f)
		{
			return myTextArea.Find(toFind,start,f);
		}

		public event LinkClickedEventHandler LinkClicked;

		public event EventHandler DocumentChanged;
		private void OnDocumentChanged()
		{
			if (DocumentChanged != null)
				DocumentChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// テキストが編集不可能かどうかを返します。
		/// </summary>
		public bool ReadOnly
		{
			get
			{
				return myTextArea.ReadOnly;
			}
			set
			{
				myTextArea.ReadOnly = value;
			}
		}

		/// <summary>
		/// テキストエディタコントロール内で現在選択されている文字列を取得します
		/// </summary>
		public string SelectedText
		{
			get
			{
				return myTextArea.Selection.ToString();
			}
		}

		/// <summary>
		/// コントロール内で現在選択されている文字数を表す整数値を取得します
		/// </summary>
		public int SelectionLength
		{
			get
			{
				return myTextArea.Selection.Length;
			}
		}

		/// <summary>
		/// コントロール内で選択されたテキストの開始位置を整数値で取得します
		/// </summary>
		public int SelectionStart
		{
			get
			{
				return myTextArea.Selection.FirstOffset;
			}
		}
		/// <summary>
		/// Compared case-insensitively with each breakpoint's FileName to choose the breakpoints
		/// shown here; null or empty blocks gutter clicks.
		/// </summary>
		private string myFileName;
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

		public int GetLineLength()
		{
			return Lines.Length;
		}

		#region properties
		/// <summary>
		/// ソースコードの文字列
		/// </summary>
		public override string Text
		{
			get
			{
				return myTextArea.Document.Text;
			}
			set
			{
				myTextArea.Document.Text = value;
			}
		}
		#endregion
		private void myPanelIcon_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// ブレイクポイント
			if( e.Button != MouseButtons.Left )
				return;

			// A breakpoint is keyed by file name, so without a name there is nothing to attach it
			// to.
			if( FileName == null || FileName == string.Empty ) return;

			// Clicks below the last line are ignored: with LineHeight 16 and 10 lines, bottom is
			// 160, so a click at Y 170 returns.
			int bottom = this.myTextArea.LineHeight*Lines.Length;
			if( bottom < e.Y ) return;

			if( myBPM != null && myBPM.Breakpoints != null )
			{

				foreach( Sydazo.Windows.Debugger.Breakpoint bp in myBPM.Breakpoints )
				{
					// Only this file's breakpoints are compared, without case, as the paint does.
					if( bp.Position.LineNumber <= Lines.Length &&
						String.Compare(bp.FileName,this.myFileName,true) == 0 )
					{
						LogicalPosition lp = new LogicalPosition(bp.Position.LineNumber,0);
						// The hit box is the 16x16 square at the left edge, starting at the top Y
						// of the breakpoint's line.
						int y = (int)this.myTextArea.LogicalPositionToPoint(lp).Y;

						Rectangle r = new Rectangle(new Point(0,y),new Size(16,16));
						if( r.Contains(e.X,e.Y) )
						{
							// Returning right away removes at most one breakpoint per click and
							// stops the loop over the changed collection.
							this.myBPM.Remove(bp);
							return;
						}
					}
				}


				// ブレイクポイントがなければ、ブレイクポイントを追加する。
			{
				{
					if( this.FileName != String.Empty )
					{
						// Reached only when no icon was hit; the click's Y picks the line, and the
						// breakpoint goes at column 0 whatever the X.
						int lineNumber = this.myTextArea.PointToLogicalPosition(new PointF(e.X,e.Y)).LineNumber;
						Breakpoint bp = new Breakpoint(FileName,new LogicalPosition(lineNumber,0),true);
						myBPM.Add(bp);
					}
				}
			}

			}//end if( myBPM != null )

		}

		private void myPanelIcon_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// ブレイクポイントの描画
			Graphics g = e.Graphics;

			g.Clear(myPanelIcon.BackColor);
			int padding=1;
			int size = myTextArea.LineHeight - padding*2;
			// One rectangle is reused for every icon with only its Y changing; with LineHeight 16
			// each icon is 14x14 at x 3.
			Rectangle r = new Rectangle(padding+2,0,size,size);

			if( this.myBPM != null && myBPM.Breakpoints != null )
			{
				foreach( Sydazo.Windows.Debugger.Breakpoint bp in this.myBPM.Breakpoints )
				{
					// Only breakpoints of this file are drawn, compared without case; with no file
					// name none is.
					if( bp.Position.LineNumber <= this.Lines.Length && 
						String.Compare(bp.FileName,this.myFileName,true) == 0 )
					{
						LogicalPosition lp = new LogicalPosition(bp.Position.LineNumber,0);

						// Offsets by padding (1 pixel) so the LineHeight-2 icon sits centred vertically
						// inside its line.
						r.Y = (int)myTextArea.LogicalPositionToPoint(lp).Y+padding;
						// Enabled and Valid picks BreakpointValid, Enabled alone picks
						// BreakpointEnabled, and a disabled breakpoint picks BreakpointDisabled.
						if( bp.Enabled )
						{
							if(bp.Valid)
								g.DrawImage(this.myBreakValidBitmap,r);
							else
								g.DrawImage(this.myBreakEnabledBitmap,r);
						}
						else
						{
							g.DrawImage(this.myBreakDisabledBitmap,r);
						}
					}
				}
			}

			if( myCurrentMarkLineNumber >= 0 )
			{
				// Drawn last, so it covers any breakpoint icon on that line, and placed at the
				// line's top without the padding offset.
				r.Y = (int)myTextArea.LogicalPositionToPoint(new LogicalPosition(myCurrentMarkLineNumber,0)).Y;
				g.DrawImage(this.myArrowBitmap,r);
			}
		}

		private int myCurrentMarkLineNumber;

		/// <summary>
		/// Any negative value hides the arrow; every set repaints the gutter, even when the value
		/// is unchanged.
		/// </summary>
		public int CurrentMarkLineNumber
		{
			get
			{
				return this.myCurrentMarkLineNumber;
			}
			set
			{
				myCurrentMarkLineNumber = value;
				this.myPanelIcon.Invalidate();
			}
		}

		public int GetCaretColumn()
		{
			return this.myTextArea.Caret.Position.Column;
		}

		public int GetCaretLine()
		{
			return this.myTextArea.Caret.Position.LineNumber;
		}

		public int GetCaretOffset()
		{
			return myTextArea.Caret.Offset;
		}
		private void myPanelBracket_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		}

		private void myTextArea_DocumentChanged(object sender, System.EventArgs e)
		{
			// Bars are resized before listeners are told, so they see the new ranges.
			this.AdjustScrollBars();
			this.OnDocumentChanged();
		}

		// リスト 23.6 コントロールの位置決め

		private void LocateControls()
		{
			// The vertical bar goes on the right edge and the horizontal bar along the bottom, and
			// the main panel fills what is left: an 824x456 control with 17-pixel bars gets an
			// 807x439 panel.
			vScrollBar.Location = new Point(Width-vScrollBar.Width,0); 
			hScrollBar.Location = new Point(0,Height-hScrollBar.Height);
			myTextArea.Location = new Point(0,0);

			vScrollBar.Height = Height-hScrollBar.Height;
			hScrollBar.Width = Width-vScrollBar.Width;
			myPanelMain.Size = new Size(hScrollBar.Width,vScrollBar.Height);
		}

		public void AdjustScrollBars()
		{
			// A bar stays enabled while its Value is above 0, even once the content fits, so a
			// scrolled view can still be scrolled back.
			vScrollBar.Enabled = (vScrollBar.Value > 0 ) ||  (myTextArea.VirtualHeight > myTextArea.Height);
			hScrollBar.Enabled = (hScrollBar.Value > 0 ) ||  (myTextArea.VirtualWidth > myTextArea.Width);

			if( vScrollBar.Enabled )
			{
				vScrollBar.Minimum = 0;
				vScrollBar.SmallChange = myTextArea.LineHeight;
				// Range is in pixels: with 100 lines, LineHeight 16 and 25 visible lines, Maximum
				// is 1600 and LargeChange is 400, so the bar itself reaches at most 1201.
				vScrollBar.Maximum = myTextArea.Document.Lines.Count * myTextArea.LineHeight;

				vScrollBar.LargeChange = myTextArea.VisibleLineCount * myTextArea.LineHeight;
			}

			if( hScrollBar.Enabled )
			{
				hScrollBar.Minimum = 0;
				// Horizontal values are pixels too, moving one alpha column per arrow click and a
				// screenful of columns per page.
				hScrollBar.SmallChange = myTextArea.ColumnWidthAlpha;
				hScrollBar.Maximum = myTextArea.VirtualWidth;
				hScrollBar.LargeChange = myTextArea.VisibleColumnCountMin * myTextArea.ColumnWidthAlpha; 
			}
		}

		private void vScrollBar_ValueChanged(object sender, System.EventArgs e)
		{
			VirtualTop = vScrollBar.Value;
		}

		private int VirtualTop
		{
			get{ return myVirtualTop; }
			set
			{
				myVirtualTop = value - value % myTextArea.LineHeight ; 
				lineNumberView1.VirtualTop = myVirtualTop;

				myTextArea.VirtualTop = new Point(myTextArea.VirtualTop.X,myVirtualTop);
				// Comes after the text area update because the gutter places its icons through
				// LogicalPositionToPoint; Refresh repaints at once.
				myPanelIcon.Refresh();
			}
		}

		private void hScrollBar_ValueChanged(object sender, System.EventArgs e)
		{
			// The X offset is not snapped, unlike the vertical one.
			myTextArea.VirtualTop = new Point(hScrollBar.Value,myTextArea.VirtualTop.Y);
		}

		public void ScrollToCaret()
		{
			ScrollToLogicalPosition(myTextArea.Caret.Position);
		}

		public void ScrollToLogicalPosition(LogicalPosition lp)
		{
			ScrollToLogicalPosition(lp,false);
		}

		public void ScrollToLogicalPosition(LogicalPosition lp,bool isCaretSync)
		{
			if( isCaretSync ) 
				myTextArea.Caret.Position = lp;

			int topLineNumber;
			int bottomLineNumber;

			// With no visible lines, the line's pixel offset is the scroll value.
			if( myTextArea.VisibleLineCount == 0 )
			{
				vScrollBar.Value = lp.LineNumber*myTextArea.LineHeight;
				
			}
			else
			{

				topLineNumber = myTextArea.VirtualTopLineNumber;
				bottomLineNumber = topLineNumber + myTextArea.VisibleLineCount -1;

				// 指定位置が表示画面の上にある場合
				if(lp.LineNumber < topLineNumber )
				{
					vScrollBar.Value = lp.LineNumber*myTextArea.LineHeight ;
				}
				else if(bottomLineNumber < lp.LineNumber )
				{
					vScrollBar.Value = (lp.LineNumber-myTextArea.VisibleLineCount+1)*myTextArea.LineHeight ;
				}
			}

			// 指定位置が表示画面の左側にないか
			// The point is made a text X, like VirtualTop.X and the scroll values.
			PointF point = myTextArea.LogicalPositionToPoint(lp);
			point.X += myTextArea.VirtualTop.X;

			if(point.X < myTextArea.VirtualTop.X )
			{
				// The scroll value is a pixel X, as hScrollBar_ValueChanged uses it.
				hScrollBar.Value = myTextArea.PointToLogicalPositionAlpha(point).Column*myTextArea.ColumnWidthAlpha;
				return;
			}

			// 指定位置が表示画面の右側にないか
			if( myTextArea.VirtualTop.X + myTextArea.Width < point.X )
			{
				// Makes the column the last visible one: column 90 with 80 visible columns and
				// width 8 gives c = 10 and Value 88, putting column 11 at the left edge.
				int c = myTextArea.PointToLogicalPositionAlpha(point).Column-myTextArea.VisibleColumnCountMin;
				hScrollBar.Value = (c + 1)*myTextArea.ColumnWidthAlpha;
			}
		}

		
		private void TextView_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// マウスのホイールを使ってスクロール

			// スクロールバーが無効ならスクロールしない
			if( vScrollBar.Enabled == false )
				return;

			// Each 120-unit notch moves four lines, upward for a positive Delta; integer division
			// drops deltas below 120, so finer steps alone do not scroll.
			int newValue = vScrollBar.Value + vScrollBar.SmallChange * -(e.Delta/myWheelDelta) *4;

			int min = Math.Max(vScrollBar.Minimum,newValue);
			// Caps at Maximum minus a page plus one, matching the bar's own limit: 1600 - 400 + 1
			// = 1201 for 100 lines of 16 pixels with 25 visible.
			int max = Math.Min(vScrollBar.Maximum,vScrollBar.Maximum-myTextArea.VisibleLineCount*myTextArea.LineHeight+1);
			vScrollBar.Value = Math.Min( max, min);

		}

		private void TextView_Resize(object sender, System.EventArgs e)
		{
			// Layout comes first, because AdjustScrollBars compares the virtual size with the text
			// area's new Width and Height.
			LocateControls();
			AdjustScrollBars();
		}

		private void myTextArea_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Drops onto the text area are raised as this control's DragDrop, so handlers attached
			// to the TextView receive them.
			this.OnDragDrop(e);
		}

		private void myTextArea_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			this.OnDragEnter(e);
		}

		public TextArea TextArea
		{
			get
			{
				return this.myTextArea;
			}
		}
	}
}
