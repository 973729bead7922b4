namespace GenericBase.BaseClasses
{
	/// <summary>
	/// The schema path of one protocol, written by InformationInfo as a DtmSchemaPath element.
	/// </summary>
	public class SchemaPath
	{
		public SchemaPath(string protocolId, string path)
		{
			ProtocolId = protocolId;
			Path = path;
		}

		public string ProtocolId { get; }

		public string Path { get; }
	}
}
