using System;
using System.Collections;
using Brarevo.Services;
using Editor.Undo;

namespace Editor {
	/// <summary>
	/// The text a TextArea edits, split into lines. Insert and Remove go through the undo stack
	/// together with the caret move they bring.
	/// </summary>
	public class Document {
		private TextArea myTextArea;
		private DocumentBuilder myBuilder;
		private ArrayList myLines = new ArrayList();
		private UndoStack myUndoStack = new UndoStack();
		/// <summary>
		/// Changes waiting to be reported while an undoable action runs; null outside one.
		/// </summary>
		private ArrayList myPendingEvents;

		public Document(TextArea textArea) {
			myTextArea = textArea;
			myBuilder = new DocumentBuilder(this);
			myUpdateLines();
		}

		public event DocumentEventHandler DocumentChanged;

		/// <summary>
		/// Setting the text loads it without undo history.
		/// </summary>
		public string Text {
			get { return myBuilder.Text; }
			set {
				myBuilder.Text = value == null ? String.Empty : value;
				myUpdateLines();
				myUndoStack = new UndoStack();
				myOnDocumentChanged(new DocumentEventArgs(this, DocumentEventType.Insert, 0, myBuilder.Text));
				myTextArea.Caret.Position = new LogicalPosition(0, 0);
			}
		}

		/// <summary>
		/// The lines (<see cref="Line"/>), without their line breaks.
		/// </summary>
		public ArrayList Lines {
			get { return myLines; }
		}

		public UndoStack UndoStack {
			get { return myUndoStack; }
		}

		public bool CanUndo {
			get { return myUndoStack.CanUndo; }
		}

		public bool CanRedo {
			get { return myUndoStack.CanRedo; }
		}

		public void Undo() {
			myPendingEvents = new ArrayList();
			myUndoStack.Undo();
			myRaisePendingEvents();
		}

		public void Redo() {
			myPendingEvents = new ArrayList();
			myUndoStack.Redo();
			myRaisePendingEvents();
		}

		public void ClearUndo() {
			myUndoStack = new UndoStack();
		}

		/// <summary>
		/// Inserts s at offset and moves the caret behind it, as one undoable action.
		/// </summary>
		public void Insert(int offset, string s) {
			if (s.Length == 0) {
				return;
			}
			myPendingEvents = new ArrayList();
			UndoableQueue queue = new UndoableQueue();
			queue.Add(new UndoableInsert(myBuilder, offset, s));
			queue.Add(new UndoableSetCaret(myTextArea.Caret, OffsetToLogicalPosition(offset + s.Length)));
			myUndoStack.Push(queue);
			myRaisePendingEvents();
		}

		/// <summary>
		/// Moves the caret to offset and removes length characters there, as one undoable action.
		/// </summary>
		public void Remove(int offset, int length) {
			if (length <= 0) {
				return;
			}
			myPendingEvents = new ArrayList();
			UndoableQueue queue = new UndoableQueue();
			queue.Add(new UndoableSetCaret(myTextArea.Caret, OffsetToLogicalPosition(offset)));
			queue.Add(new UndoableRemove(myBuilder, offset, length));
			myUndoStack.Push(queue);
			myRaisePendingEvents();
		}

		public string Substring(int offset, int length) {
			return myBuilder.Substring(offset, length);
		}

		/// <returns>-1 if s is not found at or after startIndex</returns>
		public int IndexOf(string s, int startIndex) {
			return Text.IndexOf(s, startIndex, StringComparison.Ordinal);
		}

		public Line LineNumberToLine(int lineNumber) {
			return (Line) myLines[lineNumber];
		}

		public string LineNumberToText(int lineNumber) {
			return LineToText(LineNumberToLine(lineNumber));
		}

		public string LineToText(Line line) {
			return myBuilder.Substring(line.Offset, line.Length);
		}

		public bool Contains(int lineNumber) {
			return 0 <= lineNumber && lineNumber < myLines.Count;
		}

		/// <summary>
		/// -1 for an invalid position.
		/// </summary>
		public int LogicalPositionToOffset(LogicalPosition pos) {
			if (!pos.IsValid) {
				return -1;
			}
			return LineNumberToLine(pos.LineNumber).Offset + pos.Column;
		}

		/// <summary>
		/// An offset inside a line break gives the end of its line.
		/// </summary>
		public LogicalPosition OffsetToLogicalPosition(int offset) {
			int low = 0;
			int high = myLines.Count - 1;
			while (low < high) {
				int middle = (low + high + 1) / 2;
				if (LineNumberToLine(middle).Offset <= offset) {
					low = middle;
				} else {
					high = middle - 1;
				}
			}
			Line line = LineNumberToLine(low);
			return new LogicalPosition(low, Math.Min(offset - line.Offset, line.Length));
		}

		/// <summary>
		/// The position one character before pos; the end of the line above for a line start.
		/// </summary>
		public LogicalPosition PrevPosition(LogicalPosition pos) {
			if (pos.Column > 0) {
				return new LogicalPosition(pos.LineNumber, pos.Column - 1);
			}
			if (pos.LineNumber > 0) {
				return new LogicalPosition(pos.LineNumber - 1, LineNumberToLine(pos.LineNumber - 1).Length);
			}
			return pos;
		}

		/// <summary>
		/// Splits a range into one range per line; a line the range passes over runs to its end.
		/// </summary>
		public ICollection LogicalRangeToLogicalRanges(LogicalRange range) {
			ArrayList ranges = new ArrayList();
			for (int i = range.Start.LineNumber; i <= range.End.LineNumber && i < myLines.Count; i++) {
				int start = i == range.Start.LineNumber ? range.Start.Column : 0;
				int end = i == range.End.LineNumber ? range.End.Column : LineNumberToLine(i).Length;
				ranges.Add(new LogicalRange(new LogicalPosition(i, start), new LogicalPosition(i, end)));
			}
			return ranges;
		}

		/// <summary>
		/// Called by the builder after each change of the text.
		/// </summary>
		internal void Changed(DocumentEventArgs e) {
			myUpdateLines();
			if (myPendingEvents != null) {
				myPendingEvents.Add(e);
			} else {
				myOnDocumentChanged(e);
			}
		}

		/// <summary>
		/// Reports the changes of an undoable action once it is on (or off) the undo stack.
		/// </summary>
		private void myRaisePendingEvents() {
			ArrayList events = myPendingEvents;
			myPendingEvents = null;
			foreach (DocumentEventArgs e in events) {
				myOnDocumentChanged(e);
			}
		}

		private void myOnDocumentChanged(DocumentEventArgs e) {
			if (DocumentChanged != null) {
				DocumentChanged(this, e);
			}
		}

		/// <summary>
		/// Splits the text at "\r\n", "\n" and "\r".
		/// </summary>
		private void myUpdateLines() {
			string text = myBuilder.Text;
			myLines.Clear();
			int start = 0;
			for (int i = 0; i < text.Length; i++) {
				char c = text[i];
				if (c == '\r' || c == '\n') {
					myLines.Add(new Line(start, i - start));
					if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') {
						i++;
					}
					start = i + 1;
				}
			}
			myLines.Add(new Line(start, text.Length - start));
		}
	}
}
