/*
 * Static helpers shared by the controls: ASCII byte conversion, number parsing and formatting that
 * give zero or empty text instead of throwing, searches up the parent chain for a variable writer
 * or display manager, and filtering of a control's text to allowed characters with a beep.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using GuiControls.Interfaces;

using SDKTYPELIBLib;

namespace GuiControls
{
	static class CToolFunctions
	{
		[DllImport("Kernel32.dll")]
		private static extern bool Beep(uint frequency, uint duration);

		public static byte[] StringToByte(string data)
		{
			return System.Text.Encoding.ASCII.GetBytes(data);
		}

		public static string ByteToString(byte[] data)
		{
			string workstr = "";
			if (data != null)
			{
				workstr = System.Text.Encoding.ASCII.GetString(data);
				// Text is cut at the first NUL, so a zero-padded buffer gives only its leading
				// characters; null input gives an empty string.
				int idx = workstr.IndexOf("\0");
				if (idx >= 0)
				{
					workstr = workstr.Substring(0, idx);
				}
			}
			return workstr;
		}

		/// <summary>
		/// Values Convert.ToInt32 cannot convert, such as non-numeric text or an overflowing
		/// number, give 0.
		/// </summary>
		internal static int ToInt(object data)
		{
			try
			{
				return Convert.ToInt32(data);
			}
			catch
			{
				return 0;
			}
		}

		internal static float ToFloat(object data)
		{
			try
			{
				return Convert.ToSingle(data);
			}
			catch
			{
				return 0.0F;
			}
		}

		internal static float ToUltraFloat(string data)
		{
			// Only two fraction digits count: "3.456" gives 3 + 45/100 = 3.45, "3.5" is padded to
			// "50" and gives 3.5, and text without a dot gives just its whole part.
			int i1 = 0;
			try
			{
				int i0 = ToInt(NextString(ref data, "."));
				if (data != "")
				{
					if (data.Length > 1)
						data = data.Substring(0, 2);
					else
						data = data + "0";
					i1 = ToInt(data);
				}
				return (float)i0 + ((float)i1 / 100.0F);
			}
			catch
			{
				return 0.0F;
			}
		}

		// Format: 0.00
		internal static string FloatToUltraString(float data)
		{			
			string workstr;
			try
			{
				// Truncates to two decimals and drops a zero fraction: 2.456 gives "2.45", 2.05
				// gives "2.05", 2.0 gives "2". The sign is added by hand when the whole part is 0,
				// so -0.5 gives "-0.50".
				int i0 = (int)data;
				workstr = ((int)(Math.Abs((decimal)data - i0) * 100.0M)).ToString().Trim().PadLeft(2, '0');
				if (workstr.Length > 1)
				{
					workstr = workstr.Substring(0,2);
				}
				if (ToInt(workstr) == 0)
				{
					workstr = "";
				}
				else
				{
					workstr = "." + workstr;
				}
				workstr = (data < 0 && i0 == 0 && workstr != "" ? "-" : "") + i0.ToString() + workstr;
			}
			catch
			{
				workstr = "";
			}
			return workstr;
		}

		// Format: 0.0
		internal static string FloatToUltraFailureAmpString(float data)
		{
			string workstr;
			try
			{
				// Always one truncated decimal: 3.47 gives "3.4" and 3.0 gives "3.0".
				int i0 = (int)data;
				workstr = ((int)(Math.Abs((decimal)data - i0) * 100.0M)).ToString().Trim().PadLeft(2, '0');
				workstr = workstr.Substring(0,1);
				workstr = "." + workstr;
				workstr = (data < 0 && i0 == 0 ? "-" : "") + i0.ToString() + workstr;
			}
			catch
			{
				workstr = "";
			}
			return workstr;
		}

		/// <summary>
		/// Returns the trimmed text before the first sign and leaves the trimmed rest in txt; with
		/// no match it returns all of txt and empties it, which ToUltraFloat uses to detect a
		/// missing fraction.
		/// </summary>
		internal static string NextString(ref string txt, string sign)
		{
			int idx = txt.IndexOf(sign);
			string rstr;
			if (idx >= 0)
			{
				rstr = txt.Substring(0, idx);
				txt = txt.Substring(idx + sign.Length);
			}
			else
			{
				rstr = txt;
				txt = "";
			}
			txt = txt.Trim();
			return rstr.Trim();
		}
		
		/// <summary>
		/// The control itself is checked first, then each ancestor; null when none implements the
		/// interface.
		/// </summary>
		internal static IBaseVariableWriter GetVariableWriter(Control parent)
		{
			IBaseVariableWriter writer = null;

			while(parent != null)
			{
				if (parent is IBaseVariableWriter)
				{
					writer = parent as IBaseVariableWriter;
					break;
				}
				parent = parent.Parent;
			}
			return writer;
		}

		internal static enumSDKAccessType GetContainerAccessType(Control parent)
		{
			// GLOBAL is returned when no control in the chain is an IBaseDisplayManager.
			enumSDKAccessType GetContainerAccessType = enumSDKAccessType.GLOBAL;

			while(parent != null)
			{
				IBaseDisplayManager displayManager = parent as IBaseDisplayManager;
				if (displayManager != null)
				{
					GetContainerAccessType = displayManager.AccessType;
					break;
				}
				parent = parent.Parent;
			}
			return GetContainerAccessType;
		}

		internal static void DoBeep()
		{
			Beep(1000,300);
		}
		
		/// <summary>
		/// Removes each character not found in validtext, then writes the filtered text back and
		/// beeps only if something was removed; an empty text passes.
		/// </summary>
		internal static bool ValidateControlText(Control ctrl, string validtext)
		{
			bool rv = true;
			string text = ctrl.Text;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				if (validtext.IndexOf(text.Substring(i,1)) < 0)
				{
					rv = false;
				}
				else
				{
					sb.Append(text.Substring(i,1));
				}
			}			
			if (!rv)
			{
				ctrl.Text = sb.ToString();
				DoBeep();
			}
			return rv;
		}

		internal static void DebugOut(string text)
		{
		}
	}
}
