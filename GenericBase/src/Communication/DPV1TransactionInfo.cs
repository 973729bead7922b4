using System;

using GenericBase.BaseClasses;
using GenericBase.Channel;

namespace GenericBase.Communication
{
	/// <summary>
	/// Base Transaction layer for Profibus DPV1 communication
	/// transactions
	/// </summary>
	public class DPV1TransactionInfo : BaseTransactionInfo {
		private ushort  m_Slot;
		private ushort  m_Index;
		private byte[]  m_DataRequest;
		private byte[]  m_DataResponse;
		private string  m_ErrorCode;

        /// <summary>
        /// Constructor with slot and index
        /// </summary>
        public DPV1TransactionInfo(ushort ushSlot, ushort ushIndex)
        {
            // The request data, response data and error code start as null, null and empty. The
            // arrays passed in are stored by reference.
            m_Slot = ushSlot;
            m_Index = ushIndex;
            m_DataRequest = null;
            m_DataResponse = null;
            m_ErrorCode = "";
        }

        /// <summary>
        /// Constructor with slot, index and request data
        /// </summary>
        public DPV1TransactionInfo(ushort ushSlot, ushort ushIndex, byte[] Data)
        {
            m_Slot = ushSlot;
            m_Index = ushIndex;
            m_DataRequest = Data;
            m_DataResponse = null;
            m_ErrorCode = "";
        }

        /// <summary>
        /// The class is used to store specific transaction information
        /// for Profibus DPV1.
        /// </summary>
        /// <param name="channel">The channel object</param>
        /// <param name="invokeId">An invokeId, not to all protocols</param>
        /// <param name="commRef">An communication reference , not used in all protocols</param>
        /// <param name="ushSlot">The DPV1 slot of the Profibus DP device</param>
        /// <param name="ushIndex">The DPV1 index of the Profibus DP device</param>
        /// <param name="Data"></param>
        public DPV1TransactionInfo( CWChannel channel, string invokeId, string commRef, ushort ushSlot, ushort ushIndex, byte[] Data)
            : base(channel, invokeId, "") {
			m_Slot = ushSlot;
			m_Index = ushIndex;
			m_DataRequest = Data;
			m_DataResponse = null;
			m_ErrorCode = "";
            // Set after the base constructor has run, so commRef replaces whatever that
            // constructor stored.
            CommRef = commRef;
		}

        /// <summary>
        /// The class is used to store specific transaction information
        /// for Profibus DPV1.
        /// </summary>
        /// <param name="ushSlot">The DPV1 slot of the Profibus DP device</param>
        /// <param name="ushIndex">The DPV1 index of the Profibus DP device</param>
        /// <param name="Data"></param>
        /// <param name="contextInfo">A detailed context information container
        /// with all required field to identify the corresponding data module in the 
        /// host environment</param>
        public DPV1TransactionInfo( ushort ushSlot, ushort ushIndex, byte[] Data, BaseContextInfo contextInfo)
        {
			m_Slot = ushSlot;
			m_Index = ushIndex;
			m_DataRequest = Data;
			m_DataResponse = null;
			m_ErrorCode = "";
            // ContextInfo is the only base member this constructor sets; the channel and invoke id
            // are not assigned here.
            ContextInfo = contextInfo;
		}

		/// <summary>
		/// Get function to return the slot to talk to
		/// </summary>
		public ushort Slot {
			get {
				return( m_Slot);
			}
		}

		/// <summary>
		/// Get function to return the index to read or write
		/// </summary>
		public ushort Index {
			get {
				return( m_Index);
			}
		}

		/// <summary>
		/// Get function to return the request data bytes
		/// </summary>
		public byte[] DataRequest {
			get {
				return( m_DataRequest);
			}
		}

		/// <summary>
		/// Get function to return the read response bytes
		/// </summary>
		public byte[] DataResponse {
			get {
				return( m_DataResponse);
			}
			// Response bytes can be written only through SetDataResponse, which means only from
			// within this assembly.
			private set {
				m_DataResponse = value;
			}
		}

        /// <summary>
        /// Internal setter for the read response bytes
        /// </summary>
        internal byte[] SetDataResponse { set => m_DataResponse = value; }

        /// <summary>
        /// Set/Get function to return the error code
        /// </summary>
        public string ErrorCode {
			get {
				return( m_ErrorCode);
			}
			set {
				m_ErrorCode = value;
			}
		}
	}
}
