/*
 * Static helpers shared by the DTMs. They cover ASCII and hex conversions, tolerant number
 * parsing, big-endian packing for HART data, token splitting, resource labels with numbered
 * placeholders, bit and word masking, registry, XML attribute and enum helpers, and a Windows
 * Forms input filter. Most conversion helpers catch exceptions and return zero or a default
 * instead of throwing, so callers cannot tell a failed parse from a real zero.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GenericBase.FdtStateMachine;
using Microsoft.Win32;
using static System.String;


namespace FdtBase.General
{
    /// <summary>
    /// Helper class gives functionality for some often used functions
    /// </summary>
    public class ToolFunctions
    {
        #region Helper functions for number conversions

        [DllImport("Kernel32.dll")]
        private static extern bool Beep(uint frequency, uint duration);

        public static byte[] StringToByte(string data)
        {
            // ASCII encoding turns any non-ASCII character into '?'.
            return Encoding.ASCII.GetBytes(data);
        }


        public static string ByteToString(byte[] data)
        {
            string retval = "";
            if (data != null)
            {
                retval = Encoding.ASCII.GetString(data);
                // Text stops at the first NUL, so a zero-padded buffer holding "AB\0\0" yields
                // "AB". Null input yields an empty string.
                int nullPos = retval.IndexOf("\0");
                if (0 <= nullPos)
                {
                    retval = retval.Substring(0, nullPos);
                }
            }
            return retval;
        }


        /// <summary>
        /// Each byte becomes two upper-case hex digits, high nibble first, so {0x1F, 0xA0} gives
        /// "1FA0". Null or empty input gives an empty string.
        /// </summary>
        public static string ConvertByteArrayToString(byte[] bytes)
        {
            StringBuilder hex;

            if ((bytes != null) && (0 < bytes.Length))
            {
                int len = bytes.Length;
                char[] hexDigits = "0123456789ABCDEF".ToCharArray();

                char[] chars = new char[len*2];

                int index = 0;
                for (int i = 0; i < len; i++)
                {
                    byte b = bytes[i];
                    chars[index++] = hexDigits[(b >> 4) & 0x0F];
                    chars[index++] = hexDigits[(b >> 0) & 0x0F];
                }
                hex = new StringBuilder(chars.Length);
                hex.Append(chars);
            }
            else
            {
                hex = new StringBuilder();
            }
            return hex.ToString();
        }


        /// <summary>
        /// Reverses ConvertByteArrayToString. The first character of each pair sets the high nibble
        /// and the second is added as the low nibble, so "1f" gives 0x1F. Any character that is not
        /// a hex digit counts as 0. Null input throws inside the try, and null is returned.
        /// </summary>
        public static byte[] ConvertStringToByteArray(string text)
        {
            byte[] hex = null;

            try
            {
                char[] hexDigits = text.ToCharArray();
                int count = 0;
                int index = 0;
                // Two characters make one byte.
                hex = new byte[hexDigits.Length/2];
                while (index < hexDigits.Length)
                {
                    switch (hexDigits[index++])
                    {
                        case '0':
                            hex[count] = 0x00;
                            break;
                        case '1':
                            hex[count] = 0x10;
                            break;
                        case '2':
                            hex[count] = 0x20;
                            break;
                        case '3':
                            hex[count] = 0x30;
                            break;
                        case '4':
                            hex[count] = 0x40;
                            break;
                        case '5':
                            hex[count] = 0x50;
                            break;
                        case '6':
                            hex[count] = 0x60;
                            break;
                        case '7':
                            hex[count] = 0x70;
                            break;
                        case '8':
                            hex[count] = 0x80;
                            break;
                        case '9':
                            hex[count] = 0x90;
                            break;
                        case 'A':
                        case 'a':
                            hex[count] = 0xA0;
                            break;
                        case 'B':
                        case 'b':
                            hex[count] = 0xB0;
                            break;
                        case 'C':
                        case 'c':
                            hex[count] = 0xC0;
                            break;
                        case 'D':
                        case 'd':
                            hex[count] = 0xD0;
                            break;
                        case 'E':
                        case 'e':
                            hex[count] = 0xE0;
                            break;
                        case 'F':
                        case 'f':
                            hex[count] = 0xF0;
                            break;
                        default:
                            hex[count] = 0x00;
                            break;
                    }
                    if (index < hexDigits.Length)
                    {
                        switch (hexDigits[index++])
                        {
                            case '0':
                                hex[count++] += 0x00;
                                break;
                            case '1':
                                hex[count++] += 0x01;
                                break;
                            case '2':
                                hex[count++] += 0x02;
                                break;
                            case '3':
                                hex[count++] += 0x03;
                                break;
                            case '4':
                                hex[count++] += 0x04;
                                break;
                            case '5':
                                hex[count++] += 0x05;
                                break;
                            case '6':
                                hex[count++] += 0x06;
                                break;
                            case '7':
                                hex[count++] += 0x07;
                                break;
                            case '8':
                                hex[count++] += 0x08;
                                break;
                            case '9':
                                hex[count++] += 0x09;
                                break;
                            case 'A':
                            case 'a':
                                hex[count++] += 0x0A;
                                break;
                            case 'B':
                            case 'b':
                                hex[count++] += 0x0B;
                                break;
                            case 'C':
                            case 'c':
                                hex[count++] += 0x0C;
                                break;
                            case 'D':
                            case 'd':
                                hex[count++] += 0x0D;
                                break;
                            case 'E':
                            case 'e':
                                hex[count++] += 0x0E;
                                break;
                            case 'F':
                            case 'f':
                                hex[count++] += 0x0F;
                                break;
                            default:
                                hex[count++] += 0x00;
                                break;
                        }
                    }
                }
            }
            catch
            {
            }

            return hex;
        }


        /// <summary>
        /// A string must be plain decimal digits with no sign or spaces, otherwise the result is 0.
        /// A digit string beyond the Int64 range overflows and also gives 0. Other objects go
        /// through Convert, where null gives 0 and an unconvertible value gives 0.
        /// </summary>
        internal static Int64 ToLong(object data)
        {
            Int64 retval = 0;
            if (data is string)
            {
                if (Regex.IsMatch((string)data, "^[0-9]+$"))
                {
                    try
                    {
                        retval = Convert.ToInt64(data);
                    }
                    catch
                    {
                        retval = 0;
                    }
                }
            }
            else
            {
                try
                {
                    retval = Convert.ToInt64(data);
                }
                catch
                {
                    retval = 0;
                }
            }
            return retval;
        }

        /// <summary>
        /// Strings are parsed with the current culture, unlike ToUltraDouble. Failure gives 0.0.
        /// </summary>
        internal static double ToDouble(object data)
        {
            try
            {
                return Convert.ToDouble(data);
            }
            catch
            {
                return 0.0;
            }
        }

        /// <summary>
        /// Parses with the invariant culture, so '.' is the decimal separator whatever the system
        /// locale is, and "12.5" gives 12.5. Failure gives 0.0.
        /// </summary>
        public static double ToUltraDouble(string data)
        {
            try
            {
                return Double.Parse(data, CultureInfo.InvariantCulture.NumberFormat);
            }
            catch
            {
                return 0.0;
            }
        }

        public static int HexStringToInt(string data)
        {
            try
            {
                // Base 16 parsing: "1A" gives 26, and an optional 0x prefix is accepted. Text that
                // is not hex, or that has more than eight digits, gives 0.
                return Convert.ToInt32(data, 16);
            }
            catch
            {
                return 0;
            }
        }

        public static int ToInt(object data)
        {
            int retval = 0;
            if (data is string)
            {
                // The trimmed text must be digits with at most one leading '-'. " -42 " gives -42,
                // while "+5" and "4.2" give 0. Values outside Int32 give 0 through the caught
                // overflow.
                string strval = ((string) data).Trim();
                if (strval.StartsWith("-")
                    ? Regex.IsMatch(strval.Substring(1), "^[0-9]+$")
                    : Regex.IsMatch(strval, "^[0-9]+$"))
                {
                    try
                    {
                        retval = Convert.ToInt32(data);
                    }
                    catch
                    {
                        retval = 0;
                    }
                }
            }
            else
            {
                try
                {
                    retval = Convert.ToInt32(data);
                }
                catch
                {
                    retval = 0;
                }
            }
            return retval;
        }


        public static byte ToByte(object data)
        {
            byte retval = 0;
            if (data is string)
            {
                // Only unsigned digit strings are converted. "300" overflows a byte and gives 0,
                // as do negative or non-numeric values.
                if (Regex.IsMatch(((string) data).Trim(), "^[0-9]+$"))
                {
                    try
                    {
                        retval = Convert.ToByte(data);
                    }
                    catch
                    {
                        retval = 0;
                    }
                }
            }
            else
            {
                try
                {
                    retval = Convert.ToByte(data);
                }
                catch
                {
                    retval = 0;
                }
            }
            return retval;
        }


        public static float ToFloat(object data)
        {
            try
            {
                // Strings are parsed with the current culture. Failure gives 0.
                return Convert.ToSingle(data);
            }
            catch
            {
                return (float) 0.0;
            }
        }

        public static float ToUltraFloat(string data)
        {
            try
            {
                // The invariant culture keeps '.' as the decimal separator. Failure gives 0.
                return float.Parse(data, CultureInfo.InvariantCulture.NumberFormat);
            }
            catch
            {
                return (float) 0.0;
            }
        }

        /// <summary>
        /// ULTRA specific format conversion for 8 characters
        /// missing 0 fill characters!!!
        /// </summary>
        internal static string FloatToUltraString(float data)
        {
            string valueres;
            try
            {
                // The integer part truncates toward zero, and the first two fractional digits are
                // cut, not rounded. So 3.456 gives "3.45", 3.5 gives "3.50" and 3.0 gives "3".
                int valueint = (int) data;
                // The decimal cast keeps float noise out of the fraction: 3.05f minus 3 in float
                // arithmetic is about 0.0499, which would print ".04". Abs keeps the digits
                // positive for negative input.
                valueres = ((int) (Math.Abs((decimal)data - valueint)*100)).ToString("00").Trim();
                if (valueres.Length > 1)
                {
                    valueres = valueres.Substring(0, 2);
                }
                // A zero fraction drops the decimal part entirely.
                valueres = 0 == ToInt(valueres) ? "" : "." + valueres;
                // Casting -0.5 to int gives 0, which loses the sign, so the sign is added back
                // here and -0.5 gives "-0.50". -1.25 already carries its sign and gives "-1.25".
                valueres = (data < 0 && valueint == 0 && valueres != "" ? "-" : "") + valueint + valueres;
            }
            catch
            {
                valueres = "";
            }
            return valueres;
        }

        /// <summary>
        /// special need from SET9450 to convert failure amp values without dot in string
        /// </summary>
        internal static string FloatToUltraFailureAmpString(float data)
        {
            string valueres;
            try
            {
                int valueint = (int) data;
                valueres = ((int) (Math.Abs((decimal)data - valueint)*100)).ToString("00").Trim();
                // Only the first fractional digit is kept, and the dot is always written. So 3.456
                // gives "3.4", 3.0 gives "3.0" and -0.5 gives "-0.5".
                valueres = valueres.Substring(0, 1);
                valueres = "." + valueres;
                valueres = (data < 0 && valueint == 0 ? "-" : "") + valueint + valueres;
            }
            catch
            {
                valueres = "";
            }
            return valueres;
        }

        /// <summary>
        /// convert bytearray to 32 integer with endian conversion
        /// array from HART is %x0 %x1 %x2 %x3 (BigEndain)
        /// 32-bit int data type uses %x3 %x2 %x1 %x0 (LittleEndian)
        /// </summary>
        internal static uint BigEndianBytesToUint(byte[] barray, int startindex)
        {
            uint retval = 0;
            // Four bytes are needed from startindex, otherwise 0 is returned. The bytes are
            // reversed for BitConverter on a little-endian host, so {0x12,0x34,0x56,0x78} gives
            // 0x12345678.
            if ((barray != null) && (barray.Length >= (startindex + 4)))
            {
                retval = BitConverter.ToUInt32(new[]
                {barray[(3 + startindex)], barray[(2 + startindex)], barray[(1 + startindex)], barray[(0 + startindex)]},
                    0);
            }
            return retval;
        }


        /// <summary>
        /// convert 32 integer to bytes with endian conversion
        /// 32-bit int data type uses %x3 %x2 %x1 %x0 (LittleEndian)
        /// </summary>
        internal static byte[] BigEndianUintToByteArray(uint uidata)
        {
            byte[] retval = new byte[4];
            // Reverses BitConverter's little-endian layout so the most significant byte comes
            // first. 0x12345678 gives {0x12,0x34,0x56,0x78}.
            byte[] data = BitConverter.GetBytes(uidata);
            retval[0] = data[3];
            retval[1] = data[2];
            retval[2] = data[1];
            retval[3] = data[0];
            return retval;
        }

        // convert bytearray to 32 integer with endian conversion
        // array from HART is %x0 %x1 %x2 %x3 (BigEndain)
        // 32-bit int data type uses %x3 %x2 %x1 %x0 (LittleEndian)
        internal static int BigEndianBytesToInt(byte[] barray, int startindex)
        {
            int retval = 0;
            // Same layout as BigEndianBytesToUint but signed, so {0xFF,0xFF,0xFF,0xFE} gives -2.
            // Too few bytes give 0.
            if ((barray != null) && (barray.Length >= (startindex + 4)))
            {
                retval = BitConverter.ToInt32(new[]
                {barray[(3 + startindex)], barray[(2 + startindex)], barray[(1 + startindex)], barray[(0 + startindex)]
                },
                    0);
            }
            return retval;
        }


        internal static byte[] BigEndianIntToByteArray(int idata)
        {
            byte[] retval = new byte[4];
            // Signed counterpart of BigEndianUintToByteArray. -2 gives {0xFF,0xFF,0xFF,0xFE}.
            byte[] data = BitConverter.GetBytes(idata);
            retval[0] = data[3];
            retval[1] = data[2];
            retval[2] = data[1];
            retval[3] = data[0];
            return retval;
        }

        #endregion

        #region Helper functions for string conversions with determine char sequence breaks
        /// <summary>
        /// special string token function which gives back a token and removes that token from string
        /// subsequently done it on rest string until string is empty and has no more tokens
        /// Also removes leading and trailing blanks from given tokenized string
        /// </summary>
        public static string NextString(ref string txt, string sign)
        {
            // Splits at the first occurrence of sign. For txt " a | b|c" and "|", it returns "a"
            // and leaves "b|c". Without a separator, the whole trimmed text is returned and txt
            // becomes empty, which ends the loops in GetLabel, ShowErrorMessage and
            // GetEnhancedEnumItem.
            int index = txt.IndexOf(sign);
            string retval;
            if (index >= 0)
            {
                retval = txt.Substring(0, index);
                txt = txt.Substring(index + sign.Length);
            }
            else
            {
                retval = txt;
                txt = "";
            }
            txt = txt.Trim();
            return retval.Trim();
        }
        /// <summary>
        /// from given array contained string all characters which are not valid for xml namespaces were removed
        /// </summary>
        public static string RemoveSpecialChars(string input)
        {
            // Keeps ASCII letters, digits, underscore and whitespace, so "a-b.c d" gives "abc d".
            return Regex.Replace(input, @"[^0-9a-zA-Z_\s]", string.Empty);
        }

        #endregion

        #region Language Function

        public static string GetLabel(PacResource resource, string scope, string entryname, string defvalue,
            string filldata, bool doxmltagging)
        {
            // Numbers the placeholders from %s1 upward.
            int tmp = 1;
            if (scope == "")
            {
                // An empty scope is looked up under "GLOBAL".
                scope = "GLOBAL";
            }

            // A missing or empty label falls back to defvalue.
            string translate = resource.GetResourceLabel(scope, entryname) ?? defvalue;
            if (translate == "")
            {
                translate = defvalue;
            }
            // Turns a literal backslash-n in the resource text into a real line break.
            translate = translate.Replace("\\n", "\n");
            if (doxmltagging)
            {
                // Only double quotes are escaped, for labels placed inside XML attribute values.
                translate = translate.Replace("\"", "&quot;");
            }
            // Each '|' separated piece of filldata replaces the next numbered placeholder. "Error
            // %s1 in %s2" with "7|pump" becomes "Error 7 in pump".
            while (filldata != "")
            {
                translate = translate.Replace("%s" + tmp, NextString(ref filldata, "|"));
                tmp++;
            }
            return translate;
        }


        public static string GetLabel(PacResource resource, string entryname, string defvalue, bool doxmltagging)
        {
            // Same lookup and fallback as the scoped overload, without a scope and without fill
            // data.
            string translate = resource.GetResourceLabel(entryname) ?? defvalue;
            if (translate == "")
            {
                translate = defvalue;
            }
            translate = translate.Replace("\\n", "\n");
            if (doxmltagging)
            {
                translate = translate.Replace("\"", "&quot;");
            }
            return translate;
        }

        public static string GetLabel(PacResource resource, string menustr)
        {
            // A missing label shows up as the key wrapped in '#', so untranslated entries stay
            // visible.
            return GetLabel(resource, menustr, "#" + menustr + "#", true);
        }


        public static void ShowErrorMessage(CWBaseDTM dtm, string entryname, string filldata)
        {
            // Placeholders are filled as in GetLabel but without XML escaping. The text is then
            // raised through the DTM's error message event.
            string errortext = GetLabel(dtm.Resource, entryname, "#" + entryname + "#", false);
            int tmp = 1;
            while (filldata != "")
            {
                errortext = errortext.Replace("%s" + tmp, NextString(ref filldata, "|"));
                tmp++;
            }
            dtm.Events.OnErrorMessage(errortext);
        }

        #endregion

        #region Function to Handle DataTypes

        public static string GetEnhancedEnumItem(int value, string enumitems)
        {
            string retval = "";
            string strvalue = value.ToString();
            // enumitems is a '|' separated list of value=text pairs. Value 1 with "0=Off|1=On"
            // returns "On", and no match returns an empty string. The match compares exact decimal
            // text after trimming.
            while (enumitems != "")
            {
                string enhenum = NextString(ref enumitems, "|");
                string enumvalue = NextString(ref enhenum, "=");
                if (enumvalue == strvalue)
                {
                    retval = enhenum;
                    break;
                }
            }
            return retval;
        }
        #endregion

        #region Function DtmClient
        /// <summary>
        /// external Process for Help Functions
        /// </summary>
        public static bool RunShellExecute(string file)
        {
            bool retval = false;
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            // The file is opened by its associated program through the shell. ErrorDialog lets the
            // shell show its own error dialog, and a start failure returns false instead of
            // throwing.
            process.StartInfo.ErrorDialog = true;
            process.StartInfo.FileName = file;
            process.StartInfo.UseShellExecute = true;
            try
            {
                process.Start();
                retval = true;
            }
            catch
            {
            }
            return retval;
        }
        #endregion
        #region Function WORD and BIT functions

        public static int HighWord(long dword)
        {
            // Bits 16 to 31, so 0x12345678 gives 0x1234. LowWord gives 0x5678.
            return (int) ((dword >> 16) & 0xFFFF);
        }


        public static int LowWord(long dword)
        {
            return (int) (dword & 0xFFFF);
        }


        public static byte HighByte(int word)
        {
            // Bits 8 to 15 of a word, so 0x1234 gives 0x12. LowByte gives 0x34.
            return (byte) ((word >> 8) & 0xFF);
        }


        public static byte LowByte(int word)
        {
            return (byte) (word & 0xFF);
        }


        public static byte GetBit(byte data, byte bitpos)
        {
            return (byte) ((data >> bitpos) & 0x01);
        }


        public static byte GetBitRange(byte data, byte bitstartpos, byte bitendpos)
        {
            byte mask = 0;
            // The mask gets one bit for each position from start to end inclusive. For bits 2..4
            // it is 0b111, so data 0b10110100 gives 0b101 (5).
            for (int i = 0; i <= (bitendpos - bitstartpos); i++)
            {
                mask += (byte) (0x01 << i);
            }
            return (byte) ((data >> bitstartpos) & mask);
        }


        public static int MakeWord(byte high, byte low)
        {
            // MakeWord(0x12, 0x34) gives 0x1234.
            return (high << 8) + low;
        }


        public static long MakeDWord(int high, int low)
        {
            // low is added, not masked, so it must stay within 0..0xFFFF. The uint cast keeps a
            // result with bit 31 set positive, so high 0x8000 gives 0x80000000 rather than a
            // negative long.
            return (uint) ((high << 16) + low);
        }


        public static void PutBit(ref byte data, byte bitpos, byte bitvalue)
        {
            // The bit is only OR-ed in. A bitvalue of 0 leaves the bit as it was, so clearing a
            // bit needs a separate step.
            data |= (byte) (bitvalue << bitpos);
        }


        public static void PutBitRange(ref byte data, byte bitstartpos, byte bitendpos, byte bitvalue)
        {
            byte mask = 0;
            for (int i = 0; i <= (bitendpos - bitstartpos); i++)
            {
                mask += (byte) (0x01 << i);
            }
            // Bits of bitvalue wider than the range are dropped before shifting. As with PutBit,
            // the range is OR-ed, so bits already set there stay set.
            bitvalue &= mask;
            data |= (byte) (bitvalue << bitstartpos);
        }
        #endregion

        #region Function Frontend Stuff
        internal static void DoBeep()
        {
            // Beeps at 1000 Hz for 300 ms.
            Beep(1000,300);
        }

        /// <summary>
        /// validate given user input for required content
        /// </summary>
        public static bool ValidateControlText(Control ctrl, string validtext)
        {
            bool retval = true;
            string text = ctrl.Text;
            string newtext = "";
            // Each character missing from validtext is removed. If any was removed, the filtered
            // text is written back and a beep sounds, so "12a3" checked against digits becomes
            // "123" and false is returned.
            for (int i = 0; i < text.Length; i++)
            {
                if (validtext.IndexOf((text.Substring(i, 1))) < 0)
                {
                    retval = false;
                }
                else
                {
                    newtext += text.Substring(i, 1);
                }
            }
            if (!retval)
            {
                ctrl.Text = newtext;
                DoBeep();
            }
            return retval;
        }
        #endregion

        #region Helper Functions Registry Access (Setting, Bounds, Help) depending on DTM Client
        public static int GetRegValue(RegistryKey key, string section, string item, int defvalue)
        {
            int retval = defvalue;
            try
            {
                RegistryKey subKey = key.OpenSubKey(section);
                if (subKey != null)
                {
                    // The cast to int fails for values stored as strings or other types. That
                    // failure, any registry error and a missing section all return defvalue.
                    retval = (int)subKey.GetValue(item,defvalue);
                }
            }
            catch
            {
            }
            return retval;
        }

        public static string GetRegValue(RegistryKey key, string section, string item, string defvalue)
        {
            string retval = defvalue;
            try
            {
                RegistryKey subKey = key.OpenSubKey(section);
                if (subKey != null)
                {
                    // Any stored value type comes back as its ToString text.
                    retval = subKey.GetValue(item,defvalue).ToString();
                }
            }
            catch
            {
            }
            return retval;
        }

        public static void SetRegValue(RegistryKey key, string section, string item, int value)
        {
            try
            {
                // Opens the section for writing, or creates it when it is absent. Errors are
                // swallowed.
                RegistryKey subKey = key.OpenSubKey(section, true) ?? key.CreateSubKey(section);
                subKey?.SetValue(item, value);
            }
            catch
            {
            }
        }
        #endregion
        #region Xml Helper functions


        public static string GetXmlAttribute(System.Xml.XmlElement element, string name, string defvalue="")
        {
            // A null element or a missing attribute returns defvalue.
            string retval = defvalue;
            if (null != element)
            {
                if (element.HasAttribute(name))
                {
                    retval = element.Attributes[name].Value;
                }
            }
            return retval;
        }

        #endregion

        #region Enum Helper

        public static T ParseEnum<T>(string value)
        {
            // Matching ignores case, and an unknown name throws from Enum.Parse.
            return (T)Enum.Parse(typeof(T), value, true);
        }

        public static T ParseEnum<T>(string value, T defvalue)
        {
            try
            {
                // Same parse, but a null, empty or unknown name returns defvalue.
                return (T)Enum.Parse(typeof(T), value, true);
            }
            catch
            {
                return defvalue;
            }
        }

        #endregion

    }
}
