using System;
namespace Sydazo.Algorithms
{
	/// <summary>
	///  ClosedHashtableに使われるデリゲート．
	/// </summary>
	public delegate int HashFunction(string s);

	/// <summary>
	///  Closed Hashtable
	/// </summary>
	public partial class ClosedHashtable : IDictionary
	{
		/// <summary>
		///  hashの状態
		/// </summary>
		public enum CellState
		{
			/// <summary>
			///  空の状態
			/// </summary>
			Empty,

			/// <summary>
			///  文字列が入っている状態
			/// </summary>
			Occupied,

			/// <summary>
			///  削除された状態
			/// </summary>
			Deleted,
		}

		/// <summary>
		///  ハッシュテーブルのセル
		/// </summary>
		public struct Cell
		{
			/// <summary>
			/// Word and state are separate fields because a Deleted cell keeps its word, while
			/// lookups skip it without ending the probe.
			/// </summary>
			public CellState CellState;
			public string Word;
			public int HashValue;

			/// <param name="cellState">
			///  セルに格納する文字列はない？ある？or Deletedされている？
			/// </param>
			/// <param name="word">
			///  格納する文字列
			/// </param>
			/// <param name="hashValue">
			///  格納する文字列のハッシュ値
			/// </param>
			internal Cell(CellState cellState, string word, int hashValue)
			{
				CellState = cellState;
				Word = word;
				HashValue = hashValue;
			}
		}

		/// <summary>
		///  hashtable
		/// </summary>
		private ClosedHashtable.Cell[] myHashtable = null;
		
		/// <summary>
		///  ハッシュ関数
		/// </summary>
		private readonly HashFunction myHashFunction;
		
		/// <summary>
		///  ハッシュのサイズ
		/// </summary>
		private readonly int myTableSize;

		/// <param name="h">
		///  ハッシュ関数
		/// </param>
		/// <param name="cells">
		///  ハッシュテーブルの中身
		/// </param>
		private ClosedHashtable(HashFunction h, ClosedHashtable.Cell[] cells)
		{
			if(h == null) {
				throw new ArgumentNullException("ハッシュ関数がnullであってはいけません。");
			}
			if(cells == null) {
				throw new ArgumentNullException();
			}

			myHashFunction = h;
			myHashtable = cells;
			myTableSize = cells.Length;
		}

		/// <summary>
		///  Delete
		/// </summary>
		public bool Delete(string s)
		{
			if(s == null) {
				throw new ArgumentNullException();
			}

			int hash, start, index;

			// The hash is made non-negative, as in OpenHashtable, so the start index is in the table.
			hash = Math.Abs(myHashFunction(s));
			start = hash % myTableSize;
			index = start;
			// The do-while visits every cell at most once, wrapping from the end to index 0, and
			// stops back at the start.
			do {
				// The scan stops at the first cell holding s, whatever its state. If that cell is
				// already Deleted, the result is false.
				if(myHashtable[index].Word == s) {
					if(myHashtable[index].CellState == CellState.Occupied) {
						myHashtable[index].CellState = CellState.Deleted;
						return true;
					}
					return false;
				}
				index = (index + 1) % myTableSize;
			} while(index != start);

			return false;
		}
		
		/// <summary>
		///  ハッシュテーブルを返す
		/// </summary>
		/// <value/>
		public ClosedHashtable.Cell[] Cells
		{
			get
			{
				// A Cell is a struct, so the clone copies every cell. Changing the returned array
				// does not touch the table.
				return (ClosedHashtable.Cell[])myHashtable.Clone();
			}
		}

		/// <summary>
		///  Member
		/// </summary>
		public bool Member(string s)
		{
			if(s == null) {
				throw new ArgumentNullException();
			}

			int hash, start, index;

			hash = Math.Abs(myHashFunction(s));
			start = hash % myTableSize;
			index = start;
			while(true) {

				// An Empty cell ends the probe, because an inserted word would have taken the
				// first free cell. Deleted cells are passed over so that later words stay
				// reachable.
				switch(myHashtable[index].CellState) {
					case CellState.Empty:
						return false;
					case CellState.Occupied:
						if(myHashtable[index].Word == s) {
							return true;
						}
						break;
				}
				index = (index + 1) % myTableSize;
				if(index == start) {
					return false;
				}
			}
		}
		
		/// <summary>
		///  Dont use sydazo only get instance
		/// </summary>
		/// <returns>
		///  インスタンス
		/// </returns>
		/// <param name="h">
		///  ハッシュ関数
		/// </param>
		/// <param name="cells">
		///  ハッシュテーブル
		/// </param>
		private static ClosedHashtable DontUseSydazoOnly_GetInstance(HashFunction h, ClosedHashtable.Cell[] cells)
		{
			return new ClosedHashtable(h, cells);
		}

		/// <summary>
		///  サンプルハッシュ関数
		/// </summary>
		/// <param name="s">
		///  文字列
		/// </param>
		public static int ReferenceHashFunction(string s)
		{
			// Every string of the same length hashes alike, so a table using this function probes
			// one cluster per length.
			return s.Length;
		}

		/// <param name="tableSize">
		///  テーブルのサイズ
		/// </param>
		public ClosedHashtable(int tableSize) : this(new HashFunction(ReferenceHashFunction), tableSize)
		{

		}

		/// <param name="h">
		///  ハッシュ関数
		/// </param>
		/// <param name="tableSize">
		///  テーブルのサイズ
		/// </param>
		public ClosedHashtable(HashFunction h, int tableSize)
		{
			if(h == null) {
				throw new ArgumentNullException("ハッシュ関数がnullであってはいけません。");
			}
			// A size of 0 would make the modulo in every probe divide by zero.
			if(tableSize <= 0) {
				throw new ArgumentOutOfRangeException("テーブルのサイズは1以上の整数であることが必要です");
			}

			myHashFunction = h;
			myHashtable = new ClosedHashtable.Cell[tableSize];
			myTableSize = tableSize;
        }
	}
}
