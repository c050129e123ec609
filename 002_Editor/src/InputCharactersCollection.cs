/*
 * Holds column spans in a list, with typed accessors over CollectionBase, and checks whether any
 * stored span encloses a given span. Token is a concrete span whose Clone copies its line number
 * and both columns into a new instance.
 */
using System.Collections;
using Brarevo.Diagnostics;

namespace Editor {
	/// <summary>
	/// 一行中に次々出力された文字が、IInputCharacters に実装されている、色などの属
	/// 性を持っているときに使うクラス。
	/// </summary>
	public class InputCharactersCollection : CollectionBase {
		public IInputCharacters this[int idx] {
			get { return (IInputCharacters) List[idx]; }
			set { List[idx] = value; }
		}

		public int Add(IInputCharacters value) {
			return List.Add(value);
		}
		public int IndexOf(IInputCharacters value) {
			return List.IndexOf(value);
		}
		public void Insert(int idx, IInputCharacters value) {
			List.Insert(idx, value);
		}
		public void Remove(IInputCharacters value) {
			List.Remove(value);
		}
		public bool Contains(IInputCharacters value) {
			return List.Contains(value);
		}

		/// <summary>
		/// Collection の中に <paramref name="value"/> を一つでも Contains するなら、
		/// true を返す。
		/// </summary>
		public bool IntersectWith(IInputCharacters value) {
			// Walks the list in order and stops at the first span whose Contains accepts value; an
			// empty collection returns false.
			foreach (IInputCharacters v in List) {
				if (v.Contains(value)) {
					return true;
				}
			}
			return false;
		}

		protected override void OnInsert(int index, object value) {}
		protected override void OnRemove(int index, object value) {}
		protected override void OnSet(int index, object oldValue, object newValue) {}
		/// <summary>
		/// These empty hooks replace the base checks, including the base OnValidate null check, so
		/// null entries are accepted.
		/// </summary>
		protected override void OnValidate(object value) {}
	}
	
	public class Token : AbstractInputCharacters {
		public Token(int startColumn, int endColumn) : base(startColumn, endColumn) {}
		public Token(int lineNumber, int startColumn, int endColumn)
			: base(lineNumber, startColumn, endColumn) {}

		public Token() {
		}

		public override object Clone() {
			return new Token(myLineNumber, myStartColumn, myEndColumn);
		}
	}
}
