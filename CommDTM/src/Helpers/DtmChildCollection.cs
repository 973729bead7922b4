using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml;
using GenericBase.BaseClasses;
using Jigfdt.Fdt100;

namespace CommDTM.Helpers
{
    /// <summary>
    /// Represents a DTM child device information collection dataset wrapper.
    /// </summary>
    internal sealed class DtmChildCollection
    {
        /// <summary>
        /// The core BO object.
        /// </summary>
        private readonly DtmBo BOModule;

        /// <summary>
        /// The variable identifier used for dataset persistence.
        /// </summary>
        private readonly OBJID variableId;

        /// <summary>
        /// The namespace used for DTM Parameter schema.
        /// </summary>
        private readonly string XML_DTMPARAMETER_SCHEMA_NAMESPACE = "n";

        /// <summary>
        /// The DTM Parameter schema namespace.
        /// </summary>
        private readonly string XML_DTMPARAMETER_SCHEMA = "x-schema:DTMParameterSchema.xml";

        /// <summary>
        /// The FDT datatypes schema namespace.
        /// </summary>
        private readonly string XML_FDTDATATYPES_SCHEMA = "x-schema:FDTDataTypesSchema.xml";

        /// <summary>
        /// Node path for FDT Parameter for slave address. This expression is relative to <see cref="XML_DTMPARAMETER_SCHEMA"/>.
        /// </summary>
        private readonly string XPATH_FDT_DTMDEVICE_SLAVEADDRESS = "//n:FDT/n:DtmDevice/n:BusInformation//n:SlaveAddress/@slaveAddress";

        /// <summary>
        /// Node path for FDT Parameter for DTM tag. This expression is relative to <see cref="XML_DTMPARAMETER_SCHEMA"/>.
        /// </summary>
        private readonly string XPATH_FDT_DTMDEVICE_TAG = "//n:FDT/n:DtmDevice/@fdt:tag";

		/// <summary>
		/// Node path for FDT Parameter for DTM type version information. This expression is relative to <see cref="XML_FDTDATATYPES_SCHEMA"/>.
		/// </summary>
		private readonly string XPATH_FDT_DTMDEVICETYPE_VERSIONINFORMATION = "//n:FDT/fdt:DtmDeviceType//fdt:VersionInformation";

        /// <summary>
        /// The XML attribute name.
        /// </summary>
        private readonly string XML_ATTRIBUTE_NAME = "name";

		/// <summary>
		/// Initializes a new instance of the <see cref="DtmChildCollection"/> class.
		/// </summary>
		/// <param name="boModule">The Business Object Module.</param>
		/// <param name="varId">The object id.</param>
		public DtmChildCollection(DtmBo boModule, OBJID varId)
        {
            BOModule = boModule;
            variableId = varId;
        }

        /// <summary>
        /// Initializes the dataset.
        /// </summary>
        public void InitializeDataset()
        {
            var list = new List<ChildDeviceInfo>();
            var strList = DtmChildCollection.Serialize(list);
            // An empty serialized list is stored so that later reads deserialize to an empty
            // collection. The variable is persistent and marked for export.
            var obj = BOModule.AddObjectInt((int)variableId, strList, string.Empty, PERSISTENT.VALUE, true, null, false);
            obj.ExportVariable = true;
        }

        /// <summary>
        /// Gets the child device information of given system tag.
        /// </summary>
        /// <param name="systemTag">The device system tag.</param>
        /// <returns>The child device information or null if not found in collection.</returns>
        public ChildDeviceInfo GetChild(string systemTag)
        {
            // Only the first entry with a matching system tag is returned. The result is null when
            // there is none.
            var obj = BOModule.GetObject(DATASET.OFFLINE, (int)variableId);
            var info = DtmChildCollection.Deserialize(obj.Value as string);
            var result = info.Find(x => x.SystemTag == systemTag);
            return result;
        }

        /// <summary>
        /// Deserializes a child device information collection document.
        /// </summary>
        /// <param name="xmlDocument">The xml document as string.</param>
        /// <returns>The list of <see cref="ChildDeviceInfo"/>.</returns>
        public static List<ChildDeviceInfo> Deserialize(string xmlDocument)
        {
            // Any exception leaves the empty list in place. A stored value that cannot be read
            // therefore looks like no children, and the next add, update or remove overwrites it.
            var result = new List<ChildDeviceInfo>();

            try
            {
                result = DtmSerialization.Deserialize<List<ChildDeviceInfo>>(xmlDocument);
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Serializes a child device information list <paramref name="list"/>.
        /// </summary>
        /// <param name="list">The list to serialize.</param>
        /// <returns>The list of <see cref="ChildDeviceInfo"/> as xml document string.</returns>
        public static string Serialize(List<ChildDeviceInfo> list)
        {
            return DtmSerialization.Serialize(list);
        }

        /// <summary>
        /// Gets the list of known child <see cref="ChildDeviceInfo"/>.
        /// </summary>
        /// <returns>The list of known child <see cref="ChildDeviceInfo"/>.</returns>
        public List<ChildDeviceInfo> GetChildren()
        {
            var obj = BOModule.GetObject(DATASET.OFFLINE, (int)variableId);
            var info = DtmChildCollection.Deserialize(obj.Value as string);
            return info;
        }

        /// <summary>
        /// Adds a device to current collection.
        /// </summary>
        /// <param name="childsystemtag">The device system tag.</param>
        public void AddChild(string childsystemtag)
        {
            ChildDeviceInfo item;
            // Nothing is added when the child's parameters cannot be read. Duplicates are not
            // checked, so adding the same system tag twice stores two entries.
            if (GetDTMInfo(childsystemtag, out item))
            {
                var obj = BOModule.GetObject(DATASET.OFFLINE, (int)variableId);
                var devlist = DtmChildCollection.Deserialize(obj.Value as string);
                devlist.Add(item);
                // Each call reads the whole list, changes it, and writes it back.
                BOModule.WriteValue(DATASET.OFFLINE, (int)variableId, DtmChildCollection.Serialize(devlist));
            }
        }

        /// <summary>
        /// Sets the device address for given device.
        /// </summary>
        /// <param name="childsystemtag">The device system tag.</param>
        /// <param name="address">The device address.</param>
        public void SetChildAddress(string childsystemtag, string address)
        {
            // A null or empty system tag leaves the dataset untouched.
            if (!string.IsNullOrEmpty(childsystemtag))
            {
                var obj = BOModule.GetObject(DATASET.OFFLINE, (int)variableId);
                var devlist = DtmChildCollection.Deserialize(obj.Value as string);
                var result = devlist.Select(x =>
                {
                    if (x.SystemTag != childsystemtag)
                    {
                        return x;
                    }

                    // Matching entries are replaced by copies with the new address, and all other
                    // entries keep their values. Every entry with this tag is updated.
                    return new ChildDeviceInfo(x) { Address = address };
                });

                // ToList runs the lazy Select before serializing.
                BOModule.WriteValue(DATASET.OFFLINE, (int)variableId, DtmChildCollection.Serialize(result.ToList()));
            }
        }

        /// <summary>
        /// Removes a device from current collection.
        /// </summary>
        /// <param name="childsystemtag">The device system tag.</param>
        public void RemoveChild(string childsystemtag)
        {
            var obj = BOModule.GetObject(DATASET.OFFLINE, (int)variableId);
            var devs = DtmChildCollection.Deserialize(obj.Value as string);
            // Every entry with this tag is dropped. If none matches, the unchanged list is still
            // written back.
            var newdevs = devs.FindAll(x => x.SystemTag != childsystemtag).ToList();

            BOModule.WriteValue(DATASET.OFFLINE, (int)variableId, DtmChildCollection.Serialize(newdevs));
        }

		/// <summary>
		/// Updates the child device list from the currently known child DTMs.
		/// </summary>
		public void UpdateChildDeviceList()
        {
            // get all known child DTMs
            string[] devicelist = null;
            string factoryName = "Channel";
            // When the child nodes cannot be listed, the dataset is left as it was.
            if (this.BOModule.DTMModule.Topology.GetChildNodes(this.BOModule.DTMModule.SystemTag, this.BOModule.DTMModule.Channel(factoryName).ChannelPath, ref devicelist))
            {
                // update the child device dataset using a new list
                BOModule.WriteValue(
                    DATASET.OFFLINE,
                    (int)variableId,
                    DtmChildCollection.Serialize((DtmChildCollection.Deserialize(BOModule.GetObject(DATASET.OFFLINE, (int)variableId).Value as string))
                        /* for each child device */.Select(item =>
                        {
                            var systemtag = item.SystemTag;

                            // ignore unknown elements or if any error when accessing child dtm
                            var ret = item;
                            ChildDeviceInfo info;
                            // Only entries already in the list are refreshed. Entries missing from
                            // the topology, or whose DTM cannot be read, keep their stored values.
                            // Nodes that are not yet listed are not added.
                            if (Array.Exists(devicelist, element => element == systemtag) && GetDTMInfo(systemtag, out info))
                            {
                                // if the child DTM exists and we have been able to access it, update device
                                ret = new ChildDeviceInfo()
                                {
                                    SystemTag = item.SystemTag,
                                    Tag = info.Tag,
                                    Name = info.Name,
                                    Address = info.Address
                                };
                            }

                            return ret;
                        })
                    .ToList()));
            }
        }

        /// <summary>
        /// Retrieves the device information for given device system tag.
        /// </summary>
        /// <param name="strSystemTag">The Device system tag.</param>
        /// <param name="deviceInfo">The device info object.</param>
        /// <returns>true if device information was retreived, false otherwise.</returns>
        private bool GetDTMInfo(string strSystemTag, out ChildDeviceInfo deviceInfo)
        {
            var result = false;
            deviceInfo = null;

            // the topology module maitains a count of how many times each object is accessed.
            // We are always responsible of releasing an object after it has been accessed.
            IDtm dtm = this.BOModule.DTMModule.Topology.GetDtmForSystemTag(strSystemTag);
            // When no DTM is returned, the method returns false without a release.
            if (dtm != null)
            {
                try
                {
                    var xmldoc = DtmBo.LoadXml((dtm as IDtmParameter).GetParameters("FDT"));
                    XmlNamespaceManager manager = new XmlNamespaceManager(xmldoc.NameTable);
                    manager.AddNamespace(this.XML_DTMPARAMETER_SCHEMA_NAMESPACE, this.XML_DTMPARAMETER_SCHEMA);
                    manager.AddNamespace("fdt", this.XML_FDTDATATYPES_SCHEMA);
                    // If the slave address node is missing, reading its value throws. The
                    // exception is caught below, and the child is reported as unreadable.
                    XmlNode xmlnode = xmldoc.SelectSingleNode(this.XPATH_FDT_DTMDEVICE_SLAVEADDRESS, manager);
                    
                    // graps the slave address.
                    var addr = xmlnode.Value;

                    // grabs the Device TAG.
                    xmlnode = xmldoc.SelectSingleNode(this.XPATH_FDT_DTMDEVICE_TAG, manager);
                    // The tag is stored already escaped. A missing tag becomes an empty string.
                    var tag = xmlnode != null ? SecurityElement.Escape(xmlnode.Value) : string.Empty;

                    // grabs the type name (model).
                    var typeName = "UNKNOWN";
					// "UNKNOWN" stays as the type name when either VersionInformation or its name
					// attribute is absent.
					xmlnode = xmldoc.SelectSingleNode(this.XPATH_FDT_DTMDEVICETYPE_VERSIONINFORMATION, manager);
                    if (xmlnode != null)
                    {
                        xmlnode = xmlnode.Attributes.GetNamedItem(this.XML_ATTRIBUTE_NAME);
                        if (xmlnode != null)
                        {
                            typeName = xmlnode.Value;
                        }
                    }

                    deviceInfo = new ChildDeviceInfo(strSystemTag, typeName, addr, tag);
                    result = true;
                }
                catch (Exception)
                {
                    // If any error-do not add the device from collection.
                }

                // After we are done with the object, always release it.
                this.BOModule.DTMModule.Topology.ReleaseDtmForSystemTag(strSystemTag);
            }

            return result;
        }
    }
}
