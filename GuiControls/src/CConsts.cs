/*
 * Shared constants: two class-ID and ProgID string pairs for the container controls, the Enter and
 * Escape key characters, and the CCOLOR_TOBEWRITTEN colour (blue).
 */
using System.Drawing;
using System.Runtime.InteropServices;

using GuiControls.Interfaces;

namespace GuiControls
{
	[ComVisible(false)]
	static class CConsts
	{

		public const string CCONTAINER_CLASSID = "E75C57F7-1219-4026-8EFB-DFDCAED76F03";
		public const string CCONTAINER_PROGID = "GuiControls.FDTUICONTAINER";

		public const string CSDKCONTAINER_CLASSID = "AE377D47-7CFA-43FB-B12C-D8F184B1785C";
		public const string CSDKCONTAINER_PROGID = "GuiControls.FDTSDKUICONTAINER";

		/// <summary>
		/// Character codes 13 and 27 are carriage return and escape, as reported in key-press
		/// character events.
		/// </summary>
		public const char CKEY_ENTER = (char)13;
		public const char CKEY_ESCAPE = (char)27;

		public static readonly Color CCOLOR_TOBEWRITTEN = Color.Blue;
	}
}
