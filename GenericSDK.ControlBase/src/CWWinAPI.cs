/*
 * Gathers Win32 constants, structures and user32 imports so that managed code can call the native
 * window API directly; nothing here keeps state or has a method body. Every structure that carries
 * text is laid out sequentially and marshals its strings as UTF-16, so it matches the wide forms
 * of the Windows functions. NONCLIENTMETRICS goes by ref to SystemParametersInfo. TOOLINFO can
 * only reach the tooltip as a raw pointer, because SendMessage takes its lParam as an IntPtr.
 */
using System;
using System.Runtime.InteropServices;

namespace GenericSDK.ControlBase
{
	/// <summary>
	/// Win32 declarations used by the link label, its tooltip and the standard row control
	/// (imported as API).
	/// </summary>
	public static class CWWinAPI
	{
		public const int SM_CXEDGE = 45;

		/// <summary>
		/// Declared uint because 0x80000000 exceeds int.MaxValue, so an int window-style argument
		/// needs an unchecked cast.
		/// </summary>
		public const uint WS_POPUP = 0x80000000;
		public const int TTS_ALWAYSTIP = 0x01;
		public const int TTS_NOPREFIX = 0x02;

		/// <summary>
		/// TTF_SUBCLASS makes the tooltip hook the tool window, so it sees mouse moves without
		/// relayed messages.
		/// </summary>
		public const int TTF_SUBCLASS = 0x0010;
		public const int TTF_TRANSPARENT = 0x0100;

		private const int WM_USER = 0x0400;
		public const int TTM_TRACKACTIVATE = WM_USER + 17;
		public const int TTM_SETMAXTIPWIDTH = WM_USER + 24;
		public const int TTM_ADDTOOL = WM_USER + 50;	// TTM_ADDTOOLW, TOOLINFO holds a Unicode string

		public static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);

		public enum uSPIi : uint
		{
			SPI_GETNONCLIENTMETRICS = 0x0029,
		}

		/// <summary>
		/// SWP_NOSIZE together with SWP_NOMOVE makes SetWindowPos ignore X, Y, cx and cy, so only
		/// the insert-after change, such as HWND_TOPMOST, takes effect.
		/// </summary>
		[Flags]
		public enum SETWINDOWPOSFLAGS : uint
		{
			SWP_NOSIZE = 0x0001,
			SWP_NOMOVE = 0x0002,
			SWP_NOACTIVATE = 0x0010,
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		/// <summary>
		/// With Unicode marshalling the face name is 32 UTF-16 characters inline, which makes 92
		/// bytes, the size of LOGFONTW. A longer name is cut to 31 characters plus the terminator.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct LOGFONT
		{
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

		/// <summary>
		/// Six ints, a font, two ints, a font, two ints and three fonts give 24+92+8+92+8+276 = 500
		/// bytes, with no iPaddedBorderWidth. cbSize must hold that size, e.g. from Marshal.SizeOf,
		/// before the call, or SystemParametersInfo fails.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct NONCLIENTMETRICS
		{
			public int cbSize;
			public int iBorderWidth;
			public int iScrollWidth;
			public int iScrollHeight;
			public int iCaptionWidth;
			public int iCaptionHeight;
			public LOGFONT lfCaptionFont;
			public int iSmCaptionWidth;
			public int iSmCaptionHeight;
			public LOGFONT lfSmCaptionFont;
			public int iMenuWidth;
			public int iMenuHeight;
			public LOGFONT lfMenuFont;
			public LOGFONT lfStatusFont;
			public LOGFONT lfMessageFont;
		}

		/// <summary>
		/// Has no lpReserved member, so Marshal.SizeOf gives the size that ends at lParam, and
		/// cbSize takes that value. To send it, the caller copies it to unmanaged memory, where
		/// lpszText becomes a pointer that must be freed with the block, e.g. by
		/// Marshal.DestroyStructure.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct TOOLINFO
		{
			public int cbSize;
			public int uFlags;
			public IntPtr hwnd;
			public IntPtr uId;
			public RECT rect;
			public IntPtr hinst;
			[MarshalAs(UnmanagedType.LPTStr)]
			public string lpszText;
			public IntPtr lParam;
		}

		[DllImport("user32.dll")]
		public static extern int GetSystemMetrics(int nIndex);

		[DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool SystemParametersInfo(uSPIi uiAction, int uiParam, ref NONCLIENTMETRICS pvParam, int fWinIni);

		/// <summary>
		/// SetLastError lets Marshal.GetLastWin32Error, read right after the call, explain a false
		/// result.
		/// </summary>
		[DllImport("user32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool GetClientRect(IntPtr hWnd, ref RECT lpRect);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, int wParam, IntPtr lParam);
	}
}
