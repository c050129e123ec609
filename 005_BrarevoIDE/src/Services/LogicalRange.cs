using System;

namespace Brarevo.Services
{
	/// <summary>
	///  A range of a text from one position to another.
	/// </summary>
	public class LogicalRange
	{
		private LogicalPosition myStart;
		private LogicalPosition myEnd;

		public LogicalRange(LogicalPosition start, LogicalPosition end)
		{
			myStart = start;
			myEnd = end;
		}

		public LogicalPosition Start
		{
			get { return myStart; }
		}

		public LogicalPosition End
		{
			get { return myEnd; }
		}

		/// <summary>
		///  The line of the start.
		/// </summary>
		public int LineNumber
		{
			get { return myStart.LineNumber; }
		}
	}
}
