using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;

using GenericBase.Tracer;

namespace GenericBase.BaseClasses.Xml
{
    /// <summary>
    /// The XmlSeeker Class parsing the Parameter  Xml files
    /// </summary>
    public class XmlSeeker : XmlSeekerBase
    {

        #region private global members

        /// <summary>
        /// the Namespacemanager to hold all Namespaceprefix names
        /// </summary>
        private readonly XmlNamespaceManager _NameSpaceMgr;

        /// <summary>
        /// the Xmlschemacollection to hold all needed schemas
        /// </summary>
        private readonly XmlSchemaSet _schemaCollection;

        /// <summary>
        /// the path for the Schemas
        /// </summary>
        protected string _strSchemaPath;

        /// <summary>
        /// the path for the DataFiles
        /// </summary>
        protected string _strDataPath;

        /// <summary>
        /// May be null. Every use checks it first, so tracing is optional.
        /// </summary>
        protected CWTracer _Tracer;

        #endregion

        #region public properties

        /// <summary>
        /// Gets the parsed XML Document
        /// </summary>
        public XmlDocument XmlDocument { get; }

        /// <summary>
        /// get the XmlNamespaceManager to query namespaces
        /// </summary>
        protected XmlNamespaceManager NameSpaceManager
        {
            get
            {
                return this._NameSpaceMgr;
            }
        }

        #endregion

        #region constructors

        /// <summary>
        /// the XmlSeeker Constructor with Autonamespacemanager
        /// </summary>
        /// <param name="xmlDocument">the whole XML documents as string</param>
        public XmlSeeker(string xmlDocument) : this( xmlDocument, true, null, null, null )
        { }

        /// <summary>
        /// Constructor with AutonamepacemManager, schemapath and datapath
        /// </summary>
        /// <param name="xmlDocument">the whole XML Document as string</param>
        /// <param name="bUseAutoNamespaceManager">Indicates if the the Namespace manager should initialized automatically</param>
        /// <param name="strSchemaPath">path for to the schemas</param>
        /// <param name="strDataPath">path for the data</param>
        public XmlSeeker(string xmlDocument, bool bUseAutoNamespaceManager, CWTracer Tracer, string strSchemaPath, string strDataPath )
        {
            _Tracer = Tracer;
            XmlDocument = new XmlDocument();
            // Setting XmlResolver to null before LoadXml stops external DTDs and entities from
            // being fetched while parsing. It has no effect if set after loading.
            XmlDocument.XmlResolver = null;
            // Malformed XML throws XmlException out of the constructor.
            XmlDocument.LoadXml( xmlDocument );
		
            // The manager shares the document's NameTable, so prefixes and names are compared as
            // the same atomized strings.
            this._NameSpaceMgr = new XmlNamespaceManager( XmlDocument.NameTable );
            if( bUseAutoNamespaceManager )
            {
                BaseFunctions.InitializeXMLNSManager( ref this._NameSpaceMgr, XmlDocument.DocumentElement );
            }
            else
            {
                // push a namespacemgr Scope to ensure a default empty xmlns namespacedecl
                this._NameSpaceMgr.PushScope();	
            }

            this._strSchemaPath = null;
            if( strSchemaPath != null )
            {
                // This ensures exactly one trailing backslash, e.g. "C:\Schemas\\" becomes
                // "C:\Schemas\". Forward slashes are left as they are.
                this._strSchemaPath = strSchemaPath.TrimEnd( '\\' );
                this._strSchemaPath += "\\";
            }
            // The data path is kept as given. AddSchema inserts the separating backslash itself.
            this._strDataPath = strDataPath;

            // create new empty Xmlschemacollection
            this._schemaCollection = new XmlSchemaSet();
        }

        #endregion

        #region public functions

        /// <summary>
        /// Does a direct selection of a XmlNode
        /// </summary>
        /// <param name="xmlPath">the path to the XmlElement</param>
        /// <returns>the XmlNode</returns>
        public XmlNode SelectSingleNode( string xmlPath )
        {
            // Every prefix used in the XPath must be registered in the manager, or the query
            // throws XPathException.
            return XmlDocument.SelectSingleNode( xmlPath, _NameSpaceMgr);
        }

        /// <summary>
        /// Does a direct selection of a list of XmlNodes
        /// </summary>
        /// <param name="xmlPath">the path to the XmlElement</param>
        /// <returns>the XmlNodeList</returns>
        public XmlNodeList SelectNodes( string xmlPath )
        {
            return XmlDocument.SelectNodes( xmlPath, _NameSpaceMgr);
        }

        /// <summary>
        /// Validates the document against the schemas
        /// </summary>
        /// <return>true in case of a successful validation</return>
        public bool Validate()
        {
            // The document is serialized to text first, so the helper receives a copy rather than
            // this XmlDocument.
            XmlDocument docResult = XmlValidater.FactoryReadXmlString( XmlDocument.OuterXml, _schemaCollection, out Exception exception );
            if( this._Tracer != null && exception != null )
            {
                this._Tracer.Exception( TRACE_MODULE.GENERICBASE, exception );
            }
            // A null result is the only failure signal. The exception details reach the tracer
            // only when one was given.
            return docResult != null;
        }

        /// <summary>
        /// Register a new Namespace to the manager
        /// </summary>
        /// <param name="access">The Access id</param>
        protected void AddNameSpaceAndSchema(enSchemaAccess access)
        {
            // The namespace is registered before the schema. If AddSchema throws, the prefix stays
            // registered.
            AddNameSpace(XmlSeekerBase.GetPrefix(access), XmlSeekerBase.GetURI(access));
            AddSchema(XmlSeekerBase.GetURI(access), XmlSeekerBase.GetFileName(access));
        }

		private void AddNameSpace(string nsPrefix, string nsURI)
		{
			// For a duplicate prefix the first URI stays in force. The second call is only traced.
			if (!_NameSpaceMgr.HasNamespace(nsPrefix))
			{
				_NameSpaceMgr.AddNamespace(nsPrefix, nsURI);
			}
			else
				if (_Tracer != null)
					_Tracer.Error(TRACE_MODULE.FDT, TRACE_LEVEL.ALWAYS, " Adding namespace dismiss, because the prefix '" + nsPrefix + "' exists");
		}

        /// <summary>
        /// Returns the innerText of a selected XmlElement
        /// </summary>
        /// <param name="strXPath">the xpath of the element</param>
        /// <returns>a string with the innertext or null of no element is selected</returns>
        protected string GetInnerText( string strXPath )
        {
            // Null means no match, while an empty string means the node exists but is empty.
            string strRet = null;
            XmlNode xmlNode = SelectSingleNode( strXPath );
            if( xmlNode != null )
            {
                strRet = xmlNode.InnerText;
            }
            return strRet;
        }

        /// <summary>
        /// Sets the innertext of an XmlElement
        /// </summary>
        /// <param name="strXPath">the path of the element</param>
        /// <param name="InnerText">the innertext to set</param>
        protected void SetInnerText( string strXPath, string InnerText )
        {
            XmlNode xmlNode = SelectSingleNode( strXPath );
            // A missing node is not created, so the value is silently dropped.
            if( xmlNode != null )
            {
                xmlNode.InnerText = InnerText;
            }
        }

        #endregion

        #region private functions

        /// <summary>
        /// Registers a Xmlnamespace with its schema in the schemacollection
        /// </summary>
        /// <param name="strNameSpace">the namespace formatted as URI</param>
        /// <param name="strFileName">the name of the schemafile</param>
        private void AddSchema(string strNameSpace, string strFileName)
        {
            // Both paths are required, even when the file is found in the schema path.
            if( this._strSchemaPath == null || this._strDataPath == null )
            {
                throw new NotSupportedException( "This function is without schema path or data path not usable" );
            }

            // first try to open the file from the schema path
            string strFullPath = this._strSchemaPath + strFileName;
            // The schema path is tried first and the data path second. If the file is in neither,
            // no schema is added, no error is raised, and validation runs without it.
            if( File.Exists( strFullPath ) )
            {
                // open a Readerinstance to create the schema warking with significant whitespace to handle whitespace content
                XmlTextReader xmlTextReaderSchema = new XmlTextReader( strFullPath );
                xmlTextReaderSchema.WhitespaceHandling = WhitespaceHandling.Significant;
                xmlTextReaderSchema.Normalization = true;
                // A null resolver stops the reader from fetching external resources while it reads
                // the schema file.
                xmlTextReaderSchema.XmlResolver = null;

                // parse the schema file
                this._schemaCollection.Add( strNameSpace, xmlTextReaderSchema );
            }
            else
            {
                // second try to open the file from data path
                strFullPath = this._strDataPath + @"\" + strFileName;
                if( File.Exists( strFullPath ) )
                {
                    // open a Readerinstance to create the schema
                    XmlTextReader xmlTextReaderSchema = new XmlTextReader( strFullPath );
                    xmlTextReaderSchema.WhitespaceHandling = WhitespaceHandling.Significant;
                    xmlTextReaderSchema.XmlResolver = null;

                    // parse the schema file
                    this._schemaCollection.Add( strNameSpace, xmlTextReaderSchema );
                }
            }
        }

        /// <summary>
        /// determines if the xml information file is a wrong schema information file (DTM 2.0 Profiles)
        /// </summary>
        /// <param name="strFullPath">The path to the file</param>
        /// <returns>true means wrong schema version</returns>
        public static bool IsWrongInformationSchema( string strFullPath )
        {
            // A missing file counts as the wrong schema.
            bool bReturn = true;
            if( File.Exists( strFullPath ) )
            {
                string strContent = FileUtils.LoadTextFile( strFullPath );
                // The decision rests on a plain text search of the file content, not on parsing
                // the XML.
                bReturn = strContent.IndexOf( "\" FDTVersion\"" ) > 0 ;
            }

            return bReturn;
        }

        #endregion

    }
}
