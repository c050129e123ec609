/*
 * Keeps performed actions on an undo stack and undone ones on a redo stack. Undo moves the newest
 * action from the first stack to the second, and Redo moves it back, each calling the action's own
 * method.
 */
using System;
using System.Collections;

using Brarevo.Diagnostics;

namespace Editor.Undo {
	public class UndoStack {
		private Stack myUndoStack;
		private Stack myRedoStack;

		public UndoStack() {
			myUndoStack = new Stack();
			myRedoStack = new Stack();
		}

		public void Push(IUndoableAction action) {
			// Pushing leaves the redo stack intact; only ClearRedo empties it.
			myUndoStack.Push(action);
		}

		public IUndoableAction Pop() {
			// Removes the action without calling its Undo and without adding it to the redo stack.
			return (IUndoableAction) myUndoStack.Pop();
		}

		public bool CanUndo {
			get { return myUndoStack.Count > 0; }
		}

		public bool CanRedo {
			get { return myRedoStack.Count > 0; }
		}

		public void Undo() {
			Debug.Assert(CanUndo, new InvalidOperationException());
			IUndoableAction action = (IUndoableAction) myUndoStack.Pop();
			action.Undo();
			myRedoStack.Push(action);
		}

		public void ClearRedo() {
			myRedoStack.Clear();
		}

		public void Redo() {
			Debug.Assert(CanRedo, new InvalidOperationException());
			IUndoableAction action = (IUndoableAction) myRedoStack.Pop();
			action.Redo();
			myUndoStack.Push(action);
		}
	}
}
