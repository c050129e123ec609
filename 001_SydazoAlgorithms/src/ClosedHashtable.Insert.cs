using System;
namespace Sydazo.Algorithms
{
	public partial class ClosedHashtable
	{
		/// <summary>
		///  Insert
		/// </summary>
		public bool Insert(string s)
		{
			if(s == null) {
				throw new ArgumentNullException();
			}

			int hash, start, index;
			int free = -1;

			hash = Math.Abs(myHashFunction(s));
			start = hash % myTableSize;
			index = start;
			// The word takes the first free cell, but the probe goes on to an Empty cell so that
			// a word already stored past a Deleted cell is found.
			do {
				if(myHashtable[index].CellState == CellState.Occupied) {
					if(myHashtable[index].Word == s) {
						return false;
					}
				} else {
					if(free < 0) {
						free = index;
					}
					if(myHashtable[index].CellState == CellState.Empty) {
						break;
					}
				}
				index = (index + 1) % myTableSize;
			} while(index != start);

			if(free < 0) {
				return false;
			}
			myHashtable[free] = new Cell(CellState.Occupied, s, hash);
			return true;
		}
	}
}
