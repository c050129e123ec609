/*
 * Treats an ordered list of actions as one undoable step.
 */
using System.Collections;

namespace Editor.Undo {
	public class UndoableQueue : IUndoableAction {
		private ArrayList myQueue;

		public UndoableQueue() {
			myQueue = new ArrayList();
		}

		public void Add(IUndoableAction act) {
			myQueue.Add(act);
		}

		public void Undo() {
			// Undoes in reverse: with A, B, C added, C is undone first, then B, then A; Redo goes
			// A, B, C.
			for (int i = 0; i < myQueue.Count; i++) {
				((IUndoableAction) myQueue[myQueue.Count - i - 1]).Undo();
			}
		}

		public void Redo() {
			foreach (IUndoableAction act in myQueue) {
				act.Redo();
			}
		}
	}
}
