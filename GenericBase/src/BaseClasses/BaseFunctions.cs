/*
 * Static helpers for FDT category lookups, hex and 16-bit byte conversions, packed ASCII text, XML
 * namespace setup, escaping and a guarded native window search. The four array and string
 * converters return null for null input instead of throwing, while the reversal, packed ASCII and
 * escape helpers need non-null arguments. Both packed ASCII methods share pckASCII_tab, so a
 * character's 6-bit code is its index in that string, and the two methods stay inverse only while
 * they use the same table. DeviceTypeInfo pairs GetCategoryGUID with GetCategoryDescription to
 * fill one bus category entry, so both switches must list the same categories.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace GenericBase.BaseClasses
{
    using BaseConstants = GenericBase.BaseClasses;
    public static class BaseFunctions
    {
        /// <summary>
        /// A 64-character table for 6-bit packed ASCII: a character's code is its position, so '@'
        /// is 0, 'A' is 1, space is 32 and '0' is 48. Characters absent here, such as lowercase
        /// letters, have no code.
        /// </summary>
        private const string pckASCII_tab = "@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_ !\"#$%&'()*+,-./0123456789:;<=>?";

        /// <summary>
        /// Direct binding to the Win32 FindWindow export; callers go through the FindWindow wrapper
        /// below so a missing library does not escape as an exception.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        private static extern IntPtr FindWindowNative(string className, string title);

        /// <summary>
        /// Where user32 is missing (off Windows) there is no window to find, and IntPtr.Zero is returned.
        /// </summary>
        public static IntPtr FindWindow(string className, string title)
        {
            try
            {
                // DllNotFoundException and EntryPointNotFoundException both derive from
                // TypeLoadException, so the single catch covers a missing library as well as a
                // missing export.
                return FindWindowNative(className, title);
            }
            catch (TypeLoadException)
            {
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Maps a category to its fixed GUID string, uppercase and without braces; any value not
        /// listed in the switch yields "", which then goes out unchanged as the busCategory
        /// attribute.
        /// </summary>
        public static string GetCategoryGUID(BaseConstants.BUSCATEGORIES Category)
        {
            string CategoryGUID = "";
            switch (Category)
            {
                case BaseConstants.BUSCATEGORIES.FDT_DTM:
                    CategoryGUID = "036D1490-387B-11D4-86E1-00E0987270B9";
                    break;
                case BaseConstants.BUSCATEGORIES.FDT_DEVICE:
                    CategoryGUID = "036D1491-387B-11D4-86E1-00E0987270B9";
                    break;
                case BaseConstants.BUSCATEGORIES.FDT_MODULE:
                    CategoryGUID = "036D1492-387B-11D4-86E1-00E0987270B9";
                    break;
                case BaseConstants.BUSCATEGORIES.FDT_CHANNEL:
                    CategoryGUID = "036D1493-387B-11D4-86E1-00E0987270B9";
                    break;
                case BaseConstants.BUSCATEGORIES.FDT_COMMUNICATION:
                    CategoryGUID = "036D1494-387B-11D4-86E1-00E0987270B9";
                    break;
                case BaseConstants.BUSCATEGORIES.FDT_PRESENTATIONCONTROL:
                    CategoryGUID = "036D1495-387B-11D4-86E1-00E0987270B9";
                    break;
                case BaseConstants.BUSCATEGORIES.FDT_PRESENTATION:
                    CategoryGUID = "036D1496-387B-11D4-86E1-00E0987270B9";
                    break;
                case BaseConstants.BUSCATEGORIES.FDT_PROFIBUS_DPV0:
                    CategoryGUID = "036D1497-387B-11D4-86E1-00E0987270B9";
                    break;
                case BaseConstants.BUSCATEGORIES.FDT_HART:
                    CategoryGUID = "036D1498-387B-11D4-86E1-00E0987270B9";
                    break;
                case BaseConstants.BUSCATEGORIES.FDT_PROFIBUS_DPV1:
                    CategoryGUID = "036D1499-387B-11D4-86E1-00E0987270B9";
                    break;
            }

            return CategoryGUID;
        }

        /// <summary>
        /// Gives the name that accompanies GetCategoryGUID's GUID: the seven FDT categories carry a
        /// CATID_ prefix, the three protocol categories (PROFIBUS DPV0, HART, PROFIBUS DPV1) do
        /// not; unlisted values yield "".
        /// </summary>
        public static string GetCategoryDescription(BaseConstants.BUSCATEGORIES Category)
        {
            string CategoryDescr = "";
            switch (Category)
            {
                case BaseConstants.BUSCATEGORIES.FDT_DTM:
                    CategoryDescr = "CATID_FDT_DTM";
                    break;
                case BaseConstants.BUSCATEGORIES.FDT_DEVICE:
                    CategoryDescr = "CATID_FDT_DEVICE";
                    break;
                case BaseConstants.BUSCATEGORIES.FDT_MODULE:
                    CategoryDescr = "CATID_FDT_MODULE";
                    break;
                case BaseConstants.BUSCATEGORIES.FDT_CHANNEL:
                    CategoryDescr = "CATID_FDT_CHANNEL";
                    break;
                case BaseConstants.BUSCATEGORIES.FDT_COMMUNICATION:
                    CategoryDescr = "CATID_FDT_COMMUNICATION";
                    break;
                case BaseConstants.BUSCATEGORIES.FDT_PRESENTATIONCONTROL:
                    CategoryDescr = "CATID_FDT_PRESENTATIONCONTROL";
                    break;
                case BaseConstants.BUSCATEGORIES.FDT_PRESENTATION:
                    CategoryDescr = "CATID_FDT_PRESENTATION";
                    break;
                case BaseConstants.BUSCATEGORIES.FDT_PROFIBUS_DPV0:
                    CategoryDescr = "PROFIBUS_DPV0";
                    break;
                case BaseConstants.BUSCATEGORIES.FDT_HART:
                    CategoryDescr = "HART";
                    break;
                case BaseConstants.BUSCATEGORIES.FDT_PROFIBUS_DPV1:
                    CategoryDescr = "PROFIBUS_DPV1";
                    break;
            }

            return CategoryDescr;
        }

        /// <summary>
        /// Writes each byte as two lowercase hex digits, so {0x0A, 0xFF} becomes "0aff"; an empty
        /// array gives "" and null gives null.
        /// </summary>
        public static string ConvertByteArrayToString(byte[] ByteArray)
		{
			string String = null;

            if (ByteArray != null)
            {
                String = "";
                foreach (byte byData in ByteArray)
                {
                    // Without PadLeft a byte below 0x10 would give one digit, and the text could
                    // no longer be split back into pairs by ConvertStringToByteArray.
                    String += Convert.ToString(byData, 16).PadLeft(2, '0');
                }
            }

            return String;
		}



        public static string ConvertByteToString(byte byData)
        {
             return Convert.ToString(byData, 16).PadLeft(2, '0');
        }




        /// <summary>
        /// Inverse of ConvertByteArrayToString: reads the text two hex digits at a time, upper or
        /// lower case, so "0aFF" gives {0x0A, 0xFF}. Null or odd-length input returns null, ""
        /// returns an empty array, and a non-hex pair makes Convert.ToByte throw FormatException.
        /// </summary>
        public static byte[] ConvertStringToByteArray(string str)
        {
            byte[] ByteArray = null;
            if (str != null)
            {
                int len = str.Length;
                if (len >= 0 && len % 2 == 0)
                {
                    len = len / 2;
                    ByteArray = new byte[len];
                    for (int i = 0; i < len; i++)
                    {
                        // Each pass parses the leading pair and then removes it, so the next pass
                        // again reads from index 0.
                        ByteArray[i] = Convert.ToByte(str.Substring(0, 2), 16);
                        str = str.Remove(0, 2);
                    }
                }
            }

            return ByteArray;
        }




        /// <summary>
        /// Splits each word big-endian, high byte first: {0x1234, 0x00FF} becomes {0x12, 0x34,
        /// 0x00, 0xFF}; the result is twice as long as the input.
        /// </summary>
        public static byte[] ConvertUInt16ArrayToByteArray(UInt16[] wordArray)
        {
            byte[] byteArray = null;
            if (wordArray != null)
            {
                byteArray = new byte[wordArray.Length * 2];
                for (int i = 0; i < wordArray.Length; i++)
                {
                    byteArray[i * 2] = (byte)(wordArray[i] >> 8);
                    byteArray[i * 2 + 1] = (byte)(wordArray[i] & 0xFF);
                }
            }
            return byteArray;
        }




        /// <summary>
        /// Inverse of ConvertUInt16ArrayToByteArray, pairing bytes big-endian; the word count is
        /// Length / 2, so an odd trailing byte is dropped: {0x12, 0x34, 0x56} gives {0x1234}.
        /// </summary>
        public static UInt16[] ConvertByteArrayToUInt16Array(byte[] ByteArray)
        {
            UInt16[] wordArray = null;
            if (ByteArray != null)
            {
                wordArray = new UInt16[ByteArray.Length / 2];
                for (int i = 0; i < ByteArray.Length / 2; i++)
                {
                    // The shifted high byte is stored first and the low byte added after; the sum
                    // cannot carry because the low eight bits are still zero.
                    wordArray[i] = (UInt16)(ByteArray[i * 2] << 8);
                    if (ByteArray.Length > (i * 2 + 1))
                    {
                        wordArray[i] += ByteArray[i * 2 + 1];
                    }
                }
            }
            return wordArray;
        }




        /// <summary>
        /// Appends the characters of strSource in reverse order to whatever strTarget already
        /// holds: source "abc" with target "x" leaves "xcba". Pass an empty target to get a plain
        /// reversal.
        /// </summary>
        public static void ReverseString(string strSource, ref string strTarget)
        {
            int i, nLen;
            nLen = strSource.Length;
            for (i = 1; i <= nLen; i++)
                strTarget = strTarget + strSource[nLen - i];
        }

        /// <summary>
        /// Unpacks 6-bit codes, four characters from every three bytes, each code looked up in
        /// pckASCII_tab. For a 3-byte input iLength is 3*4/3 + 0 = 4, and {0x04, 0x20, 0xC4}
        /// decodes to codes 1, 2, 3, 4, that is "ABCD".
        /// </summary>
        public static string ConvertPackedASCIIToString(byte[] bPackedASCII)
        {
            int iIndex;
            string strTemp = "";
            int iLength = bPackedASCII.Length * 4 / 3 + (bPackedASCII.Length % 3) * 2;
            for (int i = 0; i < iLength; i++)
            {
                // j is the first byte of the 3-byte group holding character i; the four cases take
                // bits 7-2 of byte j, bits 1-0 of j with 7-4 of j+1, bits 3-0 of j+1 with 7-6 of
                // j+2, and bits 5-0 of j+2.
                int j = 3 * (i / 4);
                switch (i % 4)
                {
                    case 0:
                        iIndex = (bPackedASCII[j] & (byte)0xFC) >> 2;
                        break;
                    case 1:
                        iIndex = ((bPackedASCII[j] & (byte)0x03) << 4) + ((bPackedASCII[j + 1] & (byte)0xF0) >> 4);
                        break;
                    case 2:
                        iIndex = ((bPackedASCII[j + 1] & (byte)0x0F) << 2) + ((bPackedASCII[j + 2] & (byte)0xC0) >> 6);
                        break;
                    case 3:
                        iIndex = (bPackedASCII[j + 2] & (byte)0x3F);
                        break;
                    default:
                        //Can not be reached
                        iIndex = 0;
                        break;
                }
                strTemp = strTemp + pckASCII_tab[iIndex].ToString();
            }
            return strTemp;
        }



        /// <summary>
        /// Packs text into 6-bit codes, the inverse of ConvertPackedASCIIToString. The text is
        /// first cut or space-padded to exactly length characters, so "AB" with length 4 is packed
        /// as "AB  ". Characters missing from pckASCII_tab are skipped, leaving their six bits
        /// zero, which decode as '@'.
        /// </summary>
        public static byte[] ConvertStringToPackedASCII(string strSource, int length)
        {
            while (strSource.Length > length)
                strSource = strSource.Substring(0, length);

            while (strSource.Length < length)
                strSource += " ";

            // The byte count is length*3/4 + length%4; 8 characters give 6 + 0 = 6 bytes, and
            // "ABCD" packs to {0x04, 0x20, 0xC4}.
            byte[] bPackedASCII = new byte[strSource.Length * 3 / 4 + strSource.Length % 4];
            for (int i = 0; i < strSource.Length; i++)
            {
                char cCharacter = strSource[i];
                // Searches the table from its end; j ends as the character's code, or -1 when the
                // character is absent.
                int j = pckASCII_tab.Length - 1;
                while (j >= 0)
                {
                    if (cCharacter == pckASCII_tab[j])
                        break;
                    j--;
                }
                if (j < 0)
                    continue;

                // k is the first byte of the character's 3-byte group; each case clears only the
                // bits this character owns before OR-ing in its code, so neighbours packed into
                // the same bytes are kept.
                int k = 3 * (i / 4);
                switch (i % 4)
                {
                    case 0:
                        bPackedASCII[k] = (byte)(bPackedASCII[k] & (byte)3); // Reset öffentlicher Bits
                        bPackedASCII[k] |= (byte)(j << 2);      // Setzen der öffentlichen Bits
                        break;
                    case 1:
                        bPackedASCII[k] = (byte)(bPackedASCII[k] & (byte)0xFC); // Reset öffentlicher Bits
                        bPackedASCII[k + 1] = (byte)(bPackedASCII[k + 1] & 0x0F);   // Reset vom rechten Nibble in einem Byte
                        bPackedASCII[k] |= (byte)(j >> 4);      // Setzen der öffentlichen Bits
                        bPackedASCII[k + 1] |= (byte)(j << 4);      // Setzen der öffentlichen Bits
                        break;
                    case 2:
                        bPackedASCII[k + 1] = (byte)(bPackedASCII[k + 1] & (byte)0xF0); // Reset öffentlicher Bits
                        bPackedASCII[k + 2] = (byte)(bPackedASCII[k + 2] & (byte)0x3F); // Reset öffentlicher Bits
                        bPackedASCII[k + 1] |= (byte)(j >> 2);      // Setzen der öffentlichen Bits
                        bPackedASCII[k + 2] |= (byte)(j << 6);      // Setzen der öffentlichen Bits
                        break;
                    case 3:
                        bPackedASCII[k + 2] = (byte)(bPackedASCII[k + 2] & (byte)0xC0); // Reset öffentlicher Bits
                        bPackedASCII[k + 2] |= (byte)(j);       // Setzen der öffentlichen Bits
                        break;
                    default:
                        continue;
                }
            }

            return bPackedASCII;
        }

        /// <summary>
        /// Reverses the whole array in place.
        /// </summary>
        public static void ReverseByteArray(byte[] ByteArray)
        {
            ReverseByteArray(ByteArray, 0);
        }

        /// <summary>
        /// Reverses from iStart to the end of the array.
        /// </summary>
        public static void ReverseByteArray(byte[] ByteArray, int iStart)
        {
            ReverseByteArray(ByteArray, iStart, -1);
        }

        /// <summary>
        /// Reverses a range in place; an iStart outside the array falls back to 0, and a negative
        /// nCount or one running past the end reverses to the last byte. Example: {1,2,3,4,5} with
        /// iStart 1 and nCount 3 swaps indexes 1 and 3, giving {1,4,3,2,5}.
        /// </summary>
        public static void ReverseByteArray(byte[] ByteArray, int iStart, int nCount)
        {
            if ((iStart < 0) || (iStart >= ByteArray.Length))
                iStart = 0;

            int nLen = nCount < 0 || (ByteArray.Length < iStart + nCount) ? ByteArray.Length - iStart : nCount;

            byte SaveByte;
            // Only nLen / 2 swaps are made, so in an odd-length range the middle byte stays put.
            for (int i = 0; i < (nLen / 2); i++)
            {
                SaveByte = ByteArray[i + iStart];
                ByteArray[i + iStart] = ByteArray[(nLen - 1 - i) + iStart];
                ByteArray[(nLen - 1 - i) + iStart] = SaveByte;
            }
        }

        /// <summary>
        /// Registers the namespaces declared on node so XPath queries can use them: every
        /// xmlns:prefix attribute under its own prefix, and a default xmlns under DefaultAlias,
        /// with "" meaning "x". Always returns true; nsMgr itself is filled, not replaced.
        /// </summary>
        public static bool InitializeXMLNSManager(ref XmlNamespaceManager nsMgr, XmlNode node, string DefaultAlias)
        {
            bool fdtNS = false;
            bool xmlnsNS = false;
            if (DefaultAlias == "")
            {
                DefaultAlias = "x";
            }

            foreach (XmlAttribute nSp in node.Attributes)
            {
                if (nSp.Prefix == "xmlns")
                {
                    if (nSp.LocalName == "fdt")
                        fdtNS = true;
                    nsMgr.AddNamespace(nSp.LocalName, nSp.Value);
                }
                else if (nSp.LocalName == "xmlns")
                {
                    xmlnsNS = true;
                    nsMgr.AddNamespace(DefaultAlias, nSp.Value);
                }
            }

            // Guarantees the fdt prefix resolves even when node does not declare it, so an XPath
            // query using fdt: does not throw for an undeclared prefix.
            if (!fdtNS)
                nsMgr.AddNamespace("fdt", "x-schema:FDTDataTypesSchema.xml");
            // This fallback maps "x" to the empty namespace regardless of DefaultAlias.
            if (!xmlnsNS)
                nsMgr.AddNamespace("x", "");

            return true;
        }

        /// <summary>
        /// Same, with "x" as the alias for the default namespace.
        /// </summary>
        public static bool InitializeXMLNSManager(ref XmlNamespaceManager nsMgr, XmlNode node)
        {
            return InitializeXMLNSManager(ref nsMgr, node, "x");
        }

        /// <summary>
        /// Turns NUL characters into spaces and escapes &amp;, ", &lt; and &gt; as entities, so
        /// "a&lt;b &amp; c" becomes "a&amp;lt;b &amp;amp; c".
        /// </summary>
        public static string XmlEscapeString(string strToConvert)
        {
            StringBuilder sb = new StringBuilder(strToConvert);
            sb.Replace("\0", " ");
            // The ampersand must be replaced before the other entities are inserted, or their own
            // & would be escaped again into &amp;quot; and similar.
            sb.Replace("&", "&amp;");
            sb.Replace("\"", "&quot;");
            sb.Replace("<", "&lt;");
            sb.Replace(">", "&gt;");
            return sb.ToString();
        }
    }//end of class BaseFunctions
}
