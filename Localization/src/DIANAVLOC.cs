/*
 * Loads a localization XML file from a data folder once, in the constructor, records the languages
 * it lists, and answers label and enum-item lookups by XPath against the loaded document. The
 * numeric-id overloads map a language id to its language string through the recorded list, then
 * call the string overloads. Those query LANG/SCOPE/ID nodes and retry with "en" when the
 * requested language has no match. If the file is missing or fails to load, XmlDoc stays null, so
 * lookups return the default value or an empty list.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Localization.Data;

namespace Localization
{
	#region Global code structures and enums
	public class DianavLocEnumItem
	{
		public readonly Int32 Id;
		public readonly String Text;
		/// <summary>
		/// Id goes through ToInt with default "0", so a missing or non-numeric ID attribute yields
		/// 0; Text keeps the element's inner markup, not only its text.
		/// </summary>
		internal DianavLocEnumItem(XmlElement element)
		{
			Id = General.ToolFunctions.ToInt(General.ToolFunctions.GetXmlAttribute(element, "ID", "0"));
			Text = element.InnerXml;
		}
	}
	#endregion
	#region Global Translation Class
	[ComVisible(false)]
	public class DianavLoc
	{
		internal XmlDocument XmlDoc { get; }
		internal XmlNamespaceManager NamespaceManager { get; }
		public const Int32 CLCID_ENGLISH_US = 0x409;
		/// <summary>
		/// Holds LangItem entries in document order and is filled only by the constructor.
		/// </summary>
		readonly ArrayList m_SupportedLanguages;
		public DianavLoc(String datapath)
		{
			m_SupportedLanguages = new ArrayList();
			String inifilename = Path.Combine(datapath, "DIANAVLOC.XML");
			if (File.Exists(inifilename))
			{
				try
				{
					// The document uses a default namespace, so it is registered under a prefix of its own.
					XmlDoc = new XmlDocument { XmlResolver = null };
					XmlDoc.Load(inifilename);
					NamespaceManager = new XmlNamespaceManager(XmlDoc.NameTable);
					foreach (XmlAttribute attr in XmlDoc.DocumentElement.Attributes)
					{
						// The attribute holding the expected namespace URI gets the prefix "dn",
						// which every XPath query in this class uses.
						if (attr.Value == "http://www.zenbefen.biz/2003/dianavloc")
						{
							NamespaceManager.AddNamespace("dn", attr.Value);
						}
						else if (attr.LocalName == "xmlns")
						{
							NamespaceManager.AddNamespace("x", attr.Value);
						}
					}
					XmlNodeList elements = XmlDoc.SelectNodes("//dn:DIANAVLOC/LANGUAGE_SUPPORT/LANGUAGE", NamespaceManager);
					foreach (XmlElement element in elements)
					{
						// A LANGUAGE element without a parsable LANGUAGEID still gets an entry
						// with 0x409 and valid false, so GetSupportedLanguages lists it but
						// GetLangStringFromLangId never returns its string.
						Int32 langid = CLCID_ENGLISH_US;
						Boolean valid = false;
						if (element.HasAttribute("LANGUAGEID"))
						{
							try
							{
								langid = Convert.ToInt32(element.Attributes["LANGUAGEID"].Value);
								valid = true;
							}
							catch (Exception) { }
						}
						String acr;
						// A missing RFC1766ACR attribute makes the indexer return null, so .Value
						// throws and acr falls back to "en".
						try { acr = element.Attributes["RFC1766ACR"].Value; }
						catch (Exception) { acr = "en"; }
						m_SupportedLanguages.Add(new LangItem(langid, acr, valid));
					}
				}
				catch (Exception) { XmlDoc = null; }
			}
		}
		public List<Int32> GetSupportedLanguages()
		{
			List<Int32> langlist = new List<Int32>();
			// With no entries, from a missing file or no LANGUAGE elements, the result is just
			// 0x409.
			if (m_SupportedLanguages == null || m_SupportedLanguages.Count == 0)
			{
				langlist.Add(CLCID_ENGLISH_US);
			}
			else
			{
				for (Int32 i = 0; i < m_SupportedLanguages.Count; i++)
				{
					LangItem item = m_SupportedLanguages[i] as LangItem;
					langlist.Add(item.LanguageId);
				}
			}
			return langlist;
		}
		public List<DianavLocEnumItem> GetEnumItems(String varname, Int32 languagelcid, String scope = "GLOBAL")
		{
			// An unknown or invalid lcid maps to "", which the string overload turns into "en".
			return GetEnumItems(varname, GetLangStringFromLangId(languagelcid), scope);
		}
		public List<DianavLocEnumItem> GetEnumItems(String varname, String languageid, String scope = "GLOBAL")
		{
			List<DianavLocEnumItem> list = new List<DianavLocEnumItem>();
			if (languageid == "") languageid = "en";
			if (XmlDoc != null)
			{
				// For example, languageid "de", scope "GLOBAL" and varname "Speed" select every
				// ENUM under LANG[@ID="de"]/SCOPE[@ID="GLOBAL"]/ID[@NAME="Speed"].
				String xpath = "//dn:DIANAVLOC/LANG[@ID=\"" + languageid + "\"]/SCOPE[@ID=\"" + scope + "\"]/ID[@NAME=\"" + varname + "\"]/ENUM";
				XmlNodeList nl = XmlDoc.SelectNodes(xpath, NamespaceManager);
				if (nl == null || nl.Count == 0)
				{
					// The English retry happens only when the requested language matched nothing;
					// each matched ENUM becomes one item, in document order.
					if (languageid != "en")
					{
						xpath = "//dn:DIANAVLOC/LANG[@ID=\"en\"]/SCOPE[@ID=\"" + scope + "\"]/ID[@NAME=\"" + varname + "\"]/ENUM";
						nl = XmlDoc.SelectNodes(xpath, NamespaceManager);
					}
				}
				if (nl != null)
				{
					foreach (XmlElement el in nl)
					{
						list.Add(new DianavLocEnumItem(el));
					}
				}
			}
			return list;
		}
		public String GetLabel(String varname, Int32 languagelcid, String defvalue = "", String scope = "GLOBAL")
		{
			return GetLabel(varname, GetLangStringFromLangId(languagelcid), defvalue, scope);
		}
		public String GetLabel(String varname, String languageid, String defvalue = "", String scope = "GLOBAL")
		{
			// defvalue is returned when there is no document or no LABEL in either the requested
			// language or English.
			String str = defvalue;
			if (languageid == "") languageid = "en";
			if (XmlDoc != null)
			{
				String xpath = "//dn:DIANAVLOC/LANG[@ID=\"" + languageid + "\"]/SCOPE[@ID=\"" + scope + "\"]/ID[@NAME=\"" + varname + "\"]/LABEL";
				XmlNode node = XmlDoc.SelectSingleNode(xpath, NamespaceManager);
				if (node == null && languageid != "en")
				{
					xpath = "//dn:DIANAVLOC/LANG[@ID=\"en\"]/SCOPE[@ID=\"" + scope + "\"]/ID[@NAME=\"" + varname + "\"]/LABEL";
					node = XmlDoc.SelectSingleNode(xpath, NamespaceManager);
				}
				// InnerText drops markup, unlike DianavLocEnumItem.Text, and SelectSingleNode
				// takes the first LABEL when several match.
				if (node != null) str = node.InnerText;
			}
			return str;
		}
		public String GetLangStringFromLangId(Int32 langId)
		{
			String result = "";
			foreach (LangItem item in m_SupportedLanguages)
			{
				// The first valid entry with a matching id wins; with no match the result stays
				// "".
				if (item.LanguageId == langId && item.Valid)
				{
					result = item.LanguageString;
					break;
				}
			}
			return result;
		}
	}
	#endregion
}
