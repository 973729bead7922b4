/*
 * Connects a DTM to SDK modules, which are COM components that are either GUI controls hosted by
 * the DTM or background modules created here from a ProgID. InitializeComponent must run first: it
 * stores the DTM, communication, business object and tracer references and subscribes
 * OnStateChange and OnLanguageIdChange. When the DTM enters RUNNING, the SDK configuration is read
 * into template tables, and GetFunctions, RequestModule and the ProgID lookups rely on those
 * tables. Started modules are kept in two Hashtables, GUI modules by invoke ID and SDK modules by
 * name, and connection-related state changes and language changes are pushed to them. Resource
 * texts come from an external resource module when one is configured, and otherwise from an
 * internal manager created on first use.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;
using GenericBase.Tracer;
using GenericBase.FdtStateMachine;
using GenericBase.BaseClasses;
using GenericBase.BusinessObject;
using GenericBase.Channel;
using GenericBase.Communication;
using GenericBase.DataBase;
using CustomSDKManagement.Configuration;
using CustomSDKManagement.Channel;
using System.Collections.Generic;

namespace CustomSDKManagement.Management
{
	/// <summary>
	/// Manages the SDK modules of the DTM and implements the SDK manager interfaces.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None),
	ProgId("CustomSDKManagement.Manager")]
	public class CustomSDKManager: SDKTYPELIBLib.ISDKManager,
                                   SDKTYPELIBLib.ISDKUserInteraction,
		                           IComponent,
		                           IPacResource,
		                           ICompModuleProvider2,
		                           ICompModuleProvider
	{
	    #region Fields and Properties

	    #region Constants
		/// <summary>
		/// Upper bound on QueryDisconnect polls while a module keeps answering SDK_QUERY_AYNC_OK;
		/// once it is reached, Disconnect is called anyway.
		/// </summary>
		private const int c_iDESTROY_RETRIES = 10;
		/// <summary>
		/// Passed as the first argument of every call into the external resource manager; the
		/// internal manager takes no such argument.
		/// </summary>
		private const int c_iRESOURCE_MODULE_ID = 140972;
		#endregion // Constants
  
		#region Instance Variables
		/// <summary>
		/// Set by InitializeComponent and cleared by ReleaseComponent; used for data set ID lookups
		/// and to initialize the observer manager and DD processing.
		/// </summary>
		private CWBaseBusinessObject _BOModule;
		/// <summary>
		/// Handed to each communication server that CreateCommunicationObject creates.
		/// </summary>
		private CWBaseComm _CommModule;
        #endregion // Instance Variables

		# region Class Variables
		/// <summary>
		/// GUI modules hosted by the DTM, keyed by invoke ID so that two instances of the same
		/// control can coexist; values are boxed SDKGUIModuleDataType.
		/// </summary>
		private Hashtable m_StartedGUIModules = new Hashtable();
		/// <summary>
		/// Background SDK modules keyed by module name; when a name is already here, StartSDKModule
		/// returns that module instead of creating a second instance.
		/// </summary>
		private Hashtable m_StartedSDKModules = new Hashtable();
		/// <summary>
		/// GUI module descriptions from the SDK configuration, keyed by module ID; GetFunctions
		/// lists them and RequestModule opens them by function ID.
		/// </summary>
		private Hashtable m_GUIModuleTemplates = new Hashtable();
		/// <summary>
		/// Handed to the config reader together with the GUI templates when the DTM enters RUNNING.
		/// </summary>
		private Hashtable m_SDKModuleTemplates = new Hashtable();
		#endregion // Class Variables

		#region Operational Variables
		/// <summary>
		/// Created together with m_DDProcessing by the first dynActivate call, so it is null until
		/// a module has been started.
		/// </summary>
		private	SDKObserverManager  m_ObserverManager = null;
		private	SDKDDProcessing		m_DDProcessing = null;
		private SDKDDInformation    m_DDInformation = null;
		/// <summary>
		/// Set on the first dynActivate; until then OnStateChange sends no connection notifications
		/// to modules.
		/// </summary>
		private bool				m_bFullyInitialized = false;

		/// <summary>
		/// ProgID of an external resource module; an empty string means none is configured, and the
		/// internal resource manager is used instead.
		/// </summary>
		private string				m_strExternalResourceManager = "";
		/// <summary>
		/// Set once the external resource module has started and been cast to ISDKResource; while
		/// it is null, the resource getters fall back to the internal manager.
		/// </summary>
		private SDKTYPELIBLib.ISDKResource m_ExternalResourceManager = null;
		/// <summary>
		/// Created on demand by dynActivateResourceSystem, and only when no external ProgID is
		/// configured.
		/// </summary>
		private SDKResourceManager  m_InternalResourceManager = null;

		protected GenericBase.FdtStateMachine.CWBaseDTM DTMModule
		{
			get;
			private set;
		}

		internal CWTracer Tracer
		{
			get;
			private set;
		}

		/// <summary>
		/// Replaced by a fresh reader each time the DTM enters RUNNING, so LoadedSuccessfully
		/// reflects the last configuration read.
		/// </summary>
		internal ConfigReader ConfigReader
		{
			get;
			private set;
		}

		#endregion // Variables

		#endregion // Properties

		#region Constructor and Activators

		/// <summary>
		/// COM creation through the ProgId needs a public parameterless constructor; all wiring is
		/// done in InitializeComponent.
		/// </summary>
		public CustomSDKManager()
		{
		}

		/// <summary>
		/// Creates the observer manager and DD processing on the first call only, both bound to
		/// _BOModule, so it must run after InitializeComponent. It always returns true, so every
		/// caller's if block runs.
		/// </summary>
		private bool dynActivate()
		{
			if (!m_bFullyInitialized)
			{
				m_bFullyInitialized = true;
				
				m_ObserverManager = new SDKObserverManager();
				m_ObserverManager.Initialize(_BOModule);

				m_DDProcessing = new SDKDDProcessing();
				m_DDProcessing.Initialize(_BOModule);
			}
			return true;
		}

		/// <summary>
		/// Creates the internal resource manager with the current language the first time it is
		/// needed. If an external ProgID is configured but that module has not started yet, nothing
		/// is created, and the resource getters return their defaults.
		/// </summary>
		private void dynActivateResourceSystem()
		{
			if ((this.m_InternalResourceManager == null) && (this.m_strExternalResourceManager == ""))
			{
				this.m_InternalResourceManager = new SDKResourceManager(this);
				this.m_InternalResourceManager.SetLanguage(this.m_DDInformation.LanguageIdentifier);
			}
		}
		#endregion // Constructor and Activators
		
		#region Methods from IComponent

		/// <summary>
		/// Must be called before any other member. It stores the module references, creates a
		/// config reader and the DD information object, and subscribes to the DTM's state and
		/// language changes, which then drive OnStateChange and OnLanguageIdChange.
		/// </summary>
		public void InitializeComponent(GenericBase.FdtStateMachine.CWBaseDTM DTMModule,
                                        GenericBase.Communication.CWBaseComm CommModule,
                                        GenericBase.BusinessObject.CWBaseBusinessObject BOModule,
                                        CWTracer Tracer)
		{
			this._BOModule = BOModule;
            this.DTMModule = DTMModule;
			this._CommModule = CommModule;
			this.Tracer = Tracer;

			ConfigReader = new ConfigReader();
			m_DDInformation = new SDKDDInformation();
			m_DDInformation.InitializeComponents(DTMModule, BOModule);

			DTMModule.Delegates.DelegateStateChanged += new DelegateStateChanged(this.OnStateChange);
			DTMModule.Delegates.DelegateLanguageChanged += new DelegateLanguageChanged(this.OnLanguageIdChange);
		}

		/// <summary>
		/// Releases every started SDK module, then the helper objects, and drops the references set
		/// by InitializeComponent.
		/// </summary>
		public void ReleaseComponent()
		{
			foreach (DictionaryEntry module in m_StartedSDKModules)
			{
				ReleaseSDKModule((SDKModuleDataType) module.Value);
			}
			// Clearing after the loop rather than inside it keeps the Hashtable unchanged while it
			// is being enumerated, which would otherwise throw.
			m_StartedSDKModules.Clear();

			if (m_ObserverManager != null) { m_ObserverManager.Release(); m_ObserverManager = null; }
			if (m_DDProcessing != null) { m_DDProcessing.ReleaseComponents(); m_DDProcessing = null; }
			if (m_DDInformation != null) { m_DDInformation.ReleaseComponents(); m_DDInformation = null; }
			
			Tracer = null;
			_BOModule = null;
			DTMModule = null;
			_CommModule = null;
		}

		/// <summary>
		/// Handles DTM state transitions. Entering RUNNING loads the configuration and starts
		/// optional modules. Once dynActivate has run, every GUI and SDK module is told
		/// SDK_CONNECTION_ONLINE on entering ONLINE, SDK_CONNECTION_LOST on entering GOINGOFFLINE,
		/// and SDK_CONNECTION_OFFLINE on the step from GOINGOFFLINE to COMMUNICATIONSET. Other
		/// transitions send nothing.
		/// </summary>
		private void OnStateChange(FDT_STATE oldState, FDT_STATE newState)
		{
			// if entering state 4 read the xml-file and start all sdk-modules
			if (newState == FDT_STATE.RUNNING)
			{
				// Templates are read from the DTM data path; if loading fails, the template tables
				// keep whatever they held before.
				ConfigReader = new ConfigReader();
				if (ConfigReader.LoadSDKConfig(this.DTMModule.DtmDataPath))
				{
					ConfigReader.GetModuleInfo(m_GUIModuleTemplates, m_SDKModuleTemplates);
				}

				// When the window search for CWTestTool returns a non-zero handle, the test tool
				// module is started under a fixed name; StartSDKModule reuses it if it is already
				// running.
				if (!BaseFunctions.FindWindow(null, "CWTestTool").Equals(new IntPtr(0)))
				{
				    if (Tracer.IsEnabled)
						Tracer.Trace(TRACE_MODULE.SDK, TRACE_LEVEL.ALWAYS,
							"Connecting to CWTestTool...");
                    StartSDKModule("SDKTestToolModule", "CWTESTTOOL.MODULECP", "", 0);
				}

				// In early states InitializeResourceManager only stores the ProgID, so the
				// external resource module is started here once the DTM is running; the fixed name
				// SDKResourceManager keeps it from starting twice.
				if (this.m_strExternalResourceManager != "")
				{
					if (!this.m_StartedSDKModules.Contains("SDKResourceManager"))
					{
						if (this.StartSDKModule("SDKResourceManager", this.m_strExternalResourceManager, "", 0) != null)
						{
							try
							{
								SDKModuleDataType sdkModule = (SDKModuleDataType)m_StartedSDKModules["SDKResourceManager"];
								// The cast fails when the module does not implement ISDKResource;
								// the exception is traced, and the internal manager stays in use.
								m_ExternalResourceManager = (SDKTYPELIBLib.ISDKResource) sdkModule.Module;
							}
							catch (Exception excp) { Tracer.Exception(TRACE_MODULE.SDK, excp); }
						}
					}
				}
			}

			// Modules exist only after dynActivate, which sets this flag, so before then there is
			// nothing to notify.
			if (m_bFullyInitialized)
			{
				if (newState == FDT_STATE.ONLINE)
				{
					foreach (DictionaryEntry entry in m_StartedGUIModules)
					{
						SDKGUIModuleDataType guiModuleData = (SDKGUIModuleDataType) entry.Value;
						guiModuleData.Module.OnConnectionStatusChange("", SDKTYPELIBLib.enumSDKConnectionState.SDK_CONNECTION_ONLINE); // no events here
					}
					foreach (DictionaryEntry entry in m_StartedSDKModules)
					{
						SDKModuleDataType sdkModuleData = (SDKModuleDataType) entry.Value;
						sdkModuleData.Module.OnConnectionStatusChange("", SDKTYPELIBLib.enumSDKConnectionState.SDK_CONNECTION_ONLINE); // no events here
					}
				}
				else if (newState == FDT_STATE.GOINGOFFLINE)
				{
					foreach (DictionaryEntry entry in m_StartedGUIModules)
					{
						SDKGUIModuleDataType guiModuleData = (SDKGUIModuleDataType) entry.Value;
						guiModuleData.Module.OnConnectionStatusChange("", SDKTYPELIBLib.enumSDKConnectionState.SDK_CONNECTION_LOST); // no events here
					}
					foreach (DictionaryEntry entry in m_StartedSDKModules)
					{
						SDKModuleDataType sdkModuleData = (SDKModuleDataType) entry.Value;
						sdkModuleData.Module.OnConnectionStatusChange("", SDKTYPELIBLib.enumSDKConnectionState.SDK_CONNECTION_LOST); // no events here
					}
				}
				else if (oldState == FDT_STATE.GOINGOFFLINE
					&& newState == FDT_STATE.COMMUNICATIONSET)
				{
					// Messages: disconnection from the device
					foreach (DictionaryEntry entry in m_StartedGUIModules)
					{
						SDKGUIModuleDataType guiModuleData = (SDKGUIModuleDataType) entry.Value;
						guiModuleData.Module.OnConnectionStatusChange("", SDKTYPELIBLib.enumSDKConnectionState.SDK_CONNECTION_OFFLINE); // no events here
					}
					foreach (DictionaryEntry entry in m_StartedSDKModules)
					{
						SDKModuleDataType sdkModuleData = (SDKModuleDataType) entry.Value;
						sdkModuleData.Module.OnConnectionStatusChange("", SDKTYPELIBLib.enumSDKConnectionState.SDK_CONNECTION_OFFLINE); // no events here
					}
				}
			}
		}

		#endregion // Methods from IComponent

		#region Internal (C#) Methods

        #region ISDKManager Methods

        /// <summary>
        /// Implementation of ISDKManager.GetObjectID
        /// Return a SDKDDObjectID for the Variable <paramref name="bstrVarName"/> 
        /// for access mode <paramref name="enAccessType"/> in the channel <paramref name="Channel"/>.
        /// Returns null if the variable cannot be found in any dataset.
        /// </summary>
        /// <param name="Channel">Channel in which the variable is searched.</param>
        /// <param name="enAccessType">Access mode of the variable.</param>
        /// <param name="bstrVarName">Name of the variable.</param>
        /// <returns>Object with information about the location in the DataSet.</returns>
        public SDKTYPELIBLib.ISDKDDObjectID GetObjectID(CustomChannelGui Channel, SDKTYPELIBLib.enumSDKAccessType enAccessType, string bstrVarName)
        {
            SDKObjectID objectID = null;

            // The lookup goes through the channel, not the business object. The access type is
            // stored but does not choose a data set, and the channel is kept in the returned ID.
            int id = Channel.GetIdByName(bstrVarName);
            if (id != 0)
            {
                objectID = new SDKObjectID();
                objectID.AccessMode = enAccessType;
                objectID.ID = id;
                objectID.Channel = Channel;
            }
            else
            {
                if (Tracer.IsEnabled)
                    Tracer.Trace(TRACE_MODULE.SDK, TRACE_LEVEL.ALWAYS,
                        "GetObjectID(2): Failed to find " + bstrVarName);
            }
            return objectID;
        }

        /// <summary>
        /// Implementation of ISDKManager.GetObjectObserver
        /// Returns a observer object for the variable denoted by <paramref name="pDDObject"/> in the 
        /// channel <paramref name="Channel"/>.
        /// </summary>
        /// <param name="Channel">Channel that holds the variable.</param>
        /// <param name="pDDObject">Reference to a SDKDDObjectID for the variable.</param>
        /// <returns>Object to support notification in case of variable changes.</returns>
        public SDKTYPELIBLib.ISDKObjectObserver GetObjectObserver(
            CWChannel Channel, SDKTYPELIBLib.ISDKDDObjectID pDDObject)
        {
            // Only IDs produced by this class's GetObjectID methods pass the cast to SDKObjectID.
            return m_ObserverManager.GetObjectObserver((SDKObjectID)pDDObject);
        }

        /// <summary>
        /// Registers a GUI control created by the DTM under its invoke ID and initializes it with
        /// this manager as host. The module gets a generated name and the init string of its DTM
        /// function entry, which is empty when the function is unknown. It is then given the
        /// current connection state and language before Initialize. A repeated invoke ID makes
        /// Hashtable.Add throw before the module is called.
        /// </summary>
        public bool StartActiveX(string moduleProgID, int lFunctionID, string strInvokeId, SDKTYPELIBLib.ISDKModule sdkModule)
		{
			if (dynActivate())
			{
				SDKGUIModuleDataType guiModule;
				string nameModule;
				int index = 0; // types are not distinguishable so we need an strModuleName
				bool bSearchingIndex;
				// Finds the lowest free two-digit suffix. For example, with GUI modules X01 and
				// X02 already started for ProgID X, indices 1 and 2 are taken and the name becomes
				// X03. Past 99 the suffix grows to three digits.
				do
				{
					index++;
					bSearchingIndex = true;
					nameModule = moduleProgID + index.ToString().PadLeft(2, '0');
					foreach (DictionaryEntry entry in m_StartedGUIModules)
					{
						if (((SDKGUIModuleDataType) entry.Value).nameModule == nameModule)
						{
							bSearchingIndex = false;
							break;
						}
					}
				} while (bSearchingIndex == false);

			    FunctionInfo.FunctionEntry entryDtmFunction = this.DTMModule.Functions.GetFunctionEntry(lFunctionID);
				guiModule = new SDKGUIModuleDataType();
				guiModule.nameModule = nameModule;
				guiModule.strProgID = moduleProgID;
			    guiModule.strInitString = (entryDtmFunction != null) ? entryDtmFunction.InitString : string.Empty;
				guiModule.functionId = lFunctionID;
				guiModule.strInvokeID = strInvokeId;
				guiModule.Module = sdkModule;
				guiModule.bStarted = true;

				// Stored before any call into the module, so if Initialize throws, the entry stays
				// registered.
				m_StartedGUIModules.Add(strInvokeId, guiModule);

                // The initial state has only two values: anything other than ONLINE, GOINGOFFLINE
                // included, is reported as SDK_CONNECTION_OFFLINE.
                if (this.DTMModule.CurrentState == FDT_STATE.ONLINE)
				{
					sdkModule.OnConnectionStatusChange("", SDKTYPELIBLib.enumSDKConnectionState.SDK_CONNECTION_ONLINE);
				}
				else
				{
					sdkModule.OnConnectionStatusChange("", SDKTYPELIBLib.enumSDKConnectionState.SDK_CONNECTION_OFFLINE);
				}
				
				sdkModule.OnLanguageIDChange(m_DDInformation.LanguageIdentifier);
				sdkModule.Initialize(nameModule, lFunctionID, guiModule.strInitString, this);
			}
			return true;
		}

		/// <summary>
		/// Shuts down a GUI module by invoke ID; unknown IDs and entries not marked started are
		/// ignored, and lFunctionID is not used.
		/// </summary>
		public void CloseActiveX(long lFunctionID, string strInvokeId)
		{
			if (m_StartedGUIModules.Contains(strInvokeId))
			{
				SDKGUIModuleDataType guiModule = (SDKGUIModuleDataType) m_StartedGUIModules[strInvokeId];
				if (guiModule.bStarted)
				{
					SDKTYPELIBLib.enumSDKQueryDisconnectResult enRes;
					int retryCounter = 0;
					enRes = SDKTYPELIBLib.enumSDKQueryDisconnectResult.SDK_QUERY_AYNC_OK;
					// Polls QueryDisconnect while the module answers SDK_QUERY_AYNC_OK, at most
					// c_iDESTROY_RETRIES times; any other answer, SDK_QUERY_FAILED included, ends
					// the loop. Disconnect follows in every case.
					while (enRes != SDKTYPELIBLib.enumSDKQueryDisconnectResult.SDK_QUERY_OK
						&& enRes == SDKTYPELIBLib.enumSDKQueryDisconnectResult.SDK_QUERY_AYNC_OK
						&& retryCounter++ < c_iDESTROY_RETRIES)
					{
						enRes = guiModule.Module.QueryDisconnect();
					}

					guiModule.Module.Disconnect();
					guiModule.bStarted = false;
					guiModule.Module = null;
					// The fields set just above belong to a local copy of the struct; it is this
					// removal that drops the module from the table.
					m_StartedGUIModules.Remove(strInvokeId);
				}
			}
		}

        /// <summary>
        /// Channel variant of StartActiveX. The stored name is the function ID in decimal, so
        /// function 42 gives 42, and no ProgID or init string is kept. Initialize receives
        /// moduleProgID as the name and the channel wrapper instead of this manager as host.
        /// Duplicate invoke IDs throw from Hashtable.Add.
        /// </summary>
        public bool StartChannelActiveX(CustomChannelGui Channel, SDKChannelWrapper ChannelWrapper, string moduleProgID, int lFunctionID, string strInvokeId, SDKTYPELIBLib.ISDKModule sdkModule)
        {
            SDKGUIModuleDataType guiModule;
            string nameModule = moduleProgID;

            if (dynActivate())
            {
                string strModuleName = System.String.Format("{0}", lFunctionID);

                guiModule = new SDKGUIModuleDataType();
                guiModule.nameModule = strModuleName;
                guiModule.strProgID = "";
                guiModule.strInitString = "";
                guiModule.functionId = lFunctionID;
                guiModule.strInvokeID = strInvokeId;
                guiModule.Module = sdkModule;
                guiModule.bStarted = true;

                m_StartedGUIModules.Add(strInvokeId, guiModule);

                if (this.DTMModule.CurrentState == FDT_STATE.ONLINE)
                {
                    sdkModule.OnConnectionStatusChange("", SDKTYPELIBLib.enumSDKConnectionState.SDK_CONNECTION_ONLINE);
                }
                else
                {
                    sdkModule.OnConnectionStatusChange("", SDKTYPELIBLib.enumSDKConnectionState.SDK_CONNECTION_OFFLINE);
                }

                sdkModule.OnLanguageIDChange(m_DDInformation.LanguageIdentifier);
                string strInitString = "";
                sdkModule.Initialize(nameModule, lFunctionID, strInitString, ChannelWrapper);
            }
            return true;
        }

        /// <summary>
        /// Channel GUI modules share m_StartedGUIModules, so closing goes through CloseActiveX.
        /// </summary>
        public void CloseChannelActiveX(long lFunctionID, string strInvokeId)
        {
            CloseActiveX(lFunctionID, strInvokeId);
        }

        /// <summary>
        /// Resolves a ProgID to a COM type and starts it through the Type overload. An unregistered
        /// ProgID gives a null type and a null result; exceptions from the lookup are traced rather
        /// than thrown.
        /// </summary>
        internal SDKTYPELIBLib.ISDKModule StartSDKModule(string strModuleName, string strModuleProgID, string strInitString, long lFlags)
		{
			SDKTYPELIBLib.ISDKModule sdkModule = null;
			Type moduletype = null;

			try
			{
				moduletype = Type.GetTypeFromProgID(strModuleProgID);
			}
			catch (Exception e) { Tracer.Exception(TRACE_MODULE.SDK, e); }

			if (moduletype != null)
				sdkModule = StartSDKModule(strModuleName, moduletype, strModuleProgID, strInitString, lFlags);

			return sdkModule;
		}

        /// <summary>
        /// Creates, registers and initializes a background SDK module, or returns the instance
        /// already registered under strModuleName without creating another. Null is returned when
        /// creation fails or the object does not implement ISDKModule; those failures are traced
        /// only when tracing is enabled.
        /// </summary>
        internal SDKTYPELIBLib.ISDKModule StartSDKModule(string strModuleName, Type moduletype, string strModuleProgID, string strInitString, long lFlags)
		{
			SDKTYPELIBLib.ISDKModule sdkModule = null;
			object moduleObject = null;

			if (Tracer.IsEnabled)
				Tracer.Trace(TRACE_MODULE.SDK, TRACE_LEVEL.ALWAYS, "Starting SDKModule " + strModuleName + " [" + strModuleProgID + "]");

			if (dynActivate())
			{
				if (m_StartedSDKModules.Contains(strModuleName))
				{
					sdkModule = ((SDKModuleDataType)m_StartedSDKModules[strModuleName]).Module;
				}
				else
				{
					try
					{
						// Any exception from creating the COM instance is traced and leaves
						// moduleObject null, so nothing is registered.
						moduleObject = Activator.CreateInstance(moduletype);
					}
					catch (Exception e) { Tracer.Exception(TRACE_MODULE.SDK, e); moduleObject = null; }

					if (moduleObject != null)
					{
						SDKModuleDataType sdkModuleData = new SDKModuleDataType();
						try
						{
							sdkModuleData.nameModule = strModuleName;
							sdkModuleData.strProgID = strModuleProgID;
							sdkModuleData.strInitString = strInitString;
							sdkModuleData.bStarted = true;
							// For an object without ISDKModule the cast throws
							// InvalidCastException, leaving sdkModule null and Module cleared in
							// the catch.
							sdkModule = (SDKTYPELIBLib.ISDKModule) moduleObject;
							sdkModuleData.Module = (SDKTYPELIBLib.ISDKModule) sdkModule;
						}
						catch (Exception e) { Tracer.Exception(TRACE_MODULE.SDK, e); sdkModuleData.Module = null; }

						if (sdkModuleData.Module != null)
						{
							// Registered before Initialize, so a module whose Initialize throws
							// stays in the table and is returned by the next start request for
							// that name.
							m_StartedSDKModules.Add(strModuleName, sdkModuleData);

                            if (this.DTMModule.CurrentState == FDT_STATE.ONLINE)
							{
		                          sdkModuleData.Module.OnConnectionStatusChange("", SDKTYPELIBLib.enumSDKConnectionState.SDK_CONNECTION_ONLINE);
							}
							else
							{
								sdkModuleData.Module.OnConnectionStatusChange("", SDKTYPELIBLib.enumSDKConnectionState.SDK_CONNECTION_OFFLINE);
							}
		                    sdkModuleData.Module.OnLanguageIDChange(m_DDInformation.LanguageIdentifier);
		                    // Background modules receive function ID -1 and their ProgID as the
		                    // name, with this manager as host.
		                    sdkModuleData.Module.Initialize(strModuleProgID, -1, strInitString, this);
							if (Tracer.IsEnabled)
								Tracer.Trace(TRACE_MODULE.SDK,
									TRACE_LEVEL.ALWAYS, "SDKModule " + strModuleName + " [" + strModuleProgID + "] successfully initialized");
						}
						else if (Tracer.IsEnabled)
						{
							Tracer.Error(TRACE_MODULE.SDK, TRACE_LEVEL.ALWAYS, "SDKModule " + strModuleName + " [" + strModuleProgID + "] could not be initialized");
							Tracer.Trace(TRACE_MODULE.SDK, TRACE_LEVEL.ALWAYS, "Perhaps the control is not an SDKModule or it is a .net based SDKModule with wrong SDKTypeLib reference");
						}
					}
					else if (Tracer.IsEnabled)
					{
						Tracer.Error(TRACE_MODULE.SDK, TRACE_LEVEL.ALWAYS, "SDKModule " + strModuleName + " [" + strModuleProgID + "] could not be initialized");
						Tracer.Trace(TRACE_MODULE.SDK, TRACE_LEVEL.ALWAYS, "Perhaps the control is not registered");
					}
				}
			}
			return sdkModule;
		}

		public void ShowObject(SDKTYPELIBLib.enumSDKAccessType AccessType, CWGenericDataType changedObject)
		{
			// Forwards a changed value to the observer manager, which exists only after
			// dynActivate; the overload below does the same for a variable of a channel.
			this.m_ObserverManager.ShowObject(AccessType, changedObject);
		}

		public void ShowObject(CustomChannelGui Channel, SDKTYPELIBLib.enumSDKAccessType AccessType, CWGenericDataType changedObject)
		{
			this.m_ObserverManager.ShowObject(Channel, AccessType, changedObject);
		}

		/// <summary>
		/// Converts the numeric language ID to a string once through the DTM and pushes that string
		/// to every GUI and SDK module, and to the internal resource manager if it exists. An
		/// external resource module is a started SDK module, so it receives OnLanguageIDChange with
		/// the others.
		/// </summary>
		public void OnLanguageIdChange(int langId)
		{
            string langString = DTMModule.GetLangStringFromLangId(langId);
			foreach (DictionaryEntry entry in m_StartedGUIModules)
			{
				SDKGUIModuleDataType guiModuleData = (SDKGUIModuleDataType) entry.Value;
				guiModuleData.Module.OnLanguageIDChange(langString);
			}
			foreach (DictionaryEntry entry in m_StartedSDKModules)
			{
				SDKModuleDataType sdkModuleData = (SDKModuleDataType) entry.Value;
				sdkModuleData.Module.OnLanguageIDChange(langString);
			}
            if (this.m_InternalResourceManager != null) this.m_InternalResourceManager.SetLanguage(langString);
		}

		/// <summary>
		/// Registers an external resource module by ProgID. In NOTLOADED, NEWCREATED,
		/// EXISTINGCREATED and NEWENABLED the ProgID is only stored, and OnStateChange starts the
		/// module on RUNNING; in any other state it is started now. Returns false when the module
		/// is already running, cannot be started or does not implement ISDKResource.
		/// </summary>
		internal bool InitializeResourceManager(string strProgId)
		{
			bool bResult = false;

		    bool bValidState =
                this.DTMModule.CurrentState == FDT_STATE.NOTLOADED ||
                this.DTMModule.CurrentState == FDT_STATE.NEWCREATED ||
                this.DTMModule.CurrentState == FDT_STATE.EXISTINGCREATED ||
                this.DTMModule.CurrentState == FDT_STATE.NEWENABLED ;

			if (bValidState)
			{
				this.m_strExternalResourceManager = strProgId;
				bResult = true;
			}
			else
			{
				if (!m_StartedSDKModules.Contains("SDKResourceManager"))
				{
					if (StartSDKModule("SDKResourceManager", strProgId, "", 0) != null)
					{
						try
						{
							SDKModuleDataType sdkModule = (SDKModuleDataType)m_StartedSDKModules["SDKResourceManager"];
							m_ExternalResourceManager = (SDKTYPELIBLib.ISDKResource) sdkModule.Module;
							bResult = true;
						}
						catch (Exception excp) { Tracer.Exception(TRACE_MODULE.SDK, excp); }
					}
				}
			}
			return bResult;
		}

		/// <summary>
		/// The resource getters share one pattern: they use the external module with
		/// c_iRESOURCE_MODULE_ID when present, and otherwise the internal manager created on first
		/// use. With an external ProgID configured but not yet started, neither exists and the
		/// default is returned, here an empty string.
		/// </summary>
		public string GetResourceLabel(string strScope, string strVariableName)
		{
			string result = "";
			if (this.m_ExternalResourceManager == null)
			{
				this.dynActivateResourceSystem();
				if (this.m_InternalResourceManager != null)
					result = this.m_InternalResourceManager.GetLabelResource(strScope, strVariableName);
			}
			else
			{
				result = this.m_ExternalResourceManager.GetLabelResource(c_iRESOURCE_MODULE_ID, strScope, strVariableName);
			}
			return result;
		}

		public string GetResourceDescription(string strScope, string strVariableName)
		{	
			string result = "";
			if (this.m_ExternalResourceManager == null)
			{
				this.dynActivateResourceSystem();
				if (this.m_InternalResourceManager != null)
					result = this.m_InternalResourceManager.GetTooltipResource(strScope, strVariableName);
			}
			else
			{
				result = this.m_ExternalResourceManager.GetTooltipResource(c_iRESOURCE_MODULE_ID, strScope, strVariableName);
			}
			return result;
		}

		/// <summary>
		/// The default here is null, not the empty string returned by the label and description
		/// getters.
		/// </summary>
		public string GetResourceEnumItem(string strScope, string strVariableName, int iIndex)
		{
			string result = null;
			if (this.m_ExternalResourceManager == null)
			{
				this.dynActivateResourceSystem();
				if (this.m_InternalResourceManager != null)
					result = this.m_InternalResourceManager.GetEnumItemResource(strScope, strVariableName, iIndex);
			}
			else
			{
				result = this.m_ExternalResourceManager.GetEnumItemResource(c_iRESOURCE_MODULE_ID, strScope, strVariableName, iIndex);
			}
			return result;
		}
		
		/// <summary>
		/// The object returned by either manager is cast to string[]; any other array type throws
		/// InvalidCastException to the caller.
		/// </summary>
		public string[] GetRootMenus(string strScope)
		{
			string[] result = null;
			if (this.m_ExternalResourceManager == null)
			{
				this.dynActivateResourceSystem();
				if (this.m_InternalResourceManager != null)
					result = (string[]) this.m_InternalResourceManager.GetRootMenus(strScope);
			}
			else
			{
				result = (string[]) this.m_ExternalResourceManager.GetRootMenus(c_iRESOURCE_MODULE_ID, strScope);
			}			
			return result;
		}

		/// <summary>
		/// Same pattern; the result is cast to a two-dimensional string array.
		/// </summary>
		public string[,] GetMenuElements(string strScope, string strMenuName)
		{
			string[,] result = null;
			if (this.m_ExternalResourceManager == null)
			{
				this.dynActivateResourceSystem();
				if (this.m_InternalResourceManager != null)
					result = (string[,]) this.m_InternalResourceManager.GetMenuElements(strScope, strMenuName);
			}
			else
			{
				result = (string[,]) this.m_ExternalResourceManager.GetMenuElements(c_iRESOURCE_MODULE_ID, strScope, strMenuName);
			}			
			return result;
		}

		/// <summary>
		/// Get all Enumeration
		/// </summary>
		/// <param name="strObjectName"></param>
		/// <returns>Array with integer values of all elements of the EnumType</returns>
		public int[] GetEnumItems(string strObjectName)
		{
			// Returns null whenever an external resource manager is in use.
			int[] result = null;
			if (this.m_ExternalResourceManager == null) // only local, because outer resourcemanager doesn't support this optimization
			{
				this.dynActivateResourceSystem();
				if (this.m_InternalResourceManager != null)
					result = this.m_InternalResourceManager.GetEnumItems(strObjectName);
			}
			return result;
		}
		#endregion  // Public/Internal Methods

		#region Members Of ISDKManager, ISDKUserInterface, IFdtModuleManager

		public SDKTYPELIBLib.ISDKDDProcessing DDProcessing
		{
			get { return m_DDProcessing; }
		}

		public void FdtPrint(string xmlDocument, SDKTYPELIBLib.ISDKAsyncStatus pAsyncStatus)
		{
		}

		/// <summary>
		/// Each call returns a new communication server over the shared communication module.
		/// </summary>
		public SDKTYPELIBLib.ISDKCommServer CreateCommunicationObject()
		{
			return new SDKCommServer(_CommModule);
		}

		public void UnlockGUI()
		{
		}

        public SDKTYPELIBLib.ISDKDDObjectID GetObjectID(SDKTYPELIBLib.enumSDKAccessType enAccessType, string bstrVarName)
		{
			// This overload looks the name up in the business object rather than a channel, and
			// the returned ID carries no channel.
			SDKObjectID objectID = null;

		    // Master access looks up the OFFLINE data set; any other access type uses ONLINE. An
		    // ID of 0 means not found, and then null is returned.
		    int id = enAccessType == SDKTYPELIBLib.enumSDKAccessType.SDK_MASTER_ACCESS
		        ? this._BOModule.GetIdByName(DATASET.OFFLINE, bstrVarName)
		        : this._BOModule.GetIdByName(DATASET.ONLINE, bstrVarName);

			if (0 != id)
			{
				objectID = new SDKObjectID();
				objectID.AccessMode = enAccessType;
				objectID.ID = id;
			}
			else
			{
                Tracer.Trace(TRACE_MODULE.SDK, TRACE_LEVEL.ALWAYS, "GetObjectID: Failed to find " + bstrVarName);
			}

			return objectID;
		}

		public SDKTYPELIBLib.ISDKDDInformation DDInformation
		{
			get { return m_DDInformation; }
		}

		/// <summary>
		/// Serves a module request in one of three ways. A GUI template ID asks the DTM to open the
		/// control by function ID and leaves pSDKAsyncObject untouched. A running SDK module is
		/// returned at once with SDK_STATUS_COMPLETE. Otherwise the ProgID comes from the
		/// configuration: a successful start gives SDK_STATUS_ASYNC with the module, a failed start
		/// gives SDK_STATUS_FAILED, and an unknown ID (empty ProgID) sets nothing.
		/// </summary>
		public void RequestModule(string moduleID, SDKTYPELIBLib.ISDKAsyncStatus pSDKAsyncObject)
		{
			string strModuleProgId;
			string strInvokeId = "";

			if (m_GUIModuleTemplates.Contains(moduleID))
			{
				SDKGUIModuleDataType module = (SDKGUIModuleDataType) m_GUIModuleTemplates[moduleID];

                this.DTMModule.ActiveX.OpenActiveXRequest(module.functionId, ref strInvokeId);
			}
			else if (m_StartedSDKModules.Contains(moduleID))
			{
				SDKModuleDataType module = (SDKModuleDataType) m_StartedSDKModules[moduleID];
				pSDKAsyncObject.Result = module.Module;
				pSDKAsyncObject.Status = SDKTYPELIBLib.enumSDKAsyncStatus.SDK_STATUS_COMPLETE;
			}
			else
			{
                if ((strModuleProgId = this.ConfigReader.GetSDKProgIdByModuleId(moduleID)) != "")
				{
					SDKTYPELIBLib.ISDKModule sdkModule;
					if ((sdkModule = this.StartSDKModule(moduleID, strModuleProgId, "", 0)) != null)
					{
						// The result is the COM interface pointer for ISDKModule, wrapped back
						// into an object, rather than the managed reference itself.
						object objectSDKModule = Marshal.GetObjectForIUnknown(
							Marshal.GetComInterfaceForObject(sdkModule, typeof(SDKTYPELIBLib.ISDKModule)));

						pSDKAsyncObject.Result = objectSDKModule;
						pSDKAsyncObject.Status = SDKTYPELIBLib.enumSDKAsyncStatus.SDK_STATUS_ASYNC;
					}
					else
						pSDKAsyncObject.Status = SDKTYPELIBLib.enumSDKAsyncStatus.SDK_STATUS_FAILED;
				}
			}
		}

		public void Print(object PrintData, int lType, SDKTYPELIBLib.ISDKAsyncStatus pAsyncStatus)
		{
		}

		public string GetInstanceRelatedPath()
		{
			return "";
		}

		public string GetProjectRelatedPath()
		{
			return null;
		}

		public void LockGUI()
		{
		}

		public SDKTYPELIBLib.ISDKObjectObserver GetObjectObserver(
			SDKTYPELIBLib.ISDKDDObjectID pDDObject)
		{
			return m_ObserverManager.GetObjectObserver((SDKObjectID)pDDObject);
		}

		/// <summary>
		/// Destroys a module only if no other party objects. Every other started SDK module, then
		/// every started GUI module, is asked through QueryDestroyModule, and the first
		/// SDK_QUERY_FAILED vetoes, leaving the result at SDK_QUERY_FAILED. An ID that is not an
		/// SDK module name is matched against GUI module names, such as X01 from StartActiveX, and
		/// that module is closed through the DTM; no match gives SDK_QUERY_FAILED.
		/// </summary>
		public SDKTYPELIBLib.enumSDKQueryDisconnectResult DestroyModule(string moduleID)
		{
			SDKTYPELIBLib.enumSDKQueryDisconnectResult enResult;
			enResult = SDKTYPELIBLib.enumSDKQueryDisconnectResult.SDK_QUERY_FAILED;
			if (m_StartedSDKModules.Contains(moduleID))
			{
				SDKModuleDataType moduleToBeDestroyed = (SDKModuleDataType) m_StartedSDKModules[moduleID];
				bool bDestroyOk = true;
				foreach (DictionaryEntry entry in m_StartedSDKModules)
				{
					SDKModuleDataType module = (SDKModuleDataType) entry.Value;
					// Skips the module being destroyed, so only the other modules vote.
					if (module.bStarted && module.Module != null
						&& module.nameModule != moduleToBeDestroyed.nameModule
						&& module.Module.QueryDestroyModule(moduleToBeDestroyed.nameModule)
						== SDKTYPELIBLib.enumSDKQueryDisconnectResult.SDK_QUERY_FAILED)
					{
						bDestroyOk = false;
						break;
					}
				}
				if (bDestroyOk)
				{
					foreach (DictionaryEntry entry in m_StartedGUIModules)
					{
						SDKGUIModuleDataType module = (SDKGUIModuleDataType) entry.Value;
						if (module.bStarted && module.Module != null
							&& module.Module.QueryDestroyModule(moduleToBeDestroyed.nameModule)
							== SDKTYPELIBLib.enumSDKQueryDisconnectResult.SDK_QUERY_FAILED)
						{
							bDestroyOk = false;
							break;
						}
					}
				}
				if (bDestroyOk)
				{
					// Release and removal come only after both loops have finished, so neither
					// table changes while it is being enumerated.
					ReleaseSDKModule(moduleToBeDestroyed);
					m_StartedSDKModules.Remove(moduleID);
                    enResult = SDKTYPELIBLib.enumSDKQueryDisconnectResult.SDK_QUERY_OK;
				}
			}
			else
			{
				foreach (DictionaryEntry entry in m_StartedGUIModules)
				{
					SDKGUIModuleDataType guiModuleTemplate = (SDKGUIModuleDataType) entry.Value;
					if (guiModuleTemplate.nameModule == moduleID)
					{
					    // Stops at the first name match; StartChannelActiveX names repeat when one
					    // function ID is opened twice, so only the first of those is closed.
					    this.DTMModule.ActiveX.CloseActiveXRequest(guiModuleTemplate.strInvokeID);
                        enResult = SDKTYPELIBLib.enumSDKQueryDisconnectResult.SDK_QUERY_OK;
						break;
					}
				}
			}
			return enResult;
		}

		/// <summary>
		/// Translates the SDK message box enums to the DTM dialog types, shows the box through the
		/// DTM and maps the pressed button back. SDK_MESSAGEBOX_ERROR becomes STOP; values without
		/// a mapping become UNKNOWN going in and SDK_MSGBOX_NONE coming out. moduleID is not used.
		/// </summary>
		public SDKTYPELIBLib.enumSDKMessageBoxButton MessageBox(
			string moduleID, string bstrText,
			SDKTYPELIBLib.enumSDKMessageBoxTypes enType,
			SDKTYPELIBLib.enumSDKMessageBoxButtonGroup enButtons,
			SDKTYPELIBLib.enumSDKMessageBoxButton enDefault)
		{
            MSGBOXTYPE enMsgBoxType;
			switch (enType)
			{
				case SDKTYPELIBLib.enumSDKMessageBoxTypes.SDK_MESSAGEBOX_INFORMATION:
                    enMsgBoxType = MSGBOXTYPE.INFORMATION;
					break;
				case SDKTYPELIBLib.enumSDKMessageBoxTypes.SDK_MESSAGEBOX_EXCLAMATION:
                    enMsgBoxType = MSGBOXTYPE.EXCLAMATION;
					break;
				case SDKTYPELIBLib.enumSDKMessageBoxTypes.SDK_MESSAGEBOX_QUESTION:
                    enMsgBoxType = MSGBOXTYPE.QUESTION;
					break;
				case SDKTYPELIBLib.enumSDKMessageBoxTypes.SDK_MESSAGEBOX_ERROR:
                    enMsgBoxType = MSGBOXTYPE.STOP;
					break;
				default:
                    enMsgBoxType = MSGBOXTYPE.UNKNOWN;
					break;
			}

		    MSGBOXBTNGROUP enMsgBoxBtnGroup;
			switch (enButtons)
			{
				case SDKTYPELIBLib.enumSDKMessageBoxButtonGroup.SDK_MESSAGEBOX_BUTTON_ABORT_RETRY_IGNORE:
                    enMsgBoxBtnGroup = MSGBOXBTNGROUP.ABORT_RETRY_IGNORE;
					break;
                case SDKTYPELIBLib.enumSDKMessageBoxButtonGroup.SDK_MESSAGEBOX_BUTTON_OKCANCEL:
					enMsgBoxBtnGroup = MSGBOXBTNGROUP.OK_CANCEL;
					break;
				case SDKTYPELIBLib.enumSDKMessageBoxButtonGroup.SDK_MESSAGEBOX_BUTTON_OK:
					enMsgBoxBtnGroup = MSGBOXBTNGROUP.OK;
					break;
				case SDKTYPELIBLib.enumSDKMessageBoxButtonGroup.SDK_MESSAGEBOX_BUTTON_RETRYCANCEL:
					enMsgBoxBtnGroup = MSGBOXBTNGROUP.RETRY_CANCEL;
					break;
				case SDKTYPELIBLib.enumSDKMessageBoxButtonGroup.SDK_MESSAGEBOX_BUTTON_YESNO:
					enMsgBoxBtnGroup = MSGBOXBTNGROUP.YES_NO;
					break;
				case SDKTYPELIBLib.enumSDKMessageBoxButtonGroup.SDK_MESSAGEBOX_BUTTON_YESNOCANCEL:
					enMsgBoxBtnGroup = MSGBOXBTNGROUP.YES_NO_CANCEL;
					break;
				default:
					enMsgBoxBtnGroup = MSGBOXBTNGROUP.UNKNOWN;
					break;
			}

			MSGBOXBTN enMsgBoxDefBtn;
			switch (enDefault)
			{
				case SDKTYPELIBLib.enumSDKMessageBoxButton.SDK_MSGBOX_ABORT:
					enMsgBoxDefBtn = MSGBOXBTN.ABORT;
					break;
				case SDKTYPELIBLib.enumSDKMessageBoxButton.SDK_MSGBOX_NO:
					enMsgBoxDefBtn = MSGBOXBTN.NO;
					break;
				case SDKTYPELIBLib.enumSDKMessageBoxButton.SDK_MSGBOX_OK:
					enMsgBoxDefBtn = MSGBOXBTN.OK;
					break;
				case SDKTYPELIBLib.enumSDKMessageBoxButton.SDK_MSGBOX_RETRY:
					enMsgBoxDefBtn = MSGBOXBTN.RETRY;
					break;
				case SDKTYPELIBLib.enumSDKMessageBoxButton.SDK_MSGBOX_YES:
					enMsgBoxDefBtn = MSGBOXBTN.YES;
					break;
				case SDKTYPELIBLib.enumSDKMessageBoxButton.SDK_MSGBOX_CANCEL:
					enMsgBoxDefBtn = MSGBOXBTN.CANCEL;
					break;
				case SDKTYPELIBLib.enumSDKMessageBoxButton.SDK_MSGBOX_IGNORE:
					enMsgBoxDefBtn = MSGBOXBTN.IGNORE;
					break;
				default:
					enMsgBoxDefBtn = MSGBOXBTN.NONE;
					break;
			}

            MSGBOXBTN enResult = this.DTMModule.Dialog.FdtMessageBox(bstrText, enMsgBoxType, enMsgBoxBtnGroup, enMsgBoxDefBtn);

			SDKTYPELIBLib.enumSDKMessageBoxButton enInterfaceResult;
			switch (enResult)
			{
				case MSGBOXBTN.ABORT:
					enInterfaceResult = SDKTYPELIBLib.enumSDKMessageBoxButton.SDK_MSGBOX_ABORT;
					break;
				case MSGBOXBTN.NO:
					enInterfaceResult = SDKTYPELIBLib.enumSDKMessageBoxButton.SDK_MSGBOX_NO;
					break;
				case MSGBOXBTN.OK:
					enInterfaceResult = SDKTYPELIBLib.enumSDKMessageBoxButton.SDK_MSGBOX_OK;
					break;
				case MSGBOXBTN.RETRY:
					enInterfaceResult = SDKTYPELIBLib.enumSDKMessageBoxButton.SDK_MSGBOX_RETRY;
					break;
				case MSGBOXBTN.YES:
					enInterfaceResult = SDKTYPELIBLib.enumSDKMessageBoxButton.SDK_MSGBOX_YES;
					break;
				case MSGBOXBTN.CANCEL:
					enInterfaceResult = SDKTYPELIBLib.enumSDKMessageBoxButton.SDK_MSGBOX_CANCEL;
					break;
				case MSGBOXBTN.IGNORE:
					enInterfaceResult = SDKTYPELIBLib.enumSDKMessageBoxButton.SDK_MSGBOX_IGNORE;
					break;
				default:
					enInterfaceResult = SDKTYPELIBLib.enumSDKMessageBoxButton.SDK_MSGBOX_NONE;
					break;
			}
			return enInterfaceResult;
		}

		public void ProgressBar(string moduleID, string bstrTitle, short sValue, bool bShow)
		{
            // Progress and error texts are raised as DTM events; moduleID is not passed on.
            this.DTMModule.Events.OnProgress(bstrTitle, sValue, bShow);
		}

		public void ErrorMessage(string moduleID, string bstrErrorText)
		{
		    this.DTMModule.Events.OnErrorMessage(bstrErrorText);
		}

		public bool PrivateDialogEnabled()
		{
		    return this.DTMModule.IsPrivateDialogEnabled;
		}

		public SDKTYPELIBLib.enumSDKMessageBoxButton InputBox(string moduleID, string bstrText,
														   SDKTYPELIBLib.enumSDKMessageBoxTypes enType,
														   SDKTYPELIBLib.enumSDKMessageBoxButtonGroup enButtons,
														   SDKTYPELIBLib.enumSDKMessageBoxButton enDefault,
														   object varDefault, out object varResult)
		{
			varResult = null;
			return SDKTYPELIBLib.enumSDKMessageBoxButton.SDK_MSGBOX_NONE; // not implemented yet
		}

		#region IManagerData/IFdtModuleProvider

		/// <summary>
		/// Adds one user function per GUI template from the configuration. Online templates are
		/// enabled online and offline ones offline, and printable ones get FEATURE.PRINTABLE; a
		/// printable offline template, for instance, yields ENABLED_OFFLINE with PRINTABLE on the
		/// OFFLINE data set. Each entry uses the template name as program name and has no help
		/// path.
		/// </summary>
		public void GetFunctions(ref FunctionInfo FuncInfo)
		{
			foreach (DictionaryEntry entry in m_GUIModuleTemplates)
			{
				SDKGUIModuleDataType module = (SDKGUIModuleDataType) entry.Value;
				STATUS enModuleStatus;
				FEATURE enFeature = FEATURE.NOTHING;

				DATASET enDataSet;
				// Online modules are listed against the ONLINE data set and offline ones
				// against OFFLINE.
				if (module.bIsOnline)
				{
					enModuleStatus = STATUS.ENABLED_ONLINE;
					enDataSet = DATASET.ONLINE;
				}
				else
				{
					enModuleStatus = STATUS.ENABLED_OFFLINE;
					enDataSet = DATASET.OFFLINE;
				}

				if (module.bIsPrintable)
				{
					enFeature = enFeature | FEATURE.PRINTABLE;
				}

				FuncInfo.AddUserFunction(
					module.strLabel, // string strLabel,
					module.nameModule, // string strProgName,
					"", // string strHelpPath,
					module.functionId, // int functionId
					enModuleStatus, // module status
					enFeature, // feature
					module.strProgID, // string strProgId,
					module.strInitString, // string strInitString,
					enDataSet); // DataSet enDataset);
			}
		}

		public bool IsHandlingFunction(int functionId)
		{
			// Claims every function ID once the SDK configuration has loaded, and none before;
			// ConfigReader exists from InitializeComponent on.
			bool bResult = false;
			if (ConfigReader.LoadedSuccessfully)
			{ 
				// arbitrary function id!
				bResult = true;
			}
			return bResult;
		}

		public string GetOuterProgID(int functionId)
		{
			return null;
		}

		public string GetOuterGuid(int functionId)
		{
			return null;
		}

		/// <summary>
		/// Looks the ProgID up in the configuration by the decimal function ID. When that gives
		/// null or empty, or the configuration has not loaded, the ProgID of the DTM function entry
		/// is used.
		/// </summary>
		public string GetInnerProgID(int functionId)
		{
			string strResult = null;
			if (ConfigReader.LoadedSuccessfully)
			{
				// arbitrary function id!
				strResult = ConfigReader.GetSDKProgId(functionId.ToString());
			}

			if ((strResult == null) || (strResult == ""))
			{
				strResult = this.DTMModule.Functions.GetFunctionEntry(functionId).ProgID;
			}

			return strResult;
		}

		public bool IsHandlingControl(object ctrlInner)
		{
		    // Any control implementing ISDKModule is accepted for StartActiveXModule.
		    return ctrlInner is SDKTYPELIBLib.ISDKModule;
		}
		
		/// <summary>
		/// Wraps StartActiveX and turns any exception, such as a failed cast to ISDKModule or a
		/// duplicate invoke ID, into false after tracing it.
		/// </summary>
		public bool StartActiveXModule(string strModuleProgId, int functionId, string invokeId, object ctrlInner)
		{
			bool bResult = false;
			try
			{
				StartActiveX(strModuleProgId, functionId,invokeId, (SDKTYPELIBLib.ISDKModule) ctrlInner);
				bResult = true;
			}
			catch (Exception e) { Tracer.Exception(TRACE_MODULE.SDK, e);  }
			return bResult;
		}

		public bool CloseActiveXModule(int functionId, string strInvokeId)
		{
			// Success is reported even for unknown invoke IDs, since CloseActiveX ignores them.
			CloseActiveX(functionId, strInvokeId);
			return true;
		}

		public bool StartModule(string strModuleName, string strModuleProgID, 
								string strInitString, long lFlags)
		{
			// True when StartSDKModule returns a module, which includes one already registered
			// under that name.
			return (StartSDKModule(strModuleName, strModuleProgID, strInitString, lFlags) != null);
		}

		#endregion // IManagerData

		#region DataStructures
		/// <summary>
		/// Describes a hosted GUI module or a GUI template from the configuration. As a struct
		/// stored boxed in a Hashtable, every read yields a copy, so field changes made on that
		/// copy do not reach the stored entry unless it is written back.
		/// </summary>
		public struct SDKGUIModuleDataType
		{
			public SDKTYPELIBLib.ISDKModule Module;
			public string nameModule;
			public string strProgID;
			public string strInitString;
			public string strInvokeID; // hashkey: unique on BackEnd use invokeId instead of moduleName
			public int functionId; // mandatory (access to packaged sdk)
			public bool bStarted;
			public bool bInvolvePrinting;
			public bool bInvolveImportExport;
			public bool bIsOnline;
			public bool bIsPrintable;
			public bool bRequiresOnline;
			public string strLabel;
		}

		/// <summary>
		/// Describes a background SDK module; reads from m_StartedSDKModules yield copies in the
		/// same way.
		/// </summary>
		public struct SDKModuleDataType
		{
			public SDKTYPELIBLib.ISDKModule Module;
			public string nameModule;
			public string strProgID;
			public string strInitString;
			public bool bStarted;
			public bool bInvolvePrinting;
			public bool bInvolveImportExport;
		}
		#endregion // DataStructures

		#region Member Functions

		/// <summary>
		/// Polls QueryDisconnect the same way as CloseActiveX, then disconnects. It leaves the
		/// table entry in place, so callers remove or clear it themselves, as DestroyModule and
		/// ReleaseComponent do.
		/// </summary>
		private void ReleaseSDKModule(SDKModuleDataType ModuleData)
		{
			if (ModuleData.bStarted)
			{
				SDKTYPELIBLib.enumSDKQueryDisconnectResult enRes;
				int retryCounter = 0;
				enRes = SDKTYPELIBLib.enumSDKQueryDisconnectResult.SDK_QUERY_AYNC_OK;
				while (enRes != SDKTYPELIBLib.enumSDKQueryDisconnectResult.SDK_QUERY_OK
					&& enRes == SDKTYPELIBLib.enumSDKQueryDisconnectResult.SDK_QUERY_AYNC_OK
					&& retryCounter++ < c_iDESTROY_RETRIES)
				{
					enRes = ModuleData.Module.QueryDisconnect();
				}

				ModuleData.Module.Disconnect();
				ModuleData.bStarted = false;
				ModuleData.Module = null;
			}
		}
        #region ICompModuleProvider2 Members

        /// <summary>
        /// Starts a module from a type instead of a ProgID; the stored ProgID is empty, so
        /// Initialize receives an empty string as the module name.
        /// </summary>
        bool GenericBase.FdtStateMachine.ICompModuleProvider2.StartModule(string strModuleName, Type moduletype, string strInitString, long lFlags)
        {
            return (this.StartSDKModule(strModuleName, moduletype, "", strInitString, lFlags) != null);
        }
        #endregion
		#endregion // Member Functions
		#endregion // Members Of ISDKManager, ISDKUserInterface, IFdtModuleManager
		#endregion // Internal (C#) Methods
	}
}
