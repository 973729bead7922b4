using System.Xml;

namespace GenericBase.BaseClasses.Xml
{
	/// <summary>
	/// The fdt:DtmDeviceType element of a parameter document, as XmlParameters.DeviceType finds it.
	/// </summary>
	public class XmlFragmentDeviceType : XmlSeekerFragmentBase
	{
		public XmlFragmentDeviceType(XmlElement xmlRootNode, XmlNamespaceManager xmlNameSpaceManager)
			: base(xmlRootNode, xmlNameSpaceManager)
		{
		}
	}
}
