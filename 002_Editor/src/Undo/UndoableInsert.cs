/*
 * Inserts a string into the document builder at construction. Undo removes that many characters at
 * the same offset, and Redo inserts the string again.
 */
namespace Editor.Undo {
	public class UndoableInsert : IUndoableAction {
		private DocumentBuilder myDB;
		private int myOffset;
		private string myString;

		public UndoableInsert(DocumentBuilder db, int offset, string s) {
			myDB = db;
			myOffset = offset;
			myString = s;
			Do();
		}

		private void Do() {
			myDB.Insert(myOffset, myString);
		}
		
		#region IUndoableAction メンバ
		public void Undo() {
			myDB.Remove(myOffset, myString.Length);
		}

		public void Redo() {
			Do();
		}
		#endregion
	}
}
