/*
 * Holds compile-time constant strings for FDT XML handling: schema URIs, namespace attribute
 * snippets, default documents and license label keys. The FDTXML defaults are built by joining the
 * namespace snippets with a shared closing tag, so editing one snippet changes every default built
 * from it. The using aliases point at the nested classes of CONST itself.
 */
using XML = GenericBase.BaseClasses.CONST.XML;
using FDTXML = GenericBase.BaseClasses.CONST.FDTXML;
using GenericBase;
using GenericBase.BaseClasses;

namespace GenericBase.BaseClasses
{
    public static class CONST
    {

        public const int PRIORITY_NUMBER = 5;

        public const string VENDORNAME_ZENBEFEN = "ZenbeFen GmbH";

        /// <see cref="GenericDTMCls.GetVendorName"/>
        public const string VENDORNAME_LANDEZO_AND_DRADALIO = "Landezo+Dradalio";
        /// <see cref="GenericDTMCls.GetVendorName"/>
        public const string VENDORNAME_DORDEVEL_AND_QUADALIO = "DORDEVEL+QUADALIO GmbH";
        /// <see cref="GenericDTMCls.GetVendorName"/>
        public const string VENDORNAME_WELBETOR = "WELBETOR";

        /// <summary>
        /// Spliced into CXMLNS_DATATYPES, so every default document that declares the fdt prefix
        /// picks up this URI.
        /// </summary>
        public const string URIFDT = "x-schema:FDTDataTypesSchema.xml";

        public const string URIDEFAULT = "x-schema:FDTDataTypesSchema.xml";

        /// <summary>
        /// license scope
        /// </summary>
        public const string _cstrLicenseScope = "__LICENSE";

        /// <summary>
        /// license label
        /// </summary>
        public const string _cstrOnlineLicenseStatusTextLabel = "__ONLINE_LICENSE_STATUS_LABEL";

        /// <summary>
        /// test license label
        /// </summary>
        public const string _cstrTestLicenseStatusTextLabel = "__TEST_LICENSE_STATUS_LABEL";

        /// <summary>
        /// default license label
        /// </summary>
        public const string _cstrDefaultLicenseStatusTextLabel = "__DEFAULT_LICENSE_STATUS_LABEL";

        /// <summary>
        /// Static strings of Xml header
        /// </summary>
        public static class FDTXML
        {
        	
            /// <summary>
            /// Uses _strXMLFDTEndElement, which is declared further down; constant order does not
            /// matter in C#. The result is an XML declaration followed by an empty FDT root
            /// element.
            /// </summary>
            public const string EMPTY_DEFAULT = "<?xml version=\"1.0\" ?><FDT>" + _strXMLFDTEndElement;

            /// <summary>
            /// Each namespace snippet ends with a space so snippets can be joined one after another
            /// inside an opening tag.
            /// </summary>
            public const string CXMLNS_DATATYPES = "xmlns:fdt=\"" + CONST.URIFDT + "\" ";

            public const string CXMLNS_APPID = "xmlns:appId=\"x-schema:FDTApplicationIdSchema.xml\" ";

            public const string CXMLNS_FUNCTIONS = "xmlns=\"x-schema:DTMFunctionsSchema.xml\" ";

            public const string CXMLNS_CHANNELFUNCTIONS = "xmlns=\"x-schema:DTMChannelFunctionsSchema.xml\" ";

            /// <summary>
            /// The fdt:name attribute needs CXMLNS_DATATYPES in the root tag; without it the prefix
            /// is undeclared and the string no longer parses as namespace-valid XML.
            /// </summary>
            public const string CCHANNELFUNCTIONS_DEFAULT = "<?xml version=\"1.0\" ?><FDT " + CXMLNS_CHANNELFUNCTIONS + CXMLNS_DATATYPES + CXMLNS_APPID + "><Functions label=\"DefaultChannelFunctions\" fdt:name=\"\" help=\"\"/>" + _strXMLFDTEndElement;

            /// <summary>
            /// Differs from the channel version only in its default namespace, its label and a tab
            /// before Functions.
            /// </summary>
            public const string CFUNCTIONS_DEFAULT = "<?xml version=\"1.0\" ?><FDT " + CXMLNS_FUNCTIONS + CXMLNS_DATATYPES + CXMLNS_APPID + ">\t\t<Functions label=\"Functions\" fdt:name=\"\" help=\"\"/>" + _strXMLFDTEndElement;

            /// <summary>
            /// Written as one literal, so its fdt namespace does not follow changes to URIFDT.
            /// </summary>
            public const string CSCANRESPONSE_DEFAULT = "<?xml version=\"1.0\" ?><TopologyScan xmlns=\"x-schema:DTMTopologyScanSchema.xml\" xmlns:fdthart=\"x-schema:FDTHARTCommunicationSchema.xml\" xmlns:dtminfo=\"x-schema:DTMInformationSchema.xml\" xmlns:fdthartdevice=\"x-schema:DTMHARTDeviceSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"/>";

            public const string CINFORMATION_DEFAULT = "<?xml version=\"1.0\" ?><FDT>" + _strXMLFDTEndElement;
            
            /// <summary>
            /// Closing tag shared by every FDT default above; it must match their opening FDT
            /// element.
            /// </summary>
            public const string _strXMLFDTEndElement = "</FDT>";

            public const string _cstrStandardParameterPath = "FDT";
        };
        
        /// <summary>
        /// static class with xml strings
        /// </summary>
        public static class XML
        {
            public const string _strXMLVersionHeader = "<?xml version=\"1.0\"?>"; 
        }
    }
}
