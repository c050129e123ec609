/*
 * Describes a span of columns on one line, with inclusive start and end columns plus a line
 * number. It answers whether a column or another span falls inside it. Subclasses supply Clone so
 * spans can be copied.
 */
using System;

namespace Editor {
	/// <summary>
	/// 特に切る必要のないもの。
	/// 今は単に、クローンを作成するときに必要。
	/// </summary>
	public abstract class AbstractInputCharacters : IInputCharacters, ICloneable {
		protected int myStartColumn;
		protected int myEndColumn;
		protected int myLineNumber;
		
		public AbstractInputCharacters() : this(-1, -1) {}
		/// <summary>
		/// With only columns given, the line number is set to -1; with no arguments, both columns
		/// are -1 as well.
		/// </summary>
		public AbstractInputCharacters(int startColumn, int endColumn)
			: this(-1, startColumn, endColumn) {}
		public AbstractInputCharacters(int lineNumber, int startColumn, int endColumn) {
			myLineNumber = lineNumber;
			myStartColumn = startColumn;
			myEndColumn = endColumn;
		}

		public int LineNumber {
			get { return myLineNumber; }
		}

		public int StartColumn {
			get { return myStartColumn; }
			set { myStartColumn = value; }
		}

		public int EndColumn {
			get { return myEndColumn; }
			set { myEndColumn = value; }
		}

		/// <summary>
		/// Both ends count, so columns 3 to 5 give 5 - 3 + 1 = 3.
		/// </summary>
		public int Length {
			get { return myEndColumn - myStartColumn + 1; }
		}

		public bool Contains(int index) {
			return myStartColumn <= index && index <= myEndColumn;
		}

		public bool Contains(IInputCharacters c) {
			// Only columns are compared; the two line numbers are ignored.
			if (StartColumn <= c.StartColumn && c.EndColumn <= EndColumn) {
				return true;
			} else {
				return false;
			}
		}

		public abstract object Clone();
	}
}
