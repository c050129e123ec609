using System;

namespace Brarevo.Diagnostics
{
	/// <summary>
	///  Assertions.
	/// </summary>
	public sealed class Debug
	{
		private Debug()
		{
		}

		public static void Assert(bool condition)
		{
			System.Diagnostics.Debug.Assert(condition);
		}

		/// <summary>
		///  Throws e when the condition is false.
		/// </summary>
		public static void Assert(bool condition, Exception e)
		{
			if(!condition) {
				throw e;
			}
		}
	}
}
