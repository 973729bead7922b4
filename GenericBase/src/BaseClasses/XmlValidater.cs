using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace GenericBase.BaseClasses
{
	/// <summary>
	/// Reads XML documents validated against schemas. The factory methods never throw: any
	/// failure, such as a missing file, bad XML or a schema violation, gives null.
	/// An instance validates incoming FDT documents against a schema set, when that is requested.
	/// </summary>
	public class XmlValidater
	{
		private readonly XmlSchemaSet _Schemas;
		private readonly bool _bValidateIncoming;

		public XmlValidater(XmlSchemaSet schemas, bool validateIncoming)
		{
			_Schemas = schemas;
			_bValidateIncoming = validateIncoming;
		}

		/// <summary>
		/// True when documents handed to the DTM are to be validated.
		/// </summary>
		public bool ValidateIncoming()
		{
			return _bValidateIncoming;
		}

		public bool Validate(string xml)
		{
			return FactoryReadXmlString(xml, _Schemas, out Exception exception) != null;
		}

		public static XmlDocument FactoryReadXmlFile(string strFileName, string strSchemaName)
		{
			XmlSchemaSet schemas = new XmlSchemaSet();
			try
			{
				using (Stream schemaStream = File.OpenRead(strSchemaName))
				{
					schemas.Add(XmlSchema.Read(schemaStream, null));
				}
			}
			catch (Exception)
			{
				return null;
			}
			return Read(settings => XmlReader.Create(File.OpenRead(strFileName), settings), schemas, out Exception exception);
		}

		public static XmlDocument FactoryReadXmlString(string xml, XmlSchemaSet schemas, out Exception exception)
		{
			return Read(settings => XmlReader.Create(new StringReader(xml), settings), schemas, out exception);
		}

		private static XmlDocument Read(Func<XmlReaderSettings, XmlReader> createReader, XmlSchemaSet schemas, out Exception exception)
		{
			XmlDocument doc = null;
			exception = null;
			try
			{
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.Schemas.Add(schemas);
				settings.ValidationType = ValidationType.Schema;
				settings.CloseInput = true;
				using (XmlReader reader = createReader(settings))
				{
					XmlDocument docRead = new XmlDocument();
					docRead.Load(reader);
					doc = docRead;
				}
			}
			catch (Exception e)
			{
				exception = e;
			}
			return doc;
		}
	}
}
