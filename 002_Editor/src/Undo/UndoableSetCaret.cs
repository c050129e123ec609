/*
 * Moves the caret to a new position at construction, saving the old one first. Undo restores the
 * old position, and Redo applies the new one again.
 */
using Brarevo.Services;

namespace Editor.Undo {
	public class UndoableSetCaret : IUndoableAction {
		private Caret myCaret;
		private LogicalPosition myNewPos;
		private LogicalPosition myOldPos;

		public UndoableSetCaret(Caret caret, LogicalPosition newPos) {
			myCaret = caret;
			myOldPos = caret.Position;
			myNewPos = newPos;
			Do();
		}

		public void Undo() {
			myCaret.Position = myOldPos;
		}

		private void Do() {
			myCaret.Position = myNewPos;
		}

		public void Redo() {
			Do();
		}
	}
}
