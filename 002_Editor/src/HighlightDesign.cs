using System.Drawing;

namespace Editor {
	/// <summary>
	/// How highlighted characters look: fore color, back color and font style.
	/// </summary>
	public class HighlightDesign {
		private Color myForeColor;
		private Color myBackColor;
		private FontStyle myFontStyle;

		public HighlightDesign(Color foreColor, Color backColor, FontStyle fontStyle) {
			myForeColor = foreColor;
			myBackColor = backColor;
			myFontStyle = fontStyle;
		}

		public Color ForeColor {
			get { return myForeColor; }
		}

		public Color BackColor {
			get { return myBackColor; }
		}

		public FontStyle FontStyle {
			get { return myFontStyle; }
		}
	}
}
