/*
 * Base for schema elements with an optional nodeId attribute in the FDT data types namespace. The
 * Specified property follows the XmlSerializer convention, so the attribute is written only while
 * FdtNodeId is not null.
 */
using System;
using System.Xml.Serialization;

namespace CommDTM.Xml
{
    [Serializable]
    public abstract class BaseFdtElement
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
    }
}
