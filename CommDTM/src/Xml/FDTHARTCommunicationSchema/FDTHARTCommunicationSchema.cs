/*
 * XML types for the HART communication schema: Abort carries an optional GUID communication
 * reference, and CommandResponse and CommunicationStatus each carry a byte value plus the
 * inherited nodeId.
 */
using System;
using System.Xml.Serialization;

namespace CommDTM.Xml.FDTHARTCommunicationSchema
{
    [Serializable]
    [XmlType(Namespace = "x-schema:FDTHARTCommunicationSchema.xml")]
    public class Abort
    {
        [XmlIgnore]
        public Nullable<Guid> CommunicationReference { get; set; }

        [XmlAttribute("communicationReference")]
        public string CommunicationReferenceSerialized
        {
            get { return this.CommunicationReference?.ToString(); }
            // An empty or missing attribute gives null; text that is not a GUID makes the Guid
            // constructor throw FormatException during deserialization.
            set { this.CommunicationReference = !string.IsNullOrEmpty(value) ? (Nullable<Guid>)new Guid(value) : (Nullable<Guid>)null; }
        }

        /// <summary>
        /// XmlSerializer convention: the communicationReference attribute is left out while the
        /// reference is null.
        /// </summary>
        [XmlIgnore]
        public bool CommunicationReferenceSerializedSpecified
        {
            get { return this.CommunicationReference != null; }
        }
    }

    [Serializable]
    [XmlType(Namespace = "x-schema:FDTHARTCommunicationSchema.xml")]
    public class CommandResponse : BaseFdtElement
    {
        /// <summary>
        /// A byte attribute, so values above 255 fail when the XML is read.
        /// </summary>
        [XmlAttribute("value")]
        public byte Value { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "x-schema:FDTHARTCommunicationSchema.xml")]
    public class CommunicationStatus : BaseFdtElement
    {
        [XmlAttribute("value")]
        public byte Value { get; set; }
    }
}
