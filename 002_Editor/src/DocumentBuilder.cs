using System;

namespace Editor {
	/// <summary>
	/// The raw text of a document, changed by the undoable actions. Every change is reported to
	/// the document it belongs to.
	/// </summary>
	public class DocumentBuilder {
		private Document myDocument;
		private string myText = String.Empty;

		public DocumentBuilder(Document document) {
			myDocument = document;
		}

		/// <summary>
		/// The whole text.
		/// </summary>
		public string Text {
			get { return myText; }
			set { myText = value; }
		}

		public void Insert(int offset, string s) {
			myText = myText.Insert(offset, s);
			myDocument.Changed(new DocumentEventArgs(myDocument, DocumentEventType.Insert, offset, s));
		}

		public void Remove(int offset, int length) {
			string removed = myText.Substring(offset, length);
			myText = myText.Remove(offset, length);
			myDocument.Changed(new DocumentEventArgs(myDocument, DocumentEventType.Remove, offset, removed));
		}

		public string Substring(int offset, int length) {
			return myText.Substring(offset, length);
		}
	}
}
