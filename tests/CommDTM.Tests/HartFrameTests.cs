/*
 * Checks HART frames at byte level. Request PDUs are built from a HARTTransactionInfo and its
 * connect info. Slave replies are split by SetResponseData and then parsed by the command classes.
 * The static helpers are also used by HartDocumentTests through a static import, so both test
 * classes share them. Replies are written as spaced hex: delimiter, address, command, byte count,
 * response code, status, data, then checksum.
 */
using System;
using System.Linq;
using System.Text;
using CommDTM;
using CommDTM.Extensions;
using CommDTM.TransactionManager.HART;
using CommDTM.TransactionManager.Infrastructure;
using GenericBase.Communication;
using Xunit;

namespace CommDTM.Tests
{
    /// <summary>
    /// The HART frames the DTM builds and parses: request PDU, reply split, and the command
    /// replies the scan and the address change read.
    /// </summary>
    public class HartFrameTests
    {
        internal static byte[] Bytes(string hex)
        {
            // Each space-separated token is read as base 16; a double space yields an empty token,
            // which fails to convert.
            return hex.Split(' ').Select(h => Convert.ToByte(h, 16)).ToArray();
        }

        /// <summary>Packed ASCII: four 6-bit codes (the low six bits of each character) in three bytes.</summary>
        internal static byte[] Packed(string text)
        {
            // Every four characters become three bytes, so the text length must be a multiple of
            // four, or text[i + 1] to text[i + 3] run past the end. For example, "A&B " gives
            // codes 01 26 02 20, so v = 0x660A0 and the bytes are 06 60 A0.
            var bytes = new byte[text.Length / 4 * 3];
            for (int i = 0; i < text.Length; i += 4)
            {
                int v = ((text[i] & 0x3F) << 18) | ((text[i + 1] & 0x3F) << 12) | ((text[i + 2] & 0x3F) << 6) | (text[i + 3] & 0x3F);
                bytes[i / 4 * 3] = (byte)(v >> 16);
                bytes[i / 4 * 3 + 1] = (byte)(v >> 8);
                bytes[i / 4 * 3 + 2] = (byte)v;
            }
            return bytes;
        }

        /// <summary>The connect info as DtmChannel builds it from a scan's connect request.</summary>
        internal static HartConnectInfo ConnectInfo(byte shortAddress, bool primary)
        {
            // The connect request carries only the short address; preamble count and master role
            // are set on the resulting info afterwards.
            var request = new BaseConnectInfo(null, "invoke", HartXMLConverter.BuildHARTConnectRequestFrame(shortAddress.ToString()));
            return new HartConnectInfo(request) { PreambleCount = 5, PrimaryMaster = primary };
        }

        /// <summary>Parses a whole slave reply frame the way TransactionJob does.</summary>
        internal static HARTTransactionInfo Reply(string frame)
        {
            // The command 99 given here does not last: SetResponseData takes the command from the
            // frame, so Command reads 0 for a command 0 reply.
            var info = new HARTTransactionInfo(null, "invoke", "ref", 99);
            info.SetResponseData(Bytes(frame));
            return info;
        }

        [Fact]
        public void RequestPdu_Command0_IsShortFrameWithPollingAddressAndChecksum()
        {
            var connect = ConnectInfo(3, primary: false);
            var info = new HARTTransactionInfo(null, "invoke", connect.CommRef, HartCmd0.COMMAND, connect);

            // A short frame is delimiter 02, polling address 03, command 00 and byte count 00,
            // then checksum 02^03^00^00 = 01. As primary master the address byte gains bit 0x80,
            // which gives 83 and checksum 81.
            Assert.Equal(Bytes("02 03 00 00 01"), info.BuildHartRequestPdu().ToArray());

            connect.PrimaryMaster = true;
            Assert.Equal(Bytes("02 83 00 00 81"), info.BuildHartRequestPdu().ToArray());
        }

        [Fact]
        public void RequestPdu_WithLongAddress_IsLongFrameWithMasterBitDataAndChecksum()
        {
            var connect = ConnectInfo(0, primary: true);
            connect.LongAddress = Bytes("26 06 01 02 03");
            var cmd6 = new HartCmd6(5);
            var info = new HARTTransactionInfo(null, "invoke", connect.CommRef, cmd6.Cmd, connect) { DataRequest = cmd6.RequestData };

            // A long frame is delimiter 82, then the long address with 0x80 added to its first
            // byte (26 becomes A6), command 06 and one data byte 05. The checksum is the XOR of
            // all earlier bytes, which is 20.
            Assert.Equal(Bytes("82 A6 06 01 02 03 06 01 05 20"), info.BuildHartRequestPdu().ToArray());
            // The master bit goes into the frame only, not into the stored address.
            Assert.Equal(Bytes("26 06 01 02 03"), connect.LongAddress);
        }

        [Fact]
        public void RequestPdu_OtherCommandWithoutLongAddress_IsRefused()
        {
            var connect = ConnectInfo(0, primary: false);
            var info = new HARTTransactionInfo(null, "invoke", connect.CommRef, HartCmd13.COMMAND, connect);

            // Only command 0 may go out with a short address; any other command needs the long
            // address taken from a command 0 reply.
            Assert.Throws<InvalidOperationException>(() => info.BuildHartRequestPdu());
        }

        [Fact]
        public void Command0Reply_ShortFrame_GivesIdentityAndLongAddress()
        {
            // Byte count 0E = 14; response code 00 and status 40 leave 12 data bytes. Byte 4A
            // holds hardware revision 9 in its top five bits and signaling code 2 in its low
            // three.
            var info = Reply("06 00 00 0E 00 40 FE 26 06 05 05 01 02 4A 00 01 02 03 CD");
            Assert.Equal(0, info.Command);
            Assert.Equal(0, info.CommandResponse);
            Assert.Equal(0x40, info.DeviceStatus);
            Assert.Equal(12, info.DataResponse.Length);

            var cmd0 = new HartCmd0();
            Assert.True(cmd0.ParseResponse(info));
            Assert.Equal(0x26, cmd0.ManufacturerId);
            Assert.Equal(6, cmd0.DeviceTypeId);
            Assert.Equal(5, cmd0.MinimumRequestPreambles);
            Assert.Equal(5, cmd0.HartProtocolMajorRevisionNumber);
            Assert.Equal(9, cmd0.HardwareRevisionLevel);
            Assert.Equal(2, cmd0.PhysicalSignalingCode);
            Assert.Equal(0x010203u, cmd0.DeviceId);
            Assert.Equal(Bytes("26 06 01 02 03"), cmd0.LongAddress);
            // A 12-byte revision 5 reply has no revision 7 fields, so they stay null.
            Assert.Null(cmd0.ConfigurationChangeCounter);
        }

        [Fact]
        public void Command0Reply_Revision7LongFrame_GivesExtendedFields()
        {
            // Byte count 0x18 = 24 leaves 22 data bytes. Expanded device type E6 06 still yields
            // long address 26 06 01 02 03, because the first byte keeps only the low six bits of
            // E6. Next come preambles 08, last variable 0C, counter 01 2C = 300, status 00,
            // manufacturer 60 26, distributor 00 00 and profile 41.
            var info = Reply("86 A6 06 01 02 03 00 18 00 00 FE E6 06 05 07 01 02 4A 00 01 02 03 08 0C 01 2C 00 60 26 00 00 41 AA");
            Assert.Equal(22, info.DataResponse.Length);

            var cmd0 = new HartCmd0();
            Assert.True(cmd0.ParseResponse(info));
            Assert.Equal(Bytes("26 06 01 02 03"), cmd0.LongAddress);
            Assert.Equal((byte?)8, cmd0.MinimumResponsePreambles);
            Assert.Equal((byte?)12, cmd0.LastDeviceVariableCode);
            Assert.Equal((ushort?)300, cmd0.ConfigurationChangeCounter);
            Assert.Equal((ushort?)0x6026, cmd0.ManufacturerIdentificationCode);
            Assert.Equal((ushort?)0, cmd0.PrivateLabelDistributor);
            Assert.Equal((byte?)0x41, cmd0.DeviceProfile);
        }

        [Fact]
        public void Command13Reply_GivesTagDescriptorAndDate()
        {
            // Tag and descriptor are packed ASCII (6 + 12 bytes). The date bytes are day 14, month
            // 12 and a year byte of 126 that is added to 1900.
            var data = Packed("TT-101  ").Concat(Packed("FLOW LINE 3     ")).Concat(new byte[] { 14, 12, 126 });
            var frame = "86 A6 06 01 02 03 0D 17 00 00 " + BitConverter.ToString(data.ToArray()).Replace("-", " ") + " 00";

            var cmd13 = new HartCmd13();
            Assert.True(cmd13.ParseResponse(Reply(frame)));
            // Trailing space padding is removed from both text fields.
            Assert.Equal("TT-101", cmd13.Tag);
            Assert.Equal("FLOW LINE 3", cmd13.Descriptor);
            Assert.Equal(new DateTime(2026, 12, 14), cmd13.Date);
        }

        [Fact]
        public void Command12And20Replies_GiveMessageAndLongTag()
        {
            var message = Packed("CHECK SENSOR WIRING             ");
            var cmd12 = new HartCmd12();
            Assert.True(cmd12.ParseResponse(Reply("86 A6 06 01 02 03 0C 1A 00 00 " + BitConverter.ToString(message).Replace("-", " ") + " 00")));
            Assert.Equal("CHECK SENSOR WIRING", cmd12.Message);

            // Command 20 carries a 32-byte plain ASCII tag, not packed, and its zero padding is
            // removed.
            var longTag = Encoding.ASCII.GetBytes("Boiler feed pump 2").Concat(new byte[14]);
            var cmd20 = new HartCmd20();
            Assert.True(cmd20.ParseResponse(Reply("86 A6 06 01 02 03 14 22 00 00 " + BitConverter.ToString(longTag.ToArray()).Replace("-", " ") + " 00")));
            Assert.Equal("Boiler feed pump 2", cmd20.LongTag);
        }

        [Fact]
        public void Command6Reply_WithResponseCode_IsNotValid()
        {
            // Response code 9 with the polling address echoed back.
            var info = Reply("86 A6 06 01 02 03 06 03 09 00 07 00");
            var cmd6 = new HartCmd6(7);

            // Byte count 03 covers response code 09, status 00 and the echoed address 07. A
            // nonzero response code makes the parse fail, yet the code is still recorded.
            Assert.False(cmd6.ParseResponse(info));
            Assert.False(cmd6.ValidResponse);
            Assert.Equal(9, cmd6.ResponseCode);
        }
    }
}
