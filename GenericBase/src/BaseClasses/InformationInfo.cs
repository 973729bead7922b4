/*
 * Collects a DTM's identity (name, vendor, access, version and date), its device types and a
 * per-protocol list of schema paths, then writes them out as an FDT information XML document using
 * XmlDocument. Initialize must be called once before GetInformationInfo, because the version and
 * identity fields are only assigned there; a second call throws. AddSchemaPath and the schema-path
 * part of GetInformationInfo both lock the list's SyncRoot, so the two never interleave. Schema
 * paths are written only when ForceSchemaPathSupport is true; the constructor sets it and callers
 * may change it later.
 */
#region Using Directives
using System;
using System.Xml;
using System.Collections;
using System.Threading;
#endregion

namespace GenericBase.BaseClasses
{
	/// <summary>
	/// This class is used to hold the information info like name, version, data etc. 
	/// </summary>
	public class InformationInfo
	{
		/// <summary>
		/// Device types added before Initialize are lost, because Initialize replaces this list
		/// with a new one.
		/// </summary>
		private ArrayList DeviceTypes = new ArrayList();
		#region Private Members
		internal bool IsInitialized { get; private set; }
		string FdtMajorVersion;
		string FdtMinorVersion;
		string DtmName;
		string DtmVendor;
		DTMACCESS Access;
		string Version;
		DateTime Date;
		
		readonly ArrayList _SchemaPathList; 
		#endregion

		#region Constructors
		internal InformationInfo(bool schemapathlistsupported)
		{
			ForceSchemaPathSupport = schemapathlistsupported;
			_SchemaPathList = new ArrayList();
		}
		#endregion

		#region Public Methods
		public void Initialize(string name, string vendor, DTMACCESS access, string version, DateTime date)
		{
			if (IsInitialized == false)
			{
				// The reported FDT version is fixed as major "1" and minor "2", whatever the
				// arguments are.
				FdtMajorVersion = "1";
				FdtMinorVersion = "2";
				DtmName = name;
				DtmVendor = vendor;
				Access = access;
				Version = version;
				Date = date;
				DeviceTypes = new ArrayList();

				IsInitialized = true;
			}
			else
			{
				throw new Exception("Information object is already initialized");
			}
		}

		public void AddDeviceType(DeviceTypeInfo DevInfo)
		{
		  DeviceTypes.Add(DevInfo);
		}

	    /// <summary>
		/// This method adds the schema path for a protocol.
		/// An empty path removes the entry of the protocol.
		/// A protocol that already has a path is not added again.
		/// </summary>
		/// <param name="protocolid"></param>
		/// <param name="path"></param>
		/// <returns></returns>
		public bool AddSchemaPath(string protocolid, string path)
		{
			bool bRet = false;
			
			object SyncObj = _SchemaPathList.SyncRoot;
			Monitor.Enter(SyncObj);
			
			try
			{
				// An empty path means removal: the first entry with a matching protocol id is
				// removed and true is returned, or false if none matched. The break right after
				// Remove keeps the loop from moving on over a list that has just changed.
				if (path == "")
				{
					foreach (SchemaPath SchemaPath in _SchemaPathList)
					{
						if (SchemaPath.ProtocolId == protocolid)
						{
							_SchemaPathList.Remove(SchemaPath);
							bRet = true;
							break;
						}
					}
				}
				else
				{
					// A protocol that already has a path returns false and keeps its old path, so
					// adding the same protocol twice gives true and then false.
					bRet = true;

					foreach (object obj in _SchemaPathList)
					{
						SchemaPath SchemaPath = (SchemaPath) obj;

						if (SchemaPath.ProtocolId == protocolid)
						{
							bRet = false;
							break;
						}
					}

					if (bRet)
					{
						_SchemaPathList.Add(new SchemaPath(protocolid, path));
					}
				}
			}
			finally
			{
				Monitor.Exit(SyncObj);
			}

			return bRet;
		}

		public bool ForceSchemaPathSupport { get;  set; }

		public string GetInformationInfo()
		{
			var p = Date.ToString(@"yyyy-MM-dd");

			var xmlDoc = new XmlDocument();
			var XDec = xmlDoc.CreateXmlDeclaration("1.0", "", "");
			xmlDoc.AppendChild(XDec);

			var XmlNodeFdt = xmlDoc.CreateElement("FDT");
			XmlNodeFdt.SetAttribute("xmlns", "x-schema:DTMInformationSchema.xml");
			XmlNodeFdt.SetAttribute("xmlns:fdt", "x-schema:FDTDataTypesSchema.xml");
			XmlNodeFdt.SetAttribute("xmlns:fdtappid", "x-schema:FDTApplicationIdSchema.xml");

			var InfoNode = (XmlElement)xmlDoc.AppendChild(XmlNodeFdt);

			var XmlDTM = xmlDoc.CreateElement("DtmInfo");
			var DTM = (XmlElement)InfoNode.AppendChild(XmlDTM);

			var XmlVer = xmlDoc.CreateElement("FDTVersion");
			XmlVer.SetAttribute("major", FdtMajorVersion);
			XmlVer.SetAttribute("minor", FdtMinorVersion);
			DTM.AppendChild(XmlVer);

			var XmlVerInfo = xmlDoc.CreateElement("fdt", "VersionInformation", "x-schema:FDTDataTypesSchema.xml");
			XmlVerInfo.SetAttribute("name", DtmName);
			XmlVerInfo.SetAttribute("vendor", DtmVendor);
			XmlVerInfo.SetAttribute("version", Version);
			XmlVerInfo.SetAttribute("date", p);

			// READWRITE sets both readAccess and writeAccess to "1", READONLY sets only readAccess
			// and WRITEONLY sets only writeAccess; any other value gives "0" for both.
			if(Access == DTMACCESS.READONLY || Access == DTMACCESS.READWRITE)
				XmlVerInfo.SetAttribute("readAccess", "1");
			else
				XmlVerInfo.SetAttribute("readAccess", "0");

			if(Access == DTMACCESS.WRITEONLY || Access == DTMACCESS.READWRITE)
				XmlVerInfo.SetAttribute("writeAccess" , "1");
			else
				XmlVerInfo.SetAttribute("writeAccess" , "0");

			DTM.AppendChild(XmlVerInfo);

			if(ForceSchemaPathSupport)
			{
                var SyncObj = _SchemaPathList.SyncRoot;
				Monitor.Enter(SyncObj);
				try
				{
				XmlElement SchemaInfoNode = null;

				// The DtmSchemaPaths element is added only when at least one path exists, and its
				// child attributes are placed in the FDTDataTypes namespace.
				if (_SchemaPathList.Count > 0)
				{
					XmlVerInfo = xmlDoc.CreateElement("DtmSchemaPaths");
                    DTM.AppendChild(XmlVerInfo);

					for(var x = 0; x < _SchemaPathList.Count; ++x)
					{
						SchemaPath SchemaPath = (SchemaPath)_SchemaPathList[x];
						SchemaInfoNode = xmlDoc.CreateElement("DtmSchemaPath");
						SchemaInfoNode.SetAttribute("busCategory", "x-schema:FDTDataTypesSchema.xml", SchemaPath.ProtocolId);
						SchemaInfoNode.SetAttribute("path","x-schema:FDTDataTypesSchema.xml", SchemaPath.Path);
						XmlVerInfo.AppendChild(SchemaInfoNode);
					}
				}
				}
				finally
				{
					Monitor.Exit(SyncObj);
				}
			}

			// DtmDeviceTypes is always written, even with no device types, and each DeviceTypeInfo
			// appends its own content under it.
			var XmlDevPath = xmlDoc.CreateElement("DtmDeviceTypes");

			DTM.AppendChild(XmlDevPath);

			foreach (DeviceTypeInfo DevInfo in DeviceTypes)
			{
				DevInfo.GetDeviceTypeInfo(xmlDoc, XmlDevPath);
			}

			// InnerXml gives the whole document as one string, declaration included.
			return xmlDoc.InnerXml;
 
		}
		#endregion
	}
}
