/*
 * Gives lazy access to two validated XML files in the data path of the manager's DDInformation.
 * Dianav.xml supplies menu structure and enum item values; Dianavloc.xml supplies localized
 * labels, tooltips and enum texts. Each public lookup first calls its dynActivate method, which
 * loads and validates the file once, builds a namespace manager from the root element and sets a
 * flag. A failed load is traced and retried on the next call. Localized lookups fall back from the
 * current language to English and from the given scope to GLOBAL.
 */
using System;
using System.Collections;
using System.Xml;
using GenericBase.BaseClasses;
using GenericBase.Tracer;

namespace CustomSDKManagement.Management
{
	/// <summary>
	/// Zugriff auf Resourcen und Metadaten eines Projektes.
	/// </summary>
	public class SDKResourceManager
	{
		#region private members
		/// <summary>
		/// May be null; then neither file is ever loaded.
		/// </summary>
		private readonly CustomSDKManager _SDKManager;
		private XmlDocument _Dianav = null;
		private XmlDocument _DianavLoc = null;
		private XmlNamespaceManager _NameSpaceMgrDianav = null;
		private XmlNamespaceManager _NameSpaceMgrDianavLoc = null;
		/// <summary>
		/// Maps a VAR_ID to the int values of its enum items; built only after Dianav.xml loads
		/// successfully.
		/// </summary>
		Hashtable _DefaultEnumItemList = null;
		/// <summary>
		/// Activation flags stay false after a failed load, so the next lookup tries again.
		/// </summary>
		private bool _bDianavActivated = false;
		private bool _bDianavLocActivated = false;
		/// <summary>
		/// Language id used for the first lookups. English is the fallback, so with the default en
		/// the fallback queries repeat the first ones.
		/// </summary>
		private string _CurrentLanguage = "en";
		#endregion

		#region public constants
		public const string ClassId = "8374C25A-89C8-494d-8597-532F34DB0DB4";
		#endregion ////////////////////////////////////////////////////////////////////
		#region constructor

		public SDKResourceManager( CustomSDKManager SDKManager )
		{
			_SDKManager = SDKManager;
		}
		#endregion /////////////////////////////////////////////////////////////////
		#region private implementation

		private void dynActivateDianav()
		{
			if (!_bDianavActivated && _SDKManager != null)
			{
				string strPath = _SDKManager.DDInformation.DataPath;
				// The file and its schema are expected side by side in DataPath.
				if (this.ReadAndValidateXML(strPath + @"\Dianav.xml", strPath + @"\Dianav_schema.xsd", out _Dianav))
				{
					// Default-Namespace initialisieren
					this._NameSpaceMgrDianav = new XmlNamespaceManager(_Dianav.NameTable);
					// Prefixes used in the XPath queries, such as dn, resolve only if the root
					// element declares them. The manager gets just the root's declarations plus
					// the default alias x.
					this.InitializeXMLNSManager(ref _NameSpaceMgrDianav, _Dianav.DocumentElement as XmlNode);
					// Hooray, alles fein!
					_bDianavActivated = true;

					// Built only on the successful path, so the table exists exactly when
					// Dianav.xml has been loaded.
					this.InitializeDefaultEnumItemList(out _DefaultEnumItemList);
				}
				else
				{
					_SDKManager.Tracer.Error(TRACE_MODULE.SDK, TRACE_LEVEL.ALWAYS, "Dianav.xml couldn't be loaded");
				}
			}
		}

		private void dynActivateDianavLoc()
		{
			if (!_bDianavLocActivated && _SDKManager != null)
			{
				string strPath = _SDKManager.DDInformation.DataPath;
				if (this.ReadAndValidateXML(strPath + @"\Dianavloc.xml", strPath + @"\Dianavloc_schema.xsd", out _DianavLoc))
				{
					// Default-Namespace initialisieren
					this._NameSpaceMgrDianavLoc = new XmlNamespaceManager(_DianavLoc.NameTable);
					this.InitializeXMLNSManager(ref _NameSpaceMgrDianavLoc, _DianavLoc.DocumentElement as XmlNode);
					// Hooray, alles fein!
					_bDianavLocActivated = true;
				}
				else
				{
					_SDKManager.Tracer.Error(TRACE_MODULE.SDK, TRACE_LEVEL.ALWAYS, "DianavLoc.xml couldn't be loaded");
				}
			}
		}

		private void InitializeDefaultEnumItemList(out Hashtable htEnumItemList)
		{
			htEnumItemList = new Hashtable();
			// Covers VAR_DEC entries under VARIABLES of the DIANAV element, wherever DIANAV sits
			// in the document.
			string strSearch = "//" + "dn:DIANAV/VARIABLES/VAR_DEC";
			// select all VAR_DEC laden!
			XmlNodeList nlVarDec = this._Dianav.SelectNodes(strSearch, this._NameSpaceMgrDianav);
			if (nlVarDec != null)
			{
				foreach (XmlNode nodevar in nlVarDec)
				{
					XmlElement varDec;
					if (nodevar.NodeType==XmlNodeType.Element)
					{
						varDec = (XmlElement)nodevar;
						XmlNodeList nlDataype = varDec.GetElementsByTagName("DATATYPE");
						// Keeps variables with exactly one DATATYPE whose text starts with DD_ENUM
						// and is at least eight characters long. DD_ENUM8 passes; plain DD_ENUM,
						// at seven characters, does not.
						if( nlDataype.Count==1 && nlDataype.Item(0).InnerText.Length>=8 && nlDataype.Item(0).InnerText.Substring(0,7)=="DD_ENUM" )
						{
							XmlNodeList nlItems = varDec.GetElementsByTagName("ENUM_ITEM");
							// Enum variables without ENUM_ITEM children get no entry, so
							// GetEnumItems returns null for them.
							if (nlItems.Count>0)
							{
								string strIndex = varDec.GetAttribute("VAR_ID");
								int [] intEnumItems = new int[nlItems.Count];
								int index = 0;
								foreach (XmlElement enumItem in nlItems)
								{
									// Item values keep document order. A non-numeric VALUE throws,
									// and so does a missing one, since it reads as empty text.
									intEnumItems[index++] = Convert.ToInt32(enumItem.GetAttribute("VALUE"));
								}
								// Hashtable.Add throws ArgumentException if two enum variables
								// share a VAR_ID.
								htEnumItemList.Add(strIndex, intEnumItems);
							}
						}
					}
				}
			}
		}
		#endregion ////////////////////////////////////////////////////////
		#region dianavloc
		/// <summary>
		/// Takes effect on the next lookup; documents already loaded are not reloaded.
		/// </summary>
		internal void SetLanguage(string strNewLang)
		{
			this._CurrentLanguage = strNewLang;
		}

		public string GetLabelResource(string strScope, string bstrParameter)
		{
			string strResult = "";
			this.dynActivateDianavLoc();
			// An empty scope becomes GLOBAL, which also skips the scope-to-GLOBAL fallback steps
			// below, since they would repeat the same query.
			if (strScope=="")
			{
				strScope="GLOBAL";
			}
			// check if current language is activated
			string strSearch = "//" + "dn:DIANAVLOC/LANG[@ID=\""+_CurrentLanguage+"\"]/SCOPE[@ID=\""+strScope+"\"]/ID[@NAME=\""+bstrParameter;
			// Lookup order, e.g. for language de, scope S1 and name P: de/S1, de/GLOBAL, en/S1,
			// en/GLOBAL. The first LABEL found wins.
			XmlNode nodeResult = this._DianavLoc.SelectSingleNode(strSearch + "\"]/LABEL", this._NameSpaceMgrDianavLoc);
			if( nodeResult==null && strScope!= "GLOBAL")
			{
				strSearch = "//" + "dn:DIANAVLOC/LANG[@ID=\""+_CurrentLanguage+"\"]/SCOPE[@ID=\"GLOBAL\"]/ID[@NAME=\""+bstrParameter;
				nodeResult = this._DianavLoc.SelectSingleNode(strSearch + "\"]/LABEL", this._NameSpaceMgrDianavLoc);
			}

			if (nodeResult == null)
			{	// try language english
				strSearch = "//" + "dn:DIANAVLOC/LANG[@ID=\"en\"]/SCOPE[@ID=\""+strScope+"\"]/ID[@NAME=\""+bstrParameter;
				nodeResult = this._DianavLoc.SelectSingleNode(strSearch + "\"]/LABEL", this._NameSpaceMgrDianavLoc);
			}
			if( nodeResult==null && strScope!= "GLOBAL")
			{
				strSearch = "//" + "dn:DIANAVLOC/LANG[@ID=\"en\"]/SCOPE[@ID=\"GLOBAL\"]/ID[@NAME=\""+bstrParameter;
				nodeResult = this._DianavLoc.SelectSingleNode(strSearch + "\"]/LABEL", this._NameSpaceMgrDianavLoc);
			}
			
			if (nodeResult != null)
			{
				// InnerXml keeps any markup inside the LABEL; the result is an empty string when
				// no step matches.
				strResult = nodeResult.InnerXml;
			}

			return strResult;
		}
        
		public string GetTooltipResource(string strScope, string bstrParameter)
		{
			string strResult = "";
			this.dynActivateDianavLoc();
			if (strScope=="")
			{
				strScope="GLOBAL";
			}
			// check if current language is activated
			string strSearch = "//" + "dn:DIANAVLOC/LANG[@ID=\""+_CurrentLanguage+"\"]/SCOPE[@ID=\""+strScope+"\"]/ID[@NAME=\""+bstrParameter;
			// Same four-step fallback as GetLabelResource, reading TOOLTIP instead of LABEL.
			XmlNode nodeResult = this._DianavLoc.SelectSingleNode(strSearch + "\"]/TOOLTIP", this._NameSpaceMgrDianavLoc);
			if( nodeResult==null && strScope!= "GLOBAL")
			{
				strSearch = "//" + "dn:DIANAVLOC/LANG[@ID=\""+_CurrentLanguage+"\"]/SCOPE[@ID=\"GLOBAL\"]/ID[@NAME=\""+bstrParameter;
				nodeResult = this._DianavLoc.SelectSingleNode(strSearch + "\"]/TOOLTIP", this._NameSpaceMgrDianavLoc);
			}
			if (nodeResult == null)
			{	// try language english
				strSearch = "//" + "dn:DIANAVLOC/LANG[@ID=\"en\"]/SCOPE[@ID=\""+strScope+"\"]/ID[@NAME=\""+bstrParameter;
				nodeResult = this._DianavLoc.SelectSingleNode(strSearch + "\"]/TOOLTIP", this._NameSpaceMgrDianavLoc);
			}
			if( nodeResult==null && strScope!= "GLOBAL")
			{
				strSearch = "//" + "dn:DIANAVLOC/LANG[@ID=\"en\"]/SCOPE[@ID=\"GLOBAL\"]/ID[@NAME=\""+bstrParameter;
				nodeResult = this._DianavLoc.SelectSingleNode(strSearch + "\"]/TOOLTIP", this._NameSpaceMgrDianavLoc);
			}
			
			if (nodeResult != null)
			{
				strResult = nodeResult.InnerXml;
			}
			
			return strResult;
		}
        
		public string GetEnumItemResource(string strScope, string bstrParameter, int iIndex)
		{
			// Unlike labels and tooltips, a missing enum text returns null rather than an empty
			// string.
			string strResult = null;
			this.dynActivateDianavLoc();
			if (strScope=="")
			{
				strScope="GLOBAL";
			}
			// check if current language is activated
 			string strSearch = "//" + "dn:DIANAVLOC/LANG[@ID=\""+_CurrentLanguage+"\"]/SCOPE[@ID=\""+strScope+"\"]/ID[@NAME=\""+bstrParameter;
			// Matches the ENUM child whose ID equals iIndex in decimal, e.g. ENUM[@ID="3"] for 3,
			// using the same four-step fallback.
			XmlNode nodeResult = _DianavLoc.SelectSingleNode (strSearch + "\"]/ENUM[@ID=\""+ iIndex.ToString()+"\"]", _NameSpaceMgrDianavLoc);
			if( nodeResult==null && strScope!= "GLOBAL")
			{
				strSearch = "//" + "dn:DIANAVLOC/LANG[@ID=\""+_CurrentLanguage+"\"]/SCOPE[@ID=\"GLOBAL\"]/ID[@NAME=\""+bstrParameter;
				nodeResult = this._DianavLoc.SelectSingleNode(strSearch + "\"]/ENUM[@ID=\""+ iIndex.ToString()+"\"]", this._NameSpaceMgrDianavLoc);
			}
			if (nodeResult == null)
			{	// try language english
				strSearch = "//" + "dn:DIANAVLOC/LANG[@ID=\"en\"]/SCOPE[@ID=\""+strScope+"\"]/ID[@NAME=\""+bstrParameter;
				nodeResult = _DianavLoc.SelectSingleNode (strSearch + "\"]/ENUM[@ID=\""+ iIndex.ToString()+"\"]", _NameSpaceMgrDianavLoc);
			}
			if( nodeResult==null && strScope!= "GLOBAL")
			{
				strSearch = "//" + "dn:DIANAVLOC/LANG[@ID=\"en\"]/SCOPE[@ID=\"GLOBAL\"]/ID[@NAME=\""+bstrParameter;
				nodeResult = this._DianavLoc.SelectSingleNode(strSearch + "\"]/ENUM[@ID=\""+ iIndex.ToString()+"\"]", this._NameSpaceMgrDianavLoc);
			}

			if (nodeResult != null)
			{
				strResult = nodeResult.InnerXml;
			}

			return strResult;
		}
		#endregion /////////////////////////////////////////////////////////
		#region dianav

		public object GetRootMenus( string strScope)
		{
			// Scope selects the MODULE_DEC by its MOD_ID.
			string strSearch = "//" + "dn:DIANAV/MODULES/MODULE_DEC[@MOD_ID=\"" + strScope + "\"]/NAVIGATION_AREA/MENU";
			string [] names = null;

			this.dynActivateDianav();

			XmlNodeList nlMenuRef = this._Dianav.SelectNodes(strSearch, this._NameSpaceMgrDianav);
			if (nlMenuRef!=null)
			{
				// One entry per MENU element in document order, each holding its MENU_REF
				// attribute; an element without that attribute gives an empty string.
				names = new string[ nlMenuRef.Count ];
				int index = 0;
				foreach (XmlElement elemMenu in nlMenuRef)
				{
					names[index++] = elemMenu.GetAttribute("MENU_REF");
				}
			}

			// Returned as an object holding a string array.
			return names;
		}
        
		public object GetMenuElements( string strScope, string strMenuName)
		{
			string strSearch = @"//" + "dn:DIANAV/MODULES/MODULE_DEC[@MOD_ID=\"" + strScope + "\"]/NAVIGATION_AREA/MENU_DEC[@MENU_ID=\"" + strMenuName + "\"]/*";
			string [,] items = null;

			this.dynActivateDianav();


			XmlNodeList nlLeafs = this._Dianav.SelectNodes(strSearch, this._NameSpaceMgrDianav);
			if (nlLeafs!=null)
			{
				// Each row pairs a reference with a kind tag: VAR for VARIABLE_NAV, MET for
				// METHOD_NAV, MENU for MENU. For example, children VARIABLE_NAV v1 and MENU m2
				// give {v1, VAR} and {m2, MENU}.
				items = new string[nlLeafs.Count, 2];
				int index = 0;
				foreach (XmlElement item in nlLeafs)
				{
					switch (item.LocalName)
					{
						case "VARIABLE_NAV":
							items[index , 0] = item.GetAttribute("VAR_REF");
							items[index , 1] = "VAR";
							break;
						case "METHOD_NAV":
							items[index , 0] = item.GetAttribute("MET_REF");
							items[index , 1] = "MET";
							break;
						case "MENU":
							items[index , 0] = item.GetAttribute("MENU_REF");
							items[index , 1] = "MENU";
							break;
                    }
					// The index advances for every child, so an element of another kind leaves a
					// row of nulls and rows stay aligned with document order.
					index++;
				}
			}
			return items;
		}
        
		public int[] GetEnumItems(string strObject)
		{
			this.dynActivateDianav();
			int [] intEnumItems = null;
			// Unknown names return null. A found entry is the array stored in the table itself, so
			// changing it changes later results.
			if(this._DefaultEnumItemList.Contains(strObject))
			{
				intEnumItems = (int[])this._DefaultEnumItemList[strObject];
			}
			return intEnumItems;
		}
		#endregion //////////////////////////////////////////////////////////////////////////
		#region utilities

		/// <summary>
		/// Valdieren eines XML-Dokumentes gegen ein beliebiges Schema.
		/// </summary>
		/// <param name="strFileName">Name der XML-Datei</param>
		/// <param name="strSchemaName">Name der Schemadatei</param>
		/// <param name="docXml">Validiertes XML Dokument</param>
		/// <returns>OK oder FAIL</returns>
		private bool ReadAndValidateXML(string strFileName, string strSchemaName, out XmlDocument docXml)
		{
			// A null result from the validator signals failure, and docXml is null then.
			docXml = XmlValidater.FactoryReadXmlFile(strFileName, strSchemaName);
			return docXml!=null;
		}

		/// <summary>
		/// Initializes the XML Namespace manager with the current node content
		/// </summary>
		/// <param name="node">the node must contain all required namespace declarations</param>
		/// <param name="nsMgr">the XML Namespace manager</param>
		/// <param name="DefaultAlias">The default namespace alias</param>
		/// <returns>true: OK, the default namespace has been initialized</returns>
		public static bool InitializeXMLNSManager(ref XmlNamespaceManager nsMgr, XmlNode node, string DefaultAlias)
		{
			bool bLocal = false;

			// An empty alias falls back to x.
			if (DefaultAlias == "")
			{	// Default alias == 'x'
				DefaultAlias = "x";
			}

			// Namespaces finden und registrieren
			foreach (XmlAttribute currAttr in node.Attributes)
			{
				// Attributes such as xmlns:dn are registered under their own prefix; a plain xmlns
				// default namespace is registered under the alias.
				if (currAttr.Prefix == "xmlns") 
				{
					nsMgr.AddNamespace(currAttr.LocalName, currAttr.Value);
				}
				else if (currAttr.LocalName == "xmlns")
				{
					bLocal = true;
					nsMgr.AddNamespace(DefaultAlias, currAttr.Value);
				}
			}
			// Without a default namespace on the node, the alias is bound to a fixed namespace so
			// that queries using it still parse.
			if (!bLocal)
			{	// artificial NS entry
				nsMgr.AddNamespace(DefaultAlias, "http://www.dianav.example/2003/dianavloc");
			}

			// Always reports true.
			return true;
		}

		/// <summary>
		/// Initializes the XML Namespace manager with the current node content
		/// </summary>
		/// <param name="node">the node must contain all required namespace declarations</param>
		/// <param name="nsMgr">the XML Namespace manager</param>
		/// <returns>true: OK, the default namespace has been initialized</returns>
		public bool InitializeXMLNSManager(ref XmlNamespaceManager nsMgr, XmlNode node)
		{
			// Uses x as the default alias.
			return InitializeXMLNSManager(ref nsMgr, node, "x");
		}
		#endregion /////////////////////////////////////////////////////////////////
	}
}
