using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace CommDTM.Helpers
{
    /// <summary>
    /// Stored text is a VersionContainer that holds the serialized payload and a version number.
    /// Deserialize accepts only version 1.
    /// </summary>
    public abstract class DtmSerialization
    {
        /// <summary>
        /// Serializes <paramref name="list"/> to string.
        /// </summary>
        /// <typeparam name="T">Type of serialized instance</typeparam>
        /// <param name="list">Instance to serialize</param>
        /// <returns>string representation of the instance</returns>
        public static string Serialize<T>(T list)
        {
            // The payload is serialized first and kept as a string, so the outer XML carries the
            // inner document as escaped text rather than as child elements.
            VersionContainer vc = new VersionContainer { Version = 1, Obj = SerializeObject<T>(list) };
            return SerializeObject<VersionContainer>(vc);
        }

        /// <summary>
        /// Deserializes <paramref name="xmlText"/> to a <typeparamref name="T"/> instance.
        /// </summary>
        /// <typeparam name="T">Type of serialized</typeparam>
        /// <param name="xmlText">String representing a serialized object</param>
        /// <returns>A deserialized instance of type <typeparamref name="T"/> </returns>
        public static T Deserialize<T>(string xmlText)
        {
            VersionContainer c = DeserializeObject<VersionContainer>(xmlText);
            // Any other version throws NotSupportedException instead of guessing at the layout.
            if (1 == c.Version)
                return DeserializeObject<T>(c.Obj);

            throw new NotSupportedException("Only version 1 is supported");
        }
        private static string SerializeObject<T>(T list)
        {
            using (StringWriter sw = new StringWriter())
            {
                XmlSerializer ser = new XmlSerializer(typeof(T));
                ser.Serialize(sw, list);
                return sw.ToString();
            }
        }

        private static T DeserializeObject<T>(string xmlText)
        {
            using (StringReader sr = new StringReader(xmlText))
            {
                // disable external DTDs
                XmlReaderSettings settings = new XmlReaderSettings()
                {
                    XmlResolver = null,
                    ProhibitDtd = true
                };

                // With DTD processing prohibited, input that contains a DOCTYPE makes the reader
                // throw XmlException instead of being parsed.
                using (XmlReader reader = XmlReader.Create(sr, settings))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(T));
                    return (T)ser.Deserialize(reader);
                }
            }
        }
    }
}
