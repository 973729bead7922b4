/*
 * Splits and joins 16-bit words and 32-bit double words, and reads or sets single bits and bit
 * ranges inside a byte, all with shifts and masks. The range helpers build a mask of (end - start
 * + 1) low one-bits before shifting it into place.
 */
namespace CommDTM.TransactionManager.Infrastructure
{
    public static class Bit
    {
        public static int HighWord(long dword)
        {
            // Takes bits 16 to 31, so 0x12345678 gives 0x1234.
            return (int)(dword >> 16 & 0xffff);
        }

        public static int LowWord(long dword)
        {
            return (int)(dword & 0xffff);
        }

        public static byte HighByte(int word)
        {
            return (byte)(word >> 8 & 0xff);
        }

        public static byte LowByte(int word)
        {
            return (byte)(word & 0xff);
        }

        public static int MakeWord(byte high, byte low)
        {
            return (high << 8) + low;
        }

        public static long MakeDWord(int high, int low)
        {
            /* uint is necessary for devices with more than 53 byte response data */
            return (uint)((high << 16) + low);
        }

        public static void PutBit(ref byte data, byte bitpos, byte bitvalue)
        {
            // Only ORs into data, so it can set a bit but never clear one, and a bitvalue above 1
            // also sets higher bits.
            data |= (byte)(bitvalue << bitpos);
        }

        public static void PutBitRange(ref byte data, byte bitstartpos, byte bitendpos, byte bitvalue)
        {
            byte clearvalue = 0;
            int index;

            // For start 2 and end 4 this runs three times and builds the mask 0b111; if end is
            // below start the loop never runs and the mask stays 0.
            for (index = 0; index <= (bitendpos - bitstartpos); index++)
                clearvalue += (byte)(1 << index);

            bitvalue &= clearvalue;
            // Like PutBit, this ORs the range in and does not clear bits already set there.
            data |= (byte)(bitvalue << bitstartpos);
        }

        public static byte GetBit(byte data, byte bitpos)
        {
            return (byte)((data >> bitpos) & 0x01);
        }

        public static byte GetBitRange(byte data, byte bitstartpos, byte bitendpos)
        {
            byte clearvalue = 0;
            int index;

            for (index = 0; index <= (bitendpos - bitstartpos); index++)
                clearvalue += (byte)(1 << index);

            return (byte)((data >> bitstartpos) & clearvalue);
        }
    }
}
