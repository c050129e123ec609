namespace Editor {
	/// <summary>
	/// A run of characters on one line drawn with one design.
	/// </summary>
	public class Highlight {
		private HighlightDesign myHighlightDesign;
		private IInputCharacters myChars;

		public Highlight(HighlightDesign design, IInputCharacters chars) {
			myHighlightDesign = design;
			myChars = chars;
		}

		public HighlightDesign HighlightDesign {
			get { return myHighlightDesign; }
		}

		public IInputCharacters Chars {
			get { return myChars; }
		}
	}
}
