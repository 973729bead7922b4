using System;
using System.Collections.Generic;
using System.Linq;
using CommDTM.TransactionManager.HART;
using GenericBase.Communication;

namespace CommDTM.Extensions
{
    /// <summary>
    /// Adds a <see cref="SetResponseData"/> method to <see cref="HARTTransactionInfo"/>.
    /// </summary>
    internal static class HartTransactionInfoExtension
    {
        /// <summary>
        /// Defines the length of the long address.
        /// </summary>
        private const int LengthLongAddress = 5;

        /// <summary>
        /// Flag to denote the master->slave communication.
        /// </summary>
        private const byte FlagMaster2Slave = 0x02;

        /// <summary>
        /// Flag denoting long address usage if set.
        /// </summary>
        private const byte FlagLongAddress = 0x80;

        /// <summary>
        /// Flag denoting the its a message from a primary master if set,
        /// otherwise from a secondary master.
        /// </summary>
        private const byte FlagPrimaryMasterAddr = 0x80;

        /// <summary>
        /// Mask to retrieve the extension bytes from the first byte of a response.
        /// </summary>
        private const byte MaskExtensionBytes = 0x60;

        /// <summary>
        /// Sets the response along with some fields from the given response data.
        /// </summary>
        /// <param name="transactionInfo"><see cref="HARTTransactionInfo"/> object.</param>
        /// <param name="responseData">Byte array of the response data.</param>
        /// <exception cref="ArgumentNullException"><paramref name="responseData"/> is null.</exception>
        public static void SetResponseData(this HARTTransactionInfo transactionInfo, byte[] responseData)
        {
            if (responseData == null)
            {
                throw new ArgumentNullException("responseData");
            }

            // An empty response leaves transactionInfo unchanged.
            if (responseData.Length == 0)
            {
                return;
            }

            int LengthDelimiter = 1;
            // Bit 7 of the delimiter selects a 5-byte long address. When it is clear, the address
            // is a single byte.
            int LengthAddress = (responseData[0] & FlagLongAddress) != 0 ? LengthLongAddress : 1;
            // Bits 5 and 6 give 0 to 3 expansion bytes. For example, delimiter 0x86 gives 0 and
            // 0xE6 gives 3.
            int LengthExpansionBytes = (responseData[0] & MaskExtensionBytes) >> 5;
            int LengthCommand = 1;
            int LengthByteCount = 1;
            int LengthResponseCode = 1;
            int LengthDeviceStatus = 1;

            // For a long-address frame without expansion bytes, the byte count sits at index
            // 1+5+0+1 = 7. Single() throws InvalidOperationException if the frame is too short to
            // reach it.
            int bytecount = responseData
                .Skip(
                    LengthDelimiter +
                    LengthAddress +
                    LengthExpansionBytes +
                    LengthCommand)
                .Take(LengthByteCount)
                .Single();

            transactionInfo.Command = responseData
                .Skip(
                    LengthDelimiter +
                    LengthAddress +
                    LengthExpansionBytes)
                .Take(LengthCommand)
                .Single();

            // The response code and device status are included in the byte count, which is why the
            // data length below subtracts them.
            transactionInfo.CommandResponse = responseData
                .Skip(
                    LengthDelimiter +
                    LengthAddress +
                    LengthExpansionBytes +
                    LengthCommand +
                    LengthByteCount)
                .Take(LengthResponseCode)
                .Single();

            transactionInfo.DeviceStatus = responseData
                .Skip(
                    LengthDelimiter +
                    LengthAddress +
                    LengthExpansionBytes +
                    LengthCommand +
                    LengthByteCount +
                    LengthResponseCode)
                .Take(LengthDeviceStatus)
                .Single();

            // Data length is the byte count minus 2, so a byte count of 8 gives 6 data bytes. A
            // count below 2 makes Take return nothing, and a short frame yields only the bytes
            // actually present.
            transactionInfo.DataResponse = responseData
                .Skip(
                    LengthDelimiter +
                    LengthAddress +
                    LengthExpansionBytes +
                    LengthCommand +
                    LengthByteCount +
                    LengthResponseCode +
                    LengthDeviceStatus)
                .Take(bytecount - LengthResponseCode - LengthDeviceStatus)
                .ToArray();
        }

        /// <summary>
        /// Builds a valid HART PDU for a HART frame request.
        /// </summary>
        /// <param name="transactionInfo">The <see cref="HARTTransactionInfo"/> object.</param>
        /// <returns>A list representing a HART PDU request.</returns>
        public static List<byte> BuildHartRequestPdu(this HARTTransactionInfo transactionInfo)
        {
            // Addressing comes only from a HartConnectInfo in ContextInfo. Any other type throws.
            HartConnectInfo connectInfo = transactionInfo.ContextInfo as HartConnectInfo;
            if (connectInfo == null)
            {
                throw new InvalidOperationException(string.Format("ContextInfo of {0} must be of type ${1}.", typeof(HARTTransactionInfo).Name, typeof(HartConnectInfo)));
            }

            if (transactionInfo.Command < 0 || transactionInfo.Command > 0xff)
            {
                throw new InvalidOperationException("Command number must be between 0 and 255.");
            }

            // Command 0 may go out with the short polling address. Every other command needs a
            // 5-byte long address.
            if (transactionInfo.Command != 0)
            {
                if (connectInfo.LongAddress == null || connectInfo.LongAddress.Length != LengthLongAddress)
                {
                    throw new InvalidOperationException("Valid unique address is required for non-zero command.");
                }
            }

            // Layout is delimiter, address, command, byte count, data and checksum. No preamble
            // bytes are added here.
            List<byte> request = new List<byte>();

            // delimiter
            request.Add((byte)(FlagMaster2Slave | (connectInfo.LongAddress != null ? FlagLongAddress : (byte)0)));

            // unique address
            byte[] address = connectInfo.LongAddress == null ? new byte[] { connectInfo.ShortAddress } : new byte[connectInfo.LongAddress.Length];
            // Copying the address keeps the master bit set below out of connectInfo.LongAddress.
            if (connectInfo.LongAddress != null)
            {
                connectInfo.LongAddress.CopyTo(address, 0);
            }

            // The primary-master flag is bit 7 of the first address byte, for short and long
            // addresses alike.
            address[0] |= connectInfo.PrimaryMaster ? FlagPrimaryMasterAddr : (byte)0;
            request.AddRange(address);

            // command and counter
            request.Add((byte)transactionInfo.Command);
            // The count covers only the data bytes, not the command or the checksum.
            request.Add(transactionInfo.DataRequest != null ? (byte)transactionInfo.DataRequest.Length : (byte)0);

            // data
            if (transactionInfo.DataRequest != null)
            {
                request.AddRange(transactionInfo.DataRequest);
            }

            // checksum
            byte checksum = request
                .Aggregate((current, next) => (byte)(current ^ next));
            // The checksum is the XOR of every preceding byte, delimiter included. For example,
            // 0x02, 0x80, 0x00, 0x00 gives 0x82.
            request.Add(checksum);
            return request;
        }
    }
}
