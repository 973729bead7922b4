using System;
using GenericBase.Channel;
using GenericBase.BaseClasses;

namespace GenericBase.Communication
{
    /// <summary>
    /// Base class for processing fieldbus frames
    /// </summary>
	public class BaseTransactionInfo
	{
		/// <summary>
		/// No constructor assigns Type, so it keeps the default value of TRANSACTION_TYPE until a
		/// caller sets it.
		/// </summary>
		public BaseTransactionInfo()
		{
			FieldbusFrameRequest = "";
			FieldbusFrameResponse = "";
			// Each transaction gets a fresh GUID invoke ID unless the caller passes one through
			// another overload.
			InvokeID = Guid.NewGuid().ToString();
			Channel = null;
			ContextInfo = null;
			CommRef = "";
            // Every overload starts CommError at NONE, so a transaction that was never processed
            // shows no error.
            CommError = GenericBase.BaseClasses.COMMUNICATION_ERROR.NONE;
		}

        /// <summary>
        /// Constructor for creating a communication request
        /// This constructor can be used for transactions to the PC or to the fieldbus
        /// </summary>
        /// <param name="FieldbusFrame">Request frame</param>
		public BaseTransactionInfo(string FieldbusFrame)
		{
			FieldbusFrameRequest = FieldbusFrame;
			// Every overload starts the response as an empty string rather than null, whatever
			// request frame is given.
			FieldbusFrameResponse = "";
			InvokeID = Guid.NewGuid().ToString();
			Channel = null;
			ContextInfo = null;
			CommRef = "";
            CommError = GenericBase.BaseClasses.COMMUNICATION_ERROR.NONE;
        }

        /// <summary>
        /// Constructor overloading to be able to specify the InvokeID
        /// This constructor can be used for transactions to the PC or to the fieldbus
        /// </summary>
        /// <param name="invokeId">Unique identifier for the transaction</param>
        /// <param name="FieldbusFrame">Request frame</param>
		public BaseTransactionInfo(string invokeId, string FieldbusFrame)
		{
			FieldbusFrameRequest = FieldbusFrame;
			FieldbusFrameResponse = "";
			// The caller's invokeId is used as given, with no check for null, empty or duplicates,
			// so uniqueness is up to the caller.
			InvokeID = invokeId;
			Channel = null;
			ContextInfo = null;
			CommRef = "";
            CommError = GenericBase.BaseClasses.COMMUNICATION_ERROR.NONE;
        }

        /// <summary>
        /// Constructor overloading to specify the channel
        /// This constructor must be used for transactions to the fieldbus and will add the frame to the selected channel
        /// in the transaction stack
        /// </summary>
		/// <param name="Channel">Communication channel</param>
        /// <param name="invokeId">Unique identifier for the transaction</param>
        /// <param name="FieldbusFrame">Request frame</param>
		public BaseTransactionInfo(CWChannel Channel, string invokeId, string FieldbusFrame)
		{
			FieldbusFrameRequest = FieldbusFrame;
			FieldbusFrameResponse = "";
			InvokeID = invokeId;
			// The qualifier "this." is required here because the parameter named Channel hides the
			// property of the same name.
			this.Channel = Channel;
			ContextInfo = null;
			CommRef = "";
            CommError = GenericBase.BaseClasses.COMMUNICATION_ERROR.NONE;
        }

        /// <summary>
        /// Constructor overloading to specify the channel and additional context information
        /// This constructor must be used for transactions to the fieldbus and will add the frame to the selected channel
        /// in the transaction stack
        /// </summary>
        /// <param name="Channel">Communication channel</param>
        /// <param name="invokeId">Unique identifier for the transaction</param>
        /// <param name="FieldbusFrame">Request frame</param>
        /// <param name="contextInfo">Additional context information subclass of BaseContextInfo</param>
        public BaseTransactionInfo(CWChannel Channel, string invokeId, string FieldbusFrame, BaseContextInfo contextInfo)
        {
			FieldbusFrameRequest = FieldbusFrame;
			FieldbusFrameResponse = "";
            InvokeID = invokeId;
			this.Channel = Channel;
            // The context object is stored by reference, so later changes to the passed object are
            // visible through this transaction.
            this.ContextInfo = contextInfo;
			CommRef = "";
            CommError = GenericBase.BaseClasses.COMMUNICATION_ERROR.NONE;
        }

        /// <summary>
        /// Defines the type of transaction.
        /// Standard transactions to the PC or to the fieldbus are processed throug the transaction engine and a send event will
        /// be send when the frame is send over the fieldbus.
        /// PC Only transactions do not go through the transaction engine, thus no send event will be send, furthermore external businessobjects can
        /// bypass the transaction engine altogether. An example is the Tibbo Bybox TCP/IP MODBUS server, where the MODBUS Request object is set to pc only
        /// and the communication DTM is connected directly to the device using a TCP Comm Object, no Packing box is needed in this situation.
        /// </summary>
        public TRANSACTION_TYPE Type { get; set; }
        /// <summary>
        /// Unique identifier per transaction.
        /// </summary>
        public string InvokeID { get; set; }

        /// <summary>
        /// Frame in the default request format. The DTM uses this frame to send to the device.
        /// </summary>
        public string FieldbusFrameRequest { get; set; }
        /// <summary>
        /// Frame in the default response format. The businessobject must decode this frame.
        /// </summary>
        public string FieldbusFrameResponse { get; set; }
        /// <summary>
        /// Unique communication ID used by the communicationDTM to identify communication events or transactions
        /// from other communicationDTMs
        /// </summary>
        public string CommRef { get; set; }
        /// <summary>
        /// Additional context information subclass of BaseContextInfo, assigned by the communicationDTM or businessobject
        /// </summary>
        public BaseContextInfo ContextInfo { get; set; }
        /// <summary>
        /// Communication channel on which the transaction is executed. This parameter is ignored (null) for PC Only
        /// </summary>
        public GenericBase.Channel.CWChannel Channel { get; set; }
        /// <summary>
        /// Error code specified by the datalink layer object.
        /// </summary>
        public COMMUNICATION_ERROR CommError { get; set; }
        /// <summary>
        /// TransactionBlock this transaction belongs to. If a transaction stand-alone the TBlock is null.
        /// </summary>
        public TransactionBlock TBlock { get; private set; }
        /// <summary>
        /// The setter is internal and write-only, so only this assembly can attach a transaction to
        /// a TransactionBlock. Other code can read TBlock but not change it.
        /// </summary>
        internal TransactionBlock SetTBlock { set => TBlock = value; }
    }

}
