using SDKTYPELIBLib;

namespace GenericSDK.ModuleBase
{
    /// <summary>
    /// Non-visual base of an SDK module such as the label module: the ISDKModule side of the
    /// Windows Forms CWBaseSDKControl in GenericSDK.ControlBase, without a window. The SDK manager
    /// creates the module, calls OnLanguageIDChange and then Initialize, which runs OnInitialized;
    /// QueryDisconnect or Disconnect runs OnRelease once.
    /// </summary>
    public class CWBaseSDKControl : ISDKModule
    {
        private string _strInitialization = string.Empty;
        private bool _bOnInitializedCalled;

        /// <summary>
        /// A module has no observers to serve, so it never connects to a label module; the label
        /// module itself passes false.
        /// </summary>
        public CWBaseSDKControl(bool bConnectToLabelModule)
        {
        }

        /// <summary>
        /// Null before Initialize and after Disconnect.
        /// </summary>
        protected ISDKManager SDKManager { get; private set; }

        /// <summary>
        /// The last language the manager set; "en" until then.
        /// </summary>
        protected string CurrentLanguageID { get; private set; } = "en";

        /// <summary>
        /// Reads one entry of the init string passed to Initialize, written as
        /// "key=value;key=value" as for the controls. Returns null when the key is absent.
        /// </summary>
        public string GetInitParameter(string key)
        {
            return GenericSDK.ControlBase.CWBaseSDKControl.GetInitParameter(_strInitialization, key);
        }

        /// <summary>
        /// Called when init parameters have been read and the SDK manager is known.
        /// </summary>
        protected virtual void OnInitialized()
        {
        }

        /// <summary>
        /// Called once before this instance is released.
        /// </summary>
        protected virtual void OnRelease()
        {
        }

        /// <summary>
        /// Called when the language changes after initialization.
        /// </summary>
        protected virtual void OnLangIDChange(string strNewLangID)
        {
        }

        private void Release()
        {
            if (_bOnInitializedCalled)
            {
                _bOnInitializedCalled = false;
                OnRelease();
            }
        }

        #region ISDKModule

        public void Initialize(string moduleID, int lFunctionId, string bstrInitialization, ISDKManager pSDKManager)
        {
            SDKManager = pSDKManager;
            _strInitialization = bstrInitialization ?? string.Empty;
            _bOnInitializedCalled = true;
            OnInitialized();
        }

        public enumSDKQueryDisconnectResult QueryDisconnect()
        {
            Release();
            return enumSDKQueryDisconnectResult.SDK_QUERY_OK;
        }

        public void Disconnect()
        {
            Release();
            SDKManager = null;
        }

        public void OnConnectionStatusChange(string BusID, enumSDKConnectionState iStatus)
        {
        }

        public void OnLanguageIDChange(string bstrNewLanguageID)
        {
            // The manager sets the language before Initialize; it is only stored then.
            CurrentLanguageID = bstrNewLanguageID;
            if (_bOnInitializedCalled)
                OnLangIDChange(bstrNewLanguageID);
        }

        public enumSDKQueryDisconnectResult QueryDestroyModule(string moduleID)
        {
            return enumSDKQueryDisconnectResult.SDK_QUERY_OK;
        }

        public void LockGUI()
        {
        }

        public void UnlockGUI()
        {
        }

        public object GetPersistentData()
        {
            return null;
        }

        public void SetPersistentData(object varData)
        {
        }

        public bool OnIdle(int lCount)
        {
            return false;
        }

        public bool OnPrint(ref object PrintData, int lType)
        {
            return false;
        }

        public object GetModuleKey()
        {
            return null;
        }

        public bool OnFdtPrint(ref string xmlDocument)
        {
            return false;
        }

        #endregion
    }
}
