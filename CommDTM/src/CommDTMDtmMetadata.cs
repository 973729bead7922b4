using System;
using System.Collections.Generic;
using System.Linq;
using CommDTM.DeviceDescription;
using GenericBase.BaseClasses;
using GenericBase.Tracer;

namespace CommDTM
{
    /// <summary>
    /// Class IDs and ProgIDs identify the DTM and its user interfaces. Changing one breaks lookup
    /// by anything that has stored the old value.
    /// </summary>
    internal static class DtmGuid
    {
        //DTM CLASSID/PROGID
        public const string CCLASSID = "DCF7B102-9155-41B6-9D4B-AAFEA71F06D4"; //Type is DTM
        public const string CPROGID = "LORVINOR.HART.CommDTM";

        //CONFIGURATION: CLASSEID/PROGID BUSINESSCONTROL USERCONTROL_CFGCONTROL GUI_CFGCONTROL
        public const int CFUNCID_CONFIGURATION = 100;
        /// <summary>
        /// Each function ID is paired with one ProgID/ClassID pair. CFUNCID_HELP (190) has no pair.
        /// The IDs 100, 190, 200, 210, 250, 300 and 400 must stay distinct.
        /// </summary>
        public const string CGUI_PROGID_CONFIGURATION = "LORVINOR.HART.CommDTM.ConfigCtrl";
        public const string CGUI_CLASSID_CONFIGURATION = "3E283BC9-CA49-4BAE-9E2C-27DCD290B40D";

        //HELP
        public const int CFUNCID_HELP = 190;

        //COMMUNICATION LOG: CLASSEID/PROGID BUSINESSCONTROL USERCONTROL_COMMLOGCONTROL GUI_COMMLOGCONTROL
        public const int CFUNCID_COMMUNICATIONLOG = 400;
        public const string CGUI_PROGID_COMMUNICATIONLOG = "LORVINOR.HART.CommDTM.CommLogControl";
        public const string CGUI_CLASSID_COMMUNICATIONLOG = "AED90701-728F-46AC-B6A3-13621D2D1AFC";

        //ABOUT: CLASSEID/PROGID BUSINESSCONTROL USERCONTROL_ABOUTCONTROL GUI_ABOUTCONTROL
        public const int CFUNCID_ABOUT = 300;
        public const string CGUI_PROGID_ABOUT = "LORVINOR.HART.CommDTM.AboutControl";
        public const string CGUI_CLASSID_ABOUT = "60A2B719-B248-4573-A9FC-4863480FADD3";

        //ADDRESS ASSIGNMENT LIST: CLASSEID/PROGID BUSINESSCONTROL USERCONTROL_ADRASSIGNCONTROL GUI_ADRASSIGNCONTROL
        public const int CFUNCID_ADDRESSASSIGNMENT_LIST = 200;
        public const string CGUI_PROGID_ADDRESSASSIGNMENT_LIST = "LORVINOR.HART.CommDTM.AdrAssignCtrl";
        public const string CGUI_CLASSID_ADDRESSASSIGNMENT_LIST = "98BF1032-EB57-455C-BDF2-E6C582B0653D";

        //DEVICE ADDRESS ASSIGNMENT LIST: CLASSEID/PROGID BUSINESSCONTROL USERCONTROL_DEVADRASSIGNCONTROL GUI_DEVADRASSIGNCONTROL
        public const int CFUNCID_DEVICEADDRESSASSIGNMENT_LIST = 210;
        public const string CGUI_PROGID_DEVICEADDRESSASSIGNMENT_LIST = "LORVINOR.HART.CommDTM.DevAdrAssignCtrl";
        public const string CGUI_CLASSID_DEVICEADDRESSASSIGNMENT_LIST = "47811E72-5526-4EB5-8E40-0742ED915296";

        //CHILD ADDRESS ASSIGNMENT: CLASSEID/PROGID BUSINESSCONTROL USERCONTROL_CHILDADDRESSASSIGNMENT GUI_CHILDADDRESSASSIGNMENT
        public const int CFUNCID_CHILDADDRESS_ASSIGNMENT = 250;
        public const string CGUI_PROGID_CHILDADDRESS_ASSIGNMENT = "LORVINOR.HART.CommDTM.SetChAddrCtrl";
        public const string CGUI_CLASSID_CHILDADDRESS_ASSIGNMENT = "C0679A16-24CD-482F-BAF4-EB3F7029E469";
    }

    #region OBJID
    /// <summary>
    /// All object ID's of the DevicedTM, required for the Meta UI Designer.
    /// </summary>
    public enum OBJID
    {
        /// <summary>
        /// Values are explicit and start at 1, so default(OBJID), which is 0, is not a member. Add
        /// new IDs at the end rather than renumbering existing ones.
        /// </summary>
        Invalid = 1,
        VarConnected = 2,
        VarPrivateDialogsEnabled = 3,
        VarDtmVersion = 4,
        VarDtmBuildDate = 5,
        VarDtmInstallPath = 6,
        VarDtmManufacturer = 7,
        VarDtmName = 8,
        VarDevicePicture = 9,
        VarCommunicationInterface = 10,
        VarCommunicationInterfaceList = 11,
        /// <summary>
        /// ToHartPortSettings reads this as a ushort COM port number.
        /// </summary>
        VarSerialInterface = 12,
        VarSerialInterfaceList = 13,
        VarSerialInterfaceDes = 14,
        LabelHartProtocoll = 15,
        VarMasterType = 16,
        VarPreambleCount = 17,
        VarRetries = 18,
        LabelAddressScan = 19,
        VarScanStartAddress = 20,
        VarScanStartAddressList = 21,
        VarScanStopAddress = 22,
        VarScanStopAddressList = 23,
        LabelCommunicationTimeoutUnit = 24,
        /// <summary>
        /// Stored in seconds. ToHartPortSettings converts it to milliseconds and caps it at 65535.
        /// </summary>
        VarCommunicationTimeout = 25,
        VarCommunicationTimeoutList = 26,
        LabelPortNotAvailable = 27,
        LabelNoPortsAvailable = 28,
        /// <summary>
        /// VarBaudRate, VarRts, VarNumofStopBits, VarDtr and VarParity hold list codes, not raw
        /// values. ToHartPortSettings maps them to port settings.
        /// </summary>
        VarBaudRate = 29,
        VarRts = 30,
        VarNumofStopBits = 31,
        VarDtr = 32,
        VarParity = 33,
        MenuAddressAssignmentList = 34,
        MenuChildAddressAssignment = 35,
        VarChildrenList = 36,
        VarChildrenAddresses = 37,
        VarInitialChildAddress = 38,
        MenuDeviceAddressAssignmentList = 39,
        VarDeviceAddressAssignmentList = 40,
        VarDeviceAddressAssignmentListRefresh = 41,
        VarDeviceAddressAssignmentNewAddress = 42,
        VarDeviceScanActive = 43,
        VarDeviceAddressAssignmentState = 44,
        VarCommunicationLogList = 45,
        MenuConfiguration = 46,
        MenuConfigurationExtModem = 47,
        MenuHelp = 48,
        ButtonClose = 49,
        ButtonDefault = 50,
        ButtonDiscard = 51,
        ButtonApply = 52,
        ButtonOK = 53,
        ButtonCancel = 54,
        ButtonRefresh = 55,
        ButtonClean = 56,
        lbllblBannerMessage = 57,
        DT_Tag = 58,
        DT_Long_Tag = 59,
        ProjectTagModemAddress = 60,
        VarError = 61,
        VarComplError = 62,
        VarCommandResponseCode = 63,
        VarCommandResponseStatus = 64,
        VarDeviceStatus = 65,
        VarCommandErrorMessage = 66,
        VarProcessVariables = 67,
        DeviceAddressAssignmentAddressScanWarningResult = 68,
        VarLock = 69
    }
    #endregion

    #region ErrorMessage
    /// <summary>
    /// Values are implicit from 0, so reordering the members changes their numbers.
    /// </summary>
    public enum ErrorMessage
    {
        MsgScanNotSupportedError,
        MsgCommunicationPortNotValid
    }
    #endregion

    #region DianavLocID
    /// <summary>
    /// Values are implicit from 0, so inserting or reordering members shifts every later number.
    /// </summary>
    public enum DianavLocID
    {
        MenuAbout,
        LabelDeviceDescription,
        LabelCommunicationInterface,
        LabelDTMName,
        LabelDTMTag,
        LabelOldAddress,
        LabelNewAddress,
        LabelAddress,
        LabelDTMVendor,
        LabelReassignAddress,
        LabelDeviceAssignAddress,
        LabelCommunicationLog,
        MsgDuplicatedAddress
    }
    #endregion

    #region Callback
    /// <summary>
    /// Callback declaration for synchronous background transaction.
    /// </summary>
    /// <param name="invokeid">Identification of call to correlate it to the DTM knowledge base</param>
    /// <param name="command">HART command related to responses</param>
    /// <param name="responseData">Received data from HART device</param>
    /// <param name="status">The status</param>
    /// <param name="error">Indicates the error state if !=0, else 0</param>
    public delegate void OnDirectTransactionResponseHandler
        (string invokeid, int command, byte[] status, byte[] responseData, COMMUNICATION_ERROR error);


    /// <summary>
    /// Provide information about HART scan on port asynchronuously.
    /// </summary>
    /// <param name="invokeid">Identification of call to correlate it to the DTM knowledge base</param>
    /// <param name="listScanResponse">List of HART scan response informations</param>
    /// <param name="isFinal">Indicats that the scan is completed</param>
    public delegate void OnScanResponseHandler
        (string invokeid, List<CommDTM.TransactionManager.HART.HARTScanResponseItem> listScanResponse, bool isFinal);
    #endregion
}
