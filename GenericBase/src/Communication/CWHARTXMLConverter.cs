using System;
using System.Xml;
using GenericBase.BaseClasses;
using GenericBase.BaseClasses.Xml;
using GenericBase.Channel;

namespace GenericBase.Communication
{
	/// <summary>
	/// Helping class to convert transactions to communication xml frames using the FDT HART schema
	/// </summary>
	public class CWHARTXMLConverter : CWBaseXMLConverter
	{
		/// <summary>
		/// Constant: xml schema definition attribute and namespace definition
		/// </summary>
		private const string _strXMLHARTCommunicationSchema = "<FDT xmlns=\"x-schema:FDTHARTCommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">";
		/// <summary>
		/// Constant: default xml element value for the HART tag string
		/// </summary>
		private const string _strHARTDefaultTag = "";
		/// <summary>
		/// Constant: default xml element value for the HART preambleCount string
		/// </summary>
		private const string _strHARTDefaultPreambleCount = null;
		/// <summary>
		/// Constant: default xml element value for the HART primaryMaster string
		/// </summary>
		private const string _strHARTDefaultPrimaryMaster = null;
		/// <summary>
		/// Constant: default xml element value for the HART longFrameRequired string
		/// </summary>
		private const string _strHARTDefaultLongFrameRequired = null;
		/// <summary>
		/// Constant: HART device status bit mask to identify communication error
		/// </summary>
		private const byte _cbyCommunicationStatusMask = 128;

		/// <summary>
		/// Constructor
		/// </summary>
		public CWHARTXMLConverter()
			: base()
		{
		}

		/// <summary>
		/// Property: Default Tag
		/// </summary>
		public static string HartDefaultTag
		{
			get
			{
				return _strHARTDefaultTag;
			}
		}

		/// <summary>
		/// Property: Default Preamble count
		/// </summary>
		public static string HartDefaultPreambleCount
		{
			get
			{
				// Null, so connect requests built from the defaults carry no preambleCount
				// attribute.
				return _strHARTDefaultPreambleCount;
			}
		}

		/// <summary>
		/// Property: Default Primary master
		/// </summary>
		public static string HartDefaultPrimaryMaster
		{
			get
			{
				// Null, so the primaryMaster attribute is left out of default connect requests.
				return _strHARTDefaultPrimaryMaster;
			}
		}

		/// <summary>
		/// Property: Default LongFrameRequired
		/// </summary>
		public static string HartDefaultLongFrameRequired
		{
			get
			{
				// Null, so the longFrameRequired attribute is left out of default connect
				// requests.
				return _strHARTDefaultLongFrameRequired;
			}
		}

		/// <summary>
		/// return the protocol guid
		/// </summary>
		/// <returns></returns>
		public override string ProtocolId()
		{
			return BaseFunctions.GetCategoryGUID( BUSCATEGORIES.FDT_HART );
		}

		/// <summary>
		/// Overriden: Builds the xml connect request frame
		/// </summary>
		/// <returns>the xml connect request frame</returns>
		public override string ConnectRequest()
		{
			// The tag default is non-null, so fdt:tag is always written. The preamble count,
			// primary master and long-frame defaults are null, so those attributes are left out.
			// The short address is taken from the module's bus address.
			return BuildHARTConnectRequestFrame(_strHARTDefaultTag, _strHARTDefaultPreambleCount, _strHARTDefaultPrimaryMaster, _strHARTDefaultLongFrameRequired, null, Convert.ToString(CommModule.BusAddress));
		}

		/// <summary>
		/// Overloaded: Builds the xml connect request frame
		/// </summary>
		/// <param name="LongAddress"></param>
		/// <returns></returns>
		public string ConnectRequest(byte[] LongAddress)
		{
			// A null LongAddress leaves out the LongAddress element. Otherwise the array must hold
			// at least five bytes.
			return BuildHARTConnectRequestFrame(_strHARTDefaultTag, _strHARTDefaultPreambleCount, _strHARTDefaultPrimaryMaster, _strHARTDefaultLongFrameRequired, LongAddress, Convert.ToString(CommModule.BusAddress));
		}

		/// <summary>
		/// Overriden: Builds the connect response frame
		/// </summary>
		/// <returns>the xml connect response frame</returns>
		public override string ConvertConnectResponse(bool bResult, BaseConnectInfo CInfo)
		{
			string strXMLConnectResponse = string.Empty;
			// This reply is always a noConnection CommunicationError, whatever bResult and CInfo
			// hold.
			strXMLConnectResponse += "<?xml version=\"1.0\"?>\r\n" + _strXMLHARTCommunicationSchema + "\r\n";
			strXMLConnectResponse += "<fdt:CommunicationError communicationError=\"noConnection\" tag=\"\"/>";
			strXMLConnectResponse += "</FDT>";
			return strXMLConnectResponse;
		}

		/// <summary>
		/// Converts a disconnect response
		/// </summary>
		/// <returns>the xml disconnect response frame</returns>
		public override string ConvertDisconnectResponse(bool bResult, BaseConnectInfo CInfo)
		{
			return "";
		}

		/// <summary>
		/// Overriden: Builds the xml disconnect request frame
		/// </summary>
		/// <returns>the xml disconnect request frame</returns>
		public override string DisconnectRequest()
		{
			return BuildHARTDisconnectRequestFrame(CommModule.CommunicationReference);
		}

		/// <summary>
		/// HART Specific: Builds the xml disconnect request frame
		/// </summary>
		/// <returns>the xml disconnect request frame</returns>
		public virtual string DisconnectRequest(BaseTransactionInfo TInfo)
		{
			return BuildHARTDisconnectRequestFrame(CommModule.CommunicationReference);
		}

		/// <summary>
		/// Converts a transaction frame
		/// </summary>
		/// <param name="TInfo">transaction to convert</param>
		/// <returns>always true</returns>
		public override bool ConvertTransactionRequest(BaseTransactionInfo TInfo)
		{
			HARTTransactionInfo TTInfo = (HARTTransactionInfo)TInfo;
			// A request frame that is already filled in is sent as it stands and is never rebuilt.
			if (TTInfo.FieldbusFrameRequest.Length == 0)
			{
				// A transaction with an empty CommRef uses the module's current communication
				// reference. Otherwise its own reference is used.
				TTInfo.FieldbusFrameRequest = (
					(TTInfo.CommRef == "") ?
					BuildHARTTransactionFrame(TTInfo.Command, TTInfo.DataRequest, CommModule.CommunicationReference)
					:
					BuildHARTTransactionFrame(TTInfo.Command, TTInfo.DataRequest, TTInfo.CommRef)
					);
			}
			return true;
		}

		/// <summary>
		/// Overriden: Builds the xml transaction frame
		/// </summary>
		/// <returns>the xml transaction frame</returns>
		public override BaseTransactionInfo ConvertTransactionRequest(CWChannel channel, string invokeId, string strXMLDoc)
		{
			return null;
		}

		/// <summary>
		/// Converts a transaction response frame
		/// </summary>
		/// <param name="TInfo">transaction info</param>
		/// <returns>if convert successful true (FALSE otherwise)</returns>
		public override bool ConvertTransactionResponse(BaseTransactionInfo TInfo)
		{
			return true;
		}

		/// <summary>
		/// HART specific: Overriden: Builds the xml transaction frame
		/// </summary>
		/// <returns>the xml transaction frame</returns>
		public virtual bool TransactionRequest(CWChannel Channel, string invokeId, long command, byte[] data)
		{
			bool bRetVal = false;

			if (Channel != null)
			{
				string strFrame = BuildHARTTransactionFrame(command, data, CommModule.CommunicationReference);
			}
			return bRetVal;
		}

		/// <summary>
		/// Converts a transaction rejection frame
		/// </summary>
		/// <param name="TInfo">transaction info</param>
		/// <returns>if convert successful true (FALSE otherwise)</returns>
		public override bool ConvertFailedTransactionResponse(BaseTransactionInfo TInfo, COMMUNICATION_ERROR error)
		{
			// The tag, error code and descriptor are written with default or empty values. Only
			// the error kind comes from the caller.
			TInfo.FieldbusFrameResponse = "<?xml version=\"1.0\"?>" + _strXMLHARTCommunicationSchema + CWBaseXMLConverter.GetCommErrorTag(error, _strHARTDefaultTag, "", "") + "</FDT>";
			return true;
		}

		/// <summary>
		/// Analyses a fieldbus frame and fills DataResponse in the transaction info
		/// </summary>
		/// <param name="TBaseInfo">a TransactionInfo</param>
		/// <returns>true/false</returns>
		public override bool ConvertIFdtCommunicationEvent_OnTransactionResponse(BaseTransactionInfo TBaseInfo)
		{
			HARTTransactionInfo TInfo = (HARTTransactionInfo)TBaseInfo;

			bool bRetVal = false;

			try
			{
				string strByteArray = "";
				// search the data byte array
				XmlSeeker seeker = new XmlSeeker(TInfo.FieldbusFrameResponse);
				XmlNode node = seeker.SelectSingleNode("//x:FDT/x:DataExchangeResponse/fdt:CommunicationData/@byteArray");
				// A reply without CommunicationData leaves the string empty, and that empty string
				// is what gets converted into DataResponse.
				if (node != null)
					strByteArray = node.Value;
				TInfo.DataResponse = BaseFunctions.ConvertStringToByteArray(strByteArray);

				node = seeker.SelectSingleNode("//x:FDT/x:DataExchangeResponse/x:Status/x:CommandResponse/@value");
				// CommandResponse and DeviceStatus are only written when present, so a reply
				// without them keeps whatever values the transaction already held.
				if (node != null)
					TInfo.CommandResponse = Convert.ToInt32(node.Value);

				// search the device status byte
				node = seeker.SelectSingleNode("//x:FDT/x:DataExchangeResponse/x:Status/@deviceStatus");
				// Convert.ToByte throws for values above 255 or non-numeric text. The catch below
				// then returns false, and fields assigned before the throw keep their new values.
				if (node != null)
					TInfo.DeviceStatus = Convert.ToByte(node.Value);

				// search for commError if any
				TInfo.CommError = COMMUNICATION_ERROR.NONE;
				// CommunicationError is looked for directly under FDT, not inside
				// DataExchangeResponse, which matches the frames built by
				// ConvertFailedTransactionResponse and BuildHARTCommunicationErrorElementFrame.
				node = seeker.SelectSingleNode("//x:FDT/fdt:CommunicationError/@communicationError");
				if (node != null)
				{
					switch (node.InnerText)
					{
						case ("abort"):
							TInfo.CommError = COMMUNICATION_ERROR.ABORT;
							break;
						case ("busy"):
							TInfo.CommError = COMMUNICATION_ERROR.BUSY;
							break;
						case ("invalidCommunicationReference"):
							TInfo.CommError = COMMUNICATION_ERROR.INVALID_COMMREF;
							break;
						case ("noConnection"):
							TInfo.CommError = COMMUNICATION_ERROR.NO_CONNECTION;
							break;
						case ("noParallelServices"):
							TInfo.CommError = COMMUNICATION_ERROR.NO_PARALLEL_SERVICE;
							break;
						case ("noPendingRequest"):
							TInfo.CommError = COMMUNICATION_ERROR.NO_PENDING_REQUEST;
							break;
						case ("timeout"):
							TInfo.CommError = COMMUNICATION_ERROR.TIMEOUT;
							break;
						case ("dtmSpecific"):
							TInfo.CommError = COMMUNICATION_ERROR.DTM_SPECIFIC;
							break;
						// Any error text not listed above, including a different letter case, is
						// reported as UNKNOWN_ERROR, not dropped.
						default:
							TInfo.CommError = COMMUNICATION_ERROR.UNKNOWN_ERROR;
							break;
					}
				}
				bRetVal = true;
			}
			catch (Exception ex)
			{
				CommModule.Tracer.Exception(Tracer.TRACE_MODULE.FDT, ex);
			}

			return bRetVal;
		}

		#region FDT Specific Methods
		/// <summary>
		/// Returns the CommunicationReference from an xml datastring
		/// </summary>
		/// <param name="strXMLTransactionDoc">the xml datastream</param>
		/// <returns>string containing the CommunicationReference attribute</returns>
		public override string GetCommRefInTransaction(string strXMLTransactionDoc)
		{
			string strCommRef = "";
			XmlSeeker seeker = new XmlSeeker(strXMLTransactionDoc);
			XmlNode node = seeker.SelectSingleNode("//x:FDT/x:DataExchangeRequest/@communicationReference");
			if (node != null)
			{
				// For an attribute node InnerXml is its value. When the attribute is missing the
				// result is an empty string, not null.
				strCommRef = node.InnerXml;
			}
			return strCommRef;
		}

		/// <summary>
		/// Builds the xml transaction frame
		/// </summary>
		/// <param name="command">the HART command number</param>
		/// <param name="data">the request data</param>
		/// <param name="communicationReference">the communication reference</param>
		/// <returns>the build xml transaction frame</returns>
		public string BuildHARTTransactionFrame(long command, byte[] data, string communicationReference)
		{
			string strXMLTransaction = "<?xml version=\"1.0\"?>";
			strXMLTransaction += _strXMLHARTCommunicationSchema;
			// The command number is written in decimal, so command 48 becomes commandNumber="48".
			strXMLTransaction += "<DataExchangeRequest commandNumber=\"" + Convert.ToString(command) +
				"\" communicationReference=\"" + communicationReference + "\">";
			// The CommunicationData element is always written, with an empty byteArray when there
			// is no data, so the request frame always has the same shape.
			if (data != null)
				strXMLTransaction += "<fdt:CommunicationData byteArray=\"" + BaseFunctions.ConvertByteArrayToString(data) + "\"/>";
			else
				strXMLTransaction += "<fdt:CommunicationData byteArray=\"\"/>";
			strXMLTransaction += "</DataExchangeRequest>";
			strXMLTransaction += "</FDT>";

			return strXMLTransaction;
		}

		/// <summary>
		/// Builds a ConnectResponse frame witch all its data
		/// </summary>
		/// <param name="strTag">HARTShortTag</param>
		/// <param name="strPreambleCount">Count</param>
		/// <param name="strPrimaryMaster">Master</param>
		/// <param name="strCommunicationReference">Reference</param>
		/// <param name="byLongAddress">LongAddress</param>
		/// <param name="strShortAddress">ShortAddress</param>
		/// <returns>The response frame</returns>
		public static string BuildHARTConnectResponseFrame(string strTag, string strPreambleCount, string strPrimaryMaster,
			string strCommunicationReference, byte[] byLongAddress, string strShortAddress)
		{
			string strConnectResponse; ;
			// The attributes come first, then the LongAddress and ShortAddress elements in that
			// order. A null argument leaves out its attribute or element.
			strConnectResponse = "<?xml version=\"1.0\"?>"
				+ _strXMLHARTCommunicationSchema
				+ "<ConnectResponse" + BuildHARTTagAttributeFrame(strTag) + BuildHARTPreambleCountAttributeFrame(strPreambleCount) + BuildHARTPrimaryMasterAttributeFrame(strPrimaryMaster) + BuildHARTCommunicationReferenceAttributeFrame(strCommunicationReference) + ">"
				+ BuildHARTLongAddressElementFrame(byLongAddress)
				+ BuildHARTShortAddressElementFrame(strShortAddress)
				+ "</ConnectResponse>"
				+ "</FDT>";

			return strConnectResponse;
		}

		/// <summary>
		/// Builds a DisConnectResponse frame
		/// </summary>
		/// <param name="strCommunicationReference">Communication reference</param>
		/// <returns>The response frame</returns>
		public static string BuildHARTDisconnectResponseFrame(string strCommunicationReference)
		{
			string strDisconnectResponse; ;
			strDisconnectResponse = "<?xml version=\"1.0\"?>"
				+ _strXMLHARTCommunicationSchema
				+ "<DisconnectResponse" + BuildHARTCommunicationReferenceAttributeFrame(strCommunicationReference) + ">"
				+ "</DisconnectResponse>"
				+ "</FDT>";
			return strDisconnectResponse;
		}

		/// <summary>
		/// Builds a HART DataExchangeResponse frame
		/// </summary>
		/// <param name="strCommandNumber">Command number</param>
		/// <param name="strCommunicationReference">Communication reference</param>
		/// <param name="strByteArray">ByteArray</param>
		/// <param name="strDeviceStatus">Device Status</param>
		/// <param name="strValue">Status value</param>
		/// <returns>The response frame</returns>
		public static string BuildHARTDataExchangeResponseFrame(string strCommandNumber, string strCommunicationReference, string strByteArray, string strDeviceStatus, string strValue)
		{
			string strDataExchangeResponse; ;
			// Both strCommandNumber and strCommunicationReference may be null and their attributes
			// are then left out. strValue has to be a decimal byte, because
			// BuildStatusElementFrame converts it.
			strDataExchangeResponse = "<?xml version=\"1.0\"?>"
				+ _strXMLHARTCommunicationSchema
				+ "<DataExchangeResponse" + BuildHARTCommandNumberAttributeFrame(strCommandNumber) + BuildHARTCommunicationReferenceAttributeFrame(strCommunicationReference) + ">"
				+ BuildCommunicationDataElementFrame(strByteArray)
				+ BuildStatusElementFrame(strDeviceStatus, strValue)
				+ "</DataExchangeResponse>"
				+ "</FDT>";

			return strDataExchangeResponse;
		}

		/// <summary>
		/// Builds a HART CommunicationError frame
		/// </summary>
		/// <param name="eCommunicationError">Communication error enumeration</param>
		/// <param name="strTag">Tag</param>
		/// <param name="strErrorCode">Error code</param>
		/// <param name="strDescriptor">Descriptor</param>
		/// <returns>The response frame</returns>
		public static string BuildHARTCommunicationErrorElementFrame(COMMUNICATION_ERROR eCommunicationError, string strTag, string strErrorCode, string strDescriptor)
		{
			string strCommunicationError;
			// Unlike the other error frame, this one takes the tag, error code and descriptor from
			// the caller.
			strCommunicationError = "<?xml version=\"1.0\"?>"
				+ _strXMLHARTCommunicationSchema
				+ CWBaseXMLConverter.GetCommErrorTag(eCommunicationError, strTag, strErrorCode, strDescriptor)
				+ "</FDT>";

			return strCommunicationError;
		}

		/// <summary>
		/// Builds a HARTAbortElement frame
		/// </summary>
		/// <param name="sCommRef">Communication reference</param>
		/// <returns>The response frame</returns>
		public static string BuildHARTAbortElementFrame(string sCommRef)
		{
			// The Abort element has no child content and only carries the communication reference
			// attribute, which is left out when sCommRef is null.
			string strAbortFrame = "<?xml version=\"1.0\"?>"
				+ _strXMLHARTCommunicationSchema
				+ "<Abort" + BuildHARTCommunicationReferenceAttributeFrame(sCommRef) + ">"
				+ "</Abort>"
				+ "</FDT>";

			return strAbortFrame;
		}

		//************************************************************************************************************************
		// Frame index
		//************************************************************************************************************************

		/// <summary>
		/// Builds a HART ConnectRequest frame
		/// </summary>
		/// <param name="strTag">HARTShortTag</param>
		/// <param name="strPreambleCount">Count</param>
		/// <param name="strPrimaryMaster">Master</param>
		/// <param name="strLongFrameRequired">Required</param>
		/// <param name="byLongAddress">LongAddress</param>
		/// <param name="strShortAddress">ShortAddress</param>
		/// <returns>The response frame</returns>
		private string BuildHARTConnectRequestFrame(string strTag, string strPreambleCount, string strPrimaryMaster,
			string strLongFrameRequired, byte[] byLongAddress, string strShortAddress)
		{
			string strConnectRequest; ;
			strConnectRequest = "<?xml version=\"1.0\"?>"
				+ _strXMLHARTCommunicationSchema
				+ "<ConnectRequest" + BuildHARTTagAttributeFrame(strTag) + BuildHARTPreambleCountAttributeFrame(strPreambleCount) + BuildHARTPrimaryMasterAttributeFrame(strPrimaryMaster) + BuildHARTLongFrameRequiredAttributeFrame(strLongFrameRequired) + ">"
				+ BuildHARTLongAddressElementFrame(byLongAddress)
				+ BuildHARTShortAddressElementFrame(strShortAddress)
				+ "</ConnectRequest>"
				+ "</FDT>";

			return strConnectRequest;
		}

		/// <summary>
		/// Builds a DisconnectRequest frame
		/// </summary>
		/// <param name="strCommunicationReference">Communication reference</param>
		/// <returns>The response frame</returns>
		private string BuildHARTDisconnectRequestFrame(string strCommunicationReference)
		{
			string strDisconnectRequest; ;
			strDisconnectRequest = "<?xml version=\"1.0\"?>"
				+ _strXMLHARTCommunicationSchema
				+ "<DisconnectRequest" + BuildHARTCommunicationReferenceAttributeFrame(strCommunicationReference) + ">"
				+ "</DisconnectRequest>"
				+ "</FDT>";

			return strDisconnectRequest;
		}

		/// <summary>
		/// Builds LongAddress element frame
		/// </summary>
		/// <param name="byLongAddress">LongAddress</param>
		/// <returns>The element frame</returns>
		private static string BuildHARTLongAddressElementFrame(byte[] byLongAddress)
		{
			string strLongAddressElement = "";
			if (byLongAddress != null)
			{
				// byLongAddress must hold at least five bytes or the indexing throws. Bytes after
				// the fifth are ignored. Each byte is written as a decimal number, so 0x1A becomes
				// "26".
				strLongAddressElement = "<LongAddress"
					+ " manufacturerId=\"" + byLongAddress[0].ToString() + "\""
					+ " deviceTypeId=\"" + byLongAddress[1].ToString() + "\""
					+ " address1=\"" + byLongAddress[2].ToString() + "\""
					+ " address2=\"" + byLongAddress[3].ToString() + "\""
					+ " address3=\"" + byLongAddress[4].ToString() + "\""
					+ "/>";
			}
			return strLongAddressElement;
		}

		/// <summary>
		/// Builds LShortAddress element frame
		/// </summary>
		/// <param name="strShortAddress">ShortAddress</param>
		/// <returns>The element frame</returns>
		private static string BuildHARTShortAddressElementFrame(string strShortAddress)
		{
			string strShortAddressElement = "";
			// A null short address leaves out the element.
			if (strShortAddress != null)
			{
				strShortAddressElement = "<ShortAddress"
					+ " shortAddress=\"" + strShortAddress + "\""
					+ "/>";
			}
			return strShortAddressElement;
		}

		//************************************************************************************************************************
		// Attribute index
		//************************************************************************************************************************
		/// <summary>
		/// shortTag HART attribute
		/// </summary>
		/// <param name="strTag">the tag string</param>
		/// <returns>the build frame</returns>
		private static string BuildHARTTagAttributeFrame(string strTag)
		{
			// A null value leaves the attribute out entirely, while any non-null value, even an
			// empty one, writes it. All the attribute builders below follow the same rule.
			string strTagAttribute = "";
			if (strTag != null)
			{
				strTagAttribute = " fdt:tag=\"" + strTag + "\"";
			}
			return strTagAttribute;
		}

		/// <summary>
		/// preambleCount HART attribute
		/// </summary>
		/// <param name="strPreambleCount">the preambleCount string</param>
		/// <returns>the build frame</returns>
		private static string BuildHARTPreambleCountAttributeFrame(string strPreambleCount)
		{
			string strPreambleCountAttribute = "";
			if (strPreambleCount != null)
			{
				strPreambleCountAttribute = " preambleCount=\"" + strPreambleCount + "\"";
			}
			return strPreambleCountAttribute;
		}

		/// <summary>
		/// primaryMaster HART attribute
		/// </summary>
		/// <param name="strPrimaryMaster">the primaryMaster string</param>
		/// <returns>the build frame</returns>
		private static string BuildHARTPrimaryMasterAttributeFrame(string strPrimaryMaster)
		{
			string strPrimaryMasterAttribute = "";
			if (strPrimaryMaster != null)
			{
				strPrimaryMasterAttribute = " primaryMaster=\"" + strPrimaryMaster + "\"";
			}
			return strPrimaryMasterAttribute;
		}

		/// <summary>
		/// longFrameRequired HART attribute
		/// </summary>
		/// <param name="strLongFrameRequired">the longFrameRequired string</param>
		/// <returns>the build frame</returns>
		private static string BuildHARTLongFrameRequiredAttributeFrame(string strLongFrameRequired)
		{
			string strLongFrameRequiredAttribute = "";
			if (strLongFrameRequired != null)
			{
				strLongFrameRequiredAttribute = " longFrameRequired=\"" + strLongFrameRequired + "\"";
			}
			return strLongFrameRequiredAttribute;
		}

		/// <summary>
		/// communicationReference HART attribute
		/// </summary>
		/// <param name="strCommunicationReference">the communicationReference string</param>
		/// <returns>the build frame</returns>
		private static string BuildHARTCommunicationReferenceAttributeFrame(string strCommunicationReference)
		{
			string strCommunicationReferenceAttribute = "";
			if (strCommunicationReference != null)
			{
				strCommunicationReferenceAttribute = " communicationReference=\"" + strCommunicationReference + "\"";
			}
			return strCommunicationReferenceAttribute;
		}

		/// <summary>
		/// commandNumber HART attribute
		/// </summary>
		/// <param name="strCommandNumber">the commandNumber string</param>
		/// <returns>the build frame</returns>
		private static string BuildHARTCommandNumberAttributeFrame(string strCommandNumber)
		{
			string strCommandNumberAttribute = "";
			if (strCommandNumber != null)
			{
				strCommandNumberAttribute = " commandNumber=\"" + strCommandNumber + "\"";
			}
			return strCommandNumberAttribute;
		}

		/// <summary>
		/// Builds Status element frame
		/// </summary>
		/// <param name="strDeviceStatus">Device status</param>
		/// <param name="strValue">Value</param>
		/// <returns>The element frame</returns>
		private static string BuildStatusElementFrame(string strDeviceStatus, string strValue)
		{
			string strStatusElement;

			// The deviceStatus attribute is left out when strDeviceStatus is null, but the Status
			// element itself is always written.
			strStatusElement = "<Status" + BuildDeviceStatusAttributeFrame(strDeviceStatus) + ">";
			// strValue chooses the child element by range, not by a single bit: 128 to 255 gives
			// CommunicationStatus and 0 to 127 gives CommandResponse (for example "200" goes to
			// CommunicationStatus and "5" to CommandResponse). A non-numeric value or one above
			// 255 throws here. A null value converts to 0, so it takes the CommandResponse branch,
			// which then writes no child element.
			if (Convert.ToByte(strValue, 10) >= _cbyCommunicationStatusMask)
			{
				strStatusElement += BuildCommunicationStatusElementFrame(strValue);
			}
			else
			{
				strStatusElement += BuildCommandResponseElementFrame( strValue );
			}
			strStatusElement += "</Status>";

			return strStatusElement;
		}

		/// <summary>
		/// deviceStatus HART attribute
		/// </summary>
		/// <param name="strDeviceStatus">the deviceStatus string</param>
		/// <returns>the build frame</returns>
		private static string BuildDeviceStatusAttributeFrame(string strDeviceStatus)
		{
			string strDeviceStatusAttribute = "";
			if (strDeviceStatus != null)
			{
				strDeviceStatusAttribute = " deviceStatus=\"" + strDeviceStatus + "\"";
			}
			return strDeviceStatusAttribute;
		}

		/// <summary>
		/// value attribute for CommunicationStatus element
		/// </summary>
		/// <param name="strValue">the Status value</param>
		/// <returns>the build frame</returns>
		private static string BuildCommunicationStatusElementFrame(string strValue)
		{
			string strCommunicationStatus = "";
			if (strValue != null)
			{
				strCommunicationStatus = "<CommunicationStatus value=\"" + strValue + "\"/>";
			}
			return strCommunicationStatus;
		}

		/// <summary>
		/// value attribute for CommandResponse element
		/// </summary>
		/// <param name="strValue">the Status value</param>
		/// <returns>the build frame</returns>
		private static string BuildCommandResponseElementFrame(string strValue)
		{
			string strCommandResponse = "";
			if (strValue != null)
			{
				strCommandResponse = "<CommandResponse value=\"" + strValue + "\"/>";
			}
			return strCommandResponse;
		}
		#endregion
	}
}
