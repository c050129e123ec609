using System;
using System.Windows.Forms;
using Brarevo.Services;

namespace Editor {
	/// <summary>
	/// An action bound to keys.
	/// </summary>
	public abstract class AbstractEditAction : IEditAction {
		private Keys[] myKeys;

		protected AbstractEditAction(Keys[] keys) {
			myKeys = keys;
		}

		public Keys[] Keys {
			get { return myKeys; }
			set { myKeys = value; }
		}

		public abstract void Execute(TextArea textArea);
	}

	/// <summary>
	/// Moves the caret to the position NewPosition gives.
	/// </summary>
	public abstract class CaretMove : AbstractEditAction {
		protected CaretMove(params Keys[] keys) : base(keys) {}

		public abstract LogicalPosition NewPosition(TextArea textArea, LogicalPosition pos);

		public override void Execute(TextArea textArea) {
			textArea.Caret.Position = NewPosition(textArea, textArea.Caret.Position);
		}

		/// <summary>
		/// The column on lineNumber, at most the line's end.
		/// </summary>
		protected static LogicalPosition OnLine(TextArea textArea, int lineNumber, int column) {
			Document doc = textArea.Document;
			lineNumber = Math.Max(0, Math.Min(lineNumber, doc.Lines.Count - 1));
			return new LogicalPosition(lineNumber, Math.Min(column, doc.LineNumberToLine(lineNumber).Length));
		}
	}

	public class CaretLeft : CaretMove {
		public CaretLeft(params Keys[] keys) : base(keys) {}

		public override LogicalPosition NewPosition(TextArea textArea, LogicalPosition pos) {
			return textArea.Document.PrevPosition(pos);
		}
	}

	public class CaretRight : CaretMove {
		public CaretRight(params Keys[] keys) : base(keys) {}

		/// <summary>
		/// One column on, or the start of the next line from a line's end.
		/// </summary>
		public override LogicalPosition NewPosition(TextArea textArea, LogicalPosition pos) {
			Document doc = textArea.Document;
			if (pos.Column < doc.LineNumberToLine(pos.LineNumber).Length) {
				return new LogicalPosition(pos.LineNumber, pos.Column + 1);
			}
			if (pos.LineNumber + 1 < doc.Lines.Count) {
				return new LogicalPosition(pos.LineNumber + 1, 0);
			}
			return pos;
		}
	}

	/// <summary>
	/// Moves down by lines (up when negative), counted in pages when isPage.
	/// </summary>
	public class CaretVertical : CaretMove {
		private int myLines;
		private bool myIsPage;

		public CaretVertical(int lines, bool isPage, params Keys[] keys) : base(keys) {
			myLines = lines;
			myIsPage = isPage;
		}

		public override LogicalPosition NewPosition(TextArea textArea, LogicalPosition pos) {
			int lines = myIsPage ? myLines * Math.Max(1, textArea.VisibleLineCount) : myLines;
			return OnLine(textArea, pos.LineNumber + lines, pos.Column);
		}
	}

	public class CaretLineHome : CaretMove {
		public CaretLineHome(params Keys[] keys) : base(keys) {}

		public override LogicalPosition NewPosition(TextArea textArea, LogicalPosition pos) {
			return new LogicalPosition(pos.LineNumber, 0);
		}
	}

	public class CaretLineEnd : CaretMove {
		public CaretLineEnd(params Keys[] keys) : base(keys) {}

		public override LogicalPosition NewPosition(TextArea textArea, LogicalPosition pos) {
			return OnLine(textArea, pos.LineNumber, Int32.MaxValue);
		}
	}

	public class CaretDocumentHome : CaretMove {
		public CaretDocumentHome(params Keys[] keys) : base(keys) {}

		public override LogicalPosition NewPosition(TextArea textArea, LogicalPosition pos) {
			return new LogicalPosition(0, 0);
		}
	}

	public class CaretDocumentEnd : CaretMove {
		public CaretDocumentEnd(params Keys[] keys) : base(keys) {}

		public override LogicalPosition NewPosition(TextArea textArea, LogicalPosition pos) {
			return OnLine(textArea, Int32.MaxValue, Int32.MaxValue);
		}
	}

	/// <summary>
	/// Runs a caret move and selects from where the selection (or else the caret) began to the
	/// caret.
	/// </summary>
	public class SelectionExtend : AbstractEditAction {
		private CaretMove myMove;

		public SelectionExtend(CaretMove move, params Keys[] keys) : base(keys) {
			myMove = move;
		}

		public override void Execute(TextArea textArea) {
			LogicalPosition anchor = textArea.Selection.IsEmpty ? textArea.Caret.Position : textArea.Selection.FirstPosition;
			myMove.Execute(textArea);
			textArea.Selection = new Selection(textArea.Document, anchor, textArea.Caret.Position);
		}
	}

	/// <summary>
	/// Removes the selection, or else the character before the caret.
	/// </summary>
	public class Backspace : AbstractEditAction {
		public Backspace(params Keys[] keys) : base(keys) {}

		public override void Execute(TextArea textArea) {
			if (!textArea.Selection.IsEmpty) {
				textArea.myCut();
				return;
			}
			int offset = textArea.Document.LogicalPositionToOffset(textArea.Document.PrevPosition(textArea.Caret.Position));
			textArea.Remove(offset, textArea.Caret.Offset - offset);
		}
	}

	/// <summary>
	/// Removes the selection, or else the character after the caret.
	/// </summary>
	public class Delete : AbstractEditAction {
		public Delete(params Keys[] keys) : base(keys) {}

		public override void Execute(TextArea textArea) {
			if (!textArea.Selection.IsEmpty) {
				textArea.myCut();
				return;
			}
			LogicalPosition next = new CaretRight().NewPosition(textArea, textArea.Caret.Position);
			int offset = textArea.Caret.Offset;
			textArea.Remove(offset, textArea.Document.LogicalPositionToOffset(next) - offset);
		}
	}

	/// <summary>
	/// Switches between insert and overwrite.
	/// </summary>
	public class ToggleCaretMode : AbstractEditAction {
		public ToggleCaretMode(params Keys[] keys) : base(keys) {}

		public override void Execute(TextArea textArea) {
			textArea.Caret.CaretMode = textArea.Caret.CaretMode == CaretMode.InsertMode
				? CaretMode.OverwriteMode : CaretMode.InsertMode;
		}
	}
}
