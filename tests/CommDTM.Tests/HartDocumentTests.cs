/*
 * Checks the FDT XML documents the HART channel exchanges with the frame. Each document is built
 * from parsed slave replies or from connect data, then read back with LINQ to XML. The helpers
 * from HartFrameTests (Bytes, Packed, Reply, ConnectInfo) supply the parsed replies, so every
 * document here rests on the same frame parsing those tests cover. Numbers in the documents are
 * written in decimal, so byte 0x26 appears as "38" and status 0x40 as "64". Byte arrays are
 * written as hex without separators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CommDTM;
using CommDTM.Helpers;
using CommDTM.TransactionManager.HART;
using CommDTM.TransactionManager.Infrastructure;
using GenericBase.BaseClasses;
using GenericBase.Communication;
using HartMaster.Client;
using Xunit;
using static CommDTM.Tests.HartFrameTests;

namespace CommDTM.Tests
{
    /// <summary>
    /// The FDT XML documents the channel reads and writes: transaction request and response,
    /// connect response, and the two scan results.
    /// </summary>
    public class HartDocumentTests
    {
        /// <summary>
        /// Element names of the HART communication documents live in this namespace, while shared
        /// FDT types such as CommunicationData and CommunicationError use FdtTypes; an element
        /// looked up in the wrong namespace comes back null.
        /// </summary>
        private static readonly XNamespace Hart = "x-schema:FDTHARTCommunicationSchema.xml";
        private static readonly XNamespace FdtTypes = "x-schema:FDTDataTypesSchema.xml";

        [Fact]
        public void TransactionRequest_AsTheScanBuildsIt_IsReadBack()
        {
            var converter = new HartXMLConverter();
            string commRef = Guid.NewGuid().ToString();
            // The request is for command 6 with two data bytes and a fresh reference.
            // ConvertTransactionRequest must hand back the same command, reference and bytes, and
            // GetCommunicationReference must read the same reference straight from the request
            // string.
            string request = converter.BuildHARTTransactionFrame(6, new byte[] { 0x05, 0xAF }, commRef);

            var info = (HARTTransactionInfo)converter.ConvertTransactionRequest(null, "invoke", request);

            Assert.Equal(6, info.Command);
            Assert.Equal(commRef, info.CommRef);
            Assert.Equal(new byte[] { 0x05, 0xAF }, info.DataRequest);
            Assert.Equal(commRef, HartXMLConverter.GetCommunicationReference(request));
        }

        [Fact]
        public void TransactionResponse_Success_CarriesDataAndStatus_Failure_CarriesError()
        {
            var converter = new HartXMLConverter();
            // Byte count 5 splits into response code 00, status 0x40 and three data bytes FE 26
            // 06; the trailing 00 sits where the checksum goes.
            var info = Reply("06 00 00 05 00 40 FE 26 06 00");
            info.CommRef = Guid.NewGuid().ToString();
            info.CommError = COMMUNICATION_ERROR.NONE;

            Assert.True(converter.ConvertTransactionResponse(info));
            var response = XDocument.Parse(info.FieldbusFrameResponse).Root.Element(Hart + "DataExchangeResponse");
            Assert.Equal("0", (string)response.Attribute("commandNumber"));
            Assert.Equal(info.CommRef, (string)response.Attribute("communicationReference"));
            Assert.Equal("FE2606", (string)response.Element(FdtTypes + "CommunicationData").Attribute("byteArray"));
            // Status byte 0x40 is written in decimal.
            Assert.Equal("64", (string)response.Element(Hart + "Status").Attribute("deviceStatus"));

            // Once an error is set, the document carries a CommunicationError element, and the
            // converter still returns true.
            info.CommError = COMMUNICATION_ERROR.NO_CONNECTION;
            Assert.True(converter.ConvertTransactionResponse(info));
            var error = XDocument.Parse(info.FieldbusFrameResponse).Descendants(FdtTypes + "CommunicationError").Single();
            Assert.Equal("noConnection", (string)error.Attribute("communicationError"));
        }

        [Fact]
        public void ConnectResponse_CarriesAddressesPreamblesAndMasterRole()
        {
            var connect = ConnectInfo(2, primary: true);
            connect.LongAddress = Bytes("26 06 01 02 03");

            var response = XDocument.Parse(new HartXMLConverter().ConvertConnectResponse(true, connect)).Root.Element(Hart + "ConnectResponse");

            // 5 is ConnectInfo's preamble count. manufacturerId 38 is the first long address byte
            // 0x26 in decimal, and address3 is the fifth byte.
            Assert.Equal("5", (string)response.Attribute("preambleCount"));
            Assert.Equal("1", (string)response.Attribute("primaryMaster"));
            Assert.Equal(connect.CommRef, (string)response.Attribute("communicationReference"));
            Assert.Equal("2", (string)response.Element(Hart + "ShortAddress").Attribute("shortAddress"));
            var longAddress = response.Element(Hart + "LongAddress");
            Assert.Equal("38", (string)longAddress.Attribute("manufacturerId"));
            Assert.Equal("3", (string)longAddress.Attribute("address3"));
        }

        [Fact]
        public void ConnectResponse_WithoutValidPreambleCount_IsRefused_FailedConnect_CarriesError()
        {
            var request = new BaseConnectInfo(null, "invoke", HartXMLConverter.BuildHARTConnectRequestFrame("0"));
            var connect = new HartConnectInfo(request) { PreambleCount = 21 };

            // A preamble count of 21 is not kept: the property stays null, and building a connect
            // response without a count throws.
            Assert.Null(connect.PreambleCount);
            Assert.Throws<DataValidationException>(() => connect.BuildConnectResponseFrame());

            // A failed connect answers with a noConnection error and is built from the base
            // request alone, without a HartConnectInfo.
            var failed = XDocument.Parse(new HartXMLConverter().ConvertConnectResponse(false, request));
            Assert.Equal("noConnection", (string)failed.Descendants(FdtTypes + "CommunicationError").Single().Attribute("communicationError"));
        }

        /// <summary>
        /// Builds one scan result from four parsed replies: command 0 from the given frame, then
        /// command 13 (tag A&amp;B, blank descriptor, date bytes 1 1 100), command 12 (a
        /// 32-character message packed into 24 bytes) and command 20 (long tag LT). The address
        /// argument is what the documents report as short address; it is independent of the address
        /// bytes inside the frames.
        /// </summary>
        private static HARTScanResponseItem ScanItem(byte address, string cmd0Frame)
        {
            var cmd0 = new HartCmd0();
            Assert.True(cmd0.ParseResponse(Reply(cmd0Frame)));
            var cmd13 = new HartCmd13();
            // Packed ASCII of 8 + 16 characters gives 6 + 12 bytes, and the three date bytes make
            // 21 data bytes. That matches byte count 0x17 = 23 less the two status bytes.
            var tag = BitConverter.ToString(Packed("A&B     ").Concat(Packed("                ")).Concat(new byte[] { 1, 1, 100 }).ToArray()).Replace("-", " ");
            Assert.True(cmd13.ParseResponse(Reply("86 A6 06 01 02 03 0D 17 00 00 " + tag + " 00")));
            var cmd12 = new HartCmd12();
            Assert.True(cmd12.ParseResponse(Reply("86 A6 06 01 02 03 0C 1A 00 00 " + BitConverter.ToString(Packed("HART 5 MESSAGE".PadRight(32))).Replace("-", " ") + " 00")));
            var cmd20 = new HartCmd20();
            // Byte count 4: response code, status, then 4C 54, the ASCII for LT.
            Assert.True(cmd20.ParseResponse(Reply("86 A6 06 01 02 03 14 04 00 00 4C 54 00")));
            return new HARTScanResponseItem(address, cmd0, cmd13, cmd12, cmd20);
        }

        /// <summary>
        /// A revision 5 identity (revision byte 05, short frame) and a revision 7 identity
        /// (revision byte 07, long frame with expanded device type E6 06 and manufacturer code 60
        /// 26).
        /// </summary>
        private const string Hart5Cmd0 = "06 00 00 0E 00 00 FE 26 06 05 05 01 02 4A 00 01 02 03 CD";
        private const string Hart7Cmd0 = "86 A6 06 01 02 03 00 18 00 00 FE E6 06 05 07 01 02 4A 00 01 02 03 08 0C 01 2C 00 60 26 00 00 41 AA";

        [Fact]
        public void TopologyScanDocument_ListsEachDevice()
        {
            string document = DtmChannelScan12Document.GetScanResponse(new List<HARTScanResponseItem> { ScanItem(4, Hart5Cmd0) });

            var device = XDocument.Parse(document).Root.Elements().Single();
            Assert.Equal("HARTDevice", device.Name.LocalName);
            // Device attributes here are namespaced, unlike those of the transaction documents
            // above; 38 and 6 are 0x26 and 0x06 in decimal.
            Assert.Equal("4", (string)device.Attribute(Hart + "shortAddress"));
            Assert.Equal("38", (string)device.Attribute(Hart + "manufacturerId"));
            Assert.Equal("6", (string)device.Attribute(Hart + "deviceTypeId"));
            Assert.Equal("A&B", (string)device.Attribute(FdtTypes + "tag"));
        }

        [Fact]
        public void ScanIdentDocument_HartIsShortForm_FskIsExtendedWithRevisionDependentFields()
        {
            XNamespace ident = "x-schema:FDTHARTIdentSchema.xml";
            var hart = XDocument.Parse(DtmChannelScan121Document.GetScanResponse(new List<HARTScanResponseItem> { ScanItem(4, Hart5Cmd0) }, BusCategories.HartId, isFinal: true));
            var scan = hart.Root.Elements().Single();
            Assert.Equal("final", (string)scan.Attribute("resultState"));
            var idAddress = scan.Descendants().Single(e => e.Name.LocalName == "IdAddress");
            Assert.Equal("4", (string)idAddress.Attribute(ident + "shortAddress"));
            Assert.Null(idAddress.Attribute(ident + "longTag"));
            // 66051 is the device ID bytes 01 02 03 read as one number, 0x010203.
            Assert.Equal("66051", (string)scan.Descendants().Single(e => e.Name.LocalName == "IdSerialNumber").Attributes().Single().Value);

            XNamespace extended = "x-schema:FDTHART_ExtendedIdentSchema.xml";
            // Two devices with isFinal false; each device becomes one ScanIdentification, in list
            // order.
            var fsk = XDocument.Parse(DtmChannelScan121Document.GetScanResponse(new List<HARTScanResponseItem> { ScanItem(1, Hart5Cmd0), ScanItem(2, Hart7Cmd0) }, BusCategories.HartFskId, isFinal: false));
            var items = fsk.Descendants().Where(e => e.Name.LocalName == "ScanIdentification").ToList();
            Assert.Equal(2, items.Count);
            // Finds an extended-schema attribute anywhere below one item; Single fails if it is
            // absent or appears twice.
            Func<XElement, string, string> attr = (item, name) => item.Descendants().SelectMany(e => e.Attributes()).Single(a => a.Name == extended + name).Value;
            // Revision 5 reports the command 12 message as long tag, revision 7 the command 20 long tag.
            Assert.Equal("HART 5 MESSAGE", attr(items[0], "longTag"));
            Assert.Equal("LT", attr(items[1], "longTag"));
            Assert.Equal("38", attr(items[1], "longAddressByte1"));
            // Revision 7 identifies the manufacturer by its 16-bit code and the expanded device type.
            Assert.Equal("38", attr(items[0], "manufacturerIdentificationCode"));
            // 0x6026 and 0xE606 come from the revision 7 command 0 reply bytes 60 26 and E6 06,
            // written in decimal.
            Assert.Equal(0x6026.ToString(), attr(items[1], "manufacturerIdentificationCode"));
            Assert.Equal(0xE606.ToString(), attr(items[1], "deviceTypeID"));
        }
    }
}
