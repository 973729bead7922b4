using System;
using System.Xml;
using System.Text;
using System.IO;
using System.Xml.Schema;

using GenericBase.Tracer;

namespace GenericBase.BaseClasses.Xml
{
    /// <summary>
    /// The XmlSeeker Class parsing the Parameter  Xml files
    /// </summary>
    public class XmlParameters : XmlSeeker
    {

        #region private global members

        /// <summary>
        /// The DeviceType Stores the DtmDeviceType element
        /// </summary>
        private XmlFragmentDeviceType _DeviceType;

        #endregion

        #region XPath requests

        /// <summary>
        /// The path to the root Element of the FDT Assemblies
        /// </summary>
        private static readonly string _cstrRootXPath			= @"//" + XmlSeekerBase.GetPrefix( enSchemaAccess.FDTParameter ) + @":FDT/" + XmlSeekerBase.GetPrefix( enSchemaAccess.FDTParameter ) + ":DtmDevice";

        /// <summary>
        /// Path to the busInforamtion element
        /// </summary>
        protected static readonly string _cstrBusInfoXPath		= _cstrRootXPath + "/" + XmlSeekerBase.GetPrefix( enSchemaAccess.FDTParameter ) + ":BusInformation";

        /// <summary>
        /// the path to the Bus inforamtion UserDefined Element
        /// </summary>
        protected static readonly string _cstrUBusInfoXPath		= _cstrBusInfoXPath + "/" + XmlSeekerBase.GetPrefix( enSchemaAccess.FDTParameter ) + ":UserDefinedBus";

        /// <summary>
        /// The Path to the exported ExportedVariables Element
        /// </summary>
        private static readonly string _cstrExportedXPath     = _cstrRootXPath + "/" + XmlSeekerBase.GetPrefix( enSchemaAccess.FDTParameter ) + ":ExportedVariables/" + XmlSeekerBase.GetPrefix( enSchemaAccess.firstItem ) + ":DtmVariables/" + XmlSeekerBase.GetPrefix( enSchemaAccess.firstItem ) + ":DtmVariable";

        /// <summary>
        /// The main xpath to get the Data of a single DTM variable
        /// </summary>
        private static readonly string _cstrMainDataXPath     = "/" + XmlSeekerBase.GetPrefix( enSchemaAccess.firstItem ) + ":Value/" + XmlSeekerBase.GetPrefix( enSchemaAccess.firstItem ) + ":Variant";

        /// <summary>
        /// The xpath to get number data
        /// </summary>
        private static readonly string _cstrNumberXPath       = _cstrMainDataXPath + "/" + XmlSeekerBase.GetPrefix( enSchemaAccess.firstItem ) + ":NumberData/@number";

        /// <summary>
        /// The xpath to get string data
        /// </summary>
        private static readonly string _cstrStringXPath       = _cstrMainDataXPath + "/" + XmlSeekerBase.GetPrefix( enSchemaAccess.firstItem ) + ":StringData/@string";

        /// <summary>
        /// The xpath to get DateTime data
        /// </summary>
        private static readonly string _cstrDateTimeXPath     = _cstrMainDataXPath + "/" + XmlSeekerBase.GetPrefix( enSchemaAccess.firstItem ) + ":TimeData/@time";

        /// <summary>
        /// The xpath to get Bit Enumeration data
        /// </summary>
        private static readonly string _cstrBitEnumXPath      = _cstrMainDataXPath + "/" + XmlSeekerBase.GetPrefix( enSchemaAccess.firstItem ) + ":BitEnumeratorVariable/" + XmlSeekerBase.GetPrefix( enSchemaAccess.firstItem ) + ":BitVariable";

        /// <summary>
        /// The xpath to get enumeration data
        /// </summary>
        private static readonly string _cstrEnumXPath = _cstrMainDataXPath + "/" + XmlSeekerBase.GetPrefix( enSchemaAccess.firstItem ) + ":EnumeratorVariable/" + XmlSeekerBase.GetPrefix( enSchemaAccess.firstItem ) + ":Variable";

        /// <summary>
        /// the xpath to get DataType information
        /// </summary>
        private static readonly string _cstrDataTypeXPath      = _cstrMainDataXPath + "/@dataType";

        /// <summary>
        /// The xpath to get Bit Enumeration Index data
        /// </summary>
        private static readonly string _cstrBitEnumEntryIndexXPath = _cstrBitEnumXPath + "/" + XmlSeekerBase.GetPrefix( enSchemaAccess.firstItem ) + ":EnumeratorEntry/@index";

        /// <summary>
        /// The xpath to get Enumeration Index data
        /// </summary>
        private static readonly string _cstrEnumEntryIndexXPath = _cstrEnumXPath + "/" + XmlSeekerBase.GetPrefix( enSchemaAccess.firstItem ) + ":EnumeratorEntry/@index";

        /// <summary>
        /// the path to the FDT tag attribute
        /// </summary>
        private static readonly string _cstrFDTTagXPath		= _cstrRootXPath + "/@" + XmlSeekerBase.GetPrefix( enSchemaAccess.firstItem ) + ":tag";

        /// <summary>
        /// The Path to the slaveAddress attribute
        /// </summary>
        private static readonly string _cstrSlaveAddressXpath	= _cstrBusInfoXPath + "/" + XmlSeekerBase.GetPrefix( enSchemaAccess.FDTParameter ) + ":SlaveAddress/@slaveAddress";

        /// <summary>
        /// the Path to the DtmDeviceType root 
        /// </summary>
        private static readonly string _cstrDeviceTypeRootXPath = @"//" + XmlSeekerBase.GetPrefix( enSchemaAccess.FDTParameter ) + @":FDT/" + XmlSeekerBase.GetPrefix( enSchemaAccess.firstItem ) + ":DtmDeviceType";

        #endregion

        #region public Properties

        /// <summary>
        /// Gets or Sets the FDT tag attribute
        /// </summary>
        public string FDTTag
        {
            // Returns null when the document has no tag attribute, and an empty string when the
            // attribute is present but empty.
            get
            {
                // Worked path: firstItem shares the value 0 with FDTDataTypes, so its prefix is
                // "fdt". The XPath becomes //fdtParameter:FDT/fdtParameter:DtmDevice/@fdt:tag.
                return GetInnerText( _cstrFDTTagXPath ); 
            }
            set
            {
                // When the attribute is absent, nothing is written and no attribute is created.
                SetInnerText( _cstrFDTTagXPath, value ); 
            }
        }

		/// <summary>
		/// Gets or Sets the Slave address property
		/// </summary>
		public string SlaveAddress
		{
			get
			{
				// The address comes back as text, e.g. "5", and is not parsed to a number. It is
				// null when BusInformation/SlaveAddress is missing.
				return GetInnerText( _cstrSlaveAddressXpath );
			}
			set
			{
				// When the SlaveAddress attribute is missing, nothing is written and nothing is
				// created.
				SetInnerText( _cstrSlaveAddressXpath, value );
			}
		}

        /// <summary>
        /// The DeviceType property, Returns the whole XmlFragmentDeviceType class
        /// </summary>
        public XmlFragmentDeviceType DeviceType
        {
            get
            {
                // The fragment is cached only once it is found. A document without DtmDeviceType
                // returns null and is searched again on every access.
                if( _DeviceType == null )
                {
                    XmlElement xmlElement = this.SelectSingleNode( _cstrDeviceTypeRootXPath ) as XmlElement;
                    if( xmlElement != null )
                    {
                        // The fragment wraps the live element and shares this namespace manager,
                        // so edits made through it change this document.
                        _DeviceType = new XmlFragmentDeviceType( xmlElement, this.NameSpaceManager );
                    }	
                }	
                return _DeviceType;
            }
        }

        /// <summary>
        /// The property ExportedVariables to get all DTMVariable XmlElements
        /// </summary>
        public XmlNodeList ExportedVariables
        {
            get
            {
                // The query runs again on every access.
                return SelectNodes( _cstrExportedXPath );
            }
        }

        #endregion

        #region constructors

        /// <summary>
        /// the constructor of the XmlParameters
        /// </summary>
        /// <param name="xmlDocument">the whole XML document as string</param>
        /// <param name="strSchemaPath">path to schema files</param>
        /// <param name="strDataPath">path to data</param>
        public XmlParameters( string xmlDocument, CWTracer Tracer, string strSchemaPath, string strDataPath ) : base( xmlDocument, false, Tracer, strSchemaPath, strDataPath )
        {
            // Register needed Namespaces
            AddNameSpaceAndSchema( enSchemaAccess.firstItem );
            // Because the base constructor gets false, only the prefixes "fdt" and "fdtParameter"
            // are known to the XPath queries. A document may use any prefixes of its own, provided
            // its namespace URIs are x-schema:FDTDataTypesSchema.xml and
            // x-schema:DTMParameterSchema.xml. AddSchema throws NotSupportedException here unless
            // both the schema path and the data path are non-null.
            AddNameSpaceAndSchema( enSchemaAccess.FDTParameter );

        }

        #endregion

        #region public Methods

        /// <summary>
        /// returns the value of an DMTVariable as string according to the corresponding data type
        /// </summary>
        /// <param name="strParamName">the name of the DTMVariable where to select the value</param>
        /// <returns>the value as string</returns>
        public string GetParameter( string strParamName )
        {
            // NumberData is checked before StringData, so a variable that holds both returns the
            // number. Time and enumeration values are not handled and give null, as does an
            // unknown name.
            string strResult = null;
            XmlNode xmlNode;

            // is it number value?
            if( ( xmlNode = this.SelectSingleNode( _cstrExportedXPath + "[@name='" + strParamName + "']" + _cstrNumberXPath ) ) != null )
            {
                strResult = xmlNode.InnerText;
            }
            else if( ( xmlNode = this.SelectSingleNode( _cstrExportedXPath + "[@name='" + strParamName + "']" + _cstrStringXPath ) ) != null )
            {
                strResult = xmlNode.InnerText;
            }

            return strResult;
        }

        /// <summary>
        /// Gets the parameter value acc. to XML data type
        /// </summary>
        /// <param name="strParamName">The parameters name</param>
        /// <returns>The value as object</returns>
        public object GetParameterValue( string strParamName )
        {
            // The boxed type follows dataType: byte, int, float, double, uint or string. Callers
            // must cast to the matching type. An unknown dataType or an unknown name gives null.
            object strResult = null;
            XmlNode xmlNode;

            // is it number value?
            if( ( xmlNode = this.SelectSingleNode( _cstrExportedXPath + "[@name='" + strParamName + "']" + _cstrNumberXPath ) ) != null )
            {
                // The Variant is expected to carry a dataType attribute whenever it holds
                // NumberData or StringData.
                switch( this.SelectSingleNode( _cstrExportedXPath + "[@name='" + strParamName + "']" + _cstrDataTypeXPath ).InnerText )
                {
                    case "byte":
                        // Convert parses using the current culture. Text outside the target range
                        // throws OverflowException, e.g. "300" as byte.
                        strResult = Convert.ToByte( xmlNode.InnerText );
                        break;
                    case "int":
                        strResult = Convert.ToInt32( xmlNode.InnerText );
                        break;
                    case "float":
                        // XmlConvert uses the invariant XML lexical form. "1.5" parses the same
                        // under every locale, and "INF" and "NaN" are accepted.
                        strResult = XmlConvert.ToSingle( xmlNode.InnerText );
                        break;
                    case "double":
                        strResult = XmlConvert.ToDouble( xmlNode.InnerText );
                        break;
                    case "unsigned":
                        // A negative text such as "-1" throws OverflowException for uint.
                        strResult = Convert.ToUInt32( xmlNode.InnerText );
                        break;
                    default:
                        break;
                }
            }
            else if( ( xmlNode = this.SelectSingleNode( _cstrExportedXPath + "[@name='" + strParamName + "']" + _cstrStringXPath ) ) != null )
            {
                // In the string branch every numeric type goes through XmlConvert, so parsing here
                // does not depend on the culture.
                switch( this.SelectSingleNode( _cstrExportedXPath + "[@name='" + strParamName + "']" + _cstrDataTypeXPath ).InnerText )
                {
                    case "byte":
                        strResult = XmlConvert.ToByte( xmlNode.InnerText );
                        break;
                    case "int":
                        strResult = XmlConvert.ToInt32( xmlNode.InnerText );
                        break;
                    case "float":
                        strResult = XmlConvert.ToSingle( xmlNode.InnerText );
                        break;
                    case "double":
                        strResult = XmlConvert.ToDouble( xmlNode.InnerText );
                        break;
                    case "unsigned":
                        strResult = XmlConvert.ToUInt32( xmlNode.InnerText );
                        break;
                    case "hexString":
                        byte[] Buffer = BaseFunctions.ConvertStringToByteArray( xmlNode.InnerText );
                        // Encoding.Default is the active system code page on .NET Framework. The
                        // same bytes can therefore decode to different text on differently
                        // configured machines.
                        strResult = Encoding.Default.GetString( Buffer );
                        break;
                    case "date":
                    case "time":
                    case "ascii":
                    case "duration":
                    case "bitString":
                    case "packedAscii":
                    case "dateAndTime":
                    case "dtmSpecific":
                        // These types are returned as the stored text, with no conversion.
                        strResult = xmlNode.InnerText;
                        break;
                    default:
                        break;
                }
            }
            else if( ( xmlNode = this.SelectSingleNode( _cstrExportedXPath + "[@name='" + strParamName + "']" + _cstrDateTimeXPath ) ) != null )
            {
                // Time data is returned as raw text, not as a DateTime.
                strResult = xmlNode.InnerText;
            }
            else if( this.SelectSingleNode( _cstrExportedXPath + "[@name='" + strParamName + "']" + _cstrBitEnumXPath ) != null )
            {
                uint uintResult = 0;
                // All entry indexes are ORed together. For example, indexes 1 and 4 give 5, a
                // repeated index adds nothing, and no entries give 0.
                foreach( XmlNode xmlBitNode in this.SelectNodes( _cstrExportedXPath + "[@name='" + strParamName + "']" + _cstrBitEnumEntryIndexXPath ) )
                {
                    uintResult |= Convert.ToUInt32( xmlBitNode.InnerText );
                }
                strResult = uintResult;
            }
            else if( this.SelectSingleNode( _cstrExportedXPath + "[@name='" + strParamName + "']" + _cstrEnumXPath ) != null )
            {
                // there is only one Index
                uint uintResult = 0;
                // Only the first entry index is read. A missing entry gives 0, which cannot be
                // told apart from index 0.
                xmlNode = this.SelectSingleNode( _cstrExportedXPath + "[@name='" + strParamName + "']" + _cstrEnumEntryIndexXPath );
                if( xmlNode != null )
                {
                    uintResult = Convert.ToUInt32( xmlNode.InnerText );
                }
                strResult = uintResult;
            }

            return strResult;
        }

        /// <summary>
        /// Sets a parameter value as string
        /// </summary>
        /// <param name="strParamName">The parameter name</param>
        /// <param name="strValue">The value as string</param>
        /// <returns>true in case of the value was set</returns>
        public bool SetParameter( string strParamName, string strValue )
        {
            bool bReturn = false;

            // is it number value?
            XmlNode xmlNode;
            // NumberData wins over StringData, as in GetParameter. The text is written without
            // checking it against dataType, so a later GetParameterValue can throw on it.
            if( ( xmlNode = this.SelectSingleNode( _cstrExportedXPath + "[@name='" + strParamName + "']" + _cstrNumberXPath ) ) != null )
            {
                xmlNode.InnerText = strValue;
                bReturn = true;
            }
            else if( ( xmlNode = this.SelectSingleNode( _cstrExportedXPath + "[@name='" + strParamName + "']" + _cstrStringXPath ) ) != null )
            {
                xmlNode.InnerText = strValue;
                bReturn = true;
            }
            // False means no NumberData or StringData was found and the document is unchanged.
            return bReturn;
        }

        #endregion

    }
}
