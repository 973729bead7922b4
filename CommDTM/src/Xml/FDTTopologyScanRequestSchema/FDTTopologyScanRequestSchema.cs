/*
 * Object model for an FDT topology scan request, whose root FDT element holds either a ScanMode or
 * a set of BusAddressRanges. Attributes round-trip through string properties that tolerate empty
 * or malformed text, while the typed properties are marked XmlIgnore. Deserialize and Serialize go
 * through the XmlSerialization helpers. InternalChild reads AddressCount for progress and
 * BusCategory for the 1.2.1 response.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;
using System.Xml;

namespace CommDTM.Xml.FDTTopologyScanRequestSchema
{
    [XmlRoot(ElementName = "FDT", Namespace = "x-schema:FDTTopologyScanRequestSchema.xml")]
    [Serializable]
    public class Fdt : XmlSerialization
    {
        [XmlIgnore]
        public string FdtNodeId { get; set; }

        [XmlAttribute("nodeId", Namespace = "x-schema:FDTDataTypesSchema.xml")]
        public string FdtNodeIdSerialized
        {
            get
            {
                return FdtNodeId;  
            }
            set
            {
                FdtNodeId = value;
            }
        }

        [XmlIgnore]
        public bool FdtNodeIdSerializedSpecified
        {
            get { return this.FdtNodeId != null; }
        }

        [XmlElement("BusAddressRanges")]
        public BusAddressRanges BusAddressRanges { get; set; }

        [XmlElement("ScanMode")]
        public ScanMode ScanMode { get; set; }

        /// <summary>
        /// ScanMode's category wins over the ranges' category; an empty string is returned when
        /// neither one is present with a non-empty GUID.
        /// </summary>
        [XmlIgnore]
        public string BusCategory
        {
            get
            {
                if (this.ScanMode != null && this.ScanMode.BusCategory != Guid.Empty)
                {
                    return this.ScanMode.BusCategorySerialized;
                }

                if (this.BusAddressRanges != null && this.BusAddressRanges.BusCategory != Guid.Empty)
                {
                    return this.BusAddressRanges.BusCategorySerialized;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Counts addresses inclusively, and a range with no end runs to 63. For example, 10 to 20
        /// counts 11, and 60 with no end counts 4; no ranges gives 0.
        /// </summary>
        [XmlIgnore]
        public int AddressCount
        {
            get
            {
                int result = 0;

                if (this.BusAddressRanges != null && this.BusAddressRanges.BusAddressRange?.Length > 0)
                {
                    foreach (var range in this.BusAddressRanges.BusAddressRange)
                    {
                        if (range.BusAddressEndSerializedSpecified)
                        {
                            result += range.BusAddressEnd.Value - range.BusAddressBegin + 1;
                        }
                        else
                        {
                            result += 63 - range.BusAddressBegin + 1;
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Declares the fdt prefix for the data types namespace, so the nodeId and busCategory
        /// attributes are written with that prefix.
        /// </summary>
        public override string Serialize()
        {
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add("fdt", "x-schema:FDTDataTypesSchema.xml");

            return Serialize(this, namespaces);
        }

        /// <summary>
        /// Throws ArgumentException for empty input and InvalidOperationException for unparseable
        /// XML, as implemented in XmlSerialization.
        /// </summary>
        public static Fdt Deserialize(string xml)
        {
            return Deserialize<Fdt>(xml);
        }
    }

    [Serializable]
    [XmlType(Namespace = "x-schema:FDTTopologyScanRequestSchema.xml")]
    public class ScanMode : BaseFdtElement
    {
        [XmlIgnore]
        public Guid BusCategory { get; set; } = Guid.Empty;

        [XmlAttribute("busCategory", Namespace = "x-schema:FDTDataTypesSchema.xml")]
        public string BusCategorySerialized
        {
            // Written as hyphenated upper-case text; reading empty text gives Guid.Empty, and text
            // that is not a GUID throws FormatException.
            get { return this.BusCategory.ToString("D").ToUpperInvariant(); }
            set { this.BusCategory = string.IsNullOrEmpty(value) ? Guid.Empty : new Guid(value); }
        }

        /// <summary>
        /// Parsed as the ScanModeType enum, so an unknown value fails deserialization.
        /// </summary>
        [XmlAttribute("scanMode")]
        public ScanModeType ScanModeValue { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "x-schema:FDTTopologyScanRequestSchema.xml")]
    public class BusAddressRanges : BaseFdtElement
    {
        [XmlIgnore]
        public Guid BusCategory { get; set; } = Guid.Empty;

        [XmlAttribute("busCategory", Namespace = "x-schema:FDTDataTypesSchema.xml")]
        public string BusCategorySerialized
        {
            get { return this.BusCategory.ToString("D").ToUpperInvariant(); }
            set { this.BusCategory = string.IsNullOrEmpty(value) ? Guid.Empty : new Guid(value); }
        }

        /// <summary>
        /// Each repeated BusAddressRange element becomes one array entry; the property is null when
        /// none are present.
        /// </summary>
        [XmlElement("BusAddressRange")]
        public BusAddressRange[] BusAddressRange { get; set; }
    }

     [XmlType(Namespace = "x-schema:FDTTopologyScanRequestSchema.xml")]
     [Serializable]
     public class BusAddressRange
    {
        [XmlIgnore]
        public int BusAddressBegin { get; set; }

        [XmlAttribute("busAddressBegin")]
        public string BusAddressBeginSerialized
        {
            get { return this.BusAddressBegin.ToString(CultureInfo.InvariantCulture); }
            set
            {
                // Empty or non-numeric text silently becomes 0 rather than failing
                // deserialization.
                this.BusAddressBegin = !string.IsNullOrEmpty(value) && Int32.TryParse(value, out int result)
                    ? result
                    : 0;
            }
        }

        /// <summary>
        /// Null means no end address was given; AddressCount and ExecuteScan then use 63.
        /// </summary>
        [XmlIgnore]
        public int? BusAddressEnd { get; set; }

        [XmlAttribute("busAddressEnd")]
        public string BusAddressEndSerialized
        {
            get { return this.BusAddressEnd?.ToString(CultureInfo.InvariantCulture); }
            set
            {
                // Both empty and non-numeric text map to null, so a malformed end is treated like
                // a missing one.
                if (string.IsNullOrEmpty(value))
                {
                    this.BusAddressEnd = null;
                }
                else if (Int32.TryParse(value, out int result))
                {
                    this.BusAddressEnd = result;
                }
                else
                {
                    this.BusAddressEnd = null;
                }
            }
        }

        /// <summary>
        /// The busAddressEnd attribute is written only when an end is set, and AddressCount uses
        /// this same test.
        /// </summary>
        [XmlIgnore]
        public bool BusAddressEndSerializedSpecified
        {
            get { return this.BusAddressEnd != null; }
        }
    }
}
