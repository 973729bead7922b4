using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using SDKTYPELIBLib;
using CWBASEINTERFACESLib;
using GuiControls.Jobs;
using GenericSDK.ControlBase;
using System.ComponentModel;

namespace GuiControls.Containers
{
    /// <summary>
    /// COM-visible SDK module. Lifecycle: Initialize, an optional asynchronous LabelModule request,
    /// CONNECTED state, OnInitialized, then observers for user level and data set lock. The GUI
    /// stays locked while any of three sources holds it: LockGUI, a nonzero data set lock, or user
    /// level LEVELMIN.
    /// </summary>
    [ComVisible(true)]
    [ProgId("GuiControls.FDTSDKUICONTAINER")]
    [GuidAttribute("AE377D47-7CFA-43FB-B12C-D8F184B1785C")]
    public class FDTSDKGuiContainer : FDTGuiContainer, ISDKModule, ISDKModuleProvider
    {
        #region Idesign members declaration

        private System.ComponentModel.IContainer components;

        #endregion

        private ISDKLabelModule m_SDKLabelModule;
        private JobConnectLabelModule m_AsyncConnectLabelModule;
        private bool m_bOnInitializedCalled;
        //FDT 1.2 handles
        private XPObserverCallback m_SingleObserverCB;
        private bool m_bLockGUI;// LOCK set by KREs or OnConnectionStateChange
        private int m_iDataSetLock;	// LOCK: Menus cannot be activated while a new DD in being loaded
        private CWBaseSDKControl.enUserLevel m_UserLevel;
        private String m_CurrentLanguageID = "en";
        private readonly bool m_bConnectToLabelModule;
        private CSDKModuleWrapper m_SDKModuleWrapper;

        protected SDKTYPELIBLib.enumSDKConnectionState CurrentConnectionState { get; private set; } = SDKTYPELIBLib.enumSDKConnectionState.enumCDFSTATE_DISCONNECTED;

        public FDTSDKGuiContainer()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            m_SDKModuleWrapper = new CSDKModuleWrapper(this, this);
        }

        public FDTSDKGuiContainer(bool bConnectToLabelModule)
            : this()
        {
            // The parameterless constructor runs first. Without this constructor no label module
            // is requested.
            m_bConnectToLabelModule = bConnectToLabelModule;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (m_SDKModuleWrapper != null)
                {
                    m_SDKModuleWrapper.Dispose();
                    m_SDKModuleWrapper = null;
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Forms Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion

        #region Connection related Implementation

        /// <summary>
        /// Called from both QueryDisconnect and Disconnect, and a second call does nothing more.
        /// Unsubscribing means a label module result arriving after release no longer reaches
        /// OnLabelModuleConnected.
        /// </summary>
        private void ReleaseComponents()
        {
            if (ComponentManager != null)
            {
                ComponentManager.Release();
                ComponentManager = null;

            }
            if (m_SingleObserverCB != null)
            {
                m_SingleObserverCB.Release();
                m_SingleObserverCB = null;
            }
            m_SDKLabelModule = null;
            SDKManager = null;
            SDKProcessing = null;

            if (m_AsyncConnectLabelModule != null)
            {
                m_AsyncConnectLabelModule._EventOnAsyncResult -= new JobConnectLabelModule.delOnAsyncResult(OnLabelModuleConnected);
                m_AsyncConnectLabelModule = null;
            }
        }

        private void SetState(CWBaseSDKControl.MODULE_STATE nextState)
        {
            // A CONNECTING request, or one without a ComponentManager, does nothing.
            if ((nextState == CWBaseSDKControl.MODULE_STATE.CONNECTED) && (ComponentManager != null))
            {
                // The label module is null here when it was not requested or the request failed.
                ComponentManager.Initialize(SDKManager, m_SDKLabelModule, m_CurrentLanguageID);
                // Set before OnInitialized so that connection changes arriving during it are
                // forwarded. OnInitialized runs before the user level and data set lock observers
                // exist, so children are initialized before the first lock or unlock.
                m_bOnInitializedCalled = true;
                OnInitialized();
                m_SingleObserverCB = new XPObserverCallback(this);
                ComponentManager.AddComponent(XPObserverCallback._cstrDataSetLock,
                                            new CWSingleObserver(SDKTYPELIBLib.enumSDKAccessType.enumACCESS_ONLINE,
                                                                XPObserverCallback._cstrDataSetLock, m_SingleObserverCB,
                                                                (int)XPObserverCallback.enHandles.DATA_SET_LOCK, SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSTDATTR_LONGCURR));
                // The handle values are the observer ids that XPObserverCallback.OnUpdate switches
                // on.
                ComponentManager.AddComponent(XPObserverCallback._cstrUserLevel
                                            , new CWSingleObserver(SDKTYPELIBLib.enumSDKAccessType.enumACCESS_ONLINE,
                                                                XPObserverCallback._cstrUserLevel, m_SingleObserverCB,
                                                                (int)XPObserverCallback.enHandles.USER_LEVEL, SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSTDATTR_LONGCURR));
            }
        }

        private void OnLabelModuleConnected(object Value, bool bSuccess)
        {
            //no matter whether the LabelModule connection was established or not - 
            // we could provide proper states here
            if (bSuccess)
            {
                m_SDKLabelModule = (ISDKLabelModule)Value;
            }
            // The connected state is entered even when the label module request failed.
            SetState(CWBaseSDKControl.MODULE_STATE.CONNECTED);
        }

        internal void Handle_UserLevelUpdate(CWBaseSDKControl.enUserLevel varNewValue)
        {
            m_UserLevel = varNewValue;
            OnUserLevel(varNewValue);
            // LEVELMIN always locks. A higher level unlocks only when neither a data set lock nor
            // LockGUI is active. Example: with a data set lock of 1, raising the level keeps the
            // GUI locked until Handle_DataSetLock(0) arrives.
            if (varNewValue == CWBaseSDKControl.enUserLevel.LEVELMIN)
            {
                OnLock();
            }
            else if (m_iDataSetLock == 0 && m_bLockGUI == false) //check if locked via KRE call or via OnConnectionStateChange		 
            {//check state of data set if data set is loading -> no unlock allowed						 
                OnUnlock();
            }
        }

        internal void Handle_DataSetLock(int iDataSetLock)
        {
            m_iDataSetLock = iDataSetLock;
            OnDataSet(iDataSetLock);
            // Any nonzero value locks.
            if (iDataSetLock != 0)
            {
                OnLock();
            }
            else if ((m_UserLevel != CWBaseSDKControl.enUserLevel.LEVELMIN) && (m_bLockGUI == false)) //check if locked via KRE call or via OnConnectionStateChange		 
            {
                OnUnlock();
            }
        }

        #endregion

        #region ISDKModule Implementation

        public int FunctionID { get; private set; }

        public void Initialize(string moduleID, int lFunctionId, string bstrInitialization, ISDKManager pSDKManager)
        {
            // Exceptions are only logged. The module may then stay partly initialized and never
            // reach the connected state.
            try
            {

                SDKManager = pSDKManager;
                SDKProcessing = pSDKManager.DDProcessing;
                ComponentManager = new CWComponentManager();
                ModuleID = moduleID;
                FunctionID = lFunctionId; // in terms of GUIFunction sets

                if (m_bConnectToLabelModule)
                {
                    //we want to connect to the LabelModule
                    m_AsyncConnectLabelModule = new JobConnectLabelModule(this);
                    m_AsyncConnectLabelModule._EventOnAsyncResult += new JobConnectLabelModule.delOnAsyncResult(OnLabelModuleConnected);
                    SetState(CWBaseSDKControl.MODULE_STATE.CONNECTING);
                    // Completion continues in OnLabelModuleConnected.
                    SDKManager.RequestModule("LabelModule", m_AsyncConnectLabelModule);
                }
                else
                {
                    //we don't want to connect to the LabelModule, so go straight to connected state
                    SetState(CWBaseSDKControl.MODULE_STATE.CONNECTED);
                }
            }
            catch (Exception e)
            {
                CWLog.Log(String.Format("exception: {0}", e.ToString()));
            }
        }

        /// <summary>
        /// Property ComponentManager
        /// </summary>
        public GenericSDK.ControlBase.IXPComponentManager ComponentManager { get; private set; }

        public SDKTYPELIBLib.enumSDKQueryDisconnectResult QueryDisconnect()
        {
            // OnRelease runs at most once per initialization.
            if (m_bOnInitializedCalled)
            {
                m_bOnInitializedCalled = false;
                OnRelease();
            }
            ReleaseComponents();
            return SDKTYPELIBLib.enumSDKQueryDisconnectResult.enumCDFQUERY_OK;
        }

        public void Disconnect()
        {
            ReleaseComponents();
        }

        public void OnConnectionStatusChange(string BusID, SDKTYPELIBLib.enumSDKConnectionState iStatus)
        {
            if (m_bOnInitializedCalled)
            {
                OnConnectionStateChange(iStatus);
            }
            // Stored after forwarding, so during OnConnectionStateChange CurrentConnectionState
            // still holds the previous state. Before initialization the new state is only recorded
            // here.
            CurrentConnectionState = iStatus;
        }

        public void OnLanguageIDChange(string bstrNewLanguageID)
        {
            // Stored even before connecting, so ComponentManager.Initialize receives the latest
            // language.
            m_CurrentLanguageID = bstrNewLanguageID;
            if (ComponentManager != null)
            {
                ComponentManager.OnLanguageIDChange(bstrNewLanguageID);
            }
            if (m_bOnInitializedCalled)
            {
                OnLangIDChange(bstrNewLanguageID);
            }
        }

        /// <summary>
        /// Property ModuleID
        /// </summary>
        public string ModuleID { get; private set; }

        public SDKTYPELIBLib.enumSDKQueryDisconnectResult QueryDestroyModule(string moduleID)
        {
            return SDKTYPELIBLib.enumSDKQueryDisconnectResult.enumCDFQUERY_OK;
        }

        /// <summary>
        /// This function is used to lock the method dialog. Normally no user interactions are allowed 
        /// until "UnlockGUI" is called.
        /// </summary>
        public void LockGUI()
        {
            m_bLockGUI = true;
            OnLockGUI();
            // Locks unconditionally, whatever the user level or data set state.
            OnLock();
        }

        /// <summary>
        /// This function releases the GUI lock. See also "LockGUI".
        /// </summary>
        public void UnlockGUI()
        {
            m_bLockGUI = false;
            OnUnlockGUI();
            // Unlocks only if neither the data set lock nor LEVELMIN still holds the GUI.
            if ((m_iDataSetLock == 0) && (m_UserLevel != CWBaseSDKControl.enUserLevel.LEVELMIN)) //check if locked via KRE call or via OnConnectionStateChange		 
            {//check state of data set if data set is loading -> no unlock allowed
                OnUnlock();
            }
        }


        public Object GetPersistentData()
        {
            return null;
        }

        public void SetPersistentData(Object varData)
        {
        }

        public bool OnIdle(Int32 lCount)
        {
            return false;
        }

        public bool OnPrint(ref Object PrintData, Int32 lType)
        {
            return false;
        }

        public Object GetModuleKey()
        {
            return null;
        }

        public bool OnFdtPrint(ref string xmlDocument)
        {
            return false;
        }

        #endregion

        #region Class Methods/Members

        /// <summary>
        /// Called when the FDTSDKUIContainer has been initialized ( SDKManager, SDKProcessing, ComponentManager ).
        /// </summary>
        protected virtual void OnInitialized()
        {
        }

        /// <summary>
        /// Called when the FDTSDKUIContainer object should be released.
        /// </summary>
        protected virtual void OnRelease()
        {
        }

        /// <summary>
        /// Called when the langID has been changed.
        /// </summary>
        /// <param name="strNewLangId">set to current desired languageID</param>
        protected virtual void OnLangIDChange(string strNewLangId)
        {
        }

        /// <summary>
        /// Called when the connection state has been changed.
        /// Derive from this member in your class if 
        /// you would like to know when connection is Online/Offline 
        ///  </summary>
        protected virtual void OnConnectionStateChange(enumSDKConnectionState newstate)
        {

        }

        /// <summary>
        /// This function is triggered, when the GUI of this component ("view") should be locked.
        /// Note: This is initiated by a host application (KRE).
        /// </summary>
        protected virtual void OnLockGUI()
        {
        }

        /// <summary>
        /// This function is triggered, when the GUI lock has been removed.
        /// </summary>
        protected virtual void OnUnlockGUI()
        {
        }

        /// <summary>
        /// called when user level has been updated.
        /// </summary>
        protected virtual void OnUserLevel(CWBaseSDKControl.enUserLevel value)
        {

        }

        /// <summary>
        /// called when dataset lock has been updated.
        /// Locked when lock !=0
        /// </summary>
        protected virtual void OnDataSet(int value)
        {

        }

        /// <summary>
        /// called when either dataset or user level will lock the GUI.
        /// </summary>
        protected virtual void OnLock()
        {

        }

        /// <summary>
        /// called when neither dataset nor user level locks the GUI.
        /// </summary>
        protected virtual void OnUnlock()
        {


        }
        #endregion

        #region FDTGuiContainer Members

        protected override bool OnActiveXControlInit()
        {
            GuiConnector.OnInnerControlCreated(this.InvokeId, this);
            return true;
        }
        #endregion

        /// <summary>
        /// Write given variable
        /// </summary>
        /// <param name="enAccessType">online / offline</param>
        /// <param name="strMenu">menu that should on the screen before the variable/method can be written/executed</param>
        /// <param name="strVariable">variable that should be written</param>
        /// <param name="oValue">Value of the variable that have to be written</param>
        public bool WriteValue(SDKTYPELIBLib.enumSDKAccessType enAccessType, string strMenu, string strVariable, Object oValue)
        {
            bool bSuccess = false;
            try
            {
                ISDKDDObjectID oidVarObject = null;
                ISDKDDObjectID oidVarDisplay = null;

                oidVarDisplay = SDKManager.GetObjectID(enAccessType, strMenu);
                oidVarObject = SDKManager.GetObjectID(enAccessType, strVariable);

                // Unlike WriteVariable in the derived container, the menu must resolve here. The
                // result is true only after all five steps ran without an exception.
                if (oidVarObject != null && (oidVarDisplay != null) && (SDKProcessing != null))
                {
                    SDKProcessing.StartMenu(oidVarDisplay, null);
                    SDKProcessing.EnterMenuObject(oidVarDisplay, oidVarObject, null);
                    SDKProcessing.ExecuteMenuObject(oidVarDisplay, oidVarObject, oValue, null);
                    SDKProcessing.ExitMenuObject(oidVarDisplay, oidVarObject, null);
                    SDKProcessing.ExitMenu(oidVarDisplay, null);
                    bSuccess = true;
                }
            }
            catch (Exception)
            {
            }
            return bSuccess;
        }

        object ISDKModuleProvider.GetSDKModuleInterface()
        {
            object theInterface = null;
            if (m_SDKModuleWrapper != null)
            {
                theInterface = m_SDKModuleWrapper;
            }
            return theInterface;
        }

        protected SDKTYPELIBLib.ISDKDDProcessing SDKProcessing { get; private set; }

        /// <summary>
        /// Get the SDK manager.
        /// </summary>
        /// <value>access SDK manager</value>
        protected SDKTYPELIBLib.ISDKManager SDKManager { get; private set; }
    }

    /// <summary>
    /// Routes LONGCURR observer updates for the user level and data set lock handles to the parent
    /// container.
    /// </summary>
    class XPObserverCallback : IXPObserverCallback
    {
        internal const string _cstrUserLevel = "__DDC__FDTUserLevel";
        internal const string _cstrDataSetLock = "__DDC__DATASETLOCKSTATE";

        /// <summary>
        /// The values are the observer ids registered in SetState.
        /// </summary>
        internal enum enHandles
        {
            USER_LEVEL = 0,
            DATA_SET_LOCK
        };
        private FDTSDKGuiContainer m_Parent;

        internal XPObserverCallback(FDTSDKGuiContainer parent)
        {
            m_Parent = parent;
        }

        internal void Release()
        {
            // Breaks the link to the container.
            m_Parent = null;
        }
        #region IXPObserverCallback Members

        public void OnUpdate(int iVariable, SDKTYPELIBLib.enumSDKStdAttributeObserver enObserver, object newValue)
        {
            if (enObserver == SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSTDATTR_LONGCURR)
            {
                switch ((enHandles)iVariable)
                {
                    case enHandles.USER_LEVEL:
                        // Convert.ToInt32 turns a null value into 0.
                        m_Parent.Handle_UserLevelUpdate((CWBaseSDKControl.enUserLevel)Convert.ToInt32(newValue));
                        break;
                    case enHandles.DATA_SET_LOCK:
                        m_Parent.Handle_DataSetLock((int)Convert.ToInt32(newValue));
                        break;
                    // Unknown ids are ignored.
                    default:
                        break;
                }
            }
            else
            {
                CWLog.LogDebugInfo("Unhandled case in OnUpdate");
            }

        }
        #endregion
    }
}
