/*
 * Base class for the schema root types, with generic helpers that turn an object into an XML
 * string and back. Both helpers take the default namespace from the type's XmlRoot attribute, or
 * else from its XmlType attribute, and throw InvalidOperationException when neither declares one.
 * Derived types implement Serialize by passing their own prefix declarations to the protected
 * helper.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Xml;

namespace CommDTM.Xml
{
    public abstract class XmlSerialization
    {
        public abstract string Serialize();

        /// <summary>
        /// Throws ArgumentNullException for a null instance before any reflection is done.
        /// </summary>
        protected static string Serialize<T>(T instance, XmlSerializerNamespaces namespaces) where T : class
        {
            if (object.Equals(instance, null))
            {
                throw new ArgumentNullException("instance", "Instance is null.");
            }

            string defaultNamespace = ((XmlRootAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(XmlRootAttribute)))?.Namespace;
            if (defaultNamespace == null)
            {
                defaultNamespace = ((XmlTypeAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(XmlTypeAttribute)))?.Namespace;
            }

            if (defaultNamespace == null)
            {
                throw new InvalidOperationException($"No default namespace found for type {typeof(T).FullName}.");
            }

            // The default namespace makes elements without their own namespace fall into the
            // type's schema namespace.
            var xmlSerializer = new XmlSerializer(typeof(T), defaultNamespace);
            var xmlWriterSettings = new XmlWriterSettings()
            {
                Indent = true,
                Encoding = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false) // no BOM
            };

            using (var output = new MemoryStream())
            using (var writer = XmlWriter.Create(output, xmlWriterSettings))
            {
                xmlSerializer.Serialize(writer, instance, namespaces);
                // Output is indented UTF-8 bytes decoded back into a .NET string.
                return Encoding.UTF8.GetString(output.ToArray());
            }
        }

        protected static T Deserialize<T>(string xml)
        {
            // Null or empty input is rejected with ArgumentException naming the xml parameter.
            if (string.IsNullOrEmpty(xml))
            {
                throw new ArgumentException("XML is null or empty.", "xml");
            }

            string defaultNamespace = ((XmlRootAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(XmlRootAttribute)))?.Namespace;
            if (defaultNamespace == null)
            {
                defaultNamespace = ((XmlTypeAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(XmlTypeAttribute)))?.Namespace;
            }

            if (defaultNamespace == null)
            {
                throw new InvalidOperationException($"No default namespace found for type {typeof(T).FullName}.");
            }

            var xmlSerializer = new XmlSerializer(typeof(T), defaultNamespace);
            // Documents that contain a DTD are rejected, and with no resolver, external references
            // are not fetched.
            var xmlReaderSettings = new XmlReaderSettings()
            {
                ProhibitDtd = true, //IT ALSO SANITAZES FOR XXE
                XmlResolver = null
            };

            using (var sr = new StringReader(xml))
            using (var reader = XmlReader.Create(sr, xmlReaderSettings))
            {
                try
                {
                    return (T)xmlSerializer.Deserialize(reader);
                }
                catch (Exception ex)
                {
                    // Any parse failure is rethrown as InvalidOperationException whose message
                    // contains the whole input XML, with the original exception kept as the inner
                    // exception.
                    throw new InvalidOperationException($"Cannot parse XML document:{Environment.NewLine}{xml}", ex);
                }
            }
        }
    }
}
