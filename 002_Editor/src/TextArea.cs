/*
 * A Windows Forms control that shows and edits a Document. It converts between client pixels,
 * logical positions (line and column) and character offsets. Painting merges each line's
 * highlights from the highlight manager with any additional highlights and the current selection.
 * Keys are looked up in a table of edit actions, while typed characters and finished IME strings
 * go through Insert, which honours ReadOnly and overwrite mode. Document, caret and selection
 * changes invalidate only the affected line bands, and a UI-thread timer makes the caret blink by
 * repainting its line.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using Brarevo.Services;
using Brarevo.Diagnostics;
using System.Runtime.InteropServices;

namespace Editor
{
	// note: caret offset not line = caret offset + 1 line (only caret offset)
	public class TextArea:UserControl
	{
    private System.ComponentModel.IContainer components;
    private bool myReadOnly=false;
    private int myCaretBlinkInterval;
    private Document myDocument;
    private Caret myCaret;
    private StringFormat myStringFormat;
    private int myTabWidth;
    private int myLineHeight;
    /// <summary>
    /// The live selection may run backwards; myLastSelection holds the regulated previous value so
    /// OnSelectionChanged can repaint only the lines that changed.
    /// </summary>
    private Selection mySelection;
    private Selection myLastSelection;
    private IHighlightManager myHighlightManager;
    private Imm myImm;

    /// <summary>
    /// Maps an exact key combination, modifiers included, to the IEditAction that ProcessDialogKey
    /// runs; registering the same key twice keeps the later action.
    /// </summary>
    private Hashtable myActionKeyTable;
    /// <summary>
    /// Keys whose action must clear the redo history before it runs.
    /// </summary>
    private ArrayList myRedoBreakActionKeyList;
    /// <summary>
    /// Keys whose action runs with the current selection left in place; every other table key
    /// clears a non-empty selection first.
    /// </summary>
    private ArrayList mySelectionKeepActionKeyList;
    private System.Timers.Timer myTimer;

    /// <summary>
    /// Flipped on every paint that reaches the caret, so successive timer repaints alternate
    /// between drawing and hiding the caret.
    /// </summary>
    private bool myIsCaretShouldDisplay=false;
    /// <summary>
    /// Scroll offset in pixels: X is subtracted when turning columns into x and added back when
    /// turning x into columns, and Y is added before dividing by LineHeight.
    /// </summary>
    private Point myVirtualTop=new Point(0);

		/// <summary>
		/// Creates the document, caret and selections, attaches the handlers and fills the key
		/// table. Typing inserts from the start.
		/// </summary>
		public TextArea()
		{
			// InitializeComponent assigns Font before myImm and myStringFormat exist, which is why
			// the Font setter checks both for null.
			InitializeComponent();
			myDocument=new Document(this);
			myCaret=new Caret(this);
			myCaret.CaretMode=CaretMode.InsertMode;
			// Both selections take myDocument, so the document has to be created first.
			mySelection=new Selection(myDocument);
			myLastSelection=new Selection(myDocument);
			myStringFormat=(StringFormat)StringFormat.GenericTypographic.Clone();
			// Without MeasureTrailingSpaces a string made only of spaces measures as zero width,
			// and both the line height and the column width are measured from a single space.
			myStringFormat.FormatFlags|=StringFormatFlags.MeasureTrailingSpaces;
			myTabWidth=4;
			myLineHeight=myGetLineHeight();
			myImm=new Imm(this);
			myTimer=new System.Timers.Timer();
			// With SynchronizingObject set, Elapsed is marshalled onto the control's thread, so
			// the handler can invalidate without cross-thread calls.
			myTimer.SynchronizingObject=this;
			myTimer.Elapsed+=new System.Timers.ElapsedEventHandler(myTimer_Elapsed);

			myDocument.DocumentChanged+=new DocumentEventHandler(myDocument_DocumentChanged);
			myCaret.PositionChanged+=new EventHandler(myCaret_PositionChanged);
			this.GotFocus+=new EventHandler(TextArea_GotFocus);
			this.LostFocus+=new EventHandler(TextArea_LostFocus);
			this.MouseDown+=new MouseEventHandler(TextArea_MouseDown);
			this.MouseMove+=new MouseEventHandler(TextArea_MouseMove);
			this.MouseLeave+=new EventHandler(TextArea_MouseLeave);
			this.MouseUp+=new MouseEventHandler(TextArea_MouseUp);
			// An invalid anchor means no mouse drag is in progress; MouseMove ignores motion until
			// MouseDown sets it.
			myMouseSelectionStart=LogicalPosition.MakeInvalid();

			myActionKeyTable=new Hashtable();
			myRedoBreakActionKeyList=new ArrayList();
			mySelectionKeepActionKeyList=new ArrayList();
			CaretMove[] moves={
				new CaretLeft(Keys.Left),new CaretRight(Keys.Right),
				new CaretVertical(-1,false,Keys.Up),new CaretVertical(1,false,Keys.Down),
				new CaretLineHome(Keys.Home),new CaretLineEnd(Keys.End),
				new CaretDocumentHome(Keys.Control|Keys.Home),new CaretDocumentEnd(Keys.Control|Keys.End),
				new CaretVertical(-1,true,Keys.PageUp),new CaretVertical(1,true,Keys.PageDown)};
			// Each move is registered twice: the plain key moves the caret, and Shift plus its
			// first key extends the selection. For example, Shift+Left maps to SelectionExtend and
			// goes into the keep list, so an existing selection survives and grows instead of
			// being cleared.
			foreach(CaretMove move in moves){
				myAddAction(move);
				Keys shifted=Keys.Shift|move.Keys[0];
				myAddAction(new SelectionExtend(move,shifted));
				mySelectionKeepActionKeyList.Add(shifted);
			}
			IEditAction[] removes={new Backspace(Keys.Back),new Delete(Keys.Delete)};
			// Backspace and Delete clear the redo history and leave the selection in place for the
			// action itself to use.
			foreach(IEditAction remove in removes){
				myAddAction(remove);
				myRedoBreakActionKeyList.Add(remove.Keys[0]);
				mySelectionKeepActionKeyList.Add(remove.Keys[0]);
			}
			// Insert is in neither list, so pressing it also clears a non-empty selection before
			// toggling the caret mode.
			myAddAction(new ToggleCaretMode(Keys.Insert));
		}

		private void myAddAction(IEditAction action)
		{
			// An action is registered under every key it reports, so one action can answer to
			// several keys.
			foreach(Keys key in action.Keys){
				myActionKeyTable[key]=action;
			}
		}

    protected override void Dispose (bool disposing) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
				// The timer is disposed along with the managed components and its reference is
				// dropped.
				myTimer.Dispose();
        myTimer=null;
			}
			base.Dispose(disposing);
    }
		#region Component Designer generated code
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.AllowDrop = true;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Cursor = Cursors.IBeam;
			this.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.Name = "TextArea";
		}
		#endregion
		#region Property

		public int CaretBlinkInterval
		{
			set
			{
				myCaretBlinkInterval=value;
			}
			get
			{
				return myCaretBlinkInterval;
			}
		}

		public Document Document
		{
			get
			{
				return myDocument;
			}
		}

		public Caret Caret
		{
			get
			{
				return myCaret;
			}
		}

		public StringFormat StringFormat
		{
			get
			{
				return myStringFormat;
			}
		}

		public int TabWidth
		{
			set
			{
				myTabWidth=value;
			}
			get
			{
				return myTabWidth;
			}
		}

    /// <summary>
    /// Height of one space measured with the typographic format and truncated, so 12.6 pixels
    /// becomes 12; every row position and the number of visible lines depend on it.
    /// </summary>
    private int myGetLineHeight () {
      float height;
      using(Graphics g=this.CreateGraphics()){
        height=myGetStringSizeWithoutConsideringSpaces(g," ").Height;
      }
      return (int)height;
    }

    public override Font Font {
      set{
				// After construction, a font change updates the IME window font and remeasures the
				// line height but does not repaint by itself.
				base.Font=value;
				if (myImm!=null) {
					myImm.Font=this.Font;
				}
        if(myStringFormat!=null){
          myLineHeight=myGetLineHeight();
        }
      }
      get {
        return base.Font;
      }
    }
    public int LineHeight {
      get {
        return myLineHeight;
      }
    }

		/// <summary>
		/// Width of one space, truncated and remeasured with a fresh Graphics on every read;
		/// PointToLogicalPositionAlpha and VisibleColumnCountMin divide by it.
		/// </summary>
		public int ColumnWidthAlpha {
			get {
				using(Graphics g=this.CreateGraphics()){
					return (int)myGetStringSizeWithoutConsideringSpaces(g," ").Width;
				}
			}
		}

		public Color SelectionForeColor
		{
			get
			{
				return Color.FromKnownColor(KnownColor.HighlightText);
			}
		}

		public Color SelectionBackColor
		{
			get
			{
				return Color.FromKnownColor(KnownColor.Highlight);
			}
		}

		public int VirtualHeight
		{
			get
			{
				// For example, 30 lines at LineHeight 12 give 360 pixels.
				return this.LineHeight * myDocument.Lines.Count;
			}
		}

		private int myLongestLineColumn;
		public int LongestLineColumn
		{
			get
			{
				return myLongestLineColumn;
			}
		}

		public int VirtualWidth
		{
			get
			{
				// Twice the width of one space for each character of the longest line, rounded up:
				// a space of 6.5 pixels and a longest line of 40 give Math.Ceiling(520) = 520.
				float width=this.myGetStringWidth(new String(' ',1));
				return (int)Math.Ceiling(2 * width * this.myLongestLineColumn);
			}
		}

    public int VisibleLineCount {
      get {
        // Integer division leaves out a partly shown bottom line: a height of 100 with LineHeight
        // 12 gives 8.
        return this.Height/this.LineHeight;
      }
    }
		
    public int VisibleColumnCountMin {
      get {
        // Counts double-width columns: a width of 400 with ColumnWidthAlpha 6 gives 400/12 = 33.
        return this.Width/(ColumnWidthAlpha * 2);
      }
    }

    public Point VirtualTop
    {
      get
      {
        return this.myVirtualTop;
      }
      set
      {
        // Scrolling repaints the whole client area, because every row and column shifts.
        this.myVirtualTop=value;
        this.myInvalidate(this.ClientRectangle);
      }
    }
    public int VirtualTopLineNumber {
      get {
        // The line at client y 0, which is VirtualTop.Y divided by LineHeight.
        return PointToLineNumber(new Point(0));
      }
    }

		public IHighlightManager HighlightManager {
			set {
				myHighlightManager=value;
			}
			get {
				return myHighlightManager;
			}
		}

		public bool ReadOnly {
			set {
				myReadOnly=value;
			}
			get {
				return myReadOnly;
			}
		}
		#endregion

		#region Event
		#region CaretPositionChanged
		private EventHandler myCaretPositionChangedHandler;
		/// <summary>
		/// The Synchronized accessors lock on the instance, so adding and removing handlers from
		/// different threads cannot lose a delegate.
		/// </summary>
		public event EventHandler CaretPositionChanged {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add {
				myCaretPositionChangedHandler+=value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove {
				myCaretPositionChangedHandler-=value;
			}
		}

		protected void OnCaretPositionChanged() {
			if (myCaretPositionChangedHandler!=null) {
				myCaretPositionChangedHandler(this,EventArgs.Empty);
			}
		}
		#endregion
		#endregion

		#region Controll about textarea
		private float myGetStringWidthWithGraphics(Graphics g,string text)
    {
      // An empty string is returned as 0 without creating a measurement.
      if(text==String.Empty){
        return 0;
      }

			// Each tab counts as TabWidth spaces wherever it sits, with no alignment to tab stops:
			// "\tab" with TabWidth 4 measures as "    ab". myGetDrawString expands tabs the same
			// way, so measured and drawn widths agree.
			string replaceText=text.Replace("\t",new String(' ',myTabWidth));
			return this.myGetStringSizeWithoutConsideringSpaces(g,replaceText).Width;
		}

		private float myGetStringWidth(string text)
    {
			using(Graphics g=this.CreateGraphics()){
				return this.myGetStringWidthWithGraphics(g,text);
			}
		}

		//Reference:http://support.microsoft.com/support/kb/articles/Q192/6/49.ASP
		private SizeF myGetStringSizeWithoutConsideringSpaces(Graphics g,string s) {
      SizeF size;
			// The shared format is cloned so that setting character ranges leaves myStringFormat
			// unchanged, and the clone is disposed after measuring.
			using(StringFormat format=(StringFormat)myStringFormat.Clone()){
				CharacterRange[] ranges={new CharacterRange(0,s.Length)};
				format.SetMeasurableCharacterRanges(ranges);
			
				// A layout width of 32768 keeps long lines from wrapping during measurement.
				size=g.MeasureString(s,this.Font,32768,format);
      }
			return size;
		}

    private float LineNumberToYPos(int lineNumber) {
      Debug.Assert(lineNumber>=0,new IndexOutOfRangeException());
      int diffLine=lineNumber - this.VirtualTopLineNumber;
      return diffLine * this.LineHeight;
    }
    /// <summary>
    /// Adds the vertical scroll, then divides. With VirtualTop.Y 30 and LineHeight 12, y 10 gives
    /// 40/12 = 3. C# division truncates toward zero, so a total of -5 gives 0 and only -12 or less
    /// gives a negative line.
    /// </summary>
    private int YPosToLineNumber(float yPos) {
      int topViewPos=(int)(yPos+this.VirtualTop.Y);
      return topViewPos/this.LineHeight;
    }
		private int XPosToColumn(int lineNumber,float xPos) {
			// xPos is a client X, as ColumnToXPos gives; the horizontal scroll turns it into a text X.
			xPos+=this.VirtualTop.X;
			// A point left of the text after scrolling maps to column 0.
			if(xPos<0){
				return 0;
			}
			Line line=(Line)myDocument.Lines[lineNumber]; 
			string s=myDocument.LineToText(line);
			if(s==String.Empty){
				return 0;
			}
			// Measures ever longer prefixes until one reaches xPos: an exact match returns that
			// prefix length, and the first longer prefix returns the column before it. On "abc" at
			// 6 pixels per character, x 8 stops at prefix 2 (12 > 8) and returns 1. An x beyond
			// the line returns the index of the last character, 2, rather than 3. Each step
			// creates a Graphics, so the cost grows with the column.
			for(int i=0;i<s.Length;i++){
				string search=s.Substring(0,i);
				float currentWidth=this.myGetStringWidth(search);
				if(xPos==currentWidth){
					return i;
				}
				else if(xPos<currentWidth){
					return i-1;
				}
			}
			return s.Length-1;
		}

		private float ColumnToXPos(int lineNumber,int column) {
			Debug.Assert(lineNumber>=0,new ArgumentOutOfRangeException());
			Debug.Assert(column>=0,new ArgumentOutOfRangeException());
			Debug.Assert(lineNumber<myDocument.Lines.Count,new ArgumentOutOfRangeException());

			Line line=(Line)myDocument.Lines[lineNumber];

			// The width of the first column characters of the line, taken from the document text
			// at the line's offset; Substring throws if that range runs past the end of the text.
			float width=myGetStringWidth(myDocument.Text.Substring(line.Offset,column));
			width-=this.VirtualTop.X;

			return width;
		}

    private int PointToLineNumber (Point p) {
      if(p.Y<0){
        return 0;
      }
      return YPosToLineNumber(p.Y);
    }

    public PointF LogicalPositionToPoint ( LogicalPosition pos ) {
      float yPos=LineNumberToYPos(pos.LineNumber);
      float xPos=ColumnToXPos(pos.LineNumber,pos.Column);
      return new PointF(xPos,yPos);
    }

    public LogicalPosition PointToLogicalPositionAlpha(PointF p){
      //if Point is below document, the point is transrated to last line
      int line=YPosToLineNumber(p.Y);
      // Below the last line the result is column 0 of the last line, and a negative line becomes
      // (0,0).
      if(myDocument.Lines.Count-1<line){
        return new LogicalPosition(myDocument.Lines.Count-1,0);
      }
      else if(0>line){
        return new LogicalPosition(0,0);
      }
      // Assumes every character is one space wide: x is truncated to an int and divided by
      // ColumnWidthAlpha, with no tab expansion and no horizontal scroll.
      return new LogicalPosition(line,(int)p.X/this.ColumnWidthAlpha);
    }
    //if Point is below document, the point is transrated to last line
    public LogicalPosition PointToLogicalPosition(PointF p) {
      int line=YPosToLineNumber(p.Y);
      if(myDocument.Lines.Count-1<line){
        return new LogicalPosition(myDocument.Lines.Count-1,0);
      }
      if(0>line){
        return new LogicalPosition(0,0);
      }
      // Unlike the Alpha variant, the column comes from XPosToColumn's measured prefix search,
      // which accounts for tabs and horizontal scroll.
      return new LogicalPosition(line,XPosToColumn(line,p.X));
    }
    public int PointToOffset(PointF p) {
      LogicalPosition pos=PointToLogicalPosition(p);

      // Clamped to the text length, because a logical position past a line's end can convert to an
      // offset beyond the text.
      return Math.Min(myDocument.Text.Length,myDocument.LogicalPositionToOffset(pos));
	  //Caution!
	  //Sometimes logical position is not synchronous with offset.
	  //(e.g.
	  //01\n
	  //2
	  //->[0,1][2,1][end,1] is not equal to 3 )
	  //In this case the return value is myDocument.Text.Length
		//but it is not impossible to check(to converge an actual logical position
		//according to a document,PointToLogicalPositionAlpha must convert
		//position by checking offset...)
    }
    public PointF OffsetToPoint(int offset) {
		Debug.Assert(0<=offset && offset<=myDocument.Text.Length,new IndexOutOfRangeException());
		// Valid offsets run from 0 to the text length inclusive, so the end of the text has a
		// point too.
		return LogicalPositionToPoint(myDocument.OffsetToLogicalPosition(offset));
    }

		protected override void WndProc(ref Message m)
		{
			//IMM32
			const int WM_IME_COMPOSITION=0x010F;
			const int GCS_RESULTSTR=0x0800;
			switch (m.Msg)
			{
				// When the composition carries a result string, it is inserted directly and the
				// message is not passed on, so the default window procedure does not also deliver
				// the result as characters. Unlike OnKeyPress, this path neither replaces the
				// selection nor clears redo.
				case WM_IME_COMPOSITION:
					int flags = m.LParam.ToInt32();
					if((flags & GCS_RESULTSTR) != 0)
					{
						Insert(myImm.GetCompositionString());
					}
					else
					{
						base.WndProc(ref m);
					}
					break;
				default:
					base.WndProc(ref m);
					break;
			}
		}

		//to send KeyPress event about TAB to parent control
		//see http://customer.codegear.com/secure/tech/10816/10816_98_20011106b1.htm
		protected override bool IsInputKey(Keys keyData)
		{
			// Reporting Tab as an input key keeps it from moving focus, so OnKeyPress receives
			// '\t' and inserts it.
			if(keyData==Keys.Tab)
			{
				return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			// keyData carries its modifiers, so Control+Home matches only the Control|Home entry.
			// Keys outside the table go to the base for normal dialog handling.
			if(this.myActionKeyTable.ContainsKey(keyData))
			{
				if(myRedoBreakActionKeyList.Contains(keyData))
				{
					myDocument.UndoStack.ClearRedo();
				}
				if(!mySelectionKeepActionKeyList.Contains(keyData))
				{
					if(!this.mySelection.IsEmpty)
					{
						this.Selection=new Selection(this.myDocument);
					}
				}
				// The redo history and the selection are dealt with before the action runs, so the
				// action sees the already-cleared state; returning true marks the key as handled.
				IEditAction action=(IEditAction)this.myActionKeyTable[keyData];
				action.Execute(this);
				return true;
			}
			else
			{
				return base.ProcessDialogKey(keyData);
			}
		}

    protected override void OnKeyPress(KeyPressEventArgs e) {
      char ch=e.KeyChar;
      string s=ch.ToString();

      // The base call runs subscribed KeyPress handlers before the character is inserted.
      base.OnKeyPress(e);

      // Enter becomes Environment.NewLine and Tab is kept. Other control characters, Backspace
      // among them, are dropped here because the key table handles them.
      if(Char.IsControl(ch)){
				if(ch=='\r'){
					s=Environment.NewLine;
        }
        else
        if(ch!='\t'){
          return;
        }
      }
			// Typing replaces a selection: myCut removes it and places the caret at its start,
			// then redo is cleared before the new text goes in.
			myCut();
			myDocument.UndoStack.ClearRedo();
      Insert(s);
    }

		private void myPaintLine(Graphics g,int width,HighlightCollection hc,int lineNumber) {
			Line l=myDocument.LineNumberToLine(lineNumber);
			// Column 0 maps to x = -VirtualTop.X, so the line scrolls horizontally with the view.
			PointF startPoint=this.LogicalPositionToPoint(new LogicalPosition(lineNumber,0));
			RectangleF r1=myPaintLinePartWithHighlight(g,startPoint,
				hc,lineNumber,l.Length);
      // Everything right of the painted text is filled with the background colour. When nothing
      // was painted (no highlights or an empty line), the zero-size rectangle starts at the line's
      // start point and the fill covers the row from there.
      RectangleF paintArea=new RectangleF(r1.Right,r1.Top,width-r1.Right,
        this.LineHeight);
      using(SolidBrush back=new SolidBrush(this.BackColor)) g.FillRectangle(back,paintArea);
		}

		private RectangleF myPaintLinePartWithHighlight(Graphics g,PointF p,
			HighlightCollection hc,int lineNumber,int length)
    {
      string line=myDocument.LineNumberToText(lineNumber);
      RectangleF ret=new RectangleF(p,Size.Empty);

      if(hc==null){
        return ret;
      }
      if(length==0){
        return ret;
      }

			// For each highlight the two column ranges are ordered by start column, and only their
			// overlap is painted. For example, with a line of length 5 and a highlight over
			// columns 2 to 7, the overlap is columns 2 to 4, giving Substring(2,3).
			IInputCharacters lineCharacters=new Token(0,length-1);
			foreach(Highlight high in hc) {
				string s;
				IInputCharacters c1;
				IInputCharacters c2=high.Chars;
				if(lineCharacters.StartColumn<c2.StartColumn) {
					c1=lineCharacters;
				} else {
					c1=c2;
					c2=lineCharacters;
				}
				if(c1.EndColumn>=c2.StartColumn) {
					if(c1.EndColumn<c2.EndColumn) {
						s=line.Substring(c2.StartColumn,c1.EndColumn-c2.StartColumn+1);
					} else {
						s=line.Substring(c2.StartColumn,c2.EndColumn-c2.StartColumn+1);
					}
          // Each piece is drawn right after the previous one instead of at its column's x, so text
          // lands correctly only if the highlights are in column order and cover the line without
          // gaps.
          RectangleF r2=myPaintString(g,p,s,high.HighlightDesign);
          p.X+=r2.Width;

          if(ret.IsEmpty){
            ret=r2;
          }
          else{
            ret=RectangleF.Union(ret,r2);
          }
				}
			}

      return ret;
		}

    private HighlightCollection myGetSelectionHighlights () {
      HighlightCollection hc=new HighlightCollection();

      // The regulated selection is used because a drag can leave the anchor after the caret.
      Selection selection=mySelection.CreateRegulated();

      if(selection.IsEmpty){
        return hc;
      }

      // Stepping the last position back once makes the range end on the last selected character,
      // since the per-line ranges use inclusive columns.
      LogicalPosition lastPosition=myDocument.PrevPosition(selection.LastPosition);
      LogicalRange logicalSelectionRange=new
        LogicalRange(selection.FirstPosition,lastPosition);

      HighlightDesign design=
        new HighlightDesign(
          this.SelectionForeColor,
          this.SelectionBackColor,
          this.Font.Style);

      // A multi-line selection is split into one range per line, and each becomes a Highlight
      // whose Chars.LineNumber tells OnPaint which line's collection to merge it into.
      ICollection ranges=
        myDocument.LogicalRangeToLogicalRanges(logicalSelectionRange);
      foreach(LogicalRange range in ranges){
        Token token=new Token(range.LineNumber,
          range.Start.Column,range.End.Column);
        Highlight selectionHighlight=
          new Highlight(design,token);
        hc.Add(selectionHighlight);
      }
      return hc;
    }

    private RectangleF myPaintString (Graphics g,int lineNumber,string s,
      HighlightDesign design) {
      // Paints at the start of the given line, wherever the caller's text belongs in it.
      PointF startPoint=this.LogicalPositionToPoint(new LogicalPosition(lineNumber,0));
      return myPaintString(g,startPoint,s,design);
    }

    private RectangleF myPaintString ( Graphics g,PointF p,string s,
      HighlightDesign design) {
      // The font is disposed as soon as the string is painted.
      Font f=new Font(this.Font.FontFamily,this.Font.Size,design.FontStyle);
      using(f){
        return myPaintString(g,p,f,s,design.ForeColor,design.BackColor);
      }
    }

    private RectangleF myPaintString(Graphics g,int lineNumber,Font f,string s,
			Color foreColor,Color backColor
      ) {
      PointF startPoint=this.LogicalPositionToPoint(new LogicalPosition(lineNumber,0));
      return myPaintString(g,startPoint,f,s,foreColor,backColor);
		}

    //draw string from startPoint in real units
    private RectangleF myPaintString(Graphics g,PointF p,Font f,string s,
      Color foreColor,Color backColor){
      // Tabs are expanded before measuring, so the background rectangle matches the drawn width.
      s=this.myGetDrawString(s);
			float width=this.myGetStringWidthWithGraphics(g,s);
			RectangleF r=new RectangleF(p,new SizeF(width,this.LineHeight));
			using(SolidBrush back=new SolidBrush(backColor),fore=new SolidBrush(foreColor)){
				// The background is filled one LineHeight tall before the text is drawn over it,
				// since OnPaintBackground paints nothing.
				g.FillRectangle(back,r);
				g.DrawString(s,this.Font,fore,p.X,p.Y,this.StringFormat);
			}
      return new RectangleF(p,new SizeF(width,this.LineHeight));
    }

    private string myGetDrawString(string s) {
			string tabSpace=new String(' ',this.myTabWidth);
			return s.Replace("\t",tabSpace);
    }

		/// <summary>
		/// Extra highlights merged into the line collections at paint time; each Chars.LineNumber
		/// must index a line that the highlight manager has a collection for.
		/// </summary>
		private HighlightCollection myAdditionalHighlightCollection=new HighlightCollection();
		public HighlightCollection AdditionalHighlightCollection
		{
			get
			{
				return myAdditionalHighlightCollection;
			}
		}

		protected override void OnPaint(PaintEventArgs e) {
			// Without a highlight manager nothing is drawn, not even the background, because
			// OnPaintBackground is empty.
			if(myHighlightManager==null) {
				return;
			}

			Graphics g=e.Graphics;
			Rectangle displayArea=e.ClipRectangle;

			// Only lines that meet the clip rectangle are painted; Bottom-1 is the last pixel row
			// inside it.
			int startLineNumber=this.PointToLineNumber(new Point(0,displayArea.Top));
			int endLineNumber=this.PointToLineNumber(new Point(0,displayArea.Bottom-1));

			// The manager's per-line collections are cloned so that merging additional highlights
			// and the selection does not change them. Line i is painted from cloneHC[i], so there
			// must be a collection for every line.
			HighlightCollection[] cloneHC=new HighlightCollection[
				myHighlightManager.HighlightCollections.Length];
			for(int i=0;i<cloneHC.Length;i++){
				cloneHC[i]=(HighlightCollection)
					myHighlightManager.HighlightCollections[i].Clone();
			}
			foreach(Highlight high in myAdditionalHighlightCollection)
			{
				cloneHC[high.Chars.LineNumber].Combine(high);
			}

      ICollection selections=myGetSelectionHighlights();
      foreach(Highlight h in selections){
        cloneHC[h.Chars.LineNumber].Combine(h);
      }

      for(int i=startLineNumber;i<=endLineNumber;i++) {
        // Rows past the end of the document are filled with the background colour so that stale
        // pixels are cleared.
        if(!myDocument.Contains(i)){
          Rectangle rect=new Rectangle(0,(int)this.LineNumberToYPos(i),
            this.ClientSize.Width,this.LineHeight);
          using(SolidBrush back=new SolidBrush(this.BackColor)) g.FillRectangle(back,rect);
        }
        else{
          myPaintLine(g,base.ClientSize.Width,cloneHC[i],i);
        }
      }

      Point caretPos=Point.Ceiling(LogicalPositionToPoint(myCaret.Position));
      // The IME composition window is moved to the caret on every paint, so it follows the caret.
      myImm.SetIMEWindowLocation(caretPos.X,caretPos.Y);

      Rectangle caretArea=new Rectangle(caretPos,new Size(1,LineHeight));
      //note
      caretPos.Offset(1,0);//See
      Point caretBottom=new Point(caretPos.X,caretPos.Y+LineHeight);//MSDN of DrawLine
      // The blink state advances only on paints whose clip reaches the caret, so repaints of other
      // lines do not make it flicker.
      if(!e.ClipRectangle.IntersectsWith(caretArea)){
        return;
      }

      // The 2-pixel pen is centred on its line, so the x was shifted right by one to keep the
      // stroke beside the caret column.
      if(this.myIsCaretShouldDisplay){
        using(Pen pen=new Pen(ForeColor,2)) g.DrawLine(pen,caretPos,caretBottom);
      }
      // Sets the blink period from CaretBlinkInterval on every paint that reaches the caret.
      this.myTimer.Interval=CaretBlinkInterval;
      // Flipped after drawing: a paint that shows the caret sets up the next one to hide it, and
      // caret moves reset the state to shown.
      this.myIsCaretShouldDisplay=!this.myIsCaretShouldDisplay;
		}
		/// <summary>
		/// OnPaint fills every row itself, so skipping the separate erase avoids flicker.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			//not paint background
		}

		private LogicalPosition myMouseSelectionStart;

		private void myDocument_DocumentChanged(object sender,DocumentEventArgs e) {
			// Layout and highlighting are refreshed only after the window handle exists; listeners
			// are notified in either case.
			if(base.Created)
      {
        int longest=Int32.MinValue;
        // The longest line length feeds VirtualWidth.
        foreach(Line line in myDocument.Lines){
          longest=Math.Max(longest,line.Length);
        }
        myLongestLineColumn=longest;
        this.myGetStringWidth(new String(' ',longest));
        if(myHighlightManager!=null){
          this.myHighlightManager.Parse(myDocument);
        }
        // Adding or removing a newline shifts every following line, so the whole client area is
        // repainted; other edits repaint only the line containing e.Offset.
        if(e.InsertedText.IndexOf(Environment.NewLine)>=0 ||
          e.RemovedText.IndexOf(Environment.NewLine)>=0)
        {
          this.myInvalidate(this.ClientRectangle);
        }
        else{
          LogicalPosition pos=e.Document.OffsetToLogicalPosition(e.Offset);
          this.myInvalidateLine(pos.LineNumber);
        }
      }
      this.OnDocumentChanged();
		}

    private float myGetLineWidth (int lineNumber) {
      return this.myGetStringWidth(
        myDocument.LineToText((Line)myDocument.Lines[lineNumber]));
    }
    /// <summary>
    /// A full-width band of length rows starting at the row of startLineNumber, used for every
    /// line-based invalidation.
    /// </summary>
    private Rectangle myGetRectangleFromLineNumber(int startLineNumber,int length) {
      LogicalPosition pos=new LogicalPosition(startLineNumber,0);
      int top=(int)this.LogicalPositionToPoint(pos).Y;//Pointで位置を求めているので
      return new Rectangle(0,top,this.ClientSize.Width,
        this.LineHeight*length);
    }
    private void myInvalidateLine(int lineNumber) {
      this.myInvalidate(this.myGetRectangleFromLineNumber(lineNumber,1));
    }

		public void Invalidate(LogicalRange range)
		{
			int startLine=range.Start.LineNumber;
			int endLine=range.End.LineNumber;
			this.myInvalidate(this.myGetRectangleFromLineNumber(startLine,endLine-startLine+1));
		}

		public Selection Selection {
			set {
				// The old selection is regulated before it is replaced, so OnSelectionChanged
				// compares two forward-ordered selections.
				this.myLastSelection=mySelection.CreateRegulated();
				this.mySelection=value;
        this.OnSelectionChanged();
			}
			get {
				return mySelection;
			}
		}

		//DocumentChanged
		#region DocumentChanged
		#region DocumentChanged
		private EventHandler myDocumentChangedHandler;
		public event EventHandler DocumentChanged {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add {
				myDocumentChangedHandler+=value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove {
				myDocumentChangedHandler-=value;
			}
		}

		private void OnDocumentChanged() {
			if (myDocumentChangedHandler!=null) {
				myDocumentChangedHandler(this,EventArgs.Empty);
			}
		}
		#endregion
		#endregion

		private void OnSelectionChanged() {
			// Three cases. Old non-empty and new empty: the old span is repainted. Both non-empty:
			// only the bands between the old and new first lines, and between the old and new last
			// lines, are repainted, and only where the offset moved. Old empty: the new span is
			// repainted, which is an empty rectangle when the new one is empty too.
			if(!myLastSelection.IsEmpty) {
				if(mySelection.IsEmpty) {
					Selection lastSelection=myLastSelection.CreateRegulated();
					this.myInvalidate(this.myGetRectangleFromSelection(lastSelection));
				}
				else {
					Selection lastSelection=myLastSelection.CreateRegulated();
					Selection selection=mySelection.CreateRegulated();
					int lastFirstOffset=lastSelection.FirstOffset;
					int currentFirstOffset=selection.FirstOffset;
					int lastLastOffset=lastSelection.LastOffset;
					int currentLastOffset=selection.LastOffset;
					if(lastFirstOffset!=currentFirstOffset) {
						int lastStart=lastSelection.FirstPosition.LineNumber;
						int currentStart=selection.FirstPosition.LineNumber;
						int startLine=Math.Min(lastStart,currentStart);
						int length=Math.Abs(lastStart-currentStart)+1;
						this.myInvalidate(this.myGetRectangleFromLineNumber(startLine,length));
					}
					if(lastLastOffset!=currentLastOffset) {
						int lastEnd=lastSelection.LastPosition.LineNumber;
						int currentEnd=selection.LastPosition.LineNumber;
						int startLine=Math.Min(lastEnd,currentEnd);
						int length=Math.Abs(lastEnd-currentEnd)+1;
						this.myInvalidate(this.myGetRectangleFromLineNumber(startLine,length));
					}
				}
			}
			else {
				Selection selection=mySelection.CreateRegulated();
				this.myInvalidate(this.myGetRectangleFromSelection(selection));
			}
		}

		private Rectangle myGetRectangleFromSelection (Selection s) {
			// An empty selection gives Rectangle.Empty, so nothing is invalidated.
			if(s.IsEmpty){
				return Rectangle.Empty;
			}
			float yPos=this.LogicalPositionToPoint(s.FirstPosition).Y;
			Size size=new Size(this.ClientSize.Width,(s.LastPosition.LineNumber
				- s.FirstPosition.LineNumber + 1) * this.LineHeight);
			//Including one more character when caret row is using \n 
			RectangleF r=new RectangleF(new PointF(0,yPos),size);
			// Rounded up so that a fractional y still covers the whole row.
			return Rectangle.Ceiling(r);
		}

    private void myCaret_PositionChanged(object sender, EventArgs e) {
      // Stopping and restarting the timer restarts the blink period, so the caret stays visible
      // for a full interval after each move.
      this.myTimer.Stop();
      this.myIsCaretShouldDisplay=true;
      // The row the caret left is repainted to erase it, and the new row too if the caret moved to
      // another line.
      myInvalidate(this.myGetRectangleFromLineNumber(myCaret.LastPosition.LineNumber,1));
      if(myCaret.LastPosition.LineNumber!=myCaret.Position.LineNumber) {
        myInvalidate(myGetRectangleFromLineNumber(myCaret.Position.LineNumber,1));
      }
      OnCaretPositionChanged();
      this.myTimer.Start();
    }
    ArrayList myFocusEvents=new ArrayList();
		private void TextArea_GotFocus(object sender,EventArgs e) {
      myFocusEvents.Add(e);
			// The caret is shown right away and blinking resumes when focus returns.
			myTimer.Enabled=true;
      this.myIsCaretShouldDisplay=true;
		}
    private void TextArea_LostFocus(object sender, System.EventArgs e) {
      // With the flag cleared and the timer stopped, the repaint of the caret line draws no caret.
      myTimer.Enabled=false;
      this.myIsCaretShouldDisplay=false;
      this.myInvalidateLine(myCaret.Position.LineNumber);
    }

    private void myTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
      // Only the caret line is invalidated; OnPaint then draws or skips the caret and flips the
      // flag.
      myInvalidateLine(myCaret.Position.LineNumber);
    }
		#endregion

		#region Actions

		#region UndoRedo
		public bool CanRedo {
			get {
				return myDocument.CanRedo;
			}
		}

		public bool CanUndo {
			get {
				return myDocument.CanUndo;
			}
		}

		public void Undo() {
			myDocument.Undo();
		}

		public void Redo() {
			myDocument.Redo();
		}

		public void ClearUndo() {
			myDocument.ClearUndo();
		}
		#endregion

    #region Selection
    public void SelectAll() {
      LogicalPosition first=new LogicalPosition(0,0);
      // The selection ends at the position of the text's final offset; the caret is not moved.
      LogicalPosition last=myDocument.OffsetToLogicalPosition(myDocument.Text.Length);
      this.Selection=new Selection(this.myDocument,first,last);
    }
    #endregion

    #region Clipboard operation
		public void Copy() {
      myCopy();
      // Copying also clears the selection, unlike myCut, which leaves the caret at the start of
      // what was removed.
      Selection=new Selection(myDocument);
		}
    /// <summary>
    /// Copy selection text to clipboard.
    /// </summary>
    private void myCopy() {
			// Passing true asks the clipboard to keep the text after the application exits.
			Clipboard.SetDataObject(this.mySelection.ToString(),true);
		}

		public void Cut() {
      myCopy();
			myCut();
		}
    /// <summary>
    /// Cut and edit menu clicked
    /// </summary>
    public void myCut () {
      // An empty selection makes cutting a no-op, which lets OnKeyPress and Paste call this
      // without checking first.
      if(mySelection.IsEmpty){
        return;
      }
			Selection regSelection=mySelection.CreateRegulated();
			// The selection is cleared and the caret moved to its start before the removal, so the
			// caret ends up where the removed text began. With ReadOnly set, Remove does nothing,
			// but the selection and caret still change.
			Selection=new Selection(myDocument);
			myCaret.Position=regSelection.FirstPosition;
			Remove(regSelection.FirstOffset,regSelection.Length);
		}

		public bool CanPaste (DataFormats.Format format) {
			return (format==DataFormats.GetFormat(DataFormats.Text)) ;
		}

		public void Paste()
		{
			IDataObject data=Clipboard.GetDataObject();
			// Nothing happens unless the clipboard holds text; any selection is replaced by the
			// pasted string.
			if(data.GetDataPresent(DataFormats.Text)){
        myCut();
				string s=(string)data.GetData(DataFormats.Text);
				Insert(s);
			}
		}
    #endregion

    #region Find
    /// <returns>-1 if not found</returns>
    public int Find(string toFind,int start,RichTextBoxFinds f) {
			// On a match, the caret moves to the end of the match and the match becomes the
			// selection. A match at offset 4 of length 2 selects offsets 4 to 6.
			int index=this.myDocument.IndexOf(toFind,start);
			if(index==-1)
			{
				return -1;
			}
			else
			{
				LogicalPosition startPos=myDocument.OffsetToLogicalPosition(index);
				LogicalPosition endPos=myDocument.OffsetToLogicalPosition
					(index+toFind.Length);
				myCaret.Position=endPos;
				this.Selection=new Selection(myDocument,startPos,endPos);
				return index;
			}
    }

    #endregion

		#region Methods about RTF Box
		public Point GetPositionFromCharIndex(int index)
		{
			// Rounded up to whole pixels, in the same style as RichTextBox.
			return Point.Ceiling(this.OffsetToPoint(index));
		}

		public int GetCharIndexFromPosition(Point p)
		{
			return this.PointToOffset(p);
		}

		public int GetLineFromCharIndex(int index)
		{
			return myDocument.OffsetToLogicalPosition(index).LineNumber;
		}
		#endregion

    public void Remove(int offset, int length) {
			// Every removal path, including keyed deletes, cut and overwrite, goes through here,
			// so ReadOnly blocks them all.
			if(this.myReadOnly){
				return;
			}
      myDocument.Remove(offset,length);
    }
    public void Insert(string s) {
			if(this.myReadOnly){
				return;
			}
			// Overwrite mode removes as much existing text as the new string is wide, measured in
			// pixels rather than counted in characters.
			switch(myCaret.CaretMode){
				case CaretMode.InsertMode:
					break;
				case CaretMode.OverwriteMode:
				{
					float sWidth=this.myGetStringWidth(s);
					float caretBottomXPos=
						this.ColumnToXPos(myCaret.Position.LineNumber,myCaret.Position.Column);
					float deleteBottom=sWidth+caretBottomXPos;

					Line currentLine=(Line)myDocument.Lines[myCaret.Position.LineNumber];
					float currentLineBottomXPos=
						this.ColumnToXPos(myCaret.Position.LineNumber,currentLine.Length);

					// The removal stops at the end of the line, so overwriting never deletes the
					// line break.
					deleteBottom=Math.Min(currentLineBottomXPos,deleteBottom);
					//overwrite down alpha to lower
					//If allow to overwrite platform independent code dependent on Windows,
					//I do not have to.No lower because virtual down hither.
					int deleteLastColumn=XPosToColumn(myCaret.Position.LineNumber,deleteBottom);
					if(this.ColumnToXPos(myCaret.Position.LineNumber,deleteLastColumn)<deleteBottom){
						deleteLastColumn++;
					}
						this.Remove(myCaret.Offset,deleteLastColumn-myCaret.Position.Column);
					break;
				}
			}

      IDocumentFormatter formatter=new CSharpFormatter();
      // The formatter may return text different from s, based on the document and the caret
      // position; that returned text is what gets inserted at the caret offset.
      string text=formatter.Insert(myDocument,myCaret.Position,s);
      myDocument.Insert(myCaret.Offset,text);
      this.myInvalidateLine(myCaret.Position.LineNumber);
    }
    #endregion
    #region event handler

    #region Mouse events
    private void TextArea_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
        // Only the left button starts a selection: it clears the old one, places the caret and
        // sets the drag anchor.
        if(e.Button==MouseButtons.Left){
        this.Selection=new Selection(myDocument);

        Point p=new Point(e.X,e.Y);
        LogicalPosition newP=this.PointToLogicalPosition(p);
        this.myCaret.Position=newP;
        this.myMouseSelectionStart=newP;
        }
      
    }

    /// <summary>
    /// Screen point of the last move that changed the caret's line; it starts at (0,0).
    /// </summary>
    private Point myLastMouseMoved;

    private void TextArea_MouseMove ( object sender,System.Windows.Forms.MouseEventArgs e ) {
			if(!this.myMouseSelectionStart.IsValid){
				return;
			}
      Point p=new Point(e.X,e.Y);
      LogicalPosition newP=this.PointToLogicalPosition(p);
			if(!newP.IsValid){
				return;
			}
      // Motion that keeps the caret where it is changes nothing.
      if(myCaret.Position.Equals(newP)){
				return;
      }
      Point screenP=this.PointToScreen(p);

      // On the same line the column follows the mouse at once. Moving to another line requires the
      // pointer to have travelled more than half a line height on screen since the last line
      // change.
      if(newP.LineNumber==myCaret.Position.LineNumber) {
        myCaret.Position=new LogicalPosition(newP.LineNumber,newP.Column);
      } else if(Math.Abs(myLastMouseMoved.Y-screenP.Y)>LineHeight/2){
        //this getter set the caret position line to top (overload??)
        myCaret.Position=newP;
        myLastMouseMoved=screenP;
      }

      // The selection always runs from the drag anchor to the caret and may run backwards.
      // Consumers normalize it with CreateRegulated.
      this.Selection=new Selection (myDocument,myMouseSelectionStart,
        myCaret.Position) ;
    }

    /// <summary>
    /// Leaving the control ends the drag just as releasing the button does, so re-entering does not
    /// keep extending the selection.
    /// </summary>
    private void TextArea_MouseLeave(object sender, EventArgs e) {
      this.myMouseSelectionStart=LogicalPosition.MakeInvalid();
    }

    private void TextArea_MouseUp ( object sender,System.Windows.Forms.MouseEventArgs e )
    {
      this.myMouseSelectionStart=LogicalPosition.MakeInvalid();
    }
    #endregion

    #region helper method
    private void myInvalidate(Rectangle rect){
      // Every repaint request in the control passes through here as a rectangle of client pixels.
      base.Invalidate(rect);
    }
    #endregion
    #endregion
  }
}
