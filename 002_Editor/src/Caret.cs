/*
 * Tracks the caret's line-and-column position in a text area and remembers the position it held
 * before the latest change. PositionChanged is raised only when the new position differs. Offset
 * converts the current position to a character offset through the text area's document.
 */
using System;
using Brarevo.Services;

namespace Editor {
	public class Caret {
		private TextArea myTextArea;
		private LogicalPosition myPosition;
		private LogicalPosition myLastPosition;
		private CaretMode myCaretMode;

		public Caret(TextArea textArea) {
			myTextArea = textArea;
			myPosition = new LogicalPosition();
			// A new caret starts in overwrite mode.
			myCaretMode = CaretMode.OverwriteMode;
		}

		public CaretMode CaretMode {
			get { return myCaretMode; }
			set { myCaretMode = value; }
		}

		/// <summary>
		/// Position プロパティが更新されたときに呼ばれるイベント。
		/// </summary>
		public event EventHandler PositionChanged;

		private void OnPositionChanged() {
			if (PositionChanged != null) {
				PositionChanged(this, EventArgs.Empty);
			}
		}

		public LogicalPosition Position {
			get { return myPosition; }
			set {
				// Setting an equal position changes neither LastPosition nor the event.
				if (! myPosition.Equals(value)) {
					myLastPosition = myPosition;
					myPosition = value;
					OnPositionChanged();
				}
			}
		}

		public LogicalPosition LastPosition {
			get { return myLastPosition; }
		}

		public int Offset {
			get { return myTextArea.Document.LogicalPositionToOffset(myPosition); }
		}
	}
}
