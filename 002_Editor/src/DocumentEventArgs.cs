using System;

namespace Editor {
	/// <summary>
	/// What changed in a document: text inserted or removed at an offset.
	/// </summary>
	public class DocumentEventArgs : EventArgs {
		private Document myDocument;
		private DocumentEventType myType;
		private int myOffset;
		private string myText;

		public DocumentEventArgs(Document document, DocumentEventType type, int offset, string text) {
			myDocument = document;
			myType = type;
			myOffset = offset;
			myText = text;
		}

		public Document Document {
			get { return myDocument; }
		}

		public int Offset {
			get { return myOffset; }
		}

		/// <summary>
		/// The inserted text; empty for a removal.
		/// </summary>
		public string InsertedText {
			get { return myType == DocumentEventType.Insert ? myText : String.Empty; }
		}

		/// <summary>
		/// The removed text; empty for an insertion.
		/// </summary>
		public string RemovedText {
			get { return myType == DocumentEventType.Remove ? myText : String.Empty; }
		}
	}
}
