/*
 * Builds and parses the XML documents of the Profibus DPV1 communication schema for DPV1
 * transactions. Outgoing connect, disconnect, read and write requests are put together by string
 * concatenation from the schema header constant, an element name and optional attribute fragments.
 * ConvertTransactionRequest picks read or write from whether the transaction carries data.
 * Incoming responses are read through XmlSeeker in
 * ConvertIFdtCommunicationEvent_OnTransactionResponse, which copies byte data, errorCode and the
 * communication error back into the DPV1TransactionInfo. The instance methods rely on the
 * CommModule set by InitializeComponents, while the static builders and XPath helpers need no
 * instance.
 */
using System;
using System.Xml;

using GenericBase.BaseClasses;
using GenericBase.BaseClasses.Xml;
using GenericBase.Channel;

namespace GenericBase.Communication
{
    /// <summary>
    /// XML converter for DPV1 and FDT Communication Schemas
    /// </summary>
    public class CWDPV1XMLConverter : CWBaseXMLConverter
    {
        #region ATTRIBUTES

        /// <summary>
        /// Opens the FDT root element with the default and fdt namespaces; every builder appends it
        /// after the XML declaration and must close it with &lt;/FDT&gt;.
        /// </summary>
        private const string _strXMLProfibusDPV1CommunicationSchema = "<FDT xmlns=\"x-schema:FDTProfibusDPV1CommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">";
        /// <summary>
        /// XPath strings using the x and fdt prefixes; the static helpers at the end pass them to
        /// SelectSingleNode, so their namespace manager must define both prefixes.
        /// </summary>
        private const string _strXMLReadResponseErrorCode = "//x:FDT/x:ReadResponse/@errorCode";
        private const string _strXMLReadResponseByteArray = "//x:FDT/x:ReadResponse/fdt:CommunicationData/@byteArray";

        /// <summary>
        /// The api value sent in every connect and disconnect request that this class builds from
        /// its own module.
        /// </summary>
        private const ushort _ushDefaultApi = 0;
        #endregion

        #region MODULE INTERFACE
        public CWDPV1XMLConverter()
            : base()
        {
        }


        /// <summary>
        /// <see cref="CWBaseXMLConverter.ProtocolId"/>
        /// </summary>
        /// <returns></returns>
        public override string ProtocolId()
        {
            return BaseFunctions.GetCategoryGUID(BUSCATEGORIES.FDT_PROFIBUS_DPV1);
        }

        #endregion


        /// <summary>
        /// <see cref="CWBaseXMLConverter.ConnectRequest"/>
        /// </summary>
        /// <returns></returns>
        public override string ConnectRequest()
        {
            // Convert.ToUInt16 throws if the module's bus address does not fit in a ushort, so no
            // request is built for such an address.
            return BuildDPV1ConnectRequestFrame(_ushDefaultApi, Convert.ToUInt16(CommModule.BusAddress));
        }

        /// <summary>
        /// <see cref="CWBaseXMLConverter.ConvertConnectResponse"/>
        /// </summary>
        /// <param name="bResult"></param>
        /// <param name="CInfo"></param>
        /// <returns></returns>
        public override string ConvertConnectResponse(bool bResult,BaseConnectInfo CInfo)
        {
            // Success returns an empty string; only a failed connect produces a document, and it
            // always reports noConnection with an empty tag whatever the cause.
            String strResult = "";

            if (!bResult)
            {
                strResult = "<?xml version=\"1.0\"?>\r\n<FDT xmlns=\"x-schema:FDTProfibusDPV1CommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">\r\n";
                strResult += "<fdt:CommunicationError communicationError=\"noConnection\" tag=\"\"/>";
                strResult += "</FDT>";
            }

            return (strResult);
        }

        /// <summary>
        /// <see cref="CWBaseXMLConverter.ConvertDisconnectResponse"/>
        /// </summary>
        public override string ConvertDisconnectResponse(bool bResult, BaseConnectInfo CInfo) { return ""; }

        /// <summary>
        /// <see cref="CWBaseXMLConverter.DisconnectRequest"/>
        /// </summary>
        public override string DisconnectRequest()
        {
            // Uses the module's current communication reference; if that is null the
            // communicationReference attribute is left out.
            return BuildDPV1DisconnectRequestFrame(_ushDefaultApi, Convert.ToUInt16(CommModule.BusAddress), CommModule.CommunicationReference);
        }

        /// <remarks>DPV1 transaction structure</remarks>
        public override bool ConvertTransactionRequest(BaseTransactionInfo TInfo)
        {
            // The cast throws for any other transaction type, so callers must pass
            // DPV1TransactionInfo objects.
            DPV1TransactionInfo TransInfo = (DPV1TransactionInfo)TInfo;
            // A frame that is already present is kept unchanged, so a caller can supply its own
            // request and this method then only returns true.
            if (TransInfo.FieldbusFrameRequest.Length == 0)
            {
                // The transaction's own CommRef wins; an empty one falls back to the module's
                // reference.
                string strCommRef = (TransInfo.CommRef == "") ? CommModule.CommunicationReference : TransInfo.CommRef;
                // Null data means a read; any array, even an empty one, makes a write whose bytes
                // are turned into the byteArray string.
                if (TransInfo.DataRequest == null)
                {
                    //Read Request
                    TransInfo.FieldbusFrameRequest = BuildDPV1ReadRequestFrame(TransInfo.Slot, TransInfo.Index, strCommRef);
                }
                else
                {
                    //Write Request
                    TransInfo.FieldbusFrameRequest = BuildDPV1WriteRequestFrame(TransInfo.Slot, TransInfo.Index, strCommRef, BaseFunctions.ConvertByteArrayToString(TransInfo.DataRequest));
                }
            }
            return (true);
        }

        public override BaseTransactionInfo ConvertTransactionRequest(CWChannel channel, string invokeId, string strXMLDoc){ return null;}

        /// <summary>
        /// <see cref="CWBaseXMLConverter.ConvertTransactionResponse"/>
        /// </summary>
        public override bool ConvertTransactionResponse(BaseTransactionInfo TInfo) { return (true); }

        public virtual bool TransactionRequest(CWChannel Channel, string invokeId, long command, byte[] data) { return false; }

        /// <summary>
        /// <see cref="CWBaseXMLConverter.ConvertFailedTransactionResponse"/>
        /// </summary>
        public override bool ConvertFailedTransactionResponse(BaseTransactionInfo TInfo, COMMUNICATION_ERROR error)
        {
            // Replaces any response frame with an error-only document; the empty strings make
            // GetCommErrorTag write tag="" and leave out errorCode and descriptor.
            TInfo.FieldbusFrameResponse = "<?xml version=\"1.0\"?><FDT xmlns=\"x-schema:FDTProfibusDPV1CommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">" + 
					GetCommErrorTag(error,"","","") + 
					"</FDT>";
            return (true);
        }

		/// <summary>
		/// <see cref="CWBaseXMLConverter.ConvertIFdtCommunicationEvent_OnTransactionResponse"/>
		/// </summary>
		public override bool ConvertIFdtCommunicationEvent_OnTransactionResponse(BaseTransactionInfo TBaseInfo) {
			// Returns false only when the cast or XML parsing throws; the exception is swallowed
			// without tracing, and fields set before the throw keep their new values.
			bool retCode = false;
			try {
				DPV1TransactionInfo TInfo = (DPV1TransactionInfo)TBaseInfo;
				// Only a ReadResponse carries data; for a write response or an error document the
				// byte array stays empty, and SetDataResponse gets the conversion of an empty
				// string.
				string strByteArray = "";
				XmlSeeker ocXmlSeeker = new XmlSeeker(TInfo.FieldbusFrameResponse);
				XmlNode node = ocXmlSeeker.SelectSingleNode(_strXMLReadResponseByteArray);
				if (node!=null){
					strByteArray = node.Value;
				}
				TInfo.SetDataResponse = BaseFunctions.ConvertStringToByteArray(strByteArray);
				// x:* matches whichever response element is present, so both read and write
				// errorCodes are picked up; without one, ErrorCode keeps its previous value.
				node = ocXmlSeeker.SelectSingleNode("//x:FDT/x:*/@errorCode");
				if (node!=null){
					TInfo.ErrorCode = node.Value;
				}
				// Reset before the lookup so that a reused TInfo does not keep an earlier error
				// when this response has none.
				TInfo.CommError=COMMUNICATION_ERROR.NONE;
				node = ocXmlSeeker.SelectSingleNode("//x:FDT/fdt:CommunicationError/@communicationError");
				if (node!=null){
					// Inverse of GetCommErrorTag's mapping, so errors written there parse back to
					// the same value; unknownError and any unrecognised text both give
					// UNKNOWN_ERROR. Example: communicationError="busy" yields BUSY.
					switch (node.InnerText){
						case "abort" :
							TInfo.CommError=COMMUNICATION_ERROR.ABORT;
							break;
						case "busy" :
							TInfo.CommError=COMMUNICATION_ERROR.BUSY;
							break;
						case "invalidCommunicationReference" :
							TInfo.CommError=COMMUNICATION_ERROR.INVALID_COMMREF;
							break;
						case "noConnection" :
							TInfo.CommError=COMMUNICATION_ERROR.NO_CONNECTION;
							break;
						case "noParallelServices" :
							TInfo.CommError=COMMUNICATION_ERROR.NO_PARALLEL_SERVICE;
							break;
						case "noPendingRequest" :
							TInfo.CommError=COMMUNICATION_ERROR.NO_PENDING_REQUEST;
							break;
						case "timeout" :
							TInfo.CommError=COMMUNICATION_ERROR.TIMEOUT;
							break;
						case "dtmSpecific" :
							TInfo.CommError=COMMUNICATION_ERROR.DTM_SPECIFIC;
							break;
						default:
							TInfo.CommError=COMMUNICATION_ERROR.UNKNOWN_ERROR;
							break;
					}
				}
				retCode = true;
			}
			catch  {}
			return retCode;
		}


		/// <summary>
		/// <see cref="CWBaseXMLConverter.GetCommRefInTransaction"/>
		/// </summary>
		public override string GetCommRefInTransaction(string strXMLTransactionDoc) {
			// ReadRequest is tried before WriteRequest, and a document with neither returns an
			// empty string; parse errors are not caught here.
			string commRef = "";
			XmlSeeker ocXmlSeeker = new XmlSeeker(strXMLTransactionDoc);
			XmlNode node = ocXmlSeeker.SelectSingleNode("//x:FDT/x:ReadRequest/@communicationReference");
            if (node != null)
            {
                commRef = node.InnerXml;
            }
            else
            {
                node = ocXmlSeeker.SelectSingleNode("//x:FDT/x:WriteRequest/@communicationReference");
                if (node != null)
                {
                    commRef = node.InnerXml;
                }
            }
			return commRef;
		}


        #region PUBLIC METHODS

        /// <summary>
        /// api and busAddress come from Convert.ToString of a ushort, which is never null, so both
        /// attributes are always written. Example: (0, 5) gives &lt;ConnectRequest api="0"
        /// busAddress="5"&gt;&lt;/ConnectRequest&gt; inside the FDT root.
        /// </summary>
        public static string BuildDPV1ConnectRequestFrame(ushort ushApi, ushort ushBusAddress)
        {
            return "<?xml version=\"1.0\"?>" +
                _strXMLProfibusDPV1CommunicationSchema +
                "<ConnectRequest" +
                BuildDPV1ApiAttributeFrame(Convert.ToString(ushApi)) +
                BuildDPV1BusAddressAttributeFrame(Convert.ToString(ushBusAddress)) +
                "></ConnectRequest></FDT>";
        }

        /// <summary>
        /// errorCode and communicationReference are left out when null but are written as empty
        /// attributes when the string is empty.
        /// </summary>
        public static string BuildDPV1ConnectResponseFrame(ushort ushAddress, ushort ushApi, string strCommunicationReference, string strErrorCode)
        {
            return "<?xml version=\"1.0\"?>" +
                _strXMLProfibusDPV1CommunicationSchema +
                "<ConnectResponse" +
                BuildDPV1ApiAttributeFrame(Convert.ToString(ushApi)) +
                BuildDPV1BusAddressAttributeFrame(Convert.ToString(ushAddress)) +
                BuildDPV1CommunicationReferenceAttributeFrame(strCommunicationReference) +
                BuildDPV1ErrorCodeAttributeFrame(strErrorCode) +
                "></ConnectResponse></FDT>";
        }

	/// <summary>
	/// A null reference yields an Abort element with no attributes at all.
	/// </summary>
	public static string BuildDPV1AbortFrame(string sCommRef)
	{
		return "<?xml version=\"1.0\"?>" +
			_strXMLProfibusDPV1CommunicationSchema +
			"<Abort" +
			BuildDPV1CommunicationReferenceAttributeFrame(sCommRef) +
			"></Abort></FDT>";
	}

        public static string BuildDPV1DisconnectResponseFrame(ushort ushAddress, ushort ushApi, string strCommunicationReference, string strErrorCode)
        {
            return "<?xml version=\"1.0\"?>" +
                _strXMLProfibusDPV1CommunicationSchema +
                "<DisconnectResponse" +
                BuildDPV1ApiAttributeFrame(Convert.ToString(ushApi)) +
                BuildDPV1BusAddressAttributeFrame(Convert.ToString(ushAddress)) +
                BuildDPV1CommunicationReferenceAttributeFrame(strCommunicationReference) +
                BuildDPV1ErrorCodeAttributeFrame(strErrorCode) +
                "></DisconnectResponse></FDT>";
        }

        public static string BuildDPV1DisconnectRequestFrame(ushort ushApi, ushort ushBusAddress, string strCommunicationReference)
        {
            return "<?xml version=\"1.0\"?>" +
                _strXMLProfibusDPV1CommunicationSchema +
                "<DisconnectRequest" +
                BuildDPV1ApiAttributeFrame(Convert.ToString(ushApi)) +
                BuildDPV1BusAddressAttributeFrame(Convert.ToString(ushBusAddress)) +
                BuildDPV1CommunicationReferenceAttributeFrame(strCommunicationReference) +
                "></DisconnectRequest></FDT>";
        }

        /// <summary>
        /// Example: (1, 47, null) gives &lt;ReadRequest slot="1"
        /// index="47"&gt;&lt;/ReadRequest&gt;, with the reference attribute dropped for null.
        /// </summary>
        public static string BuildDPV1ReadRequestFrame(ushort ushSlot, ushort ushIndex, string strCommunicationReference)
        {
            return "<?xml version=\"1.0\"?>" +
                _strXMLProfibusDPV1CommunicationSchema +
                "<ReadRequest" +
                BuildDPV1SlotAttributeFrame(Convert.ToString(ushSlot)) +
                BuildDPV1IndexAttributeFrame(Convert.ToString(ushIndex)) +
                BuildDPV1CommunicationReferenceAttributeFrame(strCommunicationReference) +
                "></ReadRequest></FDT>";
        }

        /// <summary>
        /// The attributes close the start tag before the optional data child; a null byte array
        /// leaves ReadResponse without content.
        /// </summary>
        public static string BuildDPV1ReadResponseFrame(ushort ushSlot, ushort ushIndex, string strCommunicationReference, string strErrorCode, string strByteArray)
        {
            return "<?xml version=\"1.0\"?>" +
                _strXMLProfibusDPV1CommunicationSchema +
                "<ReadResponse" +
                BuildDPV1SlotAttributeFrame(Convert.ToString(ushSlot)) +
                BuildDPV1IndexAttributeFrame(Convert.ToString(ushIndex)) +
                BuildDPV1CommunicationReferenceAttributeFrame(strCommunicationReference) +
                BuildDPV1ErrorCodeAttributeFrame(strErrorCode) +
                ">" +
                BuildCommunicationDataElementFrame(strByteArray) +
                "</ReadResponse></FDT>";
        }

        /// <summary>
        /// Same layout as a read request plus a CommunicationData child; ConvertTransactionRequest
        /// supplies the bytes already converted to text.
        /// </summary>
        public static string BuildDPV1WriteRequestFrame(ushort ushSlot, ushort ushIndex, string strCommunicationReference, string strByteArray)
        {
            return "<?xml version=\"1.0\"?>" +
                _strXMLProfibusDPV1CommunicationSchema +
                "<WriteRequest" +
                BuildDPV1SlotAttributeFrame(Convert.ToString(ushSlot)) +
                BuildDPV1IndexAttributeFrame(Convert.ToString(ushIndex)) +
                BuildDPV1CommunicationReferenceAttributeFrame(strCommunicationReference) +
                ">" +
                BuildCommunicationDataElementFrame(strByteArray) +
                "</WriteRequest></FDT>";
        }

        public static string BuildDPV1WriteResponseFrame(ushort ushSlot, ushort ushIndex, string strCommunicationReference, string strErrorCode)
        {
            return "<?xml version=\"1.0\"?>" +
                _strXMLProfibusDPV1CommunicationSchema +
                "<WriteResponse" +
                BuildDPV1SlotAttributeFrame(Convert.ToString(ushSlot)) +
                BuildDPV1IndexAttributeFrame(Convert.ToString(ushIndex)) +
                BuildDPV1CommunicationReferenceAttributeFrame(strCommunicationReference) +
                BuildDPV1ErrorCodeAttributeFrame(strErrorCode) +
                "></WriteResponse></FDT>";
        }

        /// <summary>
        /// Wraps a standalone error element in a full document with an empty tag; unlike
        /// ConvertFailedTransactionResponse it can carry an errorCode and a descriptor.
        /// </summary>
        public static string BuildDPV1CommunicationErrorElementFrame(COMMUNICATION_ERROR eCommunicationError, string strErrorCode, string strDescriptor)
        {
            return "<?xml version=\"1.0\"?>" +
                _strXMLProfibusDPV1CommunicationSchema +
                GetCommErrorTag(eCommunicationError, "", strErrorCode, strDescriptor) + 
                "</FDT>";
        }

        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// Each attribute helper returns a fragment with a leading space, or nothing for null, so
        /// fragments can be chained straight after the element name.
        /// </summary>
        private static string BuildDPV1SlotAttributeFrame(string strSlot)
        {
            string strResult = "";

            if (strSlot != null)
            {
                strResult = " slot=\"" + strSlot + "\"";
            }

            return strResult;
        }

        private static string BuildDPV1IndexAttributeFrame(string strIndex)
        {
            string strResult = "";

            if (strIndex != null)
            {
                strResult = " index=\"" + strIndex + "\"";
            }

            return strResult;
        }

        private static string BuildDPV1ErrorCodeAttributeFrame(string strErrorCode)
        {
            string strResult = "";

            if (strErrorCode != null)
            {
                strResult = " errorCode=\"" + strErrorCode + "\"";
            }

            return strResult;
        }

        private static string BuildDPV1ApiAttributeFrame(string strApi)
        {
            string strResult = "";

            if (strApi != null)
            {
                strResult = " api=\"" + strApi + "\"";
            }

            return strResult;
        }

        private static string BuildDPV1BusAddressAttributeFrame(string strBusAddress)
        {
            string strResult = "";

            if (strBusAddress != null)
            {
                strResult = " busAddress=\"" + strBusAddress + "\"";
            }

            return strResult;
        }

        private static string BuildDPV1CommunicationReferenceAttributeFrame(string strCommunicationReference)
        {
            string strResult = "";

            if (strCommunicationReference != null)
            {
                strResult = " communicationReference=\"" + strCommunicationReference + "\"";
            }

            return strResult;

        }

        #endregion 

        #region TEMPORAL

        /// <summary>
        /// These helpers work on an already parsed XmlDocument with a namespace manager from the
        /// caller, which must map the x and fdt prefixes used in the XPath constants.
        /// </summary>
        public static bool GetReadResponseErrorCode(XmlNamespaceManager nsmgr, XmlDocument xmlDoc, ref string strErrorCodeValue)
        {
            return GetSingleNodeValue(nsmgr, xmlDoc, _strXMLReadResponseErrorCode, ref strErrorCodeValue);
        }

        public static bool GetReadResponseByteArray(XmlNamespaceManager nsmgr, XmlDocument xmlDoc, ref string strByteArrayValue)
        {
            return GetSingleNodeValue(nsmgr, xmlDoc, _strXMLReadResponseByteArray, ref strByteArrayValue);
        }

        /// <summary>
        /// Returns false and leaves strNodeValue unchanged when the node is absent; for an
        /// attribute node, Value is its text.
        /// </summary>
        private static bool GetSingleNodeValue(XmlNamespaceManager nsmgr, XmlDocument xmlDoc, string strSingleNode, ref string strNodeValue)
        {
            bool bResult = false;

            XmlNode node = xmlDoc.SelectSingleNode(strSingleNode, nsmgr);
            if (node != null)
            {
                strNodeValue = node.Value;
                bResult = true;
            }

            return bResult;
        }

        #endregion
    }
}
