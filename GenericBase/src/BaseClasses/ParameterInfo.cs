using System;
using System.Collections.Generic;
using System.Xml;

using GenericBase.FdtStateMachine;

namespace GenericBase.BaseClasses
{
	/// <summary>
	/// The DTM's parameter data as IDtmParameter::GetParameters("FDT") returns it
	/// (DTMParameterSchema: FDT/DtmDevice with the tag, the bus address and the exported variables,
	/// then the fdt:DtmDeviceType), together with its storage and data-set state.
	/// </summary>
	public class ParameterInfo
	{
		private readonly CWBaseDTM _DTMModule;
		private DeviceTypeInfo _DeviceType;
		private readonly List<int> _SuppLanguages = new List<int>();
		private string _strAddress;
		private string _strBusInfo;

		public ParameterInfo(CWBaseDTM dtmModule)
		{
			_DTMModule = dtmModule;
		}

		public string Tag { get; set; } = "";

		public STORAGE_STATE StorageState { get; private set; }

		public STORAGE_STATE SetStorageState
		{
			set { StorageState = value; }
		}

		public DATASET_STATE DataSetState { get; private set; }

		public DATASET_STATE SetDataSetState
		{
			set { DataSetState = value; }
		}

		public string Vendor { get; private set; }

		public string Version { get; private set; }

		public DateTime Date { get; private set; }

		public string Description { get; set; }

		/// <summary>
		/// Needs Initialize first.
		/// </summary>
		public string DeviceIconPath
		{
			set { _DeviceType.SetIcon(value); }
		}

		/// <summary>
		/// Offline data, the tag or the channel parameters were changed and are not saved yet.
		/// </summary>
		public void SetTransientValidModified()
		{
			StorageState = STORAGE_STATE.TRANSIENT;
			DataSetState = DATASET_STATE.VALID_MODIFIED;
		}

		public void Initialize(string name, string vendor, DTMACCESS access, string version, DateTime date)
		{
			Vendor = vendor;
			Version = version;
			Date = date;
			_DeviceType = new DeviceTypeInfo(name, vendor, "", "", "", access, version, date);
		}

		public bool AddLanguage(LANGUAGE_ID eLangId)
		{
			bool bAdded = _DeviceType.AddLanguage(eLangId);
			if (bAdded)
			{
				_SuppLanguages.Add((int)eLangId);
			}
			return bAdded;
		}

		public bool IsSuppLanguage(int languageId)
		{
			return _SuppLanguages.Contains(languageId);
		}

		public bool AddBusCategory(string guid, string name, COMMTYPE commType)
		{
			return _DeviceType.AddBusCategory(guid, name, commType);
		}

		/// <summary>
		/// The slave address written as BusInformation/SlaveAddress.
		/// </summary>
		public void SetAddress(string address)
		{
			_strAddress = address;
		}

		/// <summary>
		/// The address, and the bus information written as BusInformation/UserDefinedBus when not empty.
		/// </summary>
		public void SetPBInfo(string address, string busInfo)
		{
			_strAddress = address;
			_strBusInfo = busInfo;
		}

		public string GetParameterInfo()
		{
			const string cstrFdtNamespace = "x-schema:FDTDataTypesSchema.xml";
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "", ""));

			XmlElement xmlFdt = xmlDoc.CreateElement("FDT");
			xmlFdt.SetAttribute("xmlns", "x-schema:DTMParameterSchema.xml");
			xmlFdt.SetAttribute("xmlns:fdt", cstrFdtNamespace);
			xmlDoc.AppendChild(xmlFdt);

			XmlElement xmlDevice = xmlDoc.CreateElement("DtmDevice");
			xmlDevice.SetAttribute("tag", cstrFdtNamespace, Tag);
			xmlFdt.AppendChild(xmlDevice);

			if (!string.IsNullOrEmpty(_strAddress))
			{
				XmlElement xmlBusInfo = xmlDoc.CreateElement("BusInformation");
				XmlElement xmlAddress = xmlDoc.CreateElement("SlaveAddress");
				xmlAddress.SetAttribute("slaveAddress", _strAddress);
				xmlBusInfo.AppendChild(xmlAddress);
				if (!string.IsNullOrEmpty(_strBusInfo))
				{
					xmlBusInfo.AppendChild(xmlDoc.CreateElement("UserDefinedBus")).InnerText = _strBusInfo;
				}
				xmlDevice.AppendChild(xmlBusInfo);
			}

			if (_DTMModule?.BOModule != null)
			{
				_DTMModule.BOModule.ExportVariables(xmlDoc, xmlDevice, _DTMModule.Configuration.ExportMode);
			}

			_DeviceType?.GetDeviceTypeInfo(xmlDoc, xmlFdt);

			return xmlDoc.InnerXml;
		}
	}
}
