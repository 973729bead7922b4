/*
 * Constants holding XML namespace strings in x-schema: form, each naming an FDT or DTM schema file
 * for HART communication, device, topology scan, basic channel and identification data. The
 * extended scan-ident and ident schemas have namespaces of their own, separate from the plain
 * ones.
 */
namespace CommDTM.Xml
{
    public static class Namespaces
    {
        public const string fdtDataTypes = "x-schema:FDTDataTypesSchema.xml";

        public const string fdtHartCommunication = "x-schema:FDTHARTCommunicationSchema.xml";

        public const string dtmHartDevice = "x-schema:DTMHARTDeviceSchema.xml";

        public const string dtmTopology = "x-schema:DTMTopologyScanSchema.xml";

        public const string fdtTopology = "x-schema:FDTTopologyScanRequestSchema.xml";

        public const string fdtBasicChannel = "x-schema:FDTBasicChannelParameterSchema.xml";

        public const string fdtHartScanIdent = "x-schema:FDTHARTScanIdentSchema.xml";

        public const string fdtHartIdent = "x-schema:FDTHARTIdentSchema.xml";

        public const string fdtHartExtendedScanIdent = "x-schema:FDTHART_ExtendedScanIdentSchema.xml";

        public const string fdtHartExtendedIdent = "x-schema:FDTHART_ExtendedIdentSchema.xml";
    }
}
