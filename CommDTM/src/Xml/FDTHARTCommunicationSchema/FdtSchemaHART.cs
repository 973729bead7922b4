/*
 * Defines the HART connect, data exchange, disconnect, subscribe and unsubscribe request and
 * response elements, and the address and status elements they contain. Optional values are kept in
 * XmlIgnore'd Nullable or reference properties. Each one is paired with a serialized proxy
 * property and a ...Specified property that XmlSerializer checks before it writes the attribute.
 * Boolean attributes travel as the text "1" or "0". A nullable flag turns empty or missing text
 * into null, and any other text except "0" into true. Attributes declared in the data types
 * namespace, such as tag and systemTag, get the fdt prefix when Fdt.Serialize writes them.
 */
namespace CommDTM.Xml.FDTHARTCommunicationSchema
{
	using System;

	/// <remarks/>
	[System.Serializable()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="x-schema:FDTHARTCommunicationSchema.xml")]
	public class ConnectRequest : BaseFdtElement
	{

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("tag", Namespace="x-schema:FDTDataTypesSchema.xml")]
		public string Tag { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public Nullable<byte> PreambleCount { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("preambleCount")]
		public byte PreambleCountValue
		{
			get
			{
				// The serializer reads this only when PreambleCountValueSpecified is true, so it
				// never touches Value of an empty PreambleCount.
				return this.PreambleCount.Value;
			}
			set
			{
				// A preambleCount attribute found during deserialization lands here and makes the
				// count present. When the attribute is missing, PreambleCount stays null.
				this.PreambleCount = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool PreambleCountValueSpecified
		{
			get
			{
				return this.PreambleCount.HasValue;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public Nullable<bool> PrimaryMaster { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("primaryMaster")]
		public string PrimaryMasterValue
		{
			get
			{
				// A null PrimaryMaster returns null here. Because PrimaryMasterValueSpecified is
				// then false, the primaryMaster attribute is omitted.
				if (!this.PrimaryMaster.HasValue) return null;
				// The schema writes booleans as "1" and "0" rather than true and false.
				return (this.PrimaryMaster.Value ? "1" : "0");
			}
			set
			{
				// Empty or absent text sets the flag back to unset, not to false.
				if (string.IsNullOrEmpty(value)) { this.PrimaryMaster = null; return; }
				// Only the exact text "0" gives false. Any other non-empty text, such as "1",
				// gives true.
				this.PrimaryMaster = (value != "0");
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool PrimaryMasterValueSpecified
		{
			get
			{
				return this.PrimaryMaster.HasValue;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public Nullable<bool> LongFrameRequired { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("longFrameRequired")]
		public string LongFrameRequiredValue
		{
			get
			{
				// Uses the same tri-state mapping as PrimaryMasterValue: null omits
				// longFrameRequired, and true or false write "1" or "0".
				if (!this.LongFrameRequired.HasValue) return null;
				return (this.LongFrameRequired.Value ? "1" : "0");
			}
			set
			{
				// Empty text makes LongFrameRequired unset, "0" makes it false, and any other text
				// makes it true.
				if (string.IsNullOrEmpty(value)) { this.LongFrameRequired = null; return; }
				this.LongFrameRequired = (value != "0");
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool LongFrameRequiredValueSpecified
		{
			get
			{
				return this.LongFrameRequired.HasValue;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public string SystemTag { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("systemTag", Namespace="x-schema:FDTDataTypesSchema.xml")]
		public string SystemTagValue
		{
			// systemTag is declared in the data types namespace, so it is written with the fdt
			// prefix that Fdt.Serialize sets up.
			get
			{
				return this.SystemTag;
			}
			set
			{
				this.SystemTag = value;
			}
		}
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool SystemTagValueSpecified
		{
			get
			{
				// A null SystemTag omits systemTag, while an empty string is still written as an
				// empty attribute.
				return this.SystemTag != null;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("LongAddress")]
		public LongAddress LongAddress { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("ShortAddress")]
		public ShortAddress ShortAddress { get; set; }
	}
	
	/// <remarks/>
	[System.Serializable()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="x-schema:FDTHARTCommunicationSchema.xml")]
	public class ConnectResponse : BaseFdtElement
	{
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("tag", Namespace="x-schema:FDTDataTypesSchema.xml")]
		public string Tag { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("preambleCount")]
		public byte PreambleCount { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool PrimaryMaster { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("primaryMaster")]
		public string PrimaryMasterValue
		{
			get
			{
				// PrimaryMaster is a plain bool here, unlike in ConnectRequest, and there is no
				// Specified property. primaryMaster is therefore written on every serialization,
				// as "1" or "0".
				return (this.PrimaryMaster ? "1" : "0");
			}
			set
			{
				// Text other than "0" sets true, and "0" sets false.
				this.PrimaryMaster = (value != "0");
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("communicationReference")]
		public System.Guid CommunicationReference { get; set; }
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("LongAddress")]
		public LongAddress LongAddress { get; set; }
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("ShortAddress")]
		public ShortAddress ShortAddress { get; set; }
	}
	
	/// <remarks/>
	[System.Serializable()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="x-schema:FDTHARTCommunicationSchema.xml")]
	public class DataExchangeRequest : BaseFdtElement
	{
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("commandNumber")]
		public byte CommandNumber { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("communicationReference")]
		public System.Guid CommunicationReference { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("CommunicationData", Namespace="x-schema:FDTDataTypesSchema.xml")]
		public CommDTM.Xml.FDTDataTypesSchema.CommunicationData CommunicationData { get; set; }
	}
	
	/// <remarks/>
	[System.Serializable()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="x-schema:FDTHARTCommunicationSchema.xml")]
	public class DataExchangeResponse : BaseFdtElement
	{
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("commandNumber")]
		public byte CommandNumber { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("communicationReference")]
		public System.Guid CommunicationReference { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public Nullable<bool> BurstFrame { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("burstFrame")]
		public string BurstFrameValue
		{
			get
			{
				if (!this.BurstFrame.HasValue) return null;
				// A null BurstFrame returns null and omits burstFrame. Otherwise the flag is
				// written as "1" or "0".
				return (this.BurstFrame.Value ? "1" : "0");
			}
			set
			{
				// Empty text makes BurstFrame unset, "0" makes it false, and any other text makes
				// it true.
				if (string.IsNullOrEmpty(value)) { this.BurstFrame = null; return; }
				this.BurstFrame = (value != "0");
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool BurstFrameValueSpecified
		{
			get
			{
				return this.BurstFrame.HasValue;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("CommunicationData", Namespace="x-schema:FDTDataTypesSchema.xml")]
		public CommDTM.Xml.FDTDataTypesSchema.CommunicationData CommunicationData { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("Status")]
		public Status Status { get; set; }
	}
	
	/// <remarks/>
	[System.Serializable()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="x-schema:FDTHARTCommunicationSchema.xml")]
	public class DisconnectRequest : BaseFdtElement
	{
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("communicationReference")]
		public System.Guid CommunicationReference { get; set; }
	}
	
	/// <remarks/>
	[System.Serializable()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="x-schema:FDTHARTCommunicationSchema.xml")]
	public class DisconnectResponse : BaseFdtElement
	{
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("communicationReference")]
		public System.Guid CommunicationReference { get; set; }
	}
	
	/// <remarks/>
	[System.Serializable()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="x-schema:FDTHARTCommunicationSchema.xml")]
	public class LongAddress : BaseFdtElement
	{
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		private byte[] LongAddr;

		public byte[] GetByteArray()
		{
			// Builds the five-byte address on the first call, in the order manufacturer, device
			// type, address1, address2, address3. For example, 0x26, 0x06, 0x01, 0x02 and 0x03
			// give {0x26, 0x06, 0x01, 0x02, 0x03}. The array is stored in LongAddr, and later
			// calls return that same instance. Property values set after the first call are
			// therefore not read again, and changes a caller makes to the returned array are seen
			// by later callers.
			return LongAddr ?? (LongAddr = new byte[] { ManufacturerId, DeviceTypeId, Address1, Address2, Address3 });
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("manufacturerId")]
		public byte ManufacturerId { get; set; }
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("deviceTypeId")]
		public byte DeviceTypeId { get; set; }
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("address1")]
		public byte Address1 { get; set; }
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("address2")]
		public byte Address2 { get; set; }
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("address3")]
		public byte Address3 { get; set; }
	}

	/// <remarks/>
	[System.Serializable()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="x-schema:FDTHARTCommunicationSchema.xml")]
	public class ShortAddress : BaseFdtElement
	{

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("shortAddress")]
		public byte ShortAddr { get; set; }
	}

	/// <remarks/>
	[System.Serializable()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="x-schema:FDTHARTCommunicationSchema.xml")]
	public class Status : BaseFdtElement
	{
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("deviceStatus")]
		public byte DeviceStatus { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("CommunicationStatus")]
		public CommunicationStatus CommunicationStatus { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("CommandResponse")]
		public CommandResponse CommandResponse { get; set; }
	}
	
	/// <remarks/>
	[System.Serializable()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="x-schema:FDTHARTCommunicationSchema.xml")]
	public class SubscribeRequest : BaseFdtElement
	{
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("communicationReference")]
		public System.Guid CommunicationReference { get; set; }
	}
	
	/// <remarks/>
	[System.Serializable()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="x-schema:FDTHARTCommunicationSchema.xml")]
	public class SubscribeResponse : BaseFdtElement
	{
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("communicationReference")]
		public System.Guid CommunicationReference { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool BurstModeDetected { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("burstModeDetected")]
		public string BurstModeDetectedValue
		{
			get
			{
				// BurstModeDetected is a plain bool, so burstModeDetected is written as "1" or "0"
				// on every serialization.
				return (this.BurstModeDetected ? "1" : "0");
			}
			set
			{
				// Only the exact text "0" gives false. Anything else gives true.
				this.BurstModeDetected = (value != "0");
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public System.Nullable<CommDTM.Xml.FDTDataTypesSchema.Enumerations.CommunicationErrors> CommunicationError { get; set; }
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("communicationError", Namespace="x-schema:FDTDataTypesSchema.xml")]
		public CommDTM.Xml.FDTDataTypesSchema.Enumerations.CommunicationErrors CommunicationErrorValue
		{
			get
			{
				// Read only when CommunicationErrorValueSpecified is true, so Value is never taken
				// from a null CommunicationError.
				return this.CommunicationError.Value;
			}
			set
			{
				// Setting this from a deserialized communicationError attribute makes the error
				// present. When the attribute is missing, CommunicationError stays null.
				this.CommunicationError = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool CommunicationErrorValueSpecified
		{
			get
			{
				// When this is false, the communicationError attribute, which carries the fdt
				// prefix, is left out of the response.
				return this.CommunicationError.HasValue;
			}
		}
	}
	
	/// <remarks/>
	[System.Serializable()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="x-schema:FDTHARTCommunicationSchema.xml")]
	public class UnsubscribeRequest : BaseFdtElement
	{
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("communicationReference")]
		public System.Guid CommunicationReference { get; set; }
	}
	
	/// <remarks/>
	[System.Serializable()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="x-schema:FDTHARTCommunicationSchema.xml")]
	public class UnsubscribeResponse : BaseFdtElement
	{
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("communicationReference")]
		public System.Guid CommunicationReference { get; set; }
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public System.Nullable<CommDTM.Xml.FDTDataTypesSchema.Enumerations.CommunicationErrors> CommunicationError { get; set; }
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("communicationError", Namespace="x-schema:FDTDataTypesSchema.xml")]
		public CommDTM.Xml.FDTDataTypesSchema.Enumerations.CommunicationErrors CommunicationErrorValue
		{
			get
			{
				// Follows the same optional pattern as SubscribeResponse: this is read only when
				// CommunicationErrorValueSpecified is true.
				return this.CommunicationError.Value;
			}
			set
			{
				this.CommunicationError = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool CommunicationErrorValueSpecified
		{
			get
			{
				// A null CommunicationError omits communicationError from the serialized element.
				return this.CommunicationError.HasValue;
			}
		}
	}
}
