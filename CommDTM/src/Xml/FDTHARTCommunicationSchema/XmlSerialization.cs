/*
 * Defines the sequence elements and the Fdt root that wraps every HART communication message. Fdt
 * carries one optional child property for each request, response, sequence, abort, subscription
 * and error element, and XmlSerializer omits any child left null. Fdt.Serialize hands the object
 * to XmlSerialization.Serialize<Fdt> with a fixed prefix table. Fdt.Deserialize turns FDT XML back
 * into the object graph defined here and in the data types schema. SequenceBegin uses the same
 * nullable-plus-Specified pattern as the message classes, so its timing attributes are optional.
 */
namespace CommDTM.Xml.FDTHARTCommunicationSchema
{
	using System;

	/// <remarks/>
	[System.Serializable()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="x-schema:FDTHARTCommunicationSchema.xml")]
	public class SequenceBegin
	{
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public Nullable<uint> SequenceTime { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("sequenceTime")]
		public uint SequenceTimeValue
		{
			get
			{
				// The serializer reads this only when SequenceTimeValueSpecified is true, so a
				// null SequenceTime leaves out sequenceTime without touching Value.
				return this.SequenceTime.Value;
			}
			set
			{
				// A sequenceTime attribute read during deserialization makes SequenceTime present.
				// When it is absent, SequenceTime stays null.
				this.SequenceTime = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool SequenceTimeValueSpecified
		{
			get
			{
				return this.SequenceTime.HasValue;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public Nullable<uint> DelayTime { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("delayTime")]
		public uint DelayTimeValue
		{
			get
			{
				// Read only when DelayTimeValueSpecified is true, so an unset DelayTime omits
				// delayTime.
				return this.DelayTime.Value;
			}
			set
			{
				this.DelayTime = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool DelayTimeValueSpecified
		{
			get
			{
				// delayTime is written only when a value has been assigned, including an explicit
				// 0.
				return this.DelayTime.HasValue;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("communicationReference")]
		public System.Guid CommunicationReference { get; set; }
	}
	
	/// <remarks/>
	[System.Serializable()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="x-schema:FDTHARTCommunicationSchema.xml")]
	public class SequenceEnd
	{
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("communicationReference")]
		public System.Guid CommunicationReference { get; set; }
	}
	
	/// <remarks/>
	[System.Serializable()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="x-schema:FDTHARTCommunicationSchema.xml")]
	public class SequenceStart
	{
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("communicationReference")]
		public System.Guid CommunicationReference { get; set; }
	}

	/// <remarks/>
	[System.Serializable()]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="x-schema:FDTHARTCommunicationSchema.xml", ElementName="FDT")]
	public class Fdt : XmlSerialization
	{
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("ConnectRequest")]
		public ConnectRequest ConnectRequest { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("ConnectResponse")]
		public ConnectResponse ConnectResponse { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("DisconnectRequest")]
		public DisconnectRequest DisconnectRequest { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("DisconnectResponse")]
		public DisconnectResponse DisconnectResponse { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("DataExchangeRequest")]
		public DataExchangeRequest DataExchangeRequest { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("DataExchangeResponse")]
		public DataExchangeResponse DataExchangeResponse { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("SequenceBegin")]
		public SequenceBegin SequenceBegin { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("SequenceEnd")]
		public SequenceEnd SequenceEnd { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("SequenceStart")]
		public SequenceStart SequenceStart { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("Abort")]
		public Abort Abort { get; set; }
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("SubscribeRequest")]
		public SubscribeRequest SubscribeRequest { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("SubscribeResponse")]
		public SubscribeResponse SubscribeResponse { get; set; }
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("UnsubscribeRequest")]
		public UnsubscribeRequest UnsubscribeRequest { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("UnsubscribeResponse")]
		public UnsubscribeResponse UnsubscribeResponse { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("CommunicationError", Namespace="x-schema:FDTDataTypesSchema.xml")]
		public CommDTM.Xml.FDTDataTypesSchema.CommunicationError CommunicationError { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public string SchemaVersion { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("schemaVersion")]
		public string SchemaVersionValue
		{
			get
			{
				// A null SchemaVersion omits schemaVersion, because SchemaVersionValueSpecified is
				// then false. An empty string is still written.
				return this.SchemaVersion;
			}
			set
			{
				this.SchemaVersion = value;
			}
		}
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool SchemaVersionValueSpecified
		{
			get
			{
				return this.SchemaVersion != null;
			}
		}
		
		/// <summary>Serializes current Fdt object into an XML document</summary>
		/// <returns>string XML value</returns>
		public override string Serialize() 
		{
			// The table maps the HART communication schema to the empty prefix and the data types
			// schema to "fdt". Members declared in the data types namespace, such as
			// CommunicationError, CommunicationData, tag, systemTag and communicationError, are
			// therefore written as fdt-prefixed names. All other elements and attributes stay
			// unprefixed.
			return XmlSerialization.Serialize<Fdt>(this, new System.Xml.Serialization.XmlSerializerNamespaces(new System.Xml.XmlQualifiedName[] {
							new System.Xml.XmlQualifiedName(string.Empty, "x-schema:FDTHARTCommunicationSchema.xml"),
							new System.Xml.XmlQualifiedName("fdt", "x-schema:FDTDataTypesSchema.xml")}));
		}
		
		/// <summary>Deserializes an XML document into an Fdt object</summary>
		/// <param name="xml">string XML to deserialize</param>
		/// <returns>Fdt object</returns>
		public static Fdt Deserialize(string xml)
		{
			// The input root must be an FDT element in the HART communication schema namespace,
			// matching the XmlRoot on Fdt. The returned object is cast back to Fdt for the caller.
			return ((Fdt)(XmlSerialization.Deserialize<Fdt>(xml)));
		}
	}
}
