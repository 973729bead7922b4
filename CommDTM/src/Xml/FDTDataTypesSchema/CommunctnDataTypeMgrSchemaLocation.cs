/*
 * Maps the communication data and communication error elements of the data types schema for
 * XmlSerializer. Raw bytes live in XmlIgnore'd byte[] properties, and string proxy properties
 * carry them as hex attributes, converting on every get and set. Optional attributes are left out
 * whenever their matching ...Specified property returns false.
 */
namespace CommDTM.Xml.FDTDataTypesSchema
{
	using System;
	using System.Linq;
	
	
	/// <remarks/>
	[System.Serializable()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="x-schema:FDTDataTypesSchema.xml")]
	public class CommunicationData : BaseFdtElement
	{
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public byte[] Data { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("byteArray")]
		public string DataSerialized
		{
			get
			{
				// Data must be non-null here, because BitConverter.ToString rejects null. Bytes
				// {0x0A, 0xFF} give "0A-FF", and removing the dashes yields "0AFF".
				return BitConverter.ToString(Data).Replace("-", "");
			}
			set
			{
				// Each byte needs two hex digits, so an odd length such as "ABC" is rejected
				// before any parsing. An empty string passes and yields an empty array.
				if (value.Length % 2 != 0)
				{
					throw new ArgumentOutOfRangeException(nameof(value), "Hex string must have an even length.");
				}
				// Pair i covers characters 2i and 2i+1, parsed as base 16, so "0AFF" becomes {10,
				// 255}. A pair that is not hex makes Convert.ToByte throw FormatException.
				Data = Enumerable.Range(0, value.Length / 2)
					.Select(i => Convert.ToByte(value.Substring(i * 2, 2), 16))
					.ToArray();
			}
		}
	}

	/// <remarks/>
	[System.Serializable()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="x-schema:FDTDataTypesSchema.xml")]
	public class CommunicationError : BaseFdtElement
	{
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("communicationError")]
		public Enumerations.CommunicationErrors CommunicationErrorType { get; set; }
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public byte[] ErrorCode { get; set; }
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("errorCode")]
		public string ErrorCodeSerialized
		{
			get			
			{
				return BitConverter.ToString(ErrorCode).Replace("-", "");
			}
			set
			{
				if (value.Length % 2 != 0)
				{
					throw new ArgumentOutOfRangeException(nameof(value), "Hex string must have an even length.");
				}
				ErrorCode = Enumerable.Range(0, value.Length / 2)
					.Select(i => Convert.ToByte(value.Substring(i * 2, 2), 16))
					.ToArray();
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ErrorCodeSerializedSpecified
		{
			// XmlSerializer writes errorCode only when this is true, so a null ErrorCode omits the
			// attribute instead of reaching the getter above.
			get
			{
				return ErrorCode != null;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public string Descriptor { get; set; }
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("descriptor")]
		public string DescriptorSerialized
		{
			get
			{
				return this.Descriptor;
			}
			set
			{
				this.Descriptor = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool DescriptorSerializedSpecified
		{
			// A null Descriptor omits the descriptor attribute, but an empty string is still
			// written.
			get
			{
				return this.Descriptor != null;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute("tag")]
		public string Tag { get; set; } = string.Empty;
	}
}
