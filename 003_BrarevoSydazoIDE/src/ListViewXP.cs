/*
 * A ListView that adds extended styles through Win32 messages. It reads the current extended style
 * mask, ORs in the requested bits and writes the mask back, so styles already set are kept. Both
 * overloads use Handle, so they work on the native window.
 */
namespace Brarevo.SydazoIDE
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;

	/// <summary>
	/// iconにあわせて表示して欲しかったらいじってくだされ
	/// </summary>
	[ToolboxBitmap(typeof(ListView))]
	public class ListViewXP : ListView
	{
		#region Interop-Defines
		[DllImport("user32.dll", EntryPoint="SendMessage", CharSet=CharSet.Auto)]
		static extern int SendMessage(IntPtr handle, int messg, int wparam, int lparam);
		#endregion

		#region Member-Variables
		private LVS_EX styles;
		#endregion

		#region Public-Methods

		/// <summary>
		/// Adds some useful explorerbar-styles to the listview ...
		/// </summary>
		public void SetExStyles()
		{
			styles = (LVS_EX)SendMessage(this.Handle, (int)LVM.GETEXTENDEDLISTVIEWSTYLE, 0, 0);
			// Double buffering reduces flicker on redraw, and the border-select style marks
			// selected items with a border.
			styles |= LVS_EX.DOUBLEBUFFER | LVS_EX.BORDERSELECT;
			SendMessage(this.Handle, (int)LVM.SETEXTENDEDLISTVIEWSTYLE, 0, (int)styles);
		}

		public void SetExStyles(LVS_EX exStyle)
		{
			styles = (LVS_EX)SendMessage(this.Handle, (int)LVM.GETEXTENDEDLISTVIEWSTYLE, 0, 0);
			styles |= exStyle;
			SendMessage(this.Handle, (int)LVM.SETEXTENDEDLISTVIEWSTYLE, 0, (int)styles);
		}
		#endregion
	}
}
