using System;

namespace Brarevo.Services
{
	/// <summary>
	///  A position in a text: a 0-based line and column.
	/// </summary>
	public struct LogicalPosition
	{
		private int myLineNumber;
		private int myColumn;

		public LogicalPosition(int lineNumber, int column)
		{
			myLineNumber = lineNumber;
			myColumn = column;
		}

		/// <summary>
		///  An invalid position (-1, -1).
		/// </summary>
		public static LogicalPosition MakeInvalid()
		{
			return new LogicalPosition(-1, -1);
		}

		public int LineNumber
		{
			get { return myLineNumber; }
		}

		public int Column
		{
			get { return myColumn; }
		}

		/// <summary>
		///  The line counted from 1.
		/// </summary>
		public int LineNumberFrom1
		{
			get { return myLineNumber + 1; }
		}

		public bool IsValid
		{
			get { return myLineNumber >= 0 && myColumn >= 0; }
		}
	}
}
