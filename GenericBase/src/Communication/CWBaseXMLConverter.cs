/*
 * Declares the abstract contract for turning communication-component calls into FDT XML documents
 * and parsing the XML replies back, with one subclass per protocol. A converter is bound to its
 * communication module and channel through InitializeComponents before use. The shared parsing
 * helpers report exceptions through that module's tracer, so they must run between
 * InitializeComponents and ReleaseComponents. The virtual helpers read connect, disconnect and
 * abort replies by XPath with the x and fdt prefixes. The static GetCommErrorTag and
 * BuildCommunicationDataElementFrame build fragments that subclasses splice into whole documents.
 */
using Jigfdt.Fdt100;
using GenericBase.BaseClasses;
using GenericBase.BaseClasses.Xml;
using GenericBase.Channel;

namespace GenericBase.Communication
{
	/// <summary>
	/// Base class for XML converters, converting communication component 
	/// callback calls into Communication Server calls
	/// </summary>
	public abstract class CWBaseXMLConverter {
		public abstract string ProtocolId();
		public abstract string ConnectRequest();
		public abstract string DisconnectRequest();
		public abstract string GetCommRefInTransaction(string strXMLTransactionDoc);
		public abstract string ConvertConnectResponse(bool bResult,BaseConnectInfo CInfo);
		public abstract string ConvertDisconnectResponse(bool bResult, BaseConnectInfo CInfo);
		public abstract bool ConvertTransactionRequest(BaseTransactionInfo TInfo);
		public abstract bool ConvertTransactionResponse(BaseTransactionInfo TInfo);
		public abstract BaseTransactionInfo ConvertTransactionRequest(CWChannel channel, string invokeId, string strXMLDoc);
		public abstract bool ConvertFailedTransactionResponse(BaseTransactionInfo TInfo, COMMUNICATION_ERROR error);

		protected CWBaseXMLConverter() {}
		/// <summary>
		/// Set only by InitializeComponents and cleared by ReleaseComponents; subclasses read the
		/// bus address and communication reference from it while building frames.
		/// </summary>
		protected CWBaseComm CommModule {
			get;
			private set;
		}

        private CWChannel m_Channel = null;

		protected XmlValidater _XmlValidater;

		public XmlValidater XmlValidater {
			get { return _XmlValidater; }
		}

		public void InitializeComponents(CWBaseComm CommModule, CWChannel Channel ) {
			this.CommModule = CommModule; 
            m_Channel = Channel;
		}

		/// <summary>
		/// Clears only the module reference and leaves the channel in place; call
		/// InitializeComponents again before any method that traces or reads the module.
		/// </summary>
		public void ReleaseComponents() {
			CommModule=null;
		}

		public virtual bool SupportsProtocolId( string protocolId ) {
			return false;
		}

		/// <summary>
		/// Returns true and sets CommRef only when the ConnectResponse has a communicationReference
		/// attribute that differs from the literal compared below; otherwise CommRef keeps the
		/// caller's value. Parse and XPath exceptions are traced and give false.
		/// </summary>
		public virtual bool ConvertIFdtCommunicationEvent_OnConnectResponse(string response, ref string CommRef) {
			bool OK = false;
			try{
				XmlSeeker ocXmlSeeker = new XmlSeeker(response);
				System.Xml.XmlNode node = ocXmlSeeker.SelectSingleNode("//x:FDT/x:ConnectResponse/@communicationReference");
				if (node != null && node.Value != "00000000-0000-0000-0000-000000000000"){
					CommRef = node.Value;
					OK = true;
				}
			}
			catch(System.Exception exception) {
				CommModule.Tracer.Exception(Tracer.TRACE_MODULE.FDT, exception);
			}
			return OK;
		}

		/// <summary>
		/// Reports success unless the response contains an fdt:FDTCommunicationError element;
		/// because retCode starts true, a response that cannot be parsed is traced and still counts
		/// as success.
		/// </summary>
		public virtual bool ConvertIFdtCommunicationEvent_OnDisconnectResponse(string response){
			bool retCode = true;
			try{
				XmlSeeker ocXmlSeeker = new XmlSeeker(response);
				System.Xml.XmlNode node = ocXmlSeeker.SelectSingleNode("//x:FDT/fdt:FDTCommunicationError");
				if (node!=null){
					retCode = false;
				}
			}
			catch(System.Exception exception) {
				CommModule.Tracer.Exception(Tracer.TRACE_MODULE.FDT, exception);
			}
			return retCode;
		}


		public virtual bool ConvertIFdtCommunicationEvent_OnTransactionResponse(BaseTransactionInfo TInfo) {
			return true;
		}

		public virtual BaseConnectInfo ConvertConnectRequest(IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame) {
			return new BaseConnectInfo(callBack, invokeId, fieldbusFrame);
		}

		/// <summary>
		/// Returns the DisconnectRequest's communicationReference, or an empty string when the
		/// attribute is absent; malformed XML is not caught here and reaches the caller.
		/// </summary>
		public virtual string GetCommRefInDisconnect(string strXMLDisconnectDoc){
			string commRef = "";
			XmlSeeker ocXmlSeeker = new XmlSeeker(strXMLDisconnectDoc);
			System.Xml.XmlNode node = ocXmlSeeker.SelectSingleNode("//x:FDT/x:DisconnectRequest/@communicationReference");
			if (node!=null){
				commRef = node.InnerXml;
			}
			return commRef;
		}

		public virtual string GetCommRefInAbort(string strXMLAbortDoc){
			string commRef = "";
			XmlSeeker ocXmlSeeker = new XmlSeeker(strXMLAbortDoc);
			System.Xml.XmlNode node = ocXmlSeeker.SelectSingleNode("//x:FDT/x:Abort/@communicationReference");
			if (node!=null){
				commRef = node.InnerXml;
			}
			return commRef;
		}

		public virtual BaseConnectInfo ConvertDisconnectRequest(BaseConnectInfo CInfo){
			return null;
		}

		/// <summary>
		/// Builds a self-closing fdt:CommunicationError element; any value outside the listed
		/// cases, like UNKNOWN_ERROR, is written as unknownError. tag is always written, even when
		/// empty, while errorCode and descriptor are added only when non-null and non-empty.
		/// Example: (TIMEOUT, "", "12", null) gives &lt;fdt:CommunicationError
		/// communicationError="timeout" tag="" errorCode="12"/&gt;.
		/// </summary>
		public static string GetCommErrorTag(COMMUNICATION_ERROR error, string strTag, string strErrorCode, string strDescriptor) {
			string strResult;
			strResult="<fdt:CommunicationError communicationError=\"";

			switch (error) {
				case COMMUNICATION_ERROR.ABORT: 
					strResult = strResult + "abort";
					break;
				case COMMUNICATION_ERROR.BUSY: 
					strResult = strResult + "busy";
					break;
				case COMMUNICATION_ERROR.DTM_SPECIFIC: 
					strResult = strResult + "dtmSpecific";
					break;
				case COMMUNICATION_ERROR.INVALID_COMMREF: 
					strResult = strResult + "invalidCommunicationReference";
					break;
				case COMMUNICATION_ERROR.NO_CONNECTION: 
					strResult = strResult + "noConnection";
					break;
				case COMMUNICATION_ERROR.NO_PARALLEL_SERVICE: 
					strResult = strResult + "noParallelServices";
					break;
				case COMMUNICATION_ERROR.NO_PENDING_REQUEST: 
					strResult = strResult + "noPendingRequest";
					break;
				case COMMUNICATION_ERROR.TIMEOUT: 
					strResult = strResult + "timeout";
					break;
				case COMMUNICATION_ERROR.UNKNOWN_ERROR: 
					strResult = strResult + "unknownError";
					break;
				default :
					strResult = strResult + "unknownError";
					break;
			}
			
			strResult = strResult + "\"";
			strResult = strResult + " tag=\"" + strTag + "\"";
			if (strErrorCode != null && strErrorCode.Length>0) {
				strResult = strResult + " errorCode=\"" + strErrorCode + "\"";
			}
			if (strDescriptor != null && strDescriptor.Length>0) {
				strResult = strResult + " descriptor=\"" + strDescriptor + "\"";
			}
			strResult = strResult + "/>";
			
			return strResult;
		}

		/// <summary>
		/// Returns an empty string for null so callers can concatenate without a check; an empty
		/// string still yields the element with byteArray="".
		/// </summary>
		protected static string BuildCommunicationDataElementFrame(string strByteArray)
		{
			string strResult = "";

			if (strByteArray != null)
			{
				strResult = "<fdt:CommunicationData byteArray=\"" + strByteArray + "\"/>";
			}

			return strResult;
		}

	}
}
