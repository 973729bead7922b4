using System;
using GenericBase.Channel;

namespace GenericBase.Communication
{
    /// <summary>
    /// An ModBus specific transaction information. This implementation includes
    /// ExceptionCodes and full MEI capabilities.    
    /// </summary>
	public class ModBusTransactionInfo : BaseTransactionInfo {
		/// <summary>
		/// Constructor for the ModBus Transaction Info class
		/// </summary>
		public ModBusTransactionInfo(CWChannel channel, MODBUS_COMMAND modCommandType, byte ModbusAddress, ushort RegisterStart, ushort RegisterQuantity, byte[] RegisterData, BaseContextInfo contextInfo) {

            // Register form: accepts any command type, with MEI type and sub function set to zero.
            // The other two constructors fix the command to MEI or diagnostic and set start and
            // quantity to zero.
            this.Channel = channel;
            this.ContextInfo = contextInfo;

			// An empty request document makes the converter build the XML from these fields.
			FieldbusFrameRequest = "";

			ModbusCommandType = modCommandType;
			this.ModbusAddress = ModbusAddress;
			StartingAddress = RegisterStart;
			Quantity = RegisterQuantity;
			DataRequest = RegisterData;
			DataResponse = null;
			// A zero error code means no error; the frame builders write a CommunicationError only
			// when the code is nonzero.
			ModbusErrorCode = 0;
			ModbusExceptionCode = 0;
			MEIType = 0;
			SubFunction = 0;
		}

		/// <summary>
		/// Constructor for the ModBus Transaction Info class
		/// </summary>
		public ModBusTransactionInfo(CWChannel channel, byte ModbusAddress, byte meiType, byte[] meiData, BaseContextInfo contextInfo) {

	        this.Channel = channel;
            this.ContextInfo = contextInfo;

            FieldbusFrameRequest = "";

			ModbusCommandType = MODBUS_COMMAND.ENCAPSULATED_INTERFACE_TRANSPORT;
			this.ModbusAddress = ModbusAddress;
			StartingAddress = 0;
			Quantity = 0;
			DataRequest = meiData;
			DataResponse = null;
			ModbusErrorCode = 0;
			ModbusExceptionCode = 0;
			MEIType = meiType;
			SubFunction = 0;
		}

		/// <summary>
		/// Constructor for the ModBus Transaction Info class
		/// </summary>
		public ModBusTransactionInfo(CWChannel channel, byte ModbusAddress, ushort uSubFunction, byte[] Data, BaseContextInfo contextInfo) {

            this.Channel = channel;
            ContextInfo = contextInfo;

            FieldbusFrameRequest = "";

			ModbusCommandType = MODBUS_COMMAND.DIAGNOSTIC;
			this.ModbusAddress = ModbusAddress;
			StartingAddress = 0;
			Quantity = 0;
			DataRequest = Data;
			DataResponse = null;
			ModbusErrorCode = 0;
			ModbusExceptionCode = 0;
			MEIType = 0;
			SubFunction = uSubFunction;
		}

		/// <summary>
		/// Modbus command type
		/// </summary>
		public MODBUS_COMMAND ModbusCommandType { get; }

		/// <summary>
		/// Targeted modbus address
		/// </summary>
		public byte ModbusAddress { get; }

		/// <summary>
		/// Error code
		/// </summary>
		public ushort ModbusErrorCode { get; set; }

		/// <summary>
		/// Exception code
		/// </summary>
		public uint ModbusExceptionCode { get; set; }

		/// <summary>
		/// Starting address for register based access
		/// </summary>
		public ushort StartingAddress { get; }

		/// <summary>
		/// Register quantity
		/// </summary>
		public ushort Quantity { get; }

		/// <summary>
		/// Data request
		/// </summary>
		public byte[] DataRequest { get; }

		/// <summary>
		/// Response
		/// </summary>
		public byte[] DataResponse { get; set; }

		/// <summary>
		/// MEI transport transaction type
		/// </summary>
		public byte MEIType { get; set; }

		/// <summary>
		/// Diagnostic transaction type
		/// </summary>
		public ushort SubFunction { get; set; }
	}
}
