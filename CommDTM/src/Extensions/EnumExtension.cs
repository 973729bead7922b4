/*
 * Returns the Name of an enum member's XmlEnumAttribute, so that ScanModeType.OpenGUI yields
 * "openGUI". A member without the attribute, or with an empty Name, falls back to ToString().
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace CommDTM.Extensions
{
    internal static class EnumExtension
    {
        public static string GetXmlString(this Enum value)
        {
            var Fieldinfo = value.GetType().GetMember(value.ToString()).FirstOrDefault();
            if (Fieldinfo != null)
            {
                var attr = (XmlEnumAttribute)Attribute.GetCustomAttribute(Fieldinfo, typeof(XmlEnumAttribute));
                if (attr != null)
                    if (!string.IsNullOrEmpty(attr.Name))
                        return attr.Name;
            }
            return value.ToString();
        }
    }
}
