using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Editor {
	/// <summary>
	/// The input method of a control, over imm32: the finished composition, and the place and font
	/// of the composition window.
	/// </summary>
	public class Imm {
		private const int GCS_RESULTSTR = 0x0800;
		private const int CFS_POINT = 0x0002;

		[StructLayout(LayoutKind.Sequential)]
		private struct COMPOSITIONFORM {
			public int dwStyle;
			public int x;
			public int y;
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct LOGFONT {
			public int lfHeight;
			public int lfWidth;
			public int lfEscapement;
			public int lfOrientation;
			public int lfWeight;
			public byte lfItalic;
			public byte lfUnderline;
			public byte lfStrikeOut;
			public byte lfCharSet;
			public byte lfOutPrecision;
			public byte lfClipPrecision;
			public byte lfQuality;
			public byte lfPitchAndFamily;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string lfFaceName;
		}

		[DllImport("imm32.dll")]
		private static extern IntPtr ImmGetContext(IntPtr hWnd);
		[DllImport("imm32.dll")]
		private static extern bool ImmReleaseContext(IntPtr hWnd, IntPtr hIMC);
		[DllImport("imm32.dll", EntryPoint = "ImmGetCompositionStringW")]
		private static extern int ImmGetCompositionString(IntPtr hIMC, int dwIndex, byte[] lpBuf, int dwBufLen);
		[DllImport("imm32.dll")]
		private static extern bool ImmSetCompositionWindow(IntPtr hIMC, ref COMPOSITIONFORM lpCompForm);
		[DllImport("imm32.dll", EntryPoint = "ImmSetCompositionFontW")]
		private static extern bool ImmSetCompositionFont(IntPtr hIMC, ref LOGFONT lplf);

		private Control myControl;
		private Font myFont;

		public Imm(Control control) {
			myControl = control;
			myFont = control.Font;
		}

		/// <summary>
		/// The font of the composition window, given to the input method with its next location.
		/// </summary>
		public Font Font {
			get { return myFont; }
			set { myFont = value; }
		}

		/// <summary>
		/// The finished composition.
		/// </summary>
		public string GetCompositionString() {
			IntPtr himc = ImmGetContext(myControl.Handle);
			byte[] buffer = new byte[Math.Max(0, ImmGetCompositionString(himc, GCS_RESULTSTR, null, 0))];
			ImmGetCompositionString(himc, GCS_RESULTSTR, buffer, buffer.Length);
			ImmReleaseContext(myControl.Handle, himc);
			return System.Text.Encoding.Unicode.GetString(buffer);
		}

		/// <summary>
		/// Moves the composition window to (x, y) of the control and sets its font.
		/// </summary>
		public void SetIMEWindowLocation(int x, int y) {
			IntPtr himc = ImmGetContext(myControl.Handle);
			COMPOSITIONFORM form = new COMPOSITIONFORM();
			form.dwStyle = CFS_POINT;
			form.x = x;
			form.y = y;
			ImmSetCompositionWindow(himc, ref form);
			LOGFONT logFont = new LOGFONT();
			logFont.lfHeight = -myFont.Height;
			logFont.lfWeight = myFont.Bold ? 700 : 400;
			logFont.lfItalic = (byte) (myFont.Italic ? 1 : 0);
			logFont.lfCharSet = myFont.GdiCharSet;
			logFont.lfFaceName = myFont.Name;
			ImmSetCompositionFont(himc, ref logFont);
			ImmReleaseContext(myControl.Handle, himc);
		}
	}
}
