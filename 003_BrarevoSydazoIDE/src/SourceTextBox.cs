/*
 * A RichTextBox for editing source, set up with a fixed font, tab input, hidden-selection off and
 * the dual-font option cleared. It turns the caret's character offset into a 0-based line and
 * column using edit control messages. WndProc raises VScroll whenever a WM_VSCROLL message
 * arrives. CaretPosition is a plain line and column pair that stores values as given.
 */
namespace Brarevo.SydazoIDE
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;

	public struct CaretPosition
	{
		int line;
		int column;

		public CaretPosition( int line, int column )
		{
			this.line = line;
			this.column = column;
		}

		public int Line
		{
			get { return line; }
			set { line = value; }
		}

		public int Column
		{
			get { return column; }
			set { column = value; }
		}
	}

	public class SourceTextBox : RichTextBox
	{
		const uint IMF_DUALFONT = 0x0080;
		const uint WM_USER = 0x0400;
		const uint EM_SETLANGOPTIONS = (WM_USER + 120);
		const uint EM_GETLANGOPTIONS = (WM_USER + 121);
		const uint EM_LINEINDEX       = 187;
		const uint EM_LINEFROMCHAR    = 201;
		const uint WM_VSCROLL         = 277;

		[DllImport("user32.dll", EntryPoint="SendMessageA")]
		static extern uint SendMessage(System.IntPtr hWnd, uint wMsg, uint wParam, uint lParam);

		protected override void WndProc(ref Message m)
		{
			if( m.Msg == WM_VSCROLL )
			{
				// VScroll is raised before the base control handles the scroll message.
				this.OnVScroll(new EventArgs());
			}
			base.WndProc (ref m);
		}

		public SourceTextBox()
		{
			AcceptsTab = true;
			Font = new Font( "ＭＳ ゴシック", 9.75f );
 			HideSelection = false;

			uint dwLangOptions = 0;
			dwLangOptions = SendMessage( Handle, EM_GETLANGOPTIONS, 0, dwLangOptions );
			// Clearing IMF_DUALFONT stops Rich Edit from switching fonts for Latin text inside
			// Asian text, so the set font is kept.
			dwLangOptions &= (~IMF_DUALFONT);
			SendMessage( Handle, EM_SETLANGOPTIONS, 0, dwLangOptions );
		}

		public int GetCaretLine()
		{
			IntPtr hWnd = Handle;
			// カーソル位置を取得(0オリジン):
			uint start = (uint) SelectionStart;
			// 0オリジン行番号を取得
			uint line      = SendMessage(hWnd, EM_LINEFROMCHAR, start, 0);
			// EM_LINEFROMCHAR maps the 0-based caret offset to its 0-based line.
			return (int) line;
		}

		public int GetCaretColumn()
		{
			IntPtr hWnd = Handle;
			// カーソル位置を取得(0オリジン):
			uint start = (uint) SelectionStart;
			// 0オリジン行番号を取得
			uint line      = SendMessage(hWnd, EM_LINEFROMCHAR, start, 0);
			// line の 0オリジンカラム位置を取得
			uint index     = SendMessage(hWnd, EM_LINEINDEX, line, 0);
			// The column is the caret offset minus the line's first character offset; for example,
			// offset 25 on a line that starts at 20 gives column 5.
			uint column    = (start - index);
			return (int) column;
		}

		public int GetCaretOffset()
		{
			// Returns the raw 0-based character offset from the start of the text.
			return SelectionStart;
		}
	}
}
