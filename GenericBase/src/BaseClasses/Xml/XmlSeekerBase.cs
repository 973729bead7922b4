using System;
using System.Xml;

namespace GenericBase.BaseClasses.Xml
{
    /// <summary>
    /// A abstract Baseclass for the XmlSeeker
    /// </summary>
    public abstract class XmlSeekerBase
    {
        #region structures

        /// <summary>
        /// The Xml SchemaContainer structure
        /// </summary>
        private readonly struct SchemaContainer
        {
            /// <summary>
            /// the prefix of the namespace
            /// </summary>
            public string Prefix { get; }

            /// <summary>
            /// the URI of the namespace
            /// </summary>
            public string URI
            {
                get
                {
                    // For example, DTMParameterSchema.xml gives "x-schema:DTMParameterSchema.xml".
                    // Renaming a schema file changes the namespace URI that documents must
                    // declare.
                    return "x-schema:" + this.File;
                }
            }

            /// <summary>
            /// the name of the schema file
            /// </summary>
            public string File { get; }

            /// <summary>
            /// The Xmlstructure to hold a XML Schemadefinition
            /// </summary>
            /// <param name="strPrefix">the Prefix string</param>
            /// <param name="strFileName">the Filename string</param>
            public SchemaContainer(string strPrefix, string strFileName )
            {
                this.Prefix = strPrefix;
                this.File = strFileName;
            }
        }
 
        #endregion

        #region internal enums

        /// <summary>
        /// the enum Schemaaccess to get prefixes and uris
        /// </summary>
        protected enum enSchemaAccess : int
        {
            /// <summary>
            /// dummy enum element
            /// </summary>
            [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
            firstItem = 0,

            /// <summary>
            /// prefix and URI to the FDTDataTypesSchema.xml
            /// </summary>
            FDTDataTypes = 0,

            /// <summary>
            /// prefix and URI to the DTMParameterSchema.xml
            /// </summary>
            FDTParameter = 1,

            /// <summary>
            /// prefix and URI to the DTMInformationSchema.xml
            /// </summary>
            FDTInformation = 2,

            /// <summary>
            /// prefix and URI to the FDTOperationPhaseSchema.xml
            /// </summary>
            FDTOperationPhase = 3,

            /// <summary>
            /// prefix and URI to the DTMUserInformationSchema.xml
            /// </summary>
            FDTUserInformation = 4,

            /// <summary>
            /// prefix and URI to the DTMTopologyScanSchema.xml
            /// </summary>
            FDTTopologyScan = 5,

            /// <summary>
            /// prefix and URI to the FDTHARTCommunicationSchema.xml
            /// </summary>
            FDTHart = 6,

            /// <summary>
            /// prefix and URI to the DTMHARTDeviceSchema.xml
            /// </summary>
            FDTHartDevice = 7,

            /// <summary>
            /// The FF data types schema
            /// </summary>
            FFDataTypes = 8,

            /// <summary>
            /// The FF management schema
            /// </summary>
            FFManagment = 9,

            /// <summary>
            /// dummy enum element one behind the last element
            /// </summary>
            [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
            lastItemPlusOne
        };

        #endregion

        #region internal static members

        /// <summary>
        /// An array with Information about each needed Namespace
        /// </summary>
        private static readonly SchemaContainer[] _arSchemaContainer =
		{
			// first fill all elements in construction order -> firstItem
			new SchemaContainer( "fdt", "FDTDataTypesSchema.xml" ),
			new SchemaContainer( "fdtParameter", "DTMParameterSchema.xml" ),
			new SchemaContainer( "fdtInformation", "DTMInformationSchema.xml" ),
			new SchemaContainer( "fdtOperationPhase", "FDTOperationPhaseSchema.xml" ),
			new SchemaContainer( "fdtUserInformation", "FDTUserInformationSchema.xml" ),
			new SchemaContainer( "fdtTopologyScan", "DTMTopologyScanSchema.xml" ),
			new SchemaContainer( "fdthart", "FDTHARTCommunicationSchema.xml" ),
			new SchemaContainer( "fdthartdevice", "DTMHARTDeviceSchema.xml" ),
            new SchemaContainer( "fftypes", "FdtFFDataTypesSchema.xml" ),
            new SchemaContainer( "ffmanage", "FdtFFH1ManagementSchema.xml" )
		};
        #endregion
        /// <summary>
        /// gets the Prefix of the namespace corresponding with the given parameter
        /// </summary>
        /// <param name="access">Name space to determine the prefix</param>
        /// <returns>the prefix string in case of the param was ok</returns>
        ///  <exception cref="System.ArgumentException">If the <paramref name="access" /> with is not defined</exception>
        protected static string GetPrefix( enSchemaAccess access )
        {
            // The enum value is used directly as the array index, so the array order must match
            // the enum numbering. firstItem and FDTDataTypes are both 0 and map to "fdt".
            // lastItemPlusOne is 10, equal to the array length, and is rejected.
            int iaccess = (int)access;
            // Only the upper bound is checked. A negative value cast to enSchemaAccess reaches the
            // indexer and throws IndexOutOfRangeException.
            if( _arSchemaContainer.Length <= iaccess )
            {
                throw new ArgumentException( "Access to Prefix with " + access.ToString() + " is not allowed", nameof(access) );
            }
            return _arSchemaContainer[iaccess].Prefix;
        }

        /// <summary>
        /// gets the URI of the namespace corresponding with the given parameter
        /// </summary>
        /// <param name="access">Name space to determine the URI</param>
        /// <returns>the URI string in case of the param was ok</returns>
        ///  <exception cref="System.ArgumentException">If the <paramref name="access" /> with is not defined</exception>
        protected static string GetURI(enSchemaAccess access)
        {
            // Same index rule as GetPrefix.
            int iaccess = (int)access;
            if (_arSchemaContainer.Length <= iaccess)
            {
                throw new ArgumentException("Access to URI with " + access.ToString() + " is not allowed", nameof(access));
            }
            return _arSchemaContainer[iaccess].URI;
        }

        /// <summary>
        /// gets the schema file name of the namespace corresponding with the given parameter
        /// </summary>
        /// <param name="access">Name space to determine the schema file name</param>
        /// <returns>the schema file name string in case of the param was ok</returns>
        ///  <exception cref="System.ArgumentException">If the <paramref name="access" /> with is not defined</exception>
        protected static string GetFileName(enSchemaAccess access)
        {
            // Same index rule as GetPrefix.
            int iaccess = (int)access;
            if (_arSchemaContainer.Length <= iaccess)
            {
                throw new ArgumentException("Access to FileName with " + access.ToString() + " is not allowed", nameof(access));
            }
            return _arSchemaContainer[iaccess].File;
        }
    }
}
