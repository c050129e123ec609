using System;

namespace Brarevo.SydazoIDE
{
	/// <summary>
	/// Extended list view styles ListViewXP sets (Windows values).
	/// </summary>
	[Flags]
	public enum LVS_EX
	{
		BORDERSELECT = 0x00008000,
		DOUBLEBUFFER = 0x00010000
	}

	/// <summary>
	/// List view messages ListViewXP sends (Windows values).
	/// </summary>
	public enum LVM
	{
		SETEXTENDEDLISTVIEWSTYLE = 0x1036,
		GETEXTENDEDLISTVIEWSTYLE = 0x1037
	}
}
