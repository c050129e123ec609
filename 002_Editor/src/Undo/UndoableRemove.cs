/*
 * Removes a range from the document builder at construction and keeps the removed text so Undo can
 * insert it back at the same offset.
 */
using Brarevo.Diagnostics;

namespace Editor.Undo {
	public class UndoableRemove : IUndoableAction {
		private DocumentBuilder myDB;
		private int myOffset;
		private int myLength;
		private string myRemovedString;

		public UndoableRemove(DocumentBuilder db, int offset, int length) {
			Debug.Assert(db != null);
			Debug.Assert(offset >= 0);
			Debug.Assert(length > 0);

			myDB = db;
			myOffset = offset;
			myLength = length;
			Do();
		}

		#region IUndoableAction メンバ

		public void Undo() {
			myDB.Insert(myOffset, myRemovedString);
		}

		private void Do() {
			// The text is read before each removal, including on Redo, so Undo restores what the
			// latest removal took out.
			myRemovedString = myDB.Substring(myOffset, myLength);
			myDB.Remove(myOffset, myLength);
		}

		public void Redo() {
			Do();
		}

		#endregion
	}
}
