/*
 * Base for HART command objects. A subclass fixes the command number and optional request bytes
 * when it is constructed. ParseResponse copies the response code and device status from a
 * completed HARTTransactionInfo, and marks the response valid only when that code is zero.
 * Subclasses run the base check first and decode data bytes only when it succeeds, using the
 * shared converters between 6-bit packed ASCII and text.
 */
using System.Linq;
using System.Text;

using GenericBase.Communication;

namespace CommDTM.TransactionManager.Infrastructure
{
    public abstract class HartBaseCmd
    {
        /// <summary>
        /// requestdata defaults to null; subclasses such as HartCmd6 set it after the base call
        /// through the protected setter.
        /// </summary>
        protected HartBaseCmd(int cmd, byte[] requestdata = null)
        {
            this.Cmd = cmd;
            this.RequestData = requestdata;
        }

        public int Cmd { get; }
        public byte[] RequestData { get;protected set; }

        public bool ValidResponse { get; protected set; }
        public byte ResponseCode { get; protected set; }
        public byte DeviceStatus { get; protected set; }
        /// <summary>
        /// Lookup table for packed ASCII: a 6-bit code is the index into this 64-character string,
        /// so 0 is '@', 1 to 26 are 'A' to 'Z' and 32 is a space.
        /// </summary>
        const string CPACKEDASCIIVALUES = "@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_ !\"#$%&'()*+,-./0123456789:;<=>?";

        protected static string ConvertPackedASCIIToString(byte[] bPackedASCII)
        {
            StringBuilder cstrValue = new StringBuilder();
            int iTest = 0;
            // Every 3 input bytes hold four 6-bit codes, so 6 bytes give 8 characters and 24 bytes
            // give 32.
            int size = bPackedASCII.Length * 4 / 3 + bPackedASCII.Length % 3 * 2;
            int k;
            for (int i = 0; i < size; i++)
            {
                // k is the first byte of the 3-byte group that holds character i, and i % 4 picks
                // which 6 bits of that group are taken; the middle two codes span byte boundaries.
                k = i / 4 * 3;
                switch (i % 4)
                {
                    case 0:
                        iTest = (bPackedASCII[k] & 0xfc) >> 2;
                        break;
                    case 1:
                        iTest = ((bPackedASCII[k] & 0x03) << 4) + ((bPackedASCII[k + 1] & 0xf0) >> 4);
                        break;
                    case 2:
                        iTest = ((bPackedASCII[k + 1] & 0x0f) << 2) + ((bPackedASCII[k + 2] & 0xc0) >> 6);
                        break;
                    default:
                        iTest = bPackedASCII[k + 2] & 0x3f;
                        break;
                }

                cstrValue.Append(CPACKEDASCIIVALUES[iTest]);
            }

            return cstrValue.ToString();
        }
        protected static byte[] ConvertStringToPackedASCII(string strSource, int length)
        {
            // The text is cut or space-padded to exactly length characters before packing, so a
            // length of 8 yields 6 bytes.
            if (strSource.Length > length)
                strSource = strSource.Substring(0, length);
            else
                while (strSource.Length < length) strSource += " ";

            byte[] bResult = new byte[strSource.Length * 3 / 4 + strSource.Length % 4];

            for (int i = 0; i < strSource.Length; i++)
            {
                char c = strSource[i];

                int k = 63;
                while (k >= 0)
                {
                    if (c == CPACKEDASCIIVALUES[k]) break;
                    k--;
                }

                // Characters missing from the table, such as lowercase letters, are skipped. Their
                // 6 bits stay zero from the new array and decode as '@'.
                if (k < 0) continue;
                int j = i / 4 * 3;

                switch (i % 4)
                {
                    case 0:
                        // Each case clears only this character's bits before OR-ing in its code,
                        // so neighbouring characters in shared bytes are kept.
                        bResult[j] &= 0x3;
                        bResult[j] |= (byte)(k << 2);
                        break;
                    case 1:
                        bResult[j] &= 0xfc;
                        bResult[j + 1] &= 0x0f;
                        bResult[j] |= (byte)(k >> 4);
                        bResult[j + 1] |= (byte)(k << 4);
                        break;
                    case 2:
                        bResult[j + 1] &= 0xf0;
                        bResult[j + 2] &= 0x3f;
                        bResult[j + 1] |= (byte)(k >> 2);
                        bResult[j + 2] |= (byte)(k << 6);
                        break;
                    case 3:
                        bResult[j + 2] &= 0xc0;
                        bResult[j + 2] |= (byte)(k);
                        break;
                    default:
                        break;
                }
            }

            return bResult;
        }

        public virtual bool ParseResponse(HARTTransactionInfo hartTransaction)
        {
            ResponseCode = (byte)hartTransaction.CommandResponse;
            DeviceStatus = hartTransaction.DeviceStatus;

            // Any non-zero response code counts as failure, so derived commands never read the
            // data bytes.
            if (hartTransaction.CommandResponse != 0)
            {
                ValidResponse = false;
                return false;
            }

            ValidResponse = true;

            return true;
        }
    }
}
