using System;
using System.Windows.Forms;
using SDKTYPELIBLib;

namespace GenericSDK.ControlBase
{
	/// <summary>
	/// Base of the SDK controls: a UserControl that is an SDK module. Life cycle: Initialize, an
	/// optional asynchronous "LabelModule" request, the CONNECTED state (component manager
	/// initialized, OnInitialized), then observers for user level and data set lock. The control
	/// stays locked while any of three sources holds it: LockGUI, a nonzero data set lock, or user
	/// level LEVELMIN. QueryDisconnect/Disconnect call OnRelease and release the components.
	/// </summary>
	public class CWBaseSDKControl : UserControl, ISDKModule
	{
		/// <summary>
		/// User level as observed on "__DDC__FDTUserLevel"; LEVELMIN (observer) locks the control.
		/// </summary>
		public enum enUserLevel
		{
			LEVELMIN = 0,
		}

		public enum MODULE_STATE
		{
			CONNECTING,
			CONNECTED,
		}

		private readonly bool m_bConnectToLabelModule;
		private ISDKLabelModule m_SDKLabelModule;
		private CWAsyncConnectLabelModule m_AsyncConnectLabelModule;
		private bool m_bOnInitializedCalled;
		private bool m_bLockGUI;
		private int m_iDataSetLock;
		private enUserLevel m_UserLevel;
		private string m_strInitialization = string.Empty;

		public CWBaseSDKControl()
		{
			// Created here, so that derived controls can add components before Initialize.
			ComponentManager = new CWComponentManager();
		}

		public CWBaseSDKControl(bool bConnectToLabelModule)
			: this()
		{
			m_bConnectToLabelModule = bConnectToLabelModule;
		}

		#region Properties
		/// <summary>
		/// Null once the module has been released.
		/// </summary>
		public IXPComponentManager ComponentManager { get; private set; }

		public string ModuleID { get; private set; }

		public int FunctionID { get; private set; }

		protected ISDKManager SDKManager { get; private set; }

		protected ISDKDDProcessing SDKProcessing { get; private set; }

		protected enumSDKConnectionState CurrentConnectionState { get; private set; } = enumSDKConnectionState.SDK_CONNECTION_OFFLINE;

		protected string CurrentLanguageID { get; private set; } = "en";
		#endregion

		/// <summary>
		/// Reads one entry of the init string passed to Initialize, written as
		/// "key=value;key=value". Returns null when the key is absent.
		/// </summary>
		public string GetInitParameter(string key)
		{
			return GetInitParameter(m_strInitialization, key);
		}

		/// <summary>The value of key in an init string of key=value pairs separated by ';', null when it has none.</summary>
		public static string GetInitParameter(string initialization, string key)
		{
			foreach (string entry in initialization.Split(';'))
			{
				int iSeparator = entry.IndexOf('=');
				if (iSeparator > 0 && entry.Substring(0, iSeparator).Trim() == key)
					return entry.Substring(iSeparator + 1);
			}
			return null;
		}

		#region Connection
		private void SetState(MODULE_STATE nextState)
		{
			if ((nextState == MODULE_STATE.CONNECTED) && (ComponentManager != null))
			{
				ComponentManager.Initialize(SDKManager, m_SDKLabelModule, CurrentLanguageID);
				m_bOnInitializedCalled = true;
				OnInitialized();
				// The handles are the indices CWXPObserverCallback switches on.
				CWXPObserverCallback callback = new CWXPObserverCallback(this);
				ComponentManager.AddComponent(CWXPObserverCallback._cstrDataSetLock,
					new CWSingleObserver(enumSDKAccessType.enumACCESS_ONLINE, CWXPObserverCallback._cstrDataSetLock, callback,
						(int)CWXPObserverCallback.enHandles.DATA_SET_LOCK, enumSDKStdAttributeObserver.SDK_STD_ATTR_OBSERVER_CURRENT_VALUE));
				ComponentManager.AddComponent(CWXPObserverCallback._cstrUserLevel,
					new CWSingleObserver(enumSDKAccessType.enumACCESS_ONLINE, CWXPObserverCallback._cstrUserLevel, callback,
						(int)CWXPObserverCallback.enHandles.USER_LEVEL, enumSDKStdAttributeObserver.SDK_STD_ATTR_OBSERVER_CURRENT_VALUE));
			}
		}

		/// <summary>
		/// The connected state is entered even when the label module request failed.
		/// </summary>
		private void OnLabelModuleConnected(object Value, bool bSuccess)
		{
			if (bSuccess)
				m_SDKLabelModule = Value as ISDKLabelModule;
			SetState(MODULE_STATE.CONNECTED);
		}

		/// <summary>
		/// OnRelease runs at most once per initialization; a second call does nothing more.
		/// </summary>
		private void ReleaseModule()
		{
			if (m_bOnInitializedCalled)
			{
				m_bOnInitializedCalled = false;
				OnRelease();
			}
			if (ComponentManager != null)
			{
				ComponentManager.Release();
				ComponentManager = null;
			}
			if (m_AsyncConnectLabelModule != null)
			{
				m_AsyncConnectLabelModule._EventOnAsyncResult -= OnLabelModuleConnected;
				m_AsyncConnectLabelModule.Release();
				m_AsyncConnectLabelModule = null;
			}
			m_SDKLabelModule = null;
			SDKManager = null;
			SDKProcessing = null;
		}

		internal void Handle_UserLevelUpdate(enUserLevel varNewValue)
		{
			m_UserLevel = varNewValue;
			if (varNewValue == enUserLevel.LEVELMIN)
				OnLock();
			else if (m_iDataSetLock == 0 && !m_bLockGUI)
				OnUnlock();
		}

		internal void Handle_DataSetLock(int iDataSetLock)
		{
			m_iDataSetLock = iDataSetLock;
			if (iDataSetLock != 0)
				OnLock();
			else if (m_UserLevel != enUserLevel.LEVELMIN && !m_bLockGUI)
				OnUnlock();
		}
		#endregion

		#region ISDKModule
		public void Initialize(string moduleID, int lFunctionId, string bstrInitialization, ISDKManager pSDKManager)
		{
			// Exceptions are only logged; the module may then never reach the connected state.
			try
			{
				SDKManager = pSDKManager;
				SDKProcessing = pSDKManager.DDProcessing;
				if (ComponentManager == null)
					ComponentManager = new CWComponentManager();
				ModuleID = moduleID;
				FunctionID = lFunctionId;
				m_strInitialization = bstrInitialization ?? string.Empty;

				if (m_bConnectToLabelModule)
				{
					m_AsyncConnectLabelModule = new CWAsyncConnectLabelModule(this);
					m_AsyncConnectLabelModule._EventOnAsyncResult += OnLabelModuleConnected;
					SetState(MODULE_STATE.CONNECTING);
					// Completion continues in OnLabelModuleConnected.
					SDKManager.RequestModule("LabelModule", m_AsyncConnectLabelModule);
				}
				else
				{
					SetState(MODULE_STATE.CONNECTED);
				}
			}
			catch (Exception e)
			{
				CWLog.Log(string.Format("exception: {0}", e.ToString()));
			}
		}

		/// <summary>
		/// The module is released only when OnQueryDisconnect agrees.
		/// </summary>
		public enumSDKQueryDisconnectResult QueryDisconnect()
		{
			enumSDKQueryDisconnectResult result = OnQueryDisconnect();
			if (result == enumSDKQueryDisconnectResult.SDK_QUERY_OK)
				ReleaseModule();
			return result;
		}

		public void Disconnect()
		{
			ReleaseModule();
		}

		public void OnConnectionStatusChange(string BusID, enumSDKConnectionState iStatus)
		{
			// During OnConnectionStateChange CurrentConnectionState still holds the previous state.
			if (m_bOnInitializedCalled)
				OnConnectionStateChange(iStatus);
			CurrentConnectionState = iStatus;
		}

		public void OnLanguageIDChange(string bstrNewLanguageID)
		{
			CurrentLanguageID = bstrNewLanguageID;
			ComponentManager?.OnLanguageIDChange(bstrNewLanguageID);
			if (m_bOnInitializedCalled)
				OnLangIDChange(bstrNewLanguageID);
		}

		public enumSDKQueryDisconnectResult QueryDestroyModule(string moduleID)
		{
			return enumSDKQueryDisconnectResult.SDK_QUERY_OK;
		}

		public void LockGUI()
		{
			m_bLockGUI = true;
			OnLock();
		}

		public void UnlockGUI()
		{
			m_bLockGUI = false;
			if ((m_iDataSetLock == 0) && (m_UserLevel != enUserLevel.LEVELMIN))
				OnUnlock();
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

		#region Overridables
		/// <summary>
		/// Called when SDKManager, SDKProcessing, ComponentManager and the label module are ready.
		/// </summary>
		protected virtual void OnInitialized()
		{
		}

		/// <summary>
		/// Called before the module's components are released.
		/// </summary>
		protected virtual void OnRelease()
		{
		}

		protected virtual void OnLangIDChange(string strNewLangId)
		{
		}

		protected virtual void OnConnectionStateChange(enumSDKConnectionState newstate)
		{
		}

		/// <summary>
		/// Called when either data set, user level or LockGUI locks the control.
		/// </summary>
		protected virtual void OnLock()
		{
		}

		/// <summary>
		/// Called when none of them locks the control any more.
		/// </summary>
		protected virtual void OnUnlock()
		{
		}

		/// <summary>
		/// Asked when the host wants to close the module; anything but SDK_QUERY_OK keeps it.
		/// </summary>
		protected virtual enumSDKQueryDisconnectResult OnQueryDisconnect()
		{
			return enumSDKQueryDisconnectResult.SDK_QUERY_OK;
		}
		#endregion
	}
}
