/*
 * Records where a line starts in the document, as a character offset, and how many characters it
 * spans; both values can be set.
 */
namespace Editor {
	public class Line {
		private int myOffset;
		private int myLength;

		public Line(int offset, int length) {
			myOffset = offset;
			myLength = length;
		}
		public int Offset {
			get { return myOffset; }
			set { myOffset = value; }
		}
		public int Length {
			get { return myLength; }
			set { myLength = value; }
		}
	}
}
