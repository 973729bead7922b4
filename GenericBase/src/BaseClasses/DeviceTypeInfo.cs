/*
 * Holds the description of one DTM device type and writes it into an FDT XML document. The
 * constructor fixes names, ids, access and version; languages, bus categories, an icon path and
 * GSD file text are added afterwards. GetDeviceTypeInfo appends a DtmDeviceType element with
 * VersionInformation, SupportedLanguages, BusCategories and an optional DeviceIcon to a given
 * parent, every element under the fdt prefix of the FDT data types namespace. CopyDeviceTypeInfo
 * merges another instance's lists in and takes its icon and vendor only where this one has none.
 */
using System;
using System.Xml;
using System.Collections;
using System.IO;

namespace GenericBase.BaseClasses
{
    using BaseConstants = GenericBase.BaseClasses;
    public class DeviceTypeInfo
    {
        readonly string	DtmName;
        readonly string	ManufacturerId;
        readonly string	DeviceTypeId;
        readonly string	SubDeviceType;
        readonly BaseConstants.DTMACCESS Access;
        readonly string	Version;
		readonly DateTime	Date;
		readonly ArrayList	SuppLanguages;
		/// <summary>
		/// Each entry is a string[3] of GUID, name and communication type text ("required",
		/// "supported" or "").
		/// </summary>
		readonly ArrayList	BusCategories;
        /// <summary>
        /// Text of the GSD file read by AddGSDFile, "" when none was loaded; it is written into the
        /// deviceTypeInformation attribute.
        /// </summary>
        string _strGSDInfo = "";

        string DtmVendor;
        string _strIconPath;


        public DeviceTypeInfo(string name, string vendor, string manufacturerId, 
                                string deviceTypeId, string subDeviceType,
                                BaseConstants.DTMACCESS access, string version, DateTime date)
        {
            DtmName = name;
            DtmVendor = vendor;
            ManufacturerId = manufacturerId;
            DeviceTypeId = deviceTypeId;
            SubDeviceType = subDeviceType;
            Access = access;
            Version = version;
            Date = date;
            SuppLanguages = new ArrayList();
            BusCategories = new ArrayList();
        }

        public BaseConstants.enumFDTClassificationId ClassificationId { get; set; }

        /// <summary>
        /// Appends without duplicate checks, so languages already present are listed twice; the bus
        /// category arrays are added by reference and stay shared with devInfo.
        /// </summary>
        internal void CopyDeviceTypeInfo(DeviceTypeInfo devInfo)
        {
            foreach (string strLangId in devInfo.SuppLanguages)
            {
                SuppLanguages.Add(strLangId);
            }
            foreach (string[] busCategory in devInfo.BusCategories)
            {
                BusCategories.Add(busCategory);
            }
            if (_strIconPath == null)
            {
                _strIconPath = devInfo._strIconPath;
            }
            if (DtmVendor == null)
            {
                DtmVendor = devInfo.DtmVendor;
            }
        }

        /// <summary>
        /// Stores the enum's integer value as a decimal string; a value of 9 is stored as "9".
        /// </summary>
        public bool AddLanguage(BaseConstants.LANGUAGE_ID eLangId)
        {
            return AddLanguage(Convert.ToString((Int32)eLangId));
        }

        /// <summary>
        /// Returns false and adds nothing when the id is already present.
        /// </summary>
        public bool AddLanguage(string strLangId)
        {
            bool bRetVal = false;

            if (!SuppLanguages.Contains(strLangId))
            {
                SuppLanguages.Add(strLangId);
                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Always adds the entry and returns true, duplicates included; a COMMTYPE other than
        /// REQUIRED or SUPPORTED stores "", which GetDeviceTypeInfo writes as both types.
        /// </summary>
        public bool AddBusCategory(string Guid, string Name, BaseConstants.COMMTYPE CommType)
        {
            string[] result = new string[3];

            result[0] = Guid;
            result[1] = Name;
            switch (CommType)
            {
                case BaseConstants.COMMTYPE.REQUIRED:
                    result[2] = "required";
                    break;
                case BaseConstants.COMMTYPE.SUPPORTED:
                    result[2] = "supported";
                    break;
                default:
                    result[2] = "";
                    break;
            }
            BusCategories.Add(result);

            return true;
        }

        /// <summary>
        /// Resolves GUID and name through BaseFunctions; a category without a case there gives ""
        /// for both.
        /// </summary>
        public bool AddBusCategory(BaseConstants.BUSCATEGORIES Category, BaseConstants.COMMTYPE CommType)
        {
            bool bRetVal = AddBusCategory(BaseFunctions.GetCategoryGUID(Category),
                                       BaseFunctions.GetCategoryDescription(Category),
                                       CommType);
            return bRetVal;
        }

        /// <summary>
        /// Passing null removes the DeviceIcon element from the output.
        /// </summary>
        public void SetIcon(string strIconPath)
        {
            _strIconPath = strIconPath;
        }

        /// <summary>
        /// Reads the whole file into _strGSDInfo; a missing file clears any earlier text.
        /// </summary>
        public void AddGSDFile(string strGSDFilePath)
        {
            if (File.Exists(strGSDFilePath))
            {
                StreamReader fileGSD = new StreamReader(strGSDFilePath);
                _strGSDInfo = fileGSD.ReadToEnd();
                fileGSD.Close();
            }
            else
                _strGSDInfo = "";

        }

        /// <summary>
        /// Appends the device type subtree to xmlParent, which must belong to xmlDoc for
        /// AppendChild to accept the new elements.
        /// </summary>
        internal void GetDeviceTypeInfo(XmlDocument xmlDoc, XmlElement xmlParent)
        {
            XmlElement xmlElToAdd, xmlSubElement, xmlDevTypeEl, xmlListEl;

            string DateYMD = Date.ToString("yyyy-MM-dd");

            xmlElToAdd = xmlDoc.CreateElement("fdt", "DtmDeviceType", "x-schema:FDTDataTypesSchema.xml");
            // Access maps to flags: READONLY gives read 1 and write 0, WRITEONLY 0 and 1,
            // READWRITE 1 and 1, anything else 0 and 0.
            if (Access == BaseConstants.DTMACCESS.READONLY ||
                Access == BaseConstants.DTMACCESS.READWRITE)
                xmlElToAdd.SetAttribute("readAccess", "1");
            else
                xmlElToAdd.SetAttribute("readAccess", "0");

            if (Access == BaseConstants.DTMACCESS.WRITEONLY ||
                Access == BaseConstants.DTMACCESS.READWRITE)
                xmlElToAdd.SetAttribute("writeAccess", "1");
            else
                xmlElToAdd.SetAttribute("writeAccess", "0");

            // PI
            // Add DeviceTypeInformation Attribute
            if (_strGSDInfo.Length > 0)
            {
                XmlAttribute devTypeInfoAttr = xmlDoc.CreateAttribute("deviceTypeInformation");
                // Prepend places this attribute ahead of readAccess and writeAccess; without GSD
                // text the attribute is still written, empty.
                xmlElToAdd.Attributes.Prepend(devTypeInfoAttr);
                devTypeInfoAttr.InnerText = _strGSDInfo;
            }
            else
            {
                xmlElToAdd.SetAttribute("deviceTypeInformation", "");
            }

            // PI End

            if (ManufacturerId.Length > 0)
                xmlElToAdd.SetAttribute("manufacturerId", ManufacturerId);
            if (DeviceTypeId.Length > 0)
                xmlElToAdd.SetAttribute("deviceTypeId", DeviceTypeId);
            if (SubDeviceType.Length > 0)
                xmlElToAdd.SetAttribute("subDeviceType", SubDeviceType);
            // Written only when set; ToString gives the member's name for a defined value, not its
            // number.
            if (ClassificationId != 0)
                xmlElToAdd.SetAttribute("classificationId", ClassificationId.ToString());
            xmlDevTypeEl = (XmlElement)xmlParent.AppendChild(xmlElToAdd);

            xmlElToAdd = xmlDoc.CreateElement("fdt", "VersionInformation", "x-schema:FDTDataTypesSchema.xml");
            xmlElToAdd.SetAttribute("name", DtmName);
            xmlElToAdd.SetAttribute("vendor", DtmVendor);
            xmlElToAdd.SetAttribute("version", Version);
            xmlElToAdd.SetAttribute("date", DateYMD);
            xmlDevTypeEl.AppendChild(xmlElToAdd);

            xmlElToAdd = xmlDoc.CreateElement("fdt", "SupportedLanguages", "x-schema:FDTDataTypesSchema.xml");
            xmlListEl = (XmlElement)xmlDevTypeEl.AppendChild(xmlElToAdd);

            foreach (string I in SuppLanguages)
            {
                xmlElToAdd = xmlDoc.CreateElement("fdt", "LanguageId", "x-schema:FDTDataTypesSchema.xml");
                xmlElToAdd.SetAttribute("languageId", I);
                xmlListEl.AppendChild(xmlElToAdd);
            }

            xmlElToAdd = xmlDoc.CreateElement("fdt", "BusCategories", "x-schema:FDTDataTypesSchema.xml");
            xmlListEl = (XmlElement)xmlDevTypeEl.AppendChild(xmlElToAdd);

            foreach (string[] item in BusCategories)
            {
                xmlElToAdd = xmlDoc.CreateElement("fdt", "BusCategory", "x-schema:FDTDataTypesSchema.xml");

                xmlElToAdd.SetAttribute("busCategory", item[0]);
                xmlElToAdd.SetAttribute("busCategoryName", item[1]);
                xmlSubElement = xmlDoc.CreateElement("fdt", "CommunicationTypeEntry", "x-schema:FDTDataTypesSchema.xml");
                // An empty type becomes two entries: "required" first, appended in the else
                // branch, then "supported", appended below by the same call used for a single
                // type.
                if (item[2] != "")
                    xmlSubElement.SetAttribute("communicationType", item[2]);
                else
                {   // No type given: add both required and supported
                    xmlSubElement.SetAttribute("communicationType", "required");
                    xmlElToAdd.AppendChild(xmlSubElement);

                    xmlSubElement = xmlDoc.CreateElement("fdt", "CommunicationTypeEntry", "x-schema:FDTDataTypesSchema.xml");
                    xmlSubElement.SetAttribute("communicationType", "supported");
                }

                xmlElToAdd.AppendChild(xmlSubElement);

                xmlListEl.AppendChild(xmlElToAdd);
            }

            if (_strIconPath != null)
            {
                xmlElToAdd = xmlDoc.CreateElement("fdt", "DeviceIcon", "x-schema:FDTDataTypesSchema.xml");
                xmlElToAdd.SetAttribute("path", _strIconPath);
                xmlDevTypeEl.AppendChild(xmlElToAdd);
            }

        }
    }
}
