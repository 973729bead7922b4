using GenericBase.BaseClasses;
using GenericBase.Channel;

namespace GenericBase.Communication
{
	/// <summary>
	/// A HART transaction contains information about a specific transaction. This information will
	/// be filled already during the unmarshalling process. This is FDT 1.2 specific part of the
	/// code. Later versions split the request and response code from the converter
	/// </summary>
	public class HARTTransactionInfo : BaseTransactionInfo {
        /// <summary>
		/// Constructor with a prepared fieldbus document
		/// </summary>
		public HARTTransactionInfo(CWChannel channel, string invokeId, long command, string fieldBusDoc) {
			// Keeps a prepared fieldbus document as the request. No communication reference or
			// context information is set by this constructor.
			InvokeID = invokeId;
			Channel = channel;
			FieldbusFrameRequest = fieldBusDoc;
			Command = command;
			// The response code and device status start at zero until a response fills them in.
			CommandResponse = 0;
			DeviceStatus = 0;
			DataRequest = null;
			DataResponse = null;
		}

        /// <summary>
		/// Constructor with a prepared fieldbus document and context information
        /// </summary>
        public HARTTransactionInfo(CWChannel channel, string invokeId, long command, string fieldBusDoc, BaseContextInfo contextInfo)
        {
            InvokeID = invokeId;
            Channel = channel;
            // Same as the constructor above, with the context information added; no communication
            // reference is set.
            ContextInfo = contextInfo;
            FieldbusFrameRequest = fieldBusDoc;
            Command = command;
            CommandResponse = 0;
            DeviceStatus = 0;
            DataRequest = null;
            DataResponse = null;
        }

        /// <summary>
		/// Constructor with communication reference and command
        /// </summary>
        public HARTTransactionInfo(CWChannel channel, string invokeId, string commRef, long command)
        {
            InvokeID = invokeId;
            Channel = channel;
            CommRef = commRef;
            // No prepared document is given, so the request frame starts empty.
            FieldbusFrameRequest = "";
            Command = command;
            CommandResponse = 0;
            DeviceStatus = 0;
            DataRequest = null;
            DataResponse = null;
        }

        /// <summary>
		/// Constructor with communication reference, command and context information
        /// </summary>
        public HARTTransactionInfo( CWChannel channel, string invokeId, string commRef, long command, BaseContextInfo contextInfo)
        {
            InvokeID = invokeId;
            Channel = channel;
            ContextInfo = contextInfo;
            CommRef = commRef;
            FieldbusFrameRequest = "";
            Command = command;
            CommandResponse = 0;
            DeviceStatus = 0;
            DataRequest = null;
            DataResponse = null;
        }

        /// <summary>
		/// Constructor with communication reference, command and request data
        /// </summary>
        public HARTTransactionInfo(CWChannel uChannel, string strInvokeId, string strCommRef, long lCommand, byte[] byDataRequest)
        {
            InvokeID = strInvokeId;
            Channel = uChannel;
            CommRef = strCommRef;
            FieldbusFrameRequest = "";
            Command = lCommand;
            CommandResponse = 0;
            DeviceStatus = 0;
            // The request bytes are kept by reference, so changes the caller makes to the array
            // later are seen here.
            DataRequest = byDataRequest;
            DataResponse = null;
        }

        /// <summary>
		/// Constructor with communication reference, command, request data and context information
        /// </summary>
        public HARTTransactionInfo(CWChannel channel, string invokeId, string commRef, long command, byte[] data, BaseContextInfo contextInfo)
        {
            InvokeID = invokeId;
            Channel = channel;
            ContextInfo = contextInfo;
            CommRef = commRef;
            FieldbusFrameRequest = "";
            Command = command;
            CommandResponse = 0;
            DeviceStatus = 0;
            DataRequest = data;
            DataResponse = null;
        }

        /// <summary>
        /// Property to return/set the HART command
        /// </summary>
        public long Command { get; set; }

        /// <summary>
        /// Property to return/set the HART command response code
        /// </summary>
        public long CommandResponse { get; set; }

        /// <summary>
        /// Propoerty to return/set the HART device status
        /// </summary>
        public byte DeviceStatus { get; set; }

        /// <summary>
        /// Property to return/set the HART response data
        /// </summary>
        public byte[] DataResponse { get; set; }

        /// <summary>
        /// Property to return/set the HART request data
        /// </summary>
        public byte[] DataRequest { get; set; }
	}
}
