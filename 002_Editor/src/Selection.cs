/*
 * Represents a selected range between two line-and-column positions in a document, kept in the
 * order given, so the end may precede the start. CreateRegulated returns a copy with the ends in
 * document order, which Contains and IntersectsWith use. Offsets, length and text come from
 * converting positions through the document. A -1 in any position field, or two equal ends, makes
 * the selection empty.
 */
using System;
using Brarevo.Services;

namespace Editor {
	/// <summary>
	/// TextArea 上の Selection エリアを表し、入力候補としても参照される。
	/// First == Last のときはいかなる場合でも「何も選んでいない」と判定される。
	/// </summary>
	public class Selection : ISelection {
		private Document myDoc;
		private LogicalPosition myFirst, myLast;
		
		/// <summary>
		/// Marks a field as unselected; the document-only constructor puts it in all four fields.
		/// </summary>
		private const int myNonSelected = -1;
		
		public Selection(Document doc)
			: this(doc, new LogicalPosition(myNonSelected, myNonSelected), new LogicalPosition(myNonSelected, myNonSelected)) {}
		/// <param name="first">first と Last を入れ替えたりしない。</param>
		public Selection(Document doc, LogicalPosition first, LogicalPosition last) {
			myDoc = doc;
			myFirst = first;
			myLast = last;
		}

		public Selection CreateRegulated() {
			if (myIsLastPrecedeFirst()) {
				return new Selection(myDoc, myLast, myFirst);
			} else {
				return new Selection(myDoc, myFirst, myLast);
			}
		}

		private bool myIsLastPrecedeFirst() {
			if (myFirst.LineNumber == myLast.LineNumber) {
				if (myFirst.Column > myLast.Column) {
					return true;
				}
			} else {
				if (myFirst.LineNumber > myLast.LineNumber) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 選択範囲の始め。
		/// Selection.First と混同しないように。
		/// </summary>
		public LogicalPosition FirstPosition {
			get { return myFirst; }
		}
		/// <summary>
		/// 選択範囲の終り。
		/// </summary>
		public LogicalPosition LastPosition {
			get { return myLast; }
		}
		public int FirstOffset {
			get { return myDoc.LogicalPositionToOffset(myFirst); }
		}
		public int LastOffset {
			get { return myDoc.LogicalPositionToOffset(myLast);  }
		}
		public int Length {
			// The absolute value keeps a backward selection positive: offsets 10 and 4 give 6.
			get { return Math.Abs(LastOffset - FirstOffset); }
		}

		public override string ToString() {
			if (IsEmpty) {
				return String.Empty;
			}
			int firstOffset = FirstOffset;
			int lastOffset = LastOffset;

			// Reads from the smaller offset, so forward and backward selections yield the same
			// text.
			if (firstOffset <= lastOffset) {
				return myDoc.Substring(firstOffset, lastOffset - firstOffset);
			} else {
				return myDoc.Substring(lastOffset, firstOffset - lastOffset);
			}
		}

		public bool Contains(int lineNumber) {
			Line line = myDoc.LineNumberToLine(lineNumber);
			int lineBeginning = line.Offset;
			int lineEnd = line.Length + line.Offset;
			
			Selection regulated = this.CreateRegulated();
			// True only when the whole line lies inside the range; a partly selected line gives
			// false.
			if (regulated.FirstOffset <= lineBeginning
				&& lineEnd <= regulated.LastOffset) {
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// lineNumber をまたいでいるならば true を返す。
		/// </summary>
		public bool IntersectsWith(int lineNumber) {
			Selection regulated = this.CreateRegulated();

			// Compares line numbers only, so a line touched by a single selected column counts.
			if (regulated.FirstPosition.LineNumber <= lineNumber) {
				if (lineNumber <= regulated.LastPosition.LineNumber) {
					return true;
				}
			}
			return false;
		}

		public bool IsEmpty {
			get {
				return myFirst.LineNumber == myNonSelected
					|| myFirst.Column == myNonSelected
					|| myLast.LineNumber == myNonSelected
					|| myLast.Column == myNonSelected 
					|| (myFirst.LineNumber == myLast.LineNumber
					    && myFirst.Column == myLast.Column);
			}
		}
	}
}
