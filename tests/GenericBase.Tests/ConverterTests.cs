/*
 * Checks the HART, Modbus and DPV1 converters in both directions. Tests build a request frame from
 * a transaction and read its attributes back with XmlSeeker XPath queries. Others parse a response
 * frame made by the converter's own builders back into the transaction's fields. Parse tests take
 * the converter from a TestDtm's communication object, while request tests create it on its own. A
 * malformed or truncated frame must make the parse return false, not throw.
 */
using GenericBase.BaseClasses;
using GenericBase.BaseClasses.Xml;
using GenericBase.Communication;
using Xunit;

namespace GenericBase.Tests
{
    /// <summary>The FDT communication frames of the HART, Modbus and PROFIBUS DPV1 converters.</summary>
    public class ConverterTests
    {
        [Fact]
        public void HartRequestFrameCarriesCommandDataAndReference()
        {
            var converter = new CWHARTXMLConverter();
            // The bytes 0x01, 0xAB must show up in the frame as the lowercase hex "01ab", and
            // "ref-1" must be recoverable from the frame text alone.
            var transaction = new HARTTransactionInfo(null, "inv1", "ref-1", 48, new byte[] { 0x01, 0xAB });

            Assert.True(converter.ConvertTransactionRequest(transaction));

            // The x and fdt prefixes in these queries have to be resolved by XmlSeeker itself,
            // since no namespace manager is passed.
            var seeker = new XmlSeeker(transaction.FieldbusFrameRequest);
            Assert.Equal("48", seeker.SelectSingleNode("//x:FDT/x:DataExchangeRequest/@commandNumber").Value);
            Assert.Equal("01ab", seeker.SelectSingleNode("//x:FDT/x:DataExchangeRequest/fdt:CommunicationData/@byteArray").Value);
            Assert.Equal("ref-1", converter.GetCommRefInTransaction(transaction.FieldbusFrameRequest));
        }

        [Fact]
        public void HartResponseFrameIsParsed()
        {
            // Taken from a TestDtm's communication object, so parsing runs in a converter attached
            // to a DTM.
            var converter = new TestDtm(new CWHARTXMLConverter()).Comm.XMLConverter;
            var transaction = new HARTTransactionInfo(null, "inv1", "ref-1", 48);
            // The string arguments "0a0b", "64" and "5" parse to the bytes 0x0A, 0x0B, device
            // status 64 and command response 5.
            transaction.FieldbusFrameResponse = CWHARTXMLConverter.BuildHARTDataExchangeResponseFrame("48", "ref-1", "0a0b", "64", "5");

            Assert.True(converter.ConvertIFdtCommunicationEvent_OnTransactionResponse(transaction));
            Assert.Equal(new byte[] { 0x0A, 0x0B }, transaction.DataResponse);
            Assert.Equal(64, transaction.DeviceStatus);
            Assert.Equal(5, transaction.CommandResponse);
            Assert.Equal(COMMUNICATION_ERROR.NONE, transaction.CommError);

            // A refused transaction is answered with an error frame that parses back to its error.
            converter.ConvertFailedTransactionResponse(transaction, COMMUNICATION_ERROR.TIMEOUT);
            // The same transaction is reused, and parsing the error frame overwrites CommError
            // with TIMEOUT.
            Assert.True(converter.ConvertIFdtCommunicationEvent_OnTransactionResponse(transaction));
            Assert.Equal(COMMUNICATION_ERROR.TIMEOUT, transaction.CommError);
        }

        [Fact]
        public void MalformedHartResponseIsRejected()
        {
            var converter = new TestDtm(new CWHARTXMLConverter()).Comm.XMLConverter;
            var transaction = new HARTTransactionInfo(null, "inv1", "ref-1", 48);

            // A status of "300" makes the frame unparsable, and so does a frame cut off after its
            // opening tags.
            transaction.FieldbusFrameResponse = CWHARTXMLConverter.BuildHARTDataExchangeResponseFrame("48", "ref-1", "00", "300", "0");
            Assert.False(converter.ConvertIFdtCommunicationEvent_OnTransactionResponse(transaction));
            transaction.FieldbusFrameResponse = "<FDT><DataExchangeResponse>";
            Assert.False(converter.ConvertIFdtCommunicationEvent_OnTransactionResponse(transaction));
        }

        [Fact]
        public void ModbusRequestIsReadAndItsExceptionResponseParsed()
        {
            var converter = new CWMODBUSXMLConverter();
            // true builds a request reading two holding registers from address 100 of unit 17
            // under "ref-2". The two zero arguments take the error and exception codes, which the
            // exception response below sets to 131 and 2.
            string request = converter.BuildModBusTransactionFrame(MODBUS_COMMAND.READ_HOLDING_REGISTER, true, 17, 100, 2, null, 0, 0, "ref-2");

            // Parsing must yield a ModBusTransactionInfo, or the cast throws InvalidCastException.
            var transaction = (ModBusTransactionInfo)converter.ConvertTransactionRequest(null, "inv2", request);
            Assert.Equal(MODBUS_COMMAND.READ_HOLDING_REGISTER, transaction.ModbusCommandType);
            Assert.Equal(17, transaction.ModbusAddress);
            Assert.Equal(100, transaction.StartingAddress);
            Assert.Equal(2, transaction.Quantity);
            Assert.Equal("ref-2", transaction.ContextInfo.CommRef);

            // The answer to a request whose frame stands is built as its response frame.
            transaction.FieldbusFrameRequest = request;
            // Four bytes, that is two registers, become "00070009" in the response frame.
            transaction.DataResponse = new byte[] { 0, 7, 0, 9 };
            Assert.True(converter.ConvertTransactionResponse(transaction));
            Assert.Equal("00070009", new XmlSeeker(transaction.FieldbusFrameResponse).SelectSingleNode("//x:FDT/x:ReadHoldingRegisterResponse/fdt:CommunicationData/@byteArray").Value);

            // false builds a response frame; parsing it copies the error code and exception code
            // into the transaction.
            transaction.FieldbusFrameResponse = converter.BuildModBusTransactionFrame(MODBUS_COMMAND.READ_HOLDING_REGISTER, false, 17, 100, 2, null, 131, 2, "ref-2");
            Assert.True(converter.ConvertIFdtCommunicationEvent_OnTransactionResponse(transaction));
            Assert.Equal(131, transaction.ModbusErrorCode);
            // The u suffix is there because ModbusExceptionCode is compared as an unsigned value.
            Assert.Equal(2u, transaction.ModbusExceptionCode);

            transaction.FieldbusFrameResponse = "not xml";
            Assert.False(converter.ConvertIFdtCommunicationEvent_OnTransactionResponse(transaction));
        }

        [Fact]
        public void Dpv1ReadAndWriteRequestsAndReadResponse()
        {
            var converter = new CWDPV1XMLConverter();
            // Both use slot 1 and index 2. Null data yields a ReadRequest, and the byte 0x10
            // yields a WriteRequest carrying "10".
            var read = new DPV1TransactionInfo(null, "inv3", "ref-3", 1, 2, null);
            var write = new DPV1TransactionInfo(null, "inv4", "ref-3", 1, 2, new byte[] { 0x10 });

            converter.ConvertTransactionRequest(read);
            converter.ConvertTransactionRequest(write);
            Assert.NotNull(new XmlSeeker(read.FieldbusFrameRequest).SelectSingleNode("//x:FDT/x:ReadRequest[@slot='1'][@index='2']"));
            Assert.Equal("10", new XmlSeeker(write.FieldbusFrameRequest).SelectSingleNode("//x:FDT/x:WriteRequest/fdt:CommunicationData/@byteArray").Value);
            Assert.Equal("ref-3", converter.GetCommRefInTransaction(write.FieldbusFrameRequest));

            // A read response for slot 1, index 2 with "0" and the data "0a0b", parsed back to two
            // bytes and no error.
            read.FieldbusFrameResponse = CWDPV1XMLConverter.BuildDPV1ReadResponseFrame(1, 2, "ref-3", "0", "0a0b");
            Assert.True(converter.ConvertIFdtCommunicationEvent_OnTransactionResponse(read));
            Assert.Equal(new byte[] { 0x0A, 0x0B }, read.DataResponse);
            Assert.Equal(COMMUNICATION_ERROR.NONE, read.CommError);

            read.FieldbusFrameResponse = "<FDT";
            Assert.False(converter.ConvertIFdtCommunicationEvent_OnTransactionResponse(read));
        }
    }
}
