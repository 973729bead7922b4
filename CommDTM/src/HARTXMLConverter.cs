/*
 * Translates between the FDT HART XML telegrams and the channel's transaction objects. Incoming
 * DataExchangeRequest documents are parsed into a HARTTransactionInfo with a command number, a
 * communication reference and request bytes. Responses go the other way, as hex text inside HART
 * response frames. Connect and disconnect results become response frames, and static helpers build
 * request frames and read the bus category from topology scan requests.
 */
using FdtBase.Dtm;
using GenericBase.Channel;
using GenericBase.Communication;
using GenericBase.BaseClasses;
using GenericBase.FdtStateMachine;
using CommDTM.Helpers;
using System;
using System.Linq;
using System.Globalization;
using CommDTM.TransactionManager.HART;
using System.Xml;
using System.IO;

namespace CommDTM
{
    public class HartXMLConverter : CWHARTXMLConverter
    {
        /// <summary>
        /// On success, CInfo must already be a HartConnectInfo that can build its own response. On
        /// failure, a new HartConnectInfo is wrapped around it and marked NO_CONNECTION, so the
        /// frame gets an error response.
        /// </summary>
        public override string ConvertConnectResponse(
            bool bResult, 
            BaseConnectInfo CInfo)
        {
            string connectResponseFrame;
            if (bResult)
            {
                connectResponseFrame = ((HartConnectInfo)CInfo).BuildConnectResponseFrame();
            }
            else
            {
                HartConnectInfo hartConnectInfo = new HartConnectInfo(CInfo);
                hartConnectInfo.SetCommunicationError(COMMUNICATION_ERROR.NO_CONNECTION, "No connection could be established.", null);
                connectResponseFrame = hartConnectInfo.BuildConnectResponseFrame();
            }

            return connectResponseFrame;
        }

        public override string ConvertDisconnectResponse(
            bool bResult, 
            BaseConnectInfo CInfo)
        {
            // bResult is not consulted; the disconnect response depends only on the communication
            // reference.
            return BuildHARTDisconnectResponseFrame(CInfo.CommRef);
        }

        public override BaseTransactionInfo ConvertTransactionRequest(
			CWChannel channel, 
			string invokeId, 
			string strXMLDoc)
        {
            // The same request text is parsed three separate times, once each for the command, the
            // reference and the data bytes. A missing command gives 0, and missing data gives
            // null.
            int command = GetCommandNumber(strXMLDoc);
            string commRef = GetCommunicationReference(strXMLDoc);
            BaseContextInfo contextInfo = new BaseContextInfo(invokeId, commRef);
            byte[] dataRequest = GetDataRequest(strXMLDoc);
            return new HARTTransactionInfo(channel, invokeId, commRef, (long)command, contextInfo)
            {
                DataRequest = dataRequest
            };
        }

        public override bool ConvertTransactionResponse(BaseTransactionInfo TInfo)
        {
            // The NONE branch requires TInfo to be a HARTTransactionInfo.
            HARTTransactionInfo hartTrans = TInfo as HARTTransactionInfo;

            if (TInfo.CommError == COMMUNICATION_ERROR.NONE)
            {
                string cmd = hartTrans.Command.ToString(CultureInfo.InvariantCulture);
                string commRef = hartTrans.CommRef;
                // Response bytes become uppercase hex without separators; for example, {0x0A,
                // 0x1F} becomes "0A1F". A null response stays null.
                string dataResponse = hartTrans.DataResponse == null ? null : BitConverter.ToString(hartTrans.DataResponse).Replace("-", string.Empty).ToUpperInvariant();
                byte deviceStatus = hartTrans.DeviceStatus;
                long commandStatus = hartTrans.CommandResponse;

                // The device status and command response are passed as decimal strings; for
                // example, a status byte of 64 becomes "64".
                TInfo.FieldbusFrameResponse = BuildHARTDataExchangeResponseFrame(cmd, commRef, dataResponse, $"{deviceStatus}", $"{commandStatus}");
            }
            else
            {
                ConvertFailedTransactionResponse(TInfo, TInfo.CommError);
            }

            // Always returns true; failures travel inside TInfo through
            // ConvertFailedTransactionResponse.
            return true;
        }
        
        public static string BuildHARTConnectRequestFrame(string strShortAddress)
        {
            string strHARTXMLBuffer = "<?xml version=\"1.0\"?>";
            // Builds a ConnectRequest telegram that carries only the short address, with an empty
            // fdt:tag.
            strHARTXMLBuffer = strHARTXMLBuffer + "<FDT xmlns=\"x-schema:FDTHARTCommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">" + "<ConnectRequest fdt:tag=\"\">" + "<ShortAddress shortAddress =\"" + strShortAddress + "\"/>";
            strHARTXMLBuffer += "</ConnectRequest>" + "</FDT>";
            return strHARTXMLBuffer;
        }

        public static string BuildHARTDisconnectRequestFrame(string commReference)
        {
            string strHARTXMLBuffer = "<?xml version=\"1.0\"?>";
            strHARTXMLBuffer = strHARTXMLBuffer + "<FDT xmlns=\"x-schema:FDTHARTCommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">" + "<DisconnectRequest" + " communicationReference=\"" + commReference + "\"></DisconnectRequest></FDT>";
            return strHARTXMLBuffer;
        }
        
        private static int GetCommandNumber(string dataExchangeRequest)
        {
            // The resolver is null and DTDs are prohibited, so the request cannot pull in external
            // entities while loading.
            XmlDocument xmlRequest = new XmlDocument();
            xmlRequest.XmlResolver = null;

            using (StringReader stringReaderDataExchangeRequest = new StringReader(dataExchangeRequest))
            {
                using (XmlReader xmlReader = XmlReader.Create(stringReaderDataExchangeRequest, new XmlReaderSettings() { ProhibitDtd = true }))
                {
                    xmlRequest.Load(xmlReader);
                }
            }

            XmlNamespaceManager xmlnsManager = new XmlNamespaceManager(xmlRequest.NameTable);
            // BaseFunctions sets up the namespace prefixes from the document element, and the x
            // prefix below depends on that.
            BaseFunctions.InitializeXMLNSManager(ref xmlnsManager, xmlRequest.DocumentElement);
            XmlNode nodeCommandNumber = xmlRequest.SelectSingleNode("//x:FDT/x:DataExchangeRequest/@commandNumber", xmlnsManager);
            if ((nodeCommandNumber != null) && (nodeCommandNumber.Value != null))
            {
                // convert to int
                return Convert.ToInt32(nodeCommandNumber.Value, CultureInfo.InvariantCulture);
            }
            return 0;
        }

        /// <summary>
        /// Get the CommunicationReference from a fdt telegram
        /// </summary>
        public static string GetCommunicationReference(string fdttelegram)
        {
            XmlNamespaceManager xmlnsManager;
            XmlDocument doc = DtmBo.LoadXml(fdttelegram, out xmlnsManager);
            // Takes the attribute from the first direct child of FDT that carries
            // communicationReference, so connect, disconnect and data telegrams all work; empty is
            // returned when none has it.
            XmlNode node = doc.SelectSingleNode("//x:FDT/*[@communicationReference]/@communicationReference", xmlnsManager);
            if ((node != null) && (node.Value != null))
            {
                return node.Value;
            }
            else
            {
                return string.Empty;
            }
        }
        
                
        /// <summary>
        /// Getting the data request
        /// </summary>
        /// <param name="dataExchangeRequest">telegram data exchange request</param>
        private static byte[] GetDataRequest(string dataExchangeRequest)
        {
            XmlNamespaceManager xmlnsManager;
            XmlDocument xmlRequest = DtmBo.LoadXml(dataExchangeRequest, out xmlnsManager);
            
            XmlNode nodeCommunicationData = xmlRequest.SelectSingleNode("//x:FDT/x:DataExchangeRequest/fdt:CommunicationData/@byteArray", xmlnsManager);
            byte[] dataRequest = null;
            if (nodeCommunicationData != null)
            {
                string haxByteString = nodeCommunicationData.Value;
                // Reads the byteArray attribute two hex digits at a time from the even offsets;
                // for example, "0A1F" uses offsets 0 and 2 and gives {0x0A, 0x1F}. An even number
                // of digits is expected.
                dataRequest = Enumerable.Range(0, haxByteString.Length)
                    .Where(x => x % 2 == 0)
                    .Select(x => Convert.ToByte(haxByteString.Substring(x, 2), 16))
                    .ToArray();
            }
		
			return dataRequest;            
        }

        #region Helper Methods

        /// <summary>
        /// Checks if this instance supports the protocol with the given id.
        /// </summary>
        /// <param name="protocolId">The protocol Id.</param>
        public override bool SupportsProtocolId(string protocolId)
        {
            // new Guid throws a FormatException for a string that is not a GUID, so protocolId
            // must be well formed.
            return BusCategories.Hart.Any(BusCategory => BusCategory.Id == new Guid(protocolId));
        }

        public static string GetBusCategoryFromScanRequest(string xmlRequest)
        {
            //<FDT xmlns="x-schema:FDTTopologyScanRequestSchema.xml" xmlns:fdt="x-schema:FDTDataTypesSchema.xml">
            //    <BusAddressRanges fdt:busCategory="7531beb3-926f-42bf-a030-7326de33fa59">
            //        <BusAddressRange firstBusAddress="1" lastBusAddress="15" />
            //    </BusAddressRanges>
            //</FDT>

            //<?xml version="1.0" encoding="UTF-8" ?>
            //<FDT xmlns="x-schema:FDTTopologyScanRequestSchema.xml" xmlns:fdt="x-schema:FDTDataTypesSchema.xml">
            //    <ScanMode fdt:busCategory="7531beb3-926f-42bf-a030-7326de33fa59">
            //      <Scan />
            //    </ScanMode>
            //</FDT>

            XmlDocument xml = new XmlDocument() { XmlResolver = null };
            using (StringReader stringReader = new StringReader(xmlRequest))
            {
                using (XmlReader xmlReader = XmlReader.Create(stringReader, new XmlReaderSettings() { ProhibitDtd = true }))
                {
                    xml.Load(xmlReader);
                }
            }

            // The namespaces are registered here by hand, because scan requests use the topology
            // scan schema instead of the communication schema.
            XmlNamespaceManager xmlnsManager = new XmlNamespaceManager(xml.NameTable);
            xmlnsManager.AddNamespace("x", "x-schema:FDTTopologyScanRequestSchema.xml");
            xmlnsManager.AddNamespace("fdt", "x-schema:FDTDataTypesSchema.xml");
            // The bus category is read from BusAddressRanges first and then from ScanMode, and an
            // empty string is returned when neither is present.
            return (xml.SelectSingleNode("//x:FDT/x:BusAddressRanges/@fdt:busCategory", xmlnsManager) ?? xml.SelectSingleNode("//x:FDT/x:ScanMode/@fdt:busCategory", xmlnsManager))?.Value ?? string.Empty;
        }
        #endregion Helper Methods
    }
}
