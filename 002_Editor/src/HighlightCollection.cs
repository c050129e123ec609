using System;
using System.Collections;

namespace Editor {
	/// <summary>
	/// The highlights of one line in column order, without overlaps.
	/// </summary>
	public class HighlightCollection : CollectionBase, ICloneable {
		public int Add(Highlight value) {
			return List.Add(value);
		}

		public object Clone() {
			HighlightCollection clone = new HighlightCollection();
			clone.InnerList.AddRange(InnerList);
			return clone;
		}

		/// <summary>
		/// Lays h over the highlights: those it overlaps keep only their parts outside it, and h
		/// goes in its column place.
		/// </summary>
		public void Combine(Highlight h) {
			ArrayList pieces = new ArrayList();
			bool isAdded = false;
			foreach (Highlight old in InnerList) {
				IInputCharacters c = old.Chars;
				if (c.StartColumn < h.Chars.StartColumn) {
					pieces.Add(myPiece(old, c.StartColumn, Math.Min(c.EndColumn, h.Chars.StartColumn - 1)));
				}
				if (!isAdded && c.EndColumn >= h.Chars.StartColumn) {
					pieces.Add(h);
					isAdded = true;
				}
				if (c.EndColumn > h.Chars.EndColumn) {
					pieces.Add(myPiece(old, Math.Max(c.StartColumn, h.Chars.EndColumn + 1), c.EndColumn));
				}
			}
			if (!isAdded) {
				pieces.Add(h);
			}
			InnerList.Clear();
			InnerList.AddRange(pieces);
		}

		/// <summary>
		/// old itself when it keeps all its columns, else a new highlight of the part.
		/// </summary>
		private Highlight myPiece(Highlight old, int startColumn, int endColumn) {
			IInputCharacters c = old.Chars;
			if (c.StartColumn == startColumn && c.EndColumn == endColumn) {
				return old;
			}
			return new Highlight(old.HighlightDesign, new Token(c.LineNumber, startColumn, endColumn));
		}
	}
}
