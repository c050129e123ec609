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

			int lp2, lp1, lp;
			int free = -1;

			lp2 = Math.Abs(myHashFunction(s));
			lp1 = lp2 % myTableSize;
			lp = lp1;
			// The word takes the first free cell, but the probe goes on to an Empty cell so that
			// a word already stored past a Deleted cell is found.
			do {
				if(myHashtable[lp].CellState == CellState.Occupied) {
					if(myHashtable[lp].Word == s) {
						return false;
					}
				} else {
					if(free < 0) {
						free = lp;
					}
					if(myHashtable[lp].CellState == CellState.Empty) {
						break;
					}
				}
				lp = (lp + 1) % myTableSize;
			} while(lp != lp1);

			if(free < 0) {
				return false;
			}
			myHashtable[free] = new Cell(CellState.Occupied, s, lp2);
			return true;
		}
	}
}
