/*
 * Drives TextView through the entry points Windows Forms would use, calling the non-public
 * TextArea methods for dialog keys, typed characters and mouse clicks by reflection. Positions are
 * zero-based line and column pairs, and each test starts from a new view with its own text. The
 * last two tests check the C# highlighter's pieces for each line, whose end columns are inclusive,
 * and HighlightCollection.Combine on a clone.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Brarevo.Services;
using Editor;
using Xunit;

namespace SydazoIDE.Tests
{
	/// <summary>
	/// The editor through TextView as MainForm uses it; keys go in where Windows Forms hands them.
	/// </summary>
	public class EditorTests
	{
		private static TextView myView(string text)
		{
			TextView v = new TextView();
			v.Text = text;
			return v;
		}

		private static void myKey(TextView v, Keys key)
		{
			// ProcessDialogKey is where arrows, Home, End, Insert, Back and Delete arrive, with
			// any modifiers included in the Keys value.
			typeof(TextArea).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(v.TextArea, new object[] { key });
		}

		private static void myType(TextView v, string s)
		{
			foreach (char c in s)
			{
				// Each character goes through OnKeyPress on its own, so "\r" acts as Enter.
				typeof(TextArea).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(v.TextArea, new object[] { new KeyPressEventArgs(c) });
			}
		}

		private static LogicalPosition myCaret(TextView v)
		{
			return new LogicalPosition(v.GetCaretLine(), v.GetCaretColumn());
		}

		[Fact]
		public void TypingInsertsOverwritesAfterInsertAndEnterKeepsIndentation()
		{
			// The CRLF text splits into two lines, and setting Text leaves nothing to undo.
			TextView v = myView("ab\r\n\tcd");
			Assert.Equal(new[] { "ab", "\tcd" }, v.Lines);
			Assert.False(v.CanUndo);
			myType(v, "x");
			Assert.Equal("xab", v.Lines[0]);
			// Insert switches to overwrite, so "y" typed at column 1 replaces "a"; the second
			// Insert switches back to inserting.
			myKey(v, Keys.Insert);
			myType(v, "y");
			Assert.Equal("xyb", v.Lines[0]);
			myKey(v, Keys.Insert);
			myKey(v, Keys.Down);
			myKey(v, Keys.End);
			myType(v, "\r");
			Assert.Equal(new[] { "xyb", "\tcd", "\t" }, v.Lines);
			Assert.Equal(new LogicalPosition(2, 1), myCaret(v));
		}

		[Fact]
		public void BackspaceAndDeleteRemoveOneCharacterOrALineBreak()
		{
			TextView v = myView("abc\r\nd");
			myKey(v, Keys.Right);
			// Back at column 1 removes "a"; Delete then removes "b", which is now at the caret.
			myKey(v, Keys.Back);
			Assert.Equal("bc", v.Lines[0]);
			myKey(v, Keys.Delete);
			Assert.Equal("c", v.Lines[0]);
			myKey(v, Keys.End);
			// Delete at the end of a line joins the next line onto it.
			myKey(v, Keys.Delete);
			Assert.Equal(new[] { "cd" }, v.Lines);
			myKey(v, Keys.Control | Keys.Home);
			// Back at the very start of the document changes nothing.
			myKey(v, Keys.Back);
			Assert.Equal("cd", v.Text);
		}

		[Fact]
		public void ShiftArrowSelectsThenCutAndPasteMoveIt()
		{
			TextView v = myView("hello world");
			myKey(v, Keys.End);
			for (int i = 0; i < 5; i++)
			{
				// From column 11, five Shift+Left presses select columns 6 to 10, which hold
				// "world".
				myKey(v, Keys.Shift | Keys.Left);
			}
			Assert.Equal("world", v.SelectedText);
			Assert.Equal(5, v.SelectionLength);
			v.Cut();
			Assert.Equal("hello ", v.Text);
			Assert.Equal(0, v.SelectionLength);
			myKey(v, Keys.Home);
			v.Paste();
			Assert.Equal("worldhello ", v.Text);
		}

		[Fact]
		public void UndoPutsBackTextAndCaretAndRedoAgain()
		{
			TextView v = myView("x");
			// Typing at column 0 gives "abx". Each character is undone on its own, and undo puts
			// the caret back where it was before that character.
			myType(v, "ab");
			Assert.True(v.CanUndo);
			v.Undo();
			Assert.Equal("ax", v.Text);
			Assert.Equal(1, v.GetCaretOffset());
			v.Undo();
			Assert.Equal("x", v.Text);
			Assert.Equal(0, v.GetCaretOffset());
			Assert.False(v.CanUndo);
			v.Redo();
			Assert.Equal("ax", v.Text);
			Assert.Equal(1, v.GetCaretOffset());
			myKey(v, Keys.End);
			myKey(v, Keys.Back);
			// Undoing the backspace at the end of "ax" puts "x" back and the caret after it, at
			// offset 2.
			v.Undo();
			Assert.Equal("ax", v.Text);
			Assert.Equal(2, v.GetCaretOffset());
		}

		[Fact]
		public void CaretKeysScrollALongLineIntoViewAndAClickLandsOnTheScrolledColumn()
		{
			TextView v = myView(new string('a', 400) + "\r\nb");
			TextArea area = v.TextArea;
			myKey(v, Keys.End);
			// With the caret at column 400 the view scrolls sideways, so column 400 maps to a
			// point inside the visible width.
			Assert.True(area.VirtualTop.X > 0);
			Assert.InRange(area.LogicalPositionToPoint(new LogicalPosition(0, 400)).X, 0, area.Width);

			PointF column390 = area.LogicalPositionToPoint(new LogicalPosition(0, 390));
			typeof(TextArea).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(area,
				new object[] { new MouseEventArgs(MouseButtons.Left, 1, (int)column390.X + 1, 2, 0) });
			Assert.Equal(new LogicalPosition(0, 390), myCaret(v));

			myKey(v, Keys.Control | Keys.Home);
			Assert.Equal(0, area.VirtualTop.X);
		}

		[Fact]
		public void CSharpMarksKeywordsAndCommentsOnTheirColumns()
		{
			TextView v = myView("/* a\r\n b */ x\r\n  int y; // c \"d\"");
			HighlightDesign d = new HighlightDesign(Color.Black, Color.White, FontStyle.Regular);
			HighlightDesign k = new HighlightDesign(Color.Blue, Color.White, FontStyle.Bold);
			HighlightDesign c = new HighlightDesign(Color.Green, Color.White, FontStyle.Bold);
			CSharp cs = new CSharp(v.Document, d, k, c);
			Assert.Equal(new[] { "1 0 4 Green", "1 5 6 Black" }, myPieces(cs.HighlightCollections[1]));
			Assert.Equal(new[] { "2 0 1 Black", "2 2 4 Blue", "2 5 8 Black", "2 9 16 Green" }, myPieces(cs.HighlightCollections[2]));
			myType(v, "int ");
			Assert.Equal(new[] { "0 0 2 Blue", "0 3 3 Black", "0 4 7 Green" }, myPieces(cs.HighlightCollections[0]));
		}

		[Fact]
		public void CombineSplitsWhatItOverlapsAndKeepsColumnOrder()
		{
			HighlightDesign d = new HighlightDesign(Color.Black, Color.White, FontStyle.Regular);
			HighlightDesign s = new HighlightDesign(Color.White, Color.Blue, FontStyle.Regular);
			HighlightCollection hc = new HighlightCollection();
			hc.Add(new Highlight(d, new Token(0, 0, 3)));
			hc.Add(new Highlight(d, new Token(0, 4, 6)));
			hc.Add(new Highlight(d, new Token(0, 7, 9)));
			HighlightCollection clone = (HighlightCollection)hc.Clone();
			// The white piece from 2 to 7 cuts the first piece down to 0 to 1, covers 4 to 6
			// completely so that piece disappears, and leaves 8 to 9 of the last one.
			clone.Combine(new Highlight(s, new Token(0, 2, 7)));
			Assert.Equal(new[] { "0 0 1 Black", "0 2 7 White", "0 8 9 Black" }, myPieces(clone));
			// The original still has three pieces, so combining into the clone did not change it.
			Assert.Equal(3, hc.Count);
		}

		private static string[] myPieces(HighlightCollection hc)
		{
			// Each piece is written as "line start end colour", with the end column inclusive.
			return hc.Cast<Highlight>().Select(h => h.Chars.LineNumber + " " + h.Chars.StartColumn + " " + h.Chars.EndColumn + " " + h.HighlightDesign.ForeColor.Name).ToArray();
		}
	}
}
