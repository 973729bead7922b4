namespace CommDTM.Xml.FDTTopologyScanRequestSchema
{
    /// <summary>
    /// Define all valid scan mode strings for scan mode parameter.
    /// </summary>
    public enum ScanModeType
    {
        /// <summary>
        /// Scan all 64 short addresses of the bus.
        /// </summary>
        [System.Xml.Serialization.XmlEnum("allAddresses")]
        AllAddresses = 0,

        /// <summary>
        /// Open the internal scan window of the DTM. No
        /// DTM callbacks have to be executed anymore. DTM is generating
        /// its internal nodes.
        /// Both DTM (during OpenGUI) and container (after CloseGUI) have to perform buildVariables().
        /// </summary>
        [System.Xml.Serialization.XmlEnum("openGUI")]
        OpenGUI = 1
    }
}
