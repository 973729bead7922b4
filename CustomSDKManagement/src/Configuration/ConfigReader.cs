/*
 * Loads SDKConf.xml from a DTM directory after validating it against SDKConf.xsd, then answers
 * queries against the loaded document. LoadSDKConfig must succeed before the other methods are
 * called, since they query _xmlSDKConf without a null check. GetModuleInfo fills caller-supplied
 * tables with GUI and SDK module descriptions. The two lookup methods build XPath expressions by
 * substituting an id into the templates below.
 */
using System;
using System.Xml;
using GenericBase.BaseClasses;
using GenericBase.Tracer;
using System.IO;
using System.Collections;
using CustomSDKManagement.Management;

namespace CustomSDKManagement.Configuration
{
	/// <summary>
	/// Klasse zum Lesen der SDKConf.xml Datei.
	/// </summary>
	public class ConfigReader
	{
		#region allgemeine Implementierung

		private readonly string c_strSDKConfName = "SDKConf.xml";
		private readonly string c_strSDKConfSchemaName = "SDKConf.xsd";

		/// <summary>
		/// In these templates, {0} is replaced by plain text substitution. The first selects a
		/// GUI's ProgID element by function id; the next two select the value attribute of ProgID
		/// for a GUI or an SDKModule by id.
		/// </summary>
		private readonly string c_strSDKXPathProgId = "//GUI[@functionID=\"{0}\"]/ProgID";
		private readonly string c_strSDKGUIProgIdByModuleId = "//GUI[@id=\"{0}\"]/ProgID/@value";
		private readonly string c_strSDKProgIdByModuleId = "//SDKModule[@id=\"{0}\"]/ProgID/@value";
		/// <summary>
		/// Attribute read from the ProgID element selected through the function-id template.
		/// </summary>
		private readonly string c_strSDKXPathProgIdValue = "value";		
		#endregion // allgemeine Implementierung

		#region implementierung
		#region member variables
		/// <summary>
		/// Holds the validated document. It is replaced on every call that reaches validation and
		/// becomes null when validation fails.
		/// </summary>
		protected XmlDocument _xmlSDKConf = null;
		#endregion

		/// <summary>
		/// Mirrors the result of the most recent LoadSDKConfig call.
		/// </summary>
		public bool LoadedSuccessfully
		{
			get;
			private set;
		}
		/// <summary>
		/// Laden des SDKConf-Files.
		/// </summary>
		/// <param name="strDtmPath">Pfad im DTM.</param>
		/// <returns></returns>
		public bool LoadSDKConfig(string strDtmPath)
		{
			bool bResult = false;
			// An empty path yields false without touching the file system; a null path throws
			// NullReferenceException from Equals.
			if( !strDtmPath.Equals("") )
			{
				// Trailing backslashes are trimmed and exactly one is added back, so both Dtm and
				// Dtm\\ become Dtm\ before the file names are appended, e.g. Dtm\SDKConf.xml.
				string strFile = strDtmPath.TrimEnd('\\');
				strFile += @"\";

				string strSDKConfName = strFile + c_strSDKConfName;
				string strSDKConfSchemaName = strFile + c_strSDKConfSchemaName;

				// The file must exist and pass validation; validation also stores the document in
				// _xmlSDKConf.
				if (strSDKConfName != null && File.Exists(strSDKConfName)  && this.validateSDKConfig(strSDKConfName, strSDKConfSchemaName))
				{
					bResult = true;
				}
			}

			this.LoadedSuccessfully = bResult;
			return bResult;
		}

		private bool validateSDKConfig(string strFileName, string strSchemaName)
		{
			_xmlSDKConf = XmlValidater.FactoryReadXmlFile(strFileName, strSchemaName);
			return _xmlSDKConf!=null;
		}

		public bool GetModuleInfo(Hashtable GUITemplates, Hashtable SDKTemplates)
		{
			CustomSDKManager.SDKGUIModuleDataType NewGUIModule;
			XmlNode nodeTemp;
			// GUI elements without an id attribute are skipped. Optional child values that are
			// absent keep the defaults of SDKGUIModuleDataType.
			XmlNodeList lstGui = _xmlSDKConf.SelectNodes("//GUI");
			foreach (XmlNode nodeInfo in lstGui)
			{
				if ((nodeTemp = nodeInfo.SelectSingleNode("@id")) != null)
				{
					NewGUIModule = new CustomSDKManager.SDKGUIModuleDataType();
					NewGUIModule.nameModule = nodeTemp.InnerText;
					if ((nodeTemp = nodeInfo.SelectSingleNode("@functionID")) != null)
					{
						// Convert.ToInt32 throws FormatException for non-numeric functionID text.
						NewGUIModule.functionId = Convert.ToInt32(nodeTemp.InnerText);
					}

					if ((nodeTemp = nodeInfo.SelectSingleNode("ProgID/@value")) != null)
					{
						NewGUIModule.strProgID = nodeTemp.InnerText;
					}

					if ((nodeTemp = nodeInfo.SelectSingleNode("Initialization/@value")) != null)
					{
						NewGUIModule.strInitString = nodeTemp.InnerText;
					}
					if ((nodeTemp = nodeInfo.SelectSingleNode("Label/@value")) != null)
					{
						NewGUIModule.strLabel = nodeTemp.InnerText;
					}
					if ((nodeTemp = nodeInfo.SelectSingleNode("IsOnline/@value")) != null)
					{
						// Flags are true only for the exact text 1; any other value, such as true,
						// gives false.
						NewGUIModule.bIsOnline = (nodeTemp.InnerText == "1");
					}
					if ((nodeTemp = nodeInfo.SelectSingleNode("IsPrintable/@value")) != null)
					{
						NewGUIModule.bIsPrintable = (nodeTemp.InnerText == "1");
					}
					if ((nodeTemp = nodeInfo.SelectSingleNode("RequiresOnline/@value")) != null)
					{
						NewGUIModule.bRequiresOnline = (nodeTemp.InnerText == "1");
					}
					
					// Hashtable.Add throws ArgumentException when two GUI entries share an id, or
					// when the key is already in the table passed in.
					GUITemplates.Add(NewGUIModule.nameModule, NewGUIModule);
				}
			}

			CustomSDKManager.SDKModuleDataType NewSDKModule;
			XmlNodeList lstSDKs = _xmlSDKConf.SelectNodes("//SDKModule");
			foreach (XmlNode nodeInfo in lstSDKs)
			{
				if( (nodeTemp=nodeInfo.SelectSingleNode("@id"))!=null)
				{

					NewSDKModule = new CustomSDKManager.SDKModuleDataType();
					NewSDKModule.nameModule = nodeTemp.InnerText;

					if( (nodeTemp=nodeInfo.SelectSingleNode("ProgID/@value"))!=null)
					{
						NewSDKModule.strProgID = nodeTemp.InnerText;
					}
					if( (nodeTemp=nodeInfo.SelectSingleNode("Initialization/@value"))!=null)
					{
						NewSDKModule.strInitString = nodeTemp.InnerText;
					}
				
					// Same duplicate-key rule as for GUI templates. GUI and SDK ids go to separate
					// tables, so one id may appear in both.
					SDKTemplates.Add(NewSDKModule.nameModule, NewSDKModule);
				}
			}
			// Returns true whenever no exception is thrown.
			return true;
		}

		public string GetSDKProgId(string strFunctionId)
		{
			string strResult = "";
			// An empty function id returns an empty string without querying.
			if(strFunctionId!="")
			{
				string strXpath = c_strSDKXPathProgId;
				// For example, function id 5 yields //GUI[@functionID="5"]/ProgID, and the value
				// attribute is then read from the matched element.
				strXpath = strXpath.Replace("{0}", strFunctionId);
				XmlNode nodeResult = _xmlSDKConf.SelectSingleNode(strXpath);
                if (nodeResult != null)
				{
					nodeResult = nodeResult.Attributes.GetNamedItem(c_strSDKXPathProgIdValue);
                    strResult = nodeResult.Value;
				}
			}
			return strResult;
		}

		public string GetSDKProgIdByModuleId(string strModuleId)
		{
			string strResult = "";
			// A null id returns an empty string. A GUI entry with the id wins over an SDKModule
			// entry with the same id.
			if(strModuleId !=null)
			{
				// first look up GUI templates
				string strXpath = c_strSDKGUIProgIdByModuleId;
				strXpath = strXpath.Replace("{0}", strModuleId);
				XmlNode nodeResult = this._xmlSDKConf.SelectSingleNode(strXpath);
                if (nodeResult != null)
				{
					// The XPath selects the attribute node itself, so Value is the attribute text.
					strResult = nodeResult.Value;
				}
					// then look up SDK templates
				else
				{
					strXpath = c_strSDKProgIdByModuleId;
					strXpath = strXpath.Replace("{0}", strModuleId);
					nodeResult = this._xmlSDKConf.SelectSingleNode(strXpath);
					if (nodeResult != null)
					{
						strResult = nodeResult.Value;
					}
				}
			}
			// Empty when neither kind of entry matches.
			return strResult;
		}
		#endregion // implementierung
	}
}
