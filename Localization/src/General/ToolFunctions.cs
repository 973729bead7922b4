using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Globalization;
using Microsoft.Win32;

namespace Localization.General
{
	/// <summary>
	/// General Tools with no complex logic.
	/// </summary>
	static class ToolFunctions
	{
		#region DllImport
		//class Beep for diagnostic purpose
		[DllImport("Kernel32.dll")]
		private static extern bool Beep(UInt32 frequency, UInt32 duration);
		#endregion

		#region String And Byte Operations

		/// <summary>
		/// Revise a String to Byte[]
		/// </summary>
        public static Byte[] StringToByte(String data)
        {
            // Characters outside ASCII become '?', and null throws.
            return Encoding.ASCII.GetBytes(data);
        }

		/// <summary>
		/// Revise a byte[] String.
		/// </summary>
        public static String ByteToString(byte[] data)
        {
            String str = "";
            if (data != null)
            {
                str = Encoding.ASCII.GetString(data);
                // Text is cut at the first NUL so zero-padded buffers yield only their text, and
                // bytes above 0x7F decode as '?'.
                Int32 pos = str.IndexOf("\0");
                if (pos >= 0) { str = str.Substring(0, pos); }
            }
            return str;
        }

		/// <summary>
		/// convert a Byte Array to String.
		/// </summary>
        public static String ConvertByteArrayToString(byte[] bytes)
        {
            StringBuilder strBuf;
            // Output is two uppercase hex digits per byte, e.g. {0x1F, 0xA0} gives "1FA0"; null or
            // empty gives "".
            if ((bytes != null) && (bytes.Length != 0))
            {
                // Two hex strings for each byte.
                Int32 chCount = bytes.Length;

                // Get a hex character array.
                char[] nibbleArray = "0123456789ABCDEF".ToCharArray(); // Get a character array of Hex tables.
                char[] byteAsChars = new char[chCount * 2];

                int j = 0;
                for (int i = 0; i < chCount; i++)
                {
                    byte byteVal = bytes[i];
                    // first four digits of the character, pointing table.
                    byteAsChars[j++] = nibbleArray[(byteVal >> 4) & 0xF];

                    // last four digits of the character, pointing table.
                    byteAsChars[j++] = nibbleArray[byteVal & 0xF];
                }

                // Hex String from a pointing array.
                strBuf = new StringBuilder(byteAsChars.Length);
                strBuf.Append(byteAsChars);
            }
            else
            {
                strBuf = new StringBuilder();
            }
            return (strBuf.ToString());
        }

		/// <summary>
		/// convert a String to Byte Array.
		/// </summary>
        public static byte[] ConvertStringToByteArray(String text)
        {
            Byte[] byteVal = null;
            try
            {
                char[] nibbleArray = text.ToCharArray();
                Int32 j = 0;
                Int32 i = 0;

                // Two characters make one byte, high nibble first, and any non-hex character
                // counts as 0, e.g. "1fA0" gives {0x1F, 0xA0}. With an odd length the last
                // character indexes past the array, the exception is swallowed and the bytes
                // decoded so far are returned, so "ABC" gives {0xAB}. Null text returns null.
                byteVal = new byte[nibbleArray.Length / 2];
                while (i < nibbleArray.Length)
                {
                    switch (nibbleArray[i++])
                    {
                        case '0':
                            byteVal[j] = (byte)0x0;
                            break;
                        case '1':
                            byteVal[j] = (byte)0x10;
                            break;
                        case '2':
                            byteVal[j] = (byte)0x20;
                            break;
                        case '3':
                            byteVal[j] = (byte)0x30;
                            break;
                        case '4':
                            byteVal[j] = (byte)0x40;
                            break;
                        case '5':
                            byteVal[j] = (byte)0x50;
                            break;
                        case '6':
                            byteVal[j] = (byte)0x60;
                            break;
                        case '7':
                            byteVal[j] = (byte)0x70;
                            break;
                        case '8':
                            byteVal[j] = (byte)0x80;
                            break;
                        case '9':
                            byteVal[j] = (byte)0x90;
                            break;
                        case 'A':
                        case 'a':
                            byteVal[j] = (byte)0xA0;
                            break;
                        case 'B':
                        case 'b':
                            byteVal[j] = (byte)0xB0;
                            break;
                        case 'C':
                        case 'c':
                            byteVal[j] = (byte)0xC0;
                            break;
                        case 'D':
                        case 'd':
                            byteVal[j] = (byte)0xD0;
                            break;
                        case 'E':
                        case 'e':
                            byteVal[j] = (byte)0xE0;
                            break;
                        case 'F':
                        case 'f':
                            byteVal[j] = (byte)0xF0;
                            break;
                        default:
                            byteVal[j] = (byte)0x0;
                            break;
                    }
                    if (i < nibbleArray.Length)
                    {
                        switch (nibbleArray[i++])
                        {
                            case '0':
                                byteVal[j++] += 0x0;
                                break;
                            case '1':
                                byteVal[j++] += 0x1;
                                break;
                            case '2':
                                byteVal[j++] += 0x2;
                                break;
                            case '3':
                                byteVal[j++] += 0x3;
                                break;
                            case '4':
                                byteVal[j++] += 0x4;
                                break;
                            case '5':
                                byteVal[j++] += 0x5;
                                break;
                            case '6':
                                byteVal[j++] += 0x6;
                                break;
                            case '7':
                                byteVal[j++] += 0x7;
                                break;
                            case '8':
                                byteVal[j++] += 0x8;
                                break;
                            case '9':
                                byteVal[j++] += 0x9;
                                break;
                            case 'A':
                            case 'a':
                                byteVal[j++] += 0xA;
                                break;
                            case 'B':
                            case 'b':
                                byteVal[j++] += 0xB;
                                break;
                            case 'C':
                            case 'c':
                                byteVal[j++] += 0xC;
                                break;
                            case 'D':
                            case 'd':
                                byteVal[j++] += 0xD;
                                break;
                            case 'E':
                            case 'e':
                                byteVal[j++] += 0xE;
                                break;
                            case 'F':
                            case 'f':
                                byteVal[j++] += 0xF;
                                break;
                            default:
                                byteVal[j++] += 0x0;
                                break;
                        }
                    }
                }
            }
            catch { }
            return byteVal;
        }

		#endregion

		#region Simple Type Revise Operations
		#region Signed integer revise
		/// <summary>
		/// Convert to variable types data to Long type.
        /// if can not be revised, then return 0.
        /// </summary>
        internal static Int64 ToLong(object data)
        {
            Int64 result = 0;
            String str = data as String;
            if (str != null)
            {
                // Only plain digit strings are converted; a sign, space or decimal point gives 0,
                // as do digits beyond Int64. Non-strings go through Convert, so null gives 0.
                if (Regex.IsMatch(str, "^[0-9]+$"))
                {
                    try { result = Convert.ToInt64(data); }
                    catch { result = 0; }
                }
            }
            else
            {
                try { result = Convert.ToInt64(data); }
                catch { result = 0; }
            }
            return result;
        }
        #endregion
        #region Fload revise
        /// <summary>
        /// Convert to variable types data to Double type.
        /// if can not be revised, then return 0.
        /// </summary>
        internal static Double ToDouble(object data)
        {
            Double result;
            // Strings are parsed with the current culture, so the decimal separator depends on
            // system settings, unlike ToUltraDouble.
            try { result = Convert.ToDouble(data); }
            catch { result = 0; }
            return result;
        }

		/// <summary>
		/// Convert to a data to Double type.
		/// if can not be revised, then return 0.
		/// </summary>
        public static Double ToUltraDouble(String data)
        {
            Double result;
            // Invariant culture always reads "." as the decimal separator, and null throws, which
            // is caught and gives 0.
            try { result = Double.Parse(data, CultureInfo.InvariantCulture.NumberFormat); }
            catch { result = 0; }
            return result;
        }
        #endregion
		#region Hex revise
		/// <summary>
		/// Convert hex string to int.
		/// if can not be revised, then return 0.
		/// </summary>
        public static Int32 HexStringToInt(String data)
        {
            Int32 result;
            // An optional "0x" prefix is accepted, and values from 80000000 upward come out
            // negative, e.g. "FFFFFFFF" gives -1.
            try { result = Convert.ToInt32(data, 16); }
            catch { result = 0; }
            return result;
        }

		#endregion
		#region Unsigned integer revise
		/// <summary>
		/// Convert to a data to Int type.
		/// if can not be revised, then return 0.
		/// </summary>
        public static Int32 ToInt(object data)
        {
            Int32 result = 0;
            String str = data as String;
            if (str != null)
            {
                //Begin with '-'
                if ((str.Trim().StartsWith("-")) ?
                    (Regex.IsMatch(str.Substring(1), "^[0-9]+$"))
                    :
                    (Regex.IsMatch(str, "^[0-9]+$")))
                {
                    try { result = Convert.ToInt32(data); }
                    catch { result = 0; }
                }
            }
            else
            {
                try { result = Convert.ToInt32(data); }
                catch { result = 0; }
            }
            return result;
        }

		/// <summary>
		/// Convert to a data to UInt type.
		/// if can not be revised, then return 0.
		/// </summary>
        public static UInt32 ToUInt(object data)
        {
            uint result = 0;
            String str = data as String;
            if (str != null)
            {
                // The digit check runs on trimmed text, and Convert also tolerates surrounding
                // spaces. Negative numbers of other types overflow and give 0.
                if (Regex.IsMatch(str.Trim(), "^[0-9]+$"))
                {
                    try { result = Convert.ToUInt32(data); }
                    catch { result = 0; }
                }
            }
            else
            {
                try { result = Convert.ToUInt32(data); }
                catch { result = 0; }
            }
            return result;
        }

		/// <summary>
		/// Convert to variable types data to byte type.
		/// If can not be revised, then return 0.
		/// </summary>
		/// <returns>Byte result</returns>
        public static Byte ToByte(object data)
        {
            Byte result = 0;
            String str = data as String;
            if (str != null)
            {
                // Digit strings outside 0..255, e.g. "256", overflow and give 0.
                if (Regex.IsMatch(str.Trim(), "^[0-9]+$"))
                {
                    try { result = Convert.ToByte(data); }
                    catch { result = 0; }
                }
            }
            else
            {
                try { result = Convert.ToByte(data); }
                catch { result = 0; }
            }
            return result;
        }

        #endregion
        #region Float and UltraFloat revise
        /// <summary>
        /// Convert to variable types data to Float type.
        /// if can not be revised, then return 0.
        /// </summary>
        public static Single ToFloat(object data)
        {
            Single result;
            // Strings are parsed with the current culture, unlike ToUltraFloat.
            try { result = Convert.ToSingle(data); }
            catch { result = 0; }
            return result;
        }

		/// <summary>
		/// Convert to a data to Float type.
		/// if can not be revised, then return 0.
		/// </summary>
        public static Single ToUltraFloat(String data)
        {
            Single result;
            try { result = Single.Parse(data, CultureInfo.InvariantCulture.NumberFormat); }
            catch { result = 0; }
            return result;
        }
        #endregion

        #region Amplify Operations
        /// <summary>
        /// Floating type data to string.
        /// </summary>
        internal static String FloatToUltraString(Single data)
        {
            String str;
            try
            {
                Int32 i = (Int32)data;
                // The integer part is kept, and so are the first two characters of the hundredths
                // value, truncated rather than rounded. A zero fraction is dropped, e.g. 3.14159f
                // gives "3.14" and 2.0f gives "2".
                str = (((Int32)(Math.Abs((decimal)data - i) * 100)).ToString("00")).Trim();
                if (str.Length > 1)
                {
                    str = str.Substring(0, 2);
                }
                str = (ToInt(str) == 0) ? "" : ("." + str);
                str = ((data < 0 && i == 0 && str.Length > 0) ? "-" : "") + i.ToString() + str;
            }
            catch
            {
                str = "";
            }
            return str;
        }

        internal static String FloatToUltraFailureAmpString(Single data)
		{
			String str;
            try
			{
				Int32 i = (Int32)data;
				// There is always exactly one decimal, taken from the first character of the
				// hundredths value, e.g. 3.75f gives "3.7" and 3.0f gives "3.0".
				str = (((Int32)(Math.Abs((decimal)data - i)*100)).ToString("00")).Trim();
                str = str.Substring(0, 1);
                str = "." + str;
				str = ((data < 0 && i == 0) ? "-" : "") + i.ToString() + str;
			}
			catch
			{
				str = "";
			}
			return str;
		}
		#endregion
		#endregion

		#region Little and big endian revise

		/// <summary>
        /// Bytes array (Big Endian) revise to Unsigned Int
		/// </summary>
		internal static UInt32 BigEndianBytesToUint(Byte[] barray, Int32 startindex)
		{
			UInt32 data = 0;
			// Four bytes from startindex are needed, otherwise, or for null, 0 is returned. The
			// bytes are reversed because BitConverter reads host order, which yields a big-endian
			// read on a little-endian host, e.g. {0x12,0x34,0x56,0x78} gives 0x12345678.
			if(barray != null && (barray.Length >= startindex+4))
			{
				data = BitConverter.ToUInt32(new Byte[] { barray[3+startindex], barray[2+startindex], barray[1+startindex], barray[0+startindex] }, 0);
			}
			return data;
		}

		/// <summary>
		/// Convert Unsigned Int to Byte Array.
		/// </summary>
		internal static Byte[] BigEndianUintToByteArray(UInt32 uidata)
		{
			// This is the inverse of BigEndianBytesToUint, e.g. 0x12345678 gives
			// {0x12,0x34,0x56,0x78}.
			Byte[] result = new Byte[4];
			Byte[] barray = BitConverter.GetBytes(uidata);
			result[0] = barray[3];
			result[1] = barray[2];
			result[2] = barray[1];
			result[3] = barray[0];
			return result;
		}

		/// <summary>
		/// Change Bytes Array (Big Endain) to Int32 
		/// </summary>
		internal static Int32 BigEndianBytesToInt(Byte[] barray, Int32 startindex)
		{
			Int32 data = 0;
			if(barray != null && (barray.Length >= startindex+4))
			{
				// The signed form works the same way, e.g. {0xFF,0xFF,0xFF,0xFE} gives -2.
				data = BitConverter.ToInt32(new Byte[] { barray[3+startindex], barray[2+startindex], barray[1+startindex], barray[0+startindex] }, 0);
			}
			return data;
		}

		/// <summary>
		/// Convert Int32 data to Bytes Array.
		/// </summary>
		internal static Byte[] BigEndianIntToByteArray(Int32 idata)
		{
			Byte[] result = new Byte[4];
			Byte[] barray = BitConverter.GetBytes(idata);
			result[0] = barray[3];
			result[1] = barray[2];
			result[2] = barray[1];
			result[3] = barray[0];
			return result;
		}

		#endregion

		#region String Split & Trim

        /// <summary>
        /// Split a String to two parts with a specified token and Trim the result string.
        /// If can't find a token return entire string and set the referenced String to an empty String.
        /// </summary>
        /// <param name="txt">String used to Split.</param>
        /// <param name="sign">A Token to Split.</param>
        /// <returns>The first part is returned and the second part is added back to the reference txt.</returns>
		public static String NextString(ref String txt, String sign)
		{
			//Find the index of the token.
			Int32 pos = txt.IndexOf(sign);
		    String retStr;
		    // For example, txt "a, b" with sign "," returns "a" and leaves "b". An empty sign is
		    // found at 0, so "" is returned and txt is only trimmed.
		    if (pos >= 0)
		    {
		        //Get a string and a remaining string.
		        retStr = txt.Substring(0, pos);
		        txt = txt.Substring(pos + sign.Length);
		    }
		    else
		    {
		        //Get a string and an empty remaining string
		        retStr = txt;
		        txt = "";
		    }
		    //Revise the remaining string and the return string.
		    txt = txt.Trim();
		    return retStr.Trim();
        }
		#endregion

		#region ExternalEXE
		/// <summary>
		/// To execute an External executable file.
		/// </summary>
		/// <returns>if can be executed with a Shell executed return true, else return false</returns>
        public static Boolean RunShellExecute(String file)
        {
            Boolean result = false;
            Process external = new Process();
            // The shell shows its own error dialog when the file cannot be opened. True means only
            // that Start did not throw.
            external.StartInfo.ErrorDialog = true;
            external.StartInfo.FileName = file;
            external.StartInfo.UseShellExecute = true;
            try
            {
                external.Start();
                result = true;
            }
            catch { }
            return result;
        }
		#endregion

		#region Bit operation and Word operation
		/// <summary>
		/// Get the high 16 bits of a 32 bit double word.
		/// </summary>
        public static Int32 HighWord(Int64 dword)
        {
            // Only bits 16 to 31 are used, e.g. 0x12345678 gives 0x1234.
            return (Int32)((dword >> 16) & 0xffff);
        }

		/// <summary>
		/// Get the low 16 bits of a 32 bit double word.
		/// </summary>
        public static Int32 LowWord(Int64 dword)
        {
            return (Int32)(dword & 0xffff);
        }

		/// <summary>
		/// Get the high 8 bits of a 16 bit word.
		/// </summary>
        public static Byte HighByte(Int32 word)
        {
            return (Byte)((word >> 8) & 0xff);
        }

		/// <summary>
		/// Get the low 8 bits of a 16 bit word.
		/// </summary>
        public static Byte LowByte(Int32 word)
        {
            return (Byte)(word & 0xff);
        }

        /// <summary>
        /// Get the bit of a Byte type data.
        /// </summary>
        /// <param name="data">dat of thr retrieval</param>
        /// <param name="bitpos">bit pointing</param>
        public static Byte GetBit(Byte data, Byte bitpos)
        {
            return (Byte)((data >> bitpos) & 1);
        }
        
        /// <summary>
        /// Get a specified bit range of a Byte type data.
        /// </summary>
        /// <param name="data">data of the retrieval.</param>
        /// <param name="bitstartpos">the apex of the bit-range of the retrieval</param>
        /// <param name="bitendpos">the terminator of the bit-range of the retrieval</param>
        /// <returns>the bit range is inclusive.</returns>
        public static Byte GetBitRange(Byte data, Byte bitstartpos, Byte bitendpos)
        {
            Byte result = 0;
            // The mask has (end - start + 1) ones, e.g. data 0b10110100, start 2, end 4 gives
            // 0b101. If end is below start the mask is 0 and so is the result.
            for (Int32 i = 0; i <= (bitendpos - bitstartpos); i++)
            {
                result += (Byte)(1 << i);
            }
            return (Byte)((data >> bitstartpos) & result);
        }

		/// <summary>
		/// Combine two Byte type data to Word into one word.
		/// </summary>
        public static Int32 MakeWord(Byte high, Byte low)
        {
            // For example, 0x12 and 0x34 give 0x1234.
            return (Int32)((high << 8) + low);
        }

		/// <summary>
		/// Combine two word into one DWord.
		/// </summary>
		public static Int64 MakeDWord(Int32 high, Int32 low)
		{
			// Both parts are expected in 0..0xFFFF, e.g. 0x1234 and 0x5678 give 0x12345678.
			return (UInt32)((high << 16) + low);
		}

		/// <summary>
		/// bitwise operation for a byte of data, you must discern a bit to an one. 
		/// </summary>
        public static void PutBit(ref Byte data, Byte bitpos, Byte bitvalue)
        {
            // This only ORs, so a bit can be set but never cleared, and a bitvalue of 0 leaves
            // data unchanged.
            data = (Byte)(data | (Byte)(bitvalue << (Int32)bitpos));
        }

		/// <summary>
		/// bitwise operation for a byte of data, you must discern bits into an array of ones.
		/// </summary>
		/// <param name="data">reference data of a byte</param>
		/// <param name="bitstartpos">the first index of bit point</param>
		/// <param name="bitendpos">the last index of bit point</param>
		/// <param name="bitvalue">the replacing data</param>
        public static void PutBitRange(ref Byte data, Byte bitstartpos, Byte bitendpos, Byte bitvalue)
        {
            Byte temp = 0;
            // The value is cut to the range width before it is ORed in, and ones already in the
            // range stay set, e.g. data 0, start 2, end 3, value 0b111 gives 0b1100.
            for (Int32 i = 0; i <= (bitendpos - bitstartpos); i++)
            {
                temp += (Byte)(1 << i);
            }
            bitvalue = (Byte)(bitvalue & temp);
            data = (Byte)(data | (Byte)(bitvalue << bitstartpos));
        }

        #endregion //ending the Bit operation and work operation

		#region Diagnostic
		internal static void DoBeep()
		{
			{
				// This plays 1000 Hz for 300 ms, and the call blocks until the tone ends.
				Beep(1000, 300);
			}
		}
		#endregion

		#region Registry
		#region Get Value from Registry Section
        public static Int32 GetRegValue(RegistryKey key, String section, String item, Int32 defvalue)
        {
            Int32 result = defvalue;
            try
            {
                RegistryKey skey = key.OpenSubKey(section, false);
                if (skey != null)
                {
                    // The cast needs a DWORD value; any other kind throws, which is caught and
                    // returns defvalue.
                    result = (Int32)skey.GetValue(item, defvalue);
                }
            }
            catch { }
            return result;
        }
        public static String GetRegValue(RegistryKey key, String section, String item, String defvalue)
        {
            String result = defvalue;
            try
            {
                RegistryKey skey = key.OpenSubKey(section, false);
                if (skey != null)
                {
                    // Values of any kind are returned through ToString.
                    result = skey.GetValue(item, defvalue).ToString();
                }
            }
            catch { }
            return result;
        }
        #endregion
        #region Put Value to Registry Section
        public static void SetRegValue(RegistryKey key, String section, String item, Int32 value)
        {
            try
            {
                // The section is created when it is missing, and any failure, such as denied
                // access, is silently ignored.
                RegistryKey skey = key.OpenSubKey(section, true);
                if (skey == null) { skey = key.CreateSubKey(section); }
                skey?.SetValue(item, value);
            }
            catch { }
        }
        #endregion
        #endregion

		public static String GetXmlAttribute(XmlElement element, String name, String defvalue = "")
		{
			String result = defvalue;
			if(element != null && element.HasAttribute(name))
			{
				// An attribute that is present but empty returns "", not defvalue.
				result = element.Attributes[name].Value;
			}
			return result;
		}

        public static T ParseEnum<T>(String value)
        {
            // Matching ignores case, numeric strings are also accepted, and unknown names throw.
            return (T)Enum.Parse(typeof(T), value, true);
        }
        public static T ParseEnum<T>(String value, T defvalue)
        {
            try
            {
                // Any parse failure, including null or empty text, returns defvalue.
                return (T)Enum.Parse(typeof(T), value, true);
            }
            catch
            {
                return defvalue;
            }
        }
	}
}
