using System.Xml;

namespace GenericBase.BaseClasses.Xml
{

	/// <summary>
	/// a base class for xml Fragments
	/// </summary>
	public abstract class XmlSeekerFragmentBase : XmlSeekerBase
	{

		/// <summary>
		/// Get the parsed xml Fragment
		/// </summary>
		protected XmlElement RootNode { get; }

		/// <summary>
		/// get the XMLNameSpacemanager with all prefixes and namespaces
		/// </summary>
		protected XmlNamespaceManager NameSpaceManager { get; }

		/// <summary>
		/// gets the inner text from an given xpath relative to the fragments root element
		/// </summary>
		/// <param name="strXPath">the xml path</param>
		/// <returns>is null in case of the root element doesnt contains the xpath</returns>
		protected string GetInnerText( string strXPath )
		{
			// The path is evaluated against RootNode. A path starting with "/" or "//" still
			// searches the whole owner document.
			return GetInnerText( this.RootNode, this.NameSpaceManager, strXPath );
		}

		/// <summary>
		/// Sets the inner text of a element relative to the fragments root element
		/// </summary>
		/// <param name="strXPath">the xml path</param>
		/// <param name="strText">the inner text</param>
		protected void SetInnerText( string strXPath, string strText )
		{
			SetInnerText( this.RootNode, this.NameSpaceManager, strXPath, strText );
		}

		/// <summary>
		/// gets the inner text from an given xpath relative to the fragments root element
		/// </summary>
		/// <param name="xmlElement">the XML element wich is the basis for the given xpath</param>
		/// <param name="xmlNameSpaceManager">set the Namespace manager</param>
		/// <param name="strXPath">the xml path</param>
		/// <returns>is null in case of the root element doesnt contains the xpath</returns>
		private static string GetInnerText(XmlElement xmlElement, XmlNamespaceManager xmlNameSpaceManager, string strXPath)
		{
			string strRet = null;
            // Null means no match, while an empty string means an empty node.
            if (xmlElement.SelectSingleNode( strXPath, xmlNameSpaceManager) is XmlNode xmlNode)
            {
                strRet = xmlNode.InnerText;
            }
            return strRet;
		}

		/// <summary>
		/// Sets the inner text of a element relative to the fragments root element
		/// </summary>
		/// <param name="xmlElement">the XML element wich is the basis for the given xpath</param>
		/// <param name="xmlNameSpaceManager">set the Namespace manager</param>
		/// <param name="strXPath">the xml path</param>
		/// <param name="strText">the inner text</param>
		private static void SetInnerText( XmlElement xmlElement, XmlNamespaceManager xmlNameSpaceManager, string strXPath, string strText )
		{
            // A missing node is not created, so the text is silently dropped.
            if (xmlElement.SelectSingleNode( strXPath, xmlNameSpaceManager) is XmlNode xmlNode)
            {
                xmlNode.InnerText = strText;
            }
		}

		/// <summary>
		/// constructor for a xmlfragment type xml parser
		/// </summary>
		public XmlSeekerFragmentBase( XmlElement xmlRootNode, XmlNamespaceManager xmlNameSpaceManager )
		{
			// Neither argument is checked. Both must be non-null before any query runs. The
			// manager is shared with its creator, so prefixes registered there are visible here.
			this.RootNode = xmlRootNode;
			this.NameSpaceManager = xmlNameSpaceManager;
		}

	}

}
