/*
 * Connects an inner SDK module to the SDK manager supplied at initialization by implementing both
 * sides. Host calls on the module interface go to the inner control, and Initialize hands the
 * inner control this proxy as its manager, so that control's manager calls come back here and are
 * mostly passed straight to the stored manager. GetObjectID also falls back to the channel GUI for
 * names the manager cannot resolve. DD processing calls reach the manager's DD processing object,
 * which is fetched once and cached. User interaction and online requests are passed on only when
 * the manager supports those interfaces; otherwise they return defaults.
 */
using CWBASEINTERFACESLib;
using GenericBase.FdtStateMachine;
using SDKTYPELIBLib;
using CustomSDKManagement.Management;

namespace CustomSDKManagement.Channel
{
    public class CSDKChannelProxy : ISDKManager, ISDKDDProcessing, ISDKUserInteraction, ISDKOnlineRequest, ISDKModule
    {
        private CWBaseDTM _DTMModule;
        /// <summary>
        /// The wrapped module; each ISDKModule method checks it for null, so with no inner control
        /// those calls do nothing or return 0, false or null.
        /// </summary>
        private ISDKModule _InnerControl;

        /// <summary>
        /// Consulted only by the GetObjectID fallback, both to map a name to an id and to be
        /// attached to the new id object.
        /// </summary>
        private CustomChannelGui _Channel;
        /// <summary>
        /// Assigned only in Initialize; members that dereference it directly throw
        /// NullReferenceException if called before Initialize or after ReleaseComponents.
        /// </summary>
        private ISDKManager _SDKManager;

        /// <summary>
        /// Cache for the manager's DDProcessing object, filled on first use by
        /// internalDDProcessing.
        /// </summary>
        private ISDKDDProcessing _DDProcessing;

        /// <summary>
        /// The manager is not a constructor argument; it arrives later through Initialize.
        /// </summary>
        public CSDKChannelProxy(CWBaseDTM DTMModule, ISDKModule InnerControl, CustomChannelGui Channel)
        {
            _DTMModule = DTMModule;
            _InnerControl = InnerControl;
            _Channel = Channel;
        }

        /// <summary>
        /// Clearing the cached DD processing object as well means a later Initialize followed by DD
        /// calls reads DDProcessing again from whatever manager is then stored.
        /// </summary>
        public void ReleaseComponents()
        {
            _DTMModule = null;
            _InnerControl = null;
            _Channel = null;
            _SDKManager = null;
            _DDProcessing = null;
        }

        public ISDKCommServer CreateCommunicationObject()
        {
            return _SDKManager.CreateCommunicationObject();
        }

        public ISDKDDInformation DDInformation => _SDKManager.DDInformation;

        /// <summary>
        /// Returns the proxy itself rather than the manager's object, so DD processing calls from
        /// the inner control pass through the forwarding methods below.
        /// </summary>
        public ISDKDDProcessing DDProcessing => this;

        /// <summary>
        /// Reads the manager's DDProcessing on first access and keeps it; if the manager returns
        /// null, nothing is cached and the next access asks again.
        /// </summary>
        private ISDKDDProcessing internalDDProcessing {
            get {
                if (_DDProcessing == null)
                    _DDProcessing = _SDKManager.DDProcessing;

                return _DDProcessing;
            }
        }

        public enumSDKQueryDisconnectResult DestroyModule(string moduleID)
        {
            return _SDKManager.DestroyModule(moduleID);
        }

        public void FdtPrint(string xmlDocument, ISDKAsyncStatus pAsyncStatus)
        {
            _SDKManager.FdtPrint(xmlDocument, pAsyncStatus);
        }


        public string GetInstanceRelatedPath()
        {
            return _SDKManager.GetInstanceRelatedPath();
        }


        /// <summary>
        /// Asks the manager first; only on a null result does it look the name up in the channel
        /// GUI.
        /// </summary>
        public ISDKDDObjectID GetObjectID(enumSDKAccessType enAccessType, string strVarName)
        {
            ISDKDDObjectID ret = _SDKManager.GetObjectID(enAccessType, strVarName);

            // find new id object
            if (ret == null)
            {
                int iId = _Channel.GetIdByName(strVarName);
                // An id of 0 is taken as "not found", so the method returns null. Example: the
                // manager returns null for a name and the channel returns 5, giving a new
                // SDKObjectID with ID 5, the requested access mode and this channel; if the
                // channel returns 0, the result stays null.
                if (iId != 0)
                    ret = new SDKObjectID() { AccessMode = enAccessType, ID = iId, Channel = _Channel };
            }

            return ret;
        }


        public ISDKObjectObserver GetObjectObserver(ISDKDDObjectID pDDObject)
        {
            return _SDKManager.GetObjectObserver(pDDObject);
        }


        public string GetProjectRelatedPath()
        {
            return _SDKManager.GetProjectRelatedPath();
        }


        public void LockGUI()
        {

        }

        public void Print(object PrintData, int lType, ISDKAsyncStatus pAsyncStatus)
        {

        }


        public void RequestModule(string moduleID, ISDKAsyncStatus pSDKAsyncObject)
        {
            _SDKManager.RequestModule(moduleID, pSDKAsyncObject);
        }

        public void UnlockGUI()
        {

        }
        #region SDKDDProcessing

        /// <summary>
        /// Every DD processing method goes through internalDDProcessing, so the first one called
        /// triggers the fetch from the manager and needs Initialize to have run.
        /// </summary>
        public void StartMenu(ISDKDDObjectID pMenuID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.StartMenu(pMenuID, pAsyncStatus);
        }

        public void EnterMenuObject(ISDKDDObjectID pMenuID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.EnterMenuObject(pMenuID, pElementID, pAsyncStatus);
        }

        public void ExecuteMenuObject(ISDKDDObjectID pMenuID, ISDKDDObjectID pElementID, object NewValue, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.ExecuteMenuObject(pMenuID, pElementID, NewValue, pAsyncStatus);
        }

        public void ExitMenuObject(ISDKDDObjectID pMenuID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.ExitMenuObject(pMenuID, pElementID, pAsyncStatus);
        }

        public void ExitMenu(ISDKDDObjectID pMenuID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.ExitMenu(pMenuID, pAsyncStatus);
        }

        public void StartWriteAsOne(ISDKDDObjectID pWriteAsOneID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.StartWriteAsOne(pWriteAsOneID, pAsyncStatus);
        }

        public void ExitWriteAsOne(ISDKDDObjectID pWriteAsOneID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.ExitWriteAsOne(pWriteAsOneID, pAsyncStatus);
        }

        public void ExitWriteAsOneObject(ISDKDDObjectID pWriteAsOneID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.ExitWriteAsOneObject(pWriteAsOneID, pElementID, pAsyncStatus);
        }

        public void ExecuteEditDisplayObject(ISDKDDObjectID pEditDisplayID, ISDKDDObjectID pElementID, object NewValue, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.ExecuteEditDisplayObject(pEditDisplayID, pElementID, NewValue, pAsyncStatus);
        }

        /// <summary>
        /// Unlike GetObjectID, this goes only to the manager's DD processing, with no channel
        /// fallback.
        /// </summary>
        public ISDKDDObjectID GetDDObjectIDFromName(enumSDKAccessType AccessMode, string ObjectName)
        {
            return internalDDProcessing.GetDDObjectIDFromName(AccessMode, ObjectName);
        }

        public void EnterRecordObject(ISDKDDObjectID pRecordID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.EnterRecordObject(pRecordID, pElementID, pAsyncStatus);
        }

        public void ExitRecordObject(ISDKDDObjectID pRecordID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.ExitRecordObject(pRecordID, pElementID, pAsyncStatus);
        }

        public void ExecuteRecordObject(ISDKDDObjectID pRecordID, ISDKDDObjectID pElementID, object NewValue, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.ExecuteRecordObject(pRecordID, pElementID, NewValue, pAsyncStatus);
        }

        /// <summary>
        /// Resolved by the manager's DD processing alone; ids handed out by the GetObjectID channel
        /// fallback are not looked up here.
        /// </summary>
        public ISDKDDObjectID GetDDObjectIDFromID(enumSDKAccessType AccessMode, int ID)
        {
            return internalDDProcessing.GetDDObjectIDFromID(AccessMode, ID);
        }

        public void ExitRecord(ISDKDDObjectID pRecordID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.ExitRecord(pRecordID, pAsyncStatus);
        }

        public void StartRecord(ISDKDDObjectID pRecordID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.StartRecord(pRecordID, pAsyncStatus);
        }

        public void ExitEditDisplay(ISDKDDObjectID pEditDisplayID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.ExitEditDisplay(pEditDisplayID, pAsyncStatus);
        }

        public void ExitEditDisplayObject(ISDKDDObjectID pEditDisplayID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.ExitEditDisplayObject(pEditDisplayID, pElementID, pAsyncStatus);
        }

        public void EnterEditDisplayObject(ISDKDDObjectID pEditDisplayID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.EnterEditDisplayObject(pEditDisplayID, pElementID, pAsyncStatus);
        }

        public void ExecuteWriteAsOneObject(ISDKDDObjectID pWriteAsOneID, ISDKDDObjectID pElementID, object NewValue, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.ExecuteWriteAsOneObject(pWriteAsOneID, pElementID, NewValue, pAsyncStatus);
        }

        public void StartEditDisplay(ISDKDDObjectID pEditDisplayID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.StartEditDisplay(pEditDisplayID, pAsyncStatus);
        }

        public void EnterWriteAsOneObject(ISDKDDObjectID pWriteAsOneID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.EnterWriteAsOneObject(pWriteAsOneID, pElementID, pAsyncStatus);
        }


        #endregion
        #region SDKUserInteraction
        public enumSDKMessageBoxButton MessageBox(string moduleID, string bstrText, enumSDKMessageBoxTypes enType, enumSDKMessageBoxButtonGroup enButtons, enumSDKMessageBoxButton enDefault)
        {
            // If the manager does not implement ISDKUserInteraction, or is null (the is-test is
            // false for null), the result is the enum value 0.
            enumSDKMessageBoxButton ret = 0;

            if (_SDKManager is ISDKUserInteraction)
                ret = ((ISDKUserInteraction)_SDKManager).MessageBox(moduleID, bstrText, enType, enButtons, enDefault);

            return ret;
        }

        public void ProgressBar(string moduleID, string bstrTitle, short sValue, bool bShow)
        {
            if (_SDKManager is ISDKUserInteraction)
                ((ISDKUserInteraction)_SDKManager).ProgressBar(moduleID, bstrTitle, sValue, bShow);
        }

        public void ErrorMessage(string moduleID, string bstrErrorText)
        {
            if (_SDKManager is ISDKUserInteraction)
                ((ISDKUserInteraction)_SDKManager).ErrorMessage(moduleID, bstrErrorText);
        }

        public bool PrivateDialogEnabled()
        {
            // Reports false whenever the manager cannot show dialogs through ISDKUserInteraction.
            bool ret = false;

            if (_SDKManager is ISDKUserInteraction)
                ret = ((ISDKUserInteraction)_SDKManager).PrivateDialogEnabled();

            return ret;
        }

        public enumSDKMessageBoxButton InputBox(string moduleID, string bstrText, enumSDKMessageBoxTypes enType, enumSDKMessageBoxButtonGroup enButtons, enumSDKMessageBoxButton enDefault, object varDefault, out object varResult)
        {
            // The out parameter must be assigned on every path, so it starts as null and stays
            // null when the manager lacks ISDKUserInteraction.
            varResult = null;
            enumSDKMessageBoxButton ret = 0;

            if (_SDKManager is ISDKUserInteraction)
                ret = ((ISDKUserInteraction)_SDKManager).InputBox(moduleID, bstrText, enType, enButtons, enDefault, varDefault, out varResult);

            return ret;
        }
        #endregion

        #region SDKOnlineRequest
        public void RequestOnlineConnection(string bstrModuleId, bool bRequestsOnlineConnection, ISDKAsyncStatus pAsyncStatus)
        {
            // When the manager lacks ISDKOnlineRequest the request is dropped and pAsyncStatus is
            // not touched.
            if (_SDKManager is ISDKOnlineRequest)
                ((ISDKOnlineRequest)_SDKManager).RequestOnlineConnection(bstrModuleId, bRequestsOnlineConnection, pAsyncStatus);
        }
        #endregion
        #region ISDKModule
        public void OnConnectionStatusChange(string strBusID, enumSDKConnectionState enStatus)
        {
            // With no inner control, notifications such as this one are dropped.
            if (_InnerControl != null)
                _InnerControl.OnConnectionStatusChange(strBusID, enStatus);
        }

        public enumSDKQueryDisconnectResult QueryDestroyModule(string strModuleID)
        {
            // Without an inner control the answer is the enum value 0.
            enumSDKQueryDisconnectResult ret = 0;

            if (_InnerControl != null)
                ret = _InnerControl.QueryDestroyModule(strModuleID);

            return ret;
        }

        public void Disconnect()
        {
            if (_InnerControl != null)
                _InnerControl.Disconnect();
        }

        public void SetPersistentData(object oData)
        {
            if (_InnerControl != null)
                _InnerControl.SetPersistentData(oData);
        }

        public enumSDKQueryDisconnectResult QueryDisconnect()
        {
            enumSDKQueryDisconnectResult ret = 0;

            if (_InnerControl != null)
                ret = _InnerControl.QueryDisconnect();

            return ret;
        }

        public bool OnIdle(int iCount)
        {
            bool ret = false;

            if (_InnerControl != null)
                ret = _InnerControl.OnIdle(iCount);

            return ret;
        }

        public bool OnPrint(ref object oPrintData, int iType)
        {
            bool ret = false;

            // When there is no inner control, oPrintData is left as the caller passed it and the
            // result is false.
            if (_InnerControl != null)
                ret = _InnerControl.OnPrint(ref oPrintData, iType);

            return ret;
        }

        public object GetModuleKey()
        {
            object ret = null;

            if (_InnerControl != null)
                ret = _InnerControl.GetModuleKey();

            return ret;
        }

        public void Initialize(string strModuleID, int iFunctionId, string strInitialization, ISDKManager SDKManager)
        {
            // The manager is stored before the inner control is initialized, so calls the inner
            // control makes back through this proxy during its own Initialize already reach the
            // manager.
            _SDKManager = SDKManager;

            if (_InnerControl != null)
                _InnerControl.Initialize(strModuleID, iFunctionId, strInitialization, this);
        }

        public object GetPersistentData()
        {
            object ret = null;

            if (_InnerControl != null)
                ret = _InnerControl.GetPersistentData();

            return ret;
        }

        public void OnLanguageIDChange(string strNewLanguageID)
        {
            if (_InnerControl != null)
                _InnerControl.OnLanguageIDChange(strNewLanguageID);
        }

        public bool OnFdtPrint(ref string strXmlDocument)
        {
            bool ret = false;

            // strXmlDocument comes back unchanged and the result is false when there is no inner
            // control.
            if (_InnerControl != null)
                ret = _InnerControl.OnFdtPrint(ref strXmlDocument);

            return ret;
        }
        #endregion
    }
}
