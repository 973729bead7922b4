// Stand-in for the interop assembly of the COM type library SDKTYPELIB: the contract between the DTM's
// SDK manager (part 009), its SDK modules (GUI containers and controls of parts 003/008, the label module
// of part 004) and external SDK modules. Only the interfaces, members and enum names that the project's
// code uses. The real IIDs are not known, so these are plain .NET interfaces for in-process use.
// The project's files spell many enum members differently; every spelling is a member here, and
// spellings of one thing share its value.
namespace SDKTYPELIBLib
{
    #region Enums

    /// <summary>Which data an object id addresses. Values that reach the manager index its tables, so
    /// they are 0 or 1; -1 means "not set: take it from the container".</summary>
    public enum enumSDKAccessType
    {
        // master access and the container default: the DTM's parameter (OFFLINE) data, where the manager
        // resolves the names
        SDK_MASTER_ACCESS = 0, enumACCESS_ONLINE = 0, DD_ACTION = 0,
        // control defaults and the fixed values callers pass (same data as the container default)
        ACCESS_READ = 0, BY_CONTAINER = 0, GLOBAL = 0, enAccess_BEST = 0, Plant = 0, enumSDKUser = 0,
        manufacturerSDK = 0, SDK_ACCESS_PUBLIC = 0, enSDKASindirectAdjust = 0, ReadOnly = 0, dtm = 0, sdk = 0,
        ACCESS_USER = 0, enumSDKAccessType_WriteOnly = 0, enumSDKAccessType_PersistWrite = 0,
        DSM_SDK_VAR_ACCESS_INPUT = 0,
        SDK_ACCESS_TYPE_PARA = 0,
        // the device-side (ONLINE) data, the partner of the two-way splits
        enumSDKAccessOOP = 1, SDK_AN_PARAMETER = 1, SDK_ACCESS_TYPE_INFO = 1,
        // not set
        enumSDKAccessNone = -1, enumACCESS_NOTSET = -1, DD_NONE = -1, ACCESS_UNDEFINED = -1, UNDEFINED = -1,
        UNDEF = -1, Unknown = -1, enAccess_DEFAULT = -1, enumSDKUndefined = -1,
    }

    /// <summary>The attribute of a data object that an observer watches. The value is also the cookie
    /// handed to Attach/Start*Observation and back to Update.</summary>
    public enum enumSDKStdAttributeObserver
    {
        enumSDKStdAttribObs_Value = 0, SDK_STD_ATTR_OBSERVER_CURRENT_VALUE = 0, enumSTDATTR_LONGCURR = 0,
        enumSTDATTR_STRCURR = 0, DDOBSTD_VALUE = 0, SDKSTDOBSERVER_VALUE = 0, SDKStdAttrObsValue = 0, Value = 0,
        enObserverValue = 0, enObserver_VALUE = 0, enumSDKSAOValue = 0, eCOValueChanged = 0, valueChanged = 0,
        enumSDKStdAttributeObserver_Value = 0, DSM_SDK_OBSERVER_ON_STD_ATTRIBUTE_VALUE = 0,
        cnSDK_Std_Variable_Value = 0,
        enumSDKStdAttribObs_Unit = 1, SDKSTDOBSERVER_Unit = 1, SDKStdAttrObsUnit = 1, enObserver_UNIT = 1,
        enumSDKStdAttribObs_Validity = 2, SDK_STD_ATTR_OBSERVER_VALIDITY = 2, SDKSTDOBSERVER_VALIDITY = 2,
        SDKStdAttrValidity = 2, Validity = 2, enObserverValidity = 2, enObserver_DVISIBLE = 2,
        enumSDKSAOVisibilityStatus = 2, eCOVisibilityChanged = 2,
        enumSDKStdAttribObs_Handling = 3, SDK_STD_ATTR_OBSERVER_HANDLING = 3, EditHandling = 3,
        enObserverHandling = 3, enObserver_READONLY = 3, eCOHandlingChanged = 3, enumSDKSAOSecAccessLevel = 3,
        enumSDKStdAttribObs_Status = 4, ObserverStatus = 4, enObserverObservervalueStatus = 4,
        enObserver_STATUS = 4, enumSDKSAOObserverStatus = 4,
        // the label text, served by the label module instead of the manager
        SDK_STD_ATTR_OBSERVER_LABEL_MODULE = 5, SDK_STD_ATTR_OBSERVER_LABEL = 5, stdAttrObsLabel = 5, label = 5,
        enumSDKStdAttributeObserver_Label = 5, enumSTDATTR_STRLABEL = 5, DDOBSTD_DESCRIPTION = 5,
        eCOLabelChanged = 5,
        enumSDKStdAttribObs_MenuItems = 6,
        enumSDKStdAttribObs_MethodAssociatedMenu = 7,
        enumSDKStdAttribObs_Icon = 8,
        enumSDKStdAttribObs_UnitRelation = 9,
        enumSDKStdAttribObs_Custom01 = 10,
        // label-module text handed on inside a control (BaseGroupBox writes it as the literal 11)
        SDKSTDOBSERVER_DisplayValue = 11, BE_DataDesc = 11, eCOLabelTextChanged = 11, enObserver_INVALID = 11,
        enumSDKStdAttribObs_Ranges = 12,
        enumSDKStdAttribObs_ValidEnumItems = 13, cnSDK_Std_Variable_ValidEnums = 13,
        enumSDKStdAttribObs_Available = 14,
        // kinds that only the label module asks for ("index:DDString" strings)
        cnSDK_Std_Variable_LabelRefStr = 15,
        cnSDK_Std_Variable_ValidEnums_ExtList = 16,
    }

    /// <summary>Answer to QueryDisconnect/QueryDestroyModule/DestroyModule.</summary>
    public enum enumSDKQueryDisconnectResult
    {
        SDK_QUERY_OK = 0, enumCDFQUERY_OK = 0, SDK_DS_OKAY = 0, sdkQueryDiscOk = 0,
        SDK_QUERY_FAILED = 1, SDK_DS_REJECT = 1, sdkQueryDiscNOK = 1,
        SDK_QUERY_AYNC_OK = 2,
    }

    public enum enumSDKConnectionState
    {
        SDK_CONNECTION_OFFLINE = 0, enumCDFSTATE_DISCONNECTED = 0,
        SDK_CONNECTION_ONLINE = 1,
        SDK_CONNECTION_LOST = 2,
    }

    public enum enumSDKAsyncStatus
    {
        enumSDKAsyncStatus_JobQueued = 0,
        enumSDKAsyncStatus_JobInProgress = 1,
        enumSDKAsyncStatus_JobOk_Done = 2, SDK_STATUS_COMPLETE = 2, enSDK_ASYNC_COMPLETE = 2,
        enumSDKAsyncStatus_JobOk_Pending = 3, SDK_STATUS_ASYNC = 3, enSDK_ASYNC_PENDING = 3,
        enumSDKAsyncStatus_JobFailed = 4, SDK_STATUS_FAILED = 4, enSDK_ASYNC_ERROR = 4,
    }

    /// <summary>Payload of the Status observer (the values of GenericBase OBJECT_STATUS).</summary>
    public enum enumSDKObserverStatusType
    {
        enObserverStatus_UNKNOWN = 0,
        ToBeWritten = 2, enObserverStatus_TOBEWRITTEN = 2, enumSDKOSTToBeWritten = 2, enObtainedViaReload = 2,
    }

    /// <summary>Payload of the Handling observer (the values of GenericBase HANDLING).</summary>
    public enum enumSDKHandlingType
    {
        SDK_HANDLING_READONLY = 1,
    }

    public enum enumSDKMessageBoxButton
    {
        SDK_MSGBOX_NONE = 0, SDK_MSGBOX_OK, SDK_MSGBOX_CANCEL, SDK_MSGBOX_ABORT, SDK_MSGBOX_RETRY,
        SDK_MSGBOX_IGNORE, SDK_MSGBOX_YES, SDK_MSGBOX_NO,
    }

    public enum enumSDKMessageBoxTypes
    {
        SDK_MESSAGEBOX_INFORMATION = 0, SDK_MESSAGEBOX_EXCLAMATION, SDK_MESSAGEBOX_QUESTION, SDK_MESSAGEBOX_ERROR,
    }

    public enum enumSDKMessageBoxButtonGroup
    {
        SDK_MESSAGEBOX_BUTTON_OK = 0, SDK_MESSAGEBOX_BUTTON_OKCANCEL, SDK_MESSAGEBOX_BUTTON_ABORT_RETRY_IGNORE,
        SDK_MESSAGEBOX_BUTTON_YESNOCANCEL, SDK_MESSAGEBOX_BUTTON_YESNO, SDK_MESSAGEBOX_BUTTON_RETRYCANCEL,
    }

    public enum enumSDKModBusCommandType
    {
        enSDK_MODBUS_READ_COILS_STATUS = 0, enSDK_MODBUS_READ_INPUT_STATUS, enSDK_MODBUS_WRITE_SINGLE_COIL,
        enSDK_MODBUS_WRITE_SINGLE_REGISTER, enSDK_MODBUS_WRITE_MULTIPLE_COILS, enSDK_MODBUS_WRITE_REGISTERS,
        enSDK_MODBUS_READ_WRITE_REGISTERS, enSDK_MODBUS_ENCAPSULATED_INTERFACE_TRANSPORT,
    }

    #endregion

    #region Manager side

    public interface ISDKManager
    {
        ISDKDDProcessing DDProcessing { get; }
        ISDKDDInformation DDInformation { get; }
        void FdtPrint(string xmlDocument, ISDKAsyncStatus pAsyncStatus);
        ISDKCommServer CreateCommunicationObject();
        void LockGUI();
        void UnlockGUI();
        ISDKDDObjectID GetObjectID(enumSDKAccessType enAccessType, string bstrVarName);
        ISDKObjectObserver GetObjectObserver(ISDKDDObjectID pDDObject);
        void RequestModule(string moduleID, ISDKAsyncStatus pSDKAsyncObject);
        void Print(object PrintData, int lType, ISDKAsyncStatus pAsyncStatus);
        string GetInstanceRelatedPath();
        string GetProjectRelatedPath();
        enumSDKQueryDisconnectResult DestroyModule(string moduleID);
    }

    public interface ISDKUserInteraction
    {
        enumSDKMessageBoxButton MessageBox(string moduleID, string bstrText, enumSDKMessageBoxTypes enType,
            enumSDKMessageBoxButtonGroup enButtons, enumSDKMessageBoxButton enDefault);
        void ProgressBar(string moduleID, string bstrTitle, short sValue, bool bShow);
        void ErrorMessage(string moduleID, string bstrErrorText);
        bool PrivateDialogEnabled();
        enumSDKMessageBoxButton InputBox(string moduleID, string bstrText, enumSDKMessageBoxTypes enType,
            enumSDKMessageBoxButtonGroup enButtons, enumSDKMessageBoxButton enDefault, object varDefault,
            out object varResult);
    }

    public interface ISDKOnlineRequest
    {
        void RequestOnlineConnection(string bstrModuleId, bool bRequestsOnlineConnection, ISDKAsyncStatus pAsyncStatus);
    }

    public interface ISDKDDObjectID
    {
        enumSDKAccessType AccessMode { get; set; }
        int ID { get; set; }
    }

    public interface ISDKDDProcessing
    {
        void StartMenu(ISDKDDObjectID pMenuID, ISDKAsyncStatus pAsyncStatus);
        void EnterMenuObject(ISDKDDObjectID pMenuID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus);
        void ExecuteMenuObject(ISDKDDObjectID pMenuID, ISDKDDObjectID pElementID, object NewValue, ISDKAsyncStatus pAsyncStatus);
        void ExitMenuObject(ISDKDDObjectID pMenuID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus);
        void ExitMenu(ISDKDDObjectID pMenuID, ISDKAsyncStatus pAsyncStatus);
        void StartWriteAsOne(ISDKDDObjectID pWriteAsOneID, ISDKAsyncStatus pAsyncStatus);
        void EnterWriteAsOneObject(ISDKDDObjectID pWriteAsOneID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus);
        void ExecuteWriteAsOneObject(ISDKDDObjectID pWriteAsOneID, ISDKDDObjectID pElementID, object NewValue, ISDKAsyncStatus pAsyncStatus);
        void ExitWriteAsOneObject(ISDKDDObjectID pWriteAsOneID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus);
        void ExitWriteAsOne(ISDKDDObjectID pWriteAsOneID, ISDKAsyncStatus pAsyncStatus);
        void StartEditDisplay(ISDKDDObjectID pEditDisplayID, ISDKAsyncStatus pAsyncStatus);
        void EnterEditDisplayObject(ISDKDDObjectID pEditDisplayID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus);
        void ExecuteEditDisplayObject(ISDKDDObjectID pEditDisplayID, ISDKDDObjectID pElementID, object NewValue, ISDKAsyncStatus pAsyncStatus);
        void ExitEditDisplayObject(ISDKDDObjectID pEditDisplayID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus);
        void ExitEditDisplay(ISDKDDObjectID pEditDisplayID, ISDKAsyncStatus pAsyncStatus);
        void StartRecord(ISDKDDObjectID pRecordID, ISDKAsyncStatus pAsyncStatus);
        void EnterRecordObject(ISDKDDObjectID pRecordID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus);
        void ExecuteRecordObject(ISDKDDObjectID pRecordID, ISDKDDObjectID pElementID, object NewValue, ISDKAsyncStatus pAsyncStatus);
        void ExitRecordObject(ISDKDDObjectID pRecordID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus);
        void ExitRecord(ISDKDDObjectID pRecordID, ISDKAsyncStatus pAsyncStatus);
        ISDKDDObjectID GetDDObjectIDFromName(enumSDKAccessType AccessMode, string ObjectName);
        ISDKDDObjectID GetDDObjectIDFromID(enumSDKAccessType AccessMode, int ID);
    }

    public interface ISDKDDInformation
    {
        string DtmDescription { get; }
        string DtmInstanceID { get; }
        string DtmCategoryGroup { get; }
        string Manufacturer { get; }
        string StandardCodePath { get; }
        string DtmVersion { get; }
        string DataPath { get; }
    }

    public interface ISDKDDInformation2
    {
        string LanguageIdentifier { get; }
        string DDLVersion { get; }
        string CompilationTime { get; }
        int ManufacturerID { get; }
        int DeviceVersion { get; }
    }

    public interface ISDKDDInformation3
    {
        int DeviceID { get; }
    }

    /// <summary>Status object of an asynchronous request; the party doing the work sets Result, then Status.</summary>
    public interface ISDKAsyncStatus
    {
        object WorkerData { get; set; }
        object Result { get; set; }
        object OwnerData { get; set; }
        string ErrorInformation { get; set; }
        enumSDKAsyncStatus Status { get; set; }
    }

    public interface ISDKObjectObserver
    {
        ISDKObserver GetAttributeObserver(string strProgID);
        ISDKObserver GetStdAttributeObserver(enumSDKStdAttributeObserver enAttribute);
    }

    public interface ISDKObserver
    {
        int Attach(int hObserver, ISDKObserverCallback pCallback);
        void Enable(int hObserver);
        void Disable(int hObserver);
        void Detach(int hObserver);
    }

    public interface ISDKObserverCallback
    {
        void Update(int hObserver, object objNewValue);
    }

    #endregion

    #region Modules

    public interface ISDKModule
    {
        void Initialize(string moduleID, int lFunctionId, string bstrInitialization, ISDKManager pSDKManager);
        enumSDKQueryDisconnectResult QueryDisconnect();
        void Disconnect();
        void OnConnectionStatusChange(string BusID, enumSDKConnectionState iStatus);
        void OnLanguageIDChange(string bstrNewLanguageID);
        enumSDKQueryDisconnectResult QueryDestroyModule(string moduleID);
        void LockGUI();
        void UnlockGUI();
        object GetPersistentData();
        void SetPersistentData(object varData);
        bool OnIdle(int lCount);
        bool OnPrint(ref object PrintData, int lType);
        object GetModuleKey();
        bool OnFdtPrint(ref string xmlDocument);
    }

    public interface ISDKModuleProvider
    {
        object GetSDKModuleInterface();
    }

    public interface ISDKLabelModule
    {
        int Attach(ISDKLabelModuleCB pCallback, string bstrModuleName);
        void Detach(int hModuleHandle);
        int StartLabelObservation(int hModuleHandle, enumSDKAccessType enAccessType, string bstrParameter,
            string bstrLanguageId, string bstrScope, int lHandle, out int lObservationHandle);
        int StartTooltipObservation(int hModuleHandle, enumSDKAccessType enAccessType, string bstrParameter,
            string bstrLanguageId, string bstrScope, int lHandle, out int lObservationHandle);
        int StartEnumListObservation(int hModuleHandle, enumSDKAccessType enAccessType, string bstrParameter,
            string bstrLanguageId, string bstrScope, int lHandle, out int lObservationHandle);
        void StopObservation(int lObservationHandle);
    }

    public interface ISDKLabelModule2 : ISDKLabelModule
    {
        int StartHelpTopicObservation(int hModuleHandle, enumSDKAccessType enAccessType, string bstrParameter,
            string bstrLanguageId, string bstrScope, int lHandle, out int lObservationHandle);
        int StartValidEnumListObservation(int hModuleHandle, enumSDKAccessType enAccessType, string bstrParameter,
            string bstrLanguageId, string bstrScope, bool bUseLegends, int lHandle, out int lObservationHandle);
        int StartHelpFileObservation(int hModuleHandle, string bstrLanguageId, int lHandle, out int lObservationHandle);
        int StartCurrentEnumItemObservation(int hModuleHandle, enumSDKAccessType enAccessType, string bstrParameter,
            string bstrLanguageId, string bstrScope, bool bUseLegends, int lHandle, out int lObservationHandle);
    }

    public interface ISDKLabelModuleCB
    {
        void Update(int hHandle, string strCurrentLabel);
        void ReleaseLabelModule();
    }

    /// <summary>Synchronous access to label texts, offered by an external resource module.</summary>
    public interface ISDKResource
    {
        string GetLabelResource(int hModuleHandle, string bstrScope, string bstrParameter);
        string GetTooltipResource(int hModuleHandle, string bstrScope, string bstrParameter);
        string GetEnumItemResource(int hModuleHandle, string bstrScope, string bstrParameter, int iIndex);
        object GetMenuElements(int hModuleHandle, string bstrScope, string bstrMenuName);
        object GetRootMenus(int hModuleHandle, string bstrScope);
    }

    #endregion

    #region Direct communication

    public interface ISDKCommServer
    {
        void Attach(ISDKCommClient pCommClient);
        void Detach();
        void RequestExclusive(ISDKAsyncStatus pAsyncStatus);
        void ReleaseExclusive();
        void OnPreparedToReleaseCommServer();
        void AsynchronousTransaction(ISDKAsyncStatus pStatus, object data);
        void SynchronousTransaction(ISDKAsyncStatus pStatus, object data);
    }

    /// <summary>Supplied by an external SDK module that uses the communication server.</summary>
    public interface ISDKCommClient
    {
    }

    /// <summary>A HART transaction handed to the communication server by an external SDK module.</summary>
    public interface ISDKHProtocol
    {
    }

    /// <summary>A Modbus transaction handed to the communication server by an external SDK module.</summary>
    public interface ISDKMODBUSProtocol
    {
        enumSDKModBusCommandType CommandType { get; }
        int MEIType { get; }
        int SubFunction { get; }
        int RegisterStart { get; }
        int RegisterQuantity { get; }
        object RequestData { get; }
        object ReplyData { get; set; }
        object ErrorCode { get; set; }
    }

    #endregion
}
