using System;
using Jigfdt.Fdt100;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using JobManagement;
using System.Reflection;
using System.Collections;
using System.Threading;
using System.Xml;
using System.Resources;
using Jigfdt.COMInterop;
using CWBASEINTERFACESLib;
using System.IO;
using System.Windows.Forms;
using GenericBase.BaseClasses;
using GenericBase.Channel;

namespace GenericBase.FdtStateMachine
{
	/// <summary>
	/// Provides the basic functionality for a DTM.
	/// </summary>
	public abstract partial class CWBaseDTM : IDtm,
		IDtmParameter,
		IDtmInformation,
		IDtmActiveXInformation,
		IDtmDocumentation,
		IFdtEvents,
		ICWGUIConnProvider,
		UCOMIPersistStreamInit,
		UCOMIPersist,
		UCOMIPersistPropertyBag,
		IDtmChannel
	{
#region Variable definitions

		internal const string CINTERNALPERSISTPREFIX = "_DTM_";
		#region informational variables

		/// <summary>
		/// Informational data about this DTM
		/// </summary>
		private InformationInfo _DtmInformation;
		/// <summary>
		/// Parameters calculated by the DTM
		/// </summary>
		private GenericBase.BaseClasses.ParameterInfo _Parameter;
		/// <summary>
		/// Functions calculated by the DTM
		/// </summary>
		private FunctionInfo _FunctionInfo;
		/// <summary>
		/// String representation of the OperationState.
		/// </summary>
		private string _OperationState = string.Empty;
		/// <summary>
		/// String representation of the DeviceType.
		/// </summary>
		private string _DeviceType = string.Empty;
	
		/// <summary>
		/// Was PrepareToRelease already called?
		/// </summary>
		private bool _bReleaseCalled = false;

		/// <summary>
		/// Buffer holding the collected persistent data
		/// </summary>
		private byte[] _PersistBuffer;
		/// <summary>
		/// Synchronization object for persistency
		/// </summary>
		private readonly object _SyncPersistency;
		/// <summary>
		/// Persistent data was already collected by GetSizeMax
		/// </summary>
		private bool _bPersistRead;
		/// <summary>
		/// Display of the license status
		/// </summary>
		private GenericBase.License.CLicenseStatus _LicenseStatus;
		/// <summary>
		/// Was Environment2 called?
		/// </summary>
		private bool _Environment2Called;
		/// <summary>
		/// Lock counter of the dataset locked by others
		/// </summary>
		private int _iIsDatasetLocked;
		/// <summary>
		/// Lock counter of the dataset locked by this DTM
		/// </summary>
		private int _iHasDatasetLock;

		private PacTopology _PacTopology;
		private PacEvents _PacEvents;
		private PacScanEvents _PacScanEvents;
		private PacDelegates _PacDelegates;
		private PacDialog _PacDialog;
		private PacActiveX _PacActiveX;
		private PacResource _PacResource;
		private ComponentManager _PacComponents;

		#endregion informational variables
#endregion variable definitions
#region Constructor, Destructor

		/// <summary>
		/// CWBaseDTM ctor
		/// </summary>
		protected CWBaseDTM()
		{
			AssemblyName = string.Empty;
			DtmDataPath = string.Empty;
			AssemblyVersion = null;

			CurrentState = FDT_STATE.NOTLOADED;
			FdtContainer = null;
			CommModule = null;
			BOModule = null;

			this._DtmInformation = null;
			this._Parameter = null;
			this._FunctionInfo = null;
			this.UserInfo = null;

			this.SystemTag = string.Empty;
			this.DtmDeviceName = string.Empty;		
			this.XMLSchemaPath = string.Empty;
			this._OperationState = string.Empty;
			this._DeviceType = string.Empty;
			IsPrivateDialogEnabled = false;
			this.FdtCommunication = null;
			this.ReleaseCommSignaled = false; 
			this.ReleasingComm = false; 
			this._bReleaseCalled = false;
			_PersistBuffer = null;
			_SyncPersistency = new object();
			_bPersistRead = false;
			License = null;
			_LicenseStatus = null;

			Assembly thisAssembly = this.GetType().Assembly;
			if (thisAssembly != null)
			{
				AssemblyName = thisAssembly.FullName.Substring(0, thisAssembly.FullName.IndexOf(','));
				DtmDataPath = thisAssembly.Location.Substring(0, thisAssembly.Location.LastIndexOf('.'));
				AssemblyName assemblyName = thisAssembly.GetName();
				if (assemblyName != null)
					AssemblyVersion = assemblyName.Version;
			}

			LanguageId = 1033;

			Tracer = new GenericBase.Tracer.CWTracer();
			Tracer.InitializeComponents(this);
			SetState(FDT_STATE.NOTLOADED);

			Configuration = new DTMConfiguration();
			JobManager = new JobManagement.JobManager(false, -1, GetType(),this.AssemblyName);
			this.FdtJobExecuter = new delAsyncJobExecute(ExecuteCall);

			ChannelCollection = new CWChannelCollection(this);
		}
#endregion Constructor
#region DataMembers
#region STATE_HANDLING

		/// <summary>
		/// Provides thread-safe state checking
		/// </summary>
		/// <param name="fdtStates">States to check</param>
		/// <returns>If CurrentState is contained in the passed states</returns>
		internal bool CheckState(params FDT_STATE[] fdtStates)
		{
			bool	bStatesMatch = false;

			//set state in a mutex
			Monitor.Enter(this);
			try
			{
				foreach (FDT_STATE tFdtState  in fdtStates)
				{
					if (tFdtState == this.CurrentState)
					{
						bStatesMatch = true;
						break;
					}
				}
			}
			finally
			{
				Monitor.Exit(this);
			}
		
			return bStatesMatch;
		}

		/// <summary>
		/// Provides thread-safe state change
		/// </summary>
		/// <param name="newState">New DTM state</param>
		/// <returns>If change succeded</returns>
		internal bool SetState(FDT_STATE newState)
		{
			//------------- tracing
			if ((this.Tracer != null) && (this.Tracer.IsEnabled))
			{
				this.Tracer.TraceIn();
				this.Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
					"State change: " + CurrentState.ToString() + "->" + newState.ToString());
			}

			FDT_STATE prevState = this.CurrentState;
			this.CurrentState = newState;
			Delegates.OnStateChange(prevState, newState);

			try	// external handling
			{
				//------------ handling state after configured												
				if (newState == FDT_STATE.CONFIGURED)
				{					
					this.CommModule.TriedConnect = false;
					if (prevState == FDT_STATE.RUNNING)
						OnConfigured();
				}
					//------------ handling state after going online
				else if (newState == FDT_STATE.GOINGONLINE)
				{										
					this.CommModule.TriedConnect = true;					
				}
					//------------ handling state after going offline
				else if ((prevState == FDT_STATE.GOINGOFFLINE) && (newState == FDT_STATE.COMMUNICATIONSET))
				{
					Events.OnOnlineStateChanged(false);
					if(this.DTMHasChannels())
					{
						foreach(CWChannel tChannel in this.ChannelCollection)
						{
							tChannel.ConnectionResult(false);
						}
					}
					if (ReleaseCommSignaled)
					{
						OnPreparedToReleaseCommunication();
					}					
				}
					//------------ handling state after opening connection to device
				else if ((prevState == FDT_STATE.GOINGONLINE) && (newState == FDT_STATE.ONLINE_VALIDATING))
				{
					Events.OnOnlineStateChanged(true);
					if (ReleaseCommSignaled)
					{
						this.CommModule.DisconnectRequest();
					}
				}
					// ------------ handling state after receiving channel values
				else if ((prevState == FDT_STATE.ONLINE_VALIDATING) && (newState == FDT_STATE.ONLINE))
				{
					if(this.DTMHasChannels())
					{
						foreach(CWChannel tChannel in this.ChannelCollection)
						{
							tChannel.ConnectionResult(true);
						}
					}
					if(this.ReleaseCommSignaled)
					{
						this.CommModule.DisconnectRequest();
					}
				}
				else if (((prevState == FDT_STATE.ONLINE_VALIDATING) && (newState == FDT_STATE.GOINGOFFLINE)) ||
						 ((prevState == FDT_STATE.ONLINE_VALIDATING) && (newState == FDT_STATE.COMMUNICATIONSET)) ||
						 ((prevState == FDT_STATE.GOINGOFFLINE)      && (newState == FDT_STATE.COMMUNICATIONSET)))
				{
					Events.OnOnlineStateChanged(false);
					if(this.DTMHasChannels())
					{
						foreach(CWChannel tChannel in this.ChannelCollection)
						{
							tChannel.ConnectionResult(false);
						}
					}					
				}
				else if ((prevState == FDT_STATE.ONLINE)&&(newState == FDT_STATE.COMMUNICATIONSET))
				{
					if(this.DTMHasChannels())
					{
						foreach(CWBaseChannel tChannel in this.ChannelCollection)
						{
							if(tChannel is CWChannel)
								((CWChannel)tChannel).AbortAllCommLinks();
						}
					}
				}
				else if ((prevState == FDT_STATE.GOINGONLINE)&&(newState == FDT_STATE.ONLINE)) // DTMBase will accept that
				{				
					//if no Online-inits and no Validation to do :
					Events.OnOnlineStateChanged(true);
					if(this.DTMHasChannels())
					{
						foreach(CWChannel tChannel in this.ChannelCollection)
						{
							tChannel.ConnectionResult(true);
						}
					}
					
					if(this.ReleaseCommSignaled)
					{
						this.CommModule.DisconnectRequest();
					}
				}
				else if ((prevState == FDT_STATE.GOINGOFFLINE) && (newState == FDT_STATE.ONLINE))
				{
					if(this.Tracer != null && this.Tracer.IsEnabled)
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "Disconnect failed. Returning to Online state");				
				}
				else if ((prevState == FDT_STATE.GOINGONLINE)&&(newState == FDT_STATE.COMMUNICATIONSET))
				{
					if(this.DTMHasChannels())
					{
						foreach(CWChannel tChannel in this.ChannelCollection)
						{
							tChannel.ConnectionResult(false);
						}
					}
				}
			}
			catch(System.Exception ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.GENERICBASE,
					"Exception within handling of StateChange", ex);
			} // external handling

			if ((Tracer != null) && (Tracer.IsEnabled))
				Tracer.TraceOut();
			return true;
		}
#endregion STATE_HANDLING
#endregion DataMembers
#region Helper methods

		/// <summary>
		/// Initializes Comm and BO by providing reference of opposite side and Tracer
		/// </summary>
		/// <param name="CommModule">Pointer to Communication-Interface</param>
		/// <param name="BOModule">Pointer to Datamanager-Interface</param>
		/// <returns></returns>
		/// <seealso cref="GenericBase.Communication.CWBaseComm"/>
		/// <seealso cref="GenericBase.BusinessObject.CWBaseBusinessObject"/>
		protected virtual bool InitializeComponents(GenericBase.Communication.CWBaseComm CommModule,
			GenericBase.BusinessObject.CWBaseBusinessObject BOModule)
		{
			Tracer.TraceIn();
			bool bReturn = false;

			if(this.CommModule == null && this.BOModule == null && CommModule != null)
			{
				this.CommModule = CommModule;
				this.CommModule.InitializeComponents(this, BOModule, Tracer);
				bReturn = true;
				
				if(BOModule != null)
				{
					this.BOModule = BOModule;
					this.BOModule.InitializeComponents(this, CommModule, Tracer);
				}
			}
			this._LicenseStatus = new GenericBase.License.CLicenseStatus(this);
			Tracer.TraceOut();
			return bReturn;
		}

		/// <summary>
		/// Called after Config() was successful
		/// </summary>
		protected virtual void OnConfigured()
		{
		}

		/// <summary>
		/// Cleans up all Submodules (called in handling of PrepareToRelease())
		/// </summary>
		/// <returns>If success</returns>
		/// <remarks>Do NOT connect.disconnect here. 
		/// This can be done in HandleIDtm_PrepareToRelease, if needed!</remarks>
		/// <seealso cref="HandleIDtm_PrepareToRelease"/>
		protected virtual bool ReleaseComponents()
		{			
			Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
				"*** Releasing components ... ***");
			if (_LicenseStatus != null)
			{
				_LicenseStatus.Dispose();
				_LicenseStatus = null;
			}
			if (_PacComponents != null)
			{
				_PacComponents.Release();
				_PacComponents = null;
			}
			if(_FunctionInfo != null)
			{
				_FunctionInfo.Release();
				_FunctionInfo = null;
			}
			_Parameter = null;
			
			if(CommModule != null)
			{
				CommModule.ReleaseComponents();
				CommModule = null;
			}

			if(BOModule != null)
			{
				BOModule.ReleaseComponents();
				BOModule = null;
			}

			this.FdtContainer = null;
			if (_PacTopology != null)
			{
				_PacTopology.Release();
				_PacTopology = null;
			}
			if (_PacEvents != null)
			{
				_PacEvents.Release();
				_PacEvents = null;
			}
			if (_PacScanEvents != null)
			{
				_PacScanEvents.Release();
				_PacScanEvents = null;
			}
			if (_PacDelegates != null)
			{
				_PacDelegates.Release();
				_PacDelegates = null;
			}
			if (_PacDialog != null)
			{
				_PacDialog.Release();
				_PacDialog = null;
			}
			if (_PacActiveX != null)
			{
				_PacActiveX.Release();
				_PacActiveX = null;
			}
			if (_PacResource != null)
			{
				_PacResource.Release();
				_PacResource = null;
			}

			if (Tracer != null)
				Tracer.ReleaseComponents();

			if(this.ChannelCollection != null)
				this.ChannelCollection.Dispose();
			this.ChannelCollection = null;

			if (Configuration.TriggerGCOnShutDown)
				System.GC.Collect(3);
			Configuration = null;
			return true;
		}

		private static void CreateFDTKey(RegistryKey mainKey, string strSubKey, string strValue)
		{
			mainKey.CreateSubKey(strSubKey);
			RegistryKey mainKeySub = mainKey.OpenSubKey(strSubKey, true);
			mainKeySub.SetValue("", strValue);
			mainKeySub.SetValue("409", strValue);
			mainKeySub.Close();
		}

		/// <summary>
		/// Registers the DTM category of the class and the commonly needed FDT component categories
		/// </summary>
		/// <param name="key">registry root</param>
		/// <param name="ClassId">GUID of class</param>
		protected static void RegisterAll(string key, string ClassId)
		{
		    RegistryKey kClassRoot = Registry.ClassesRoot;
			RegistryKey mainKey = kClassRoot.OpenSubKey(@"CLSID\{" + ClassId + @"}\Implemented Categories",true);
			mainKey.CreateSubKey("{036D1490-387B-11D4-86E1-00E0987270B9}"); //FDTDTM GUID
			mainKey.Close();
			RegistryKey mainKey3 = kClassRoot.OpenSubKey(@"Component Categories",true);
			CreateFDTKey(mainKey3, "{036D1490-387B-11D4-86E1-00E0987270B9}", "FDT DTM");
			CreateFDTKey(mainKey3, "{036D1493-387B-11D4-86E1-00E0987270B9}", "FDT DTM Channel");
			CreateFDTKey(mainKey3, "{036D1494-387B-11D4-86E1-00E0987270B9}", "FDT DTM Communication");
			CreateFDTKey(mainKey3, "{036D1491-387B-11D4-86E1-00E0987270B9}", "FDT DTM Device");
			CreateFDTKey(mainKey3, "{036D1496-387B-11D4-86E1-00E0987270B9}", "FDT DTM Included Presentation");
			CreateFDTKey(mainKey3, "{036D1492-387B-11D4-86E1-00E0987270B9}", "FDT DTM Module");
			CreateFDTKey(mainKey3, "{036D1495-387B-11D4-86E1-00E0987270B9}", "FDT DTM Presentation ActiveXControl");
			CreateFDTKey(mainKey3, "{036D1498-387B-11D4-86E1-00E0987270B9}", "FDT FIELDBUS Hart");
			CreateFDTKey(mainKey3, "{036D1497-387B-11D4-86E1-00E0987270B9}", "FDT FIELDBUS Profibus DPV0");
			CreateFDTKey(mainKey3, "{036D1499-387B-11D4-86E1-00E0987270B9}", "FDT FIELDBUS Profibus DPV1");
		}

		/// <summary>
		/// Unregisters the DTM category of the class
		/// </summary>
		/// <param name="key">registry root</param>
		/// <param name="ClassId">GUID of class</param>
		protected static void UnregisterAll(string key, string ClassId)
		{
			RegistryKey kClassRoot = Registry.ClassesRoot;
			RegistryKey mainKey = kClassRoot.OpenSubKey(@"CLSID\{" + ClassId + @"}\Implemented Categories",true);
			mainKey.DeleteSubKey("{036D1490-387B-11D4-86E1-00E0987270B9}");
			mainKey.Close();
		}

		#region Locking

		/// <summary>
		/// Is dataset currently locked?
		/// </summary>
		public bool	IsDatasetLocked
		{
			get 
			{ 
				bool bReturn;
				object obj = _SyncLocking;
				Monitor.Enter(obj);
				try 
				{ 
					bReturn = (_iIsDatasetLocked > 0); 
				} 
				finally 
				{ 
					Monitor.Exit(obj);
				} 

				return bReturn;
			}
		}

		/// <summary>
		/// Is this DTM locked DataSet? May be FALSE while IsDataSetLocked is TRUE and vice versa
		/// </summary>
		public bool HasDatasetLock
		{
			get 
			{ 
				bool bReturn;
				object obj = _SyncLocking;
				Monitor.Enter(obj);
				try 
				{ 
					bReturn = (_iHasDatasetLock > 0); 
				} 
				finally 
				{ 
					Monitor.Exit(obj);
				} 

				return bReturn;
			}
		}

		/// <summary>
		/// Try to lock dataset
		/// </summary>
		/// <returns>If successful</returns>
		internal bool LockDataset()
		{		
			Tracer.TraceIn();
			bool bReturn = false;
			if (Tracer.IsEnabled)
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "Lock: " + this._iHasDatasetLock.ToString());
			object obj = _SyncLocking;
			Monitor.Enter(obj);
			try
			{
				if (!this.IsDatasetLocked)
				{
					if(!this.HasDatasetLock)
					{						
						if (this.FdtContainer.LockDataSet(this.SystemTag) == true)
						{
							if (Tracer.IsEnabled)
								Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "Locking DataSet");
							_iHasDatasetLock++;							
							bReturn = true;
						}
						else
						{
							if (Tracer.IsEnabled)
								Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "Locking of DataSet FAILED");
							BOModule.LockDataset();
							bReturn = false;
						}
					}
					else
					{
						_iHasDatasetLock++;
						bReturn = true;
					}
				}
			}
				finally
			{
				Monitor.Exit(obj);
			}

			Tracer.TraceOut();
			return bReturn;
		}

		/// <summary>
		/// Is save request send
		/// </summary>
		private bool _bIsSaveRequestSend = false;

		/// <summary>
		/// Try to unlock Container
		/// </summary>
		/// <returns>If successful</returns>
		internal bool UnlockDataset()
		{
			Tracer.TraceIn();

			bool bReturn = false;
			bool bSendSaveRequest = false;

			//handle lock in a mutex
			object obj = _SyncLocking;
			Monitor.Enter(obj);
			try
			{
				if (!IsDatasetLocked)
				{
					if(HasDatasetLock)
					{
						bReturn = true;
						if (_iHasDatasetLock - 1 == 0)
						{							
							if (this.Parameter.StorageState == STORAGE_STATE.TRANSIENT)
							{						
								// Generally save the data.
								// The request used for that purpose is IFdtContainer::SaveRequest()
								if (Tracer.IsEnabled)
									Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.GENERICBASE,
											GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
											"Sending SaveRequest");
								bSendSaveRequest = true;
								_bIsSaveRequestSend = true;
							}
							else
							{
								_iHasDatasetLock--;
								if (FdtContainer.UnlockDataSet(SystemTag) == true)
								{
									if (Tracer.IsEnabled)
										Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
											"Unlocking DataSet");
								}
								else
								{
									if (Tracer.IsEnabled)
										Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
											"Unlocking DataSet FAILED");
									Events.OnErrorMessage("ERROR! Cannot unlock database!");
									bReturn = false;
								}							
							}							
						}
						else
						{
							_iHasDatasetLock--;
						}
					}
					else
					{
						Tracer.Error(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
							"UnlockCounter is wrong");
					}
				}
			}
			finally
			{
				Monitor.Exit(obj);
			}
			// send SaveRequest
			if (bSendSaveRequest)
			{
				if (FdtContainer.SaveRequest(SystemTag))
				{
					if (Tracer.IsEnabled)				
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT,
								GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
								"SaveRequest send");
					Events.OnParameterChanged(this.Parameter.GetParameterInfo());
				}
				else
				{
					if (Tracer.IsEnabled)
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT,
							GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
							"SaveRequest failed");
				}
				// 	need to put the "Unlock" request somewhere	(usually, this is done in the "Save" routine)
				// A refused SaveRequest brings no Save either, so the lock is handed back here then too.
				obj = _SyncLocking;
				Monitor.Enter(obj);
				try
				{
					if ((HasDatasetLock) && (_bIsSaveRequestSend))
					{
						_bIsSaveRequestSend = false;
						_iHasDatasetLock--;
						if (_iHasDatasetLock == 0)
						{
							if (FdtContainer.UnlockDataSet(SystemTag) == true)
							{
								if (Tracer.IsEnabled)
									Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT,
										GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
										"Unlocking DataSet");
							}
							else
							{
								if (Tracer.IsEnabled)
									Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT,
										GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
										"Unlocking DataSet FAILED");
								Events.OnErrorMessage("ERROR! Cannot unlock database!");
							}
						}
					}
				}
				finally
				{
					Monitor.Exit(obj);
				}
			}

			if (Tracer.IsEnabled)
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT,
					GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
					"Unlock: " + this._iHasDatasetLock.ToString());
			Tracer.TraceOut();

			return bReturn;
		}
		#endregion

		/*	#########################   PACKAGE <Topolgy> #########################	*/

		/// <summary>
		/// Topology - package for operations regarding FDT DTMs in a topology tree (Joins/Leaves)
		/// </summary>
		public PacTopology Topology
		{
			get
			{
				if (_PacTopology == null)
				{
					if (Tracer.IsEnabled)
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
							"Starting Package <Topology>");
					_PacTopology = new PacTopology(this, FdtContainer);
				}
				return _PacTopology;
			}
		}

		/*	#########################   PACKAGE <Events> #########################	*/

		/// <summary>
		/// <para>Events - Package for raising FDT events. </para>
		/// <para>[it's a facility provided by CWBaseDTM!]</para>
		/// </summary>
		public PacEvents Events
		{
			get
			{
				if(this._PacEvents == null)
				{
					if(this.Tracer.IsEnabled)
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
							"Starting Package <Events>");
					_PacEvents = new PacEvents(this, FdtContainer);
				}
				return this._PacEvents;
			}
		}

		/*	#########################   PACKAGE <ScanEvents> #########################	*/

		/// <summary>
		/// ScanEvents - Package for raising FDT scan events. 
		/// [it's a facility provided by CWBaseDTM!]
		/// </summary>
		public PacScanEvents ScanEvents
		{
			get
			{
				if(this._PacScanEvents == null)
				{
					if(this.Tracer.IsEnabled)
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
							"Starting Package <ScanEvents>");
					_PacScanEvents = new PacScanEvents(FdtContainer);
				}
				return this._PacScanEvents;
			}
		}

		/*	#########################   PACKAGE <Delegates> #########################	*/

		/// <summary>
		/// Event-Delegates - (for receiving events from FDT)            
		/// </summary>
		public PacDelegates Delegates
		{
			get
			{
				if (this._PacDelegates == null)
				{
					if (this.Tracer.IsEnabled)
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
							"Starting Package <Delegates>");
					_PacDelegates = new PacDelegates(this);
				}
				return this._PacDelegates;
			}
		}

		/*	#########################   PACKAGE <Dialog> #########################	*/

		/// <summary>
		/// Dialog - Package for UI dialogs in general			
		/// </summary>
		public PacDialog Dialog
		{
			get
			{
				if (this._PacDialog == null)
				{
					if (this.Tracer.IsEnabled)
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
							"Starting Package <Dialog>");
					_PacDialog = new PacDialog(this, FdtContainer);
				}
				return this._PacDialog;
			}
		}

		/*	#########################   PACKAGE <ActiveX> #########################	*/

		/// <summary>
		/// ActiveX - package for operations regarding ActiveX-controls.
		/// </summary>
		public PacActiveX ActiveX
		{
			get
			{
				if(this._PacActiveX == null)
				{
					if (this.Tracer.IsEnabled)
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
							"Starting Package <ActiveX>");
					_PacActiveX = new PacActiveX(this, FdtContainer);
				}
				return this._PacActiveX;
			}
		}

		/*	#########################   PACKAGE <Resource> #########################	*/

		/// <summary>
		/// Resource - Package (operations on the resource-file of the DTM)
		/// </summary>
		public PacResource Resource
		{
			get
			{
				if(this._PacResource == null)
				{
					if (this.Tracer.IsEnabled)
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
							"Starting Package <Resource>");
					_PacResource = new PacResource(this);
				}
				return this._PacResource;
			}
		}

		/*	#########################   PACKAGE <Components> #########################	*/

		/// <summary>
		/// Components - manager of the components included in the DTM
		/// </summary>
		public ComponentManager Components
		{
			get
			{
				if(this._PacComponents == null)
				{
					_PacComponents = new ComponentManager();
					_PacComponents.InitializeComponent(this, this.CommModule, this.BOModule);
				}
				return this._PacComponents;
			}
		}

		#region CWGuiConnProvider Members


		/// <summary>
		/// Returns a pointer to the CWGuiConnector interface of the DTM
		/// The CWGuiConnector interface is used by the CWGuiContainer to
		/// get information about ActiveX controls and OPC channels.
		/// </summary>
		/// <returns>Pointer to the CWGuiConnector interface of the DTM</returns>
		protected virtual ICWGUIConnector HandlerICWGuiConnector_GetGuiConnector()
		{			
			return this.Components;
		}

		#endregion

		#region License handling

		/// <summary>
		/// License checking for DTM instantiation, only called from HandleIDtm_Config.
		/// Overwrite for custom implementation (null license)
		/// provide DeviceType check (PrepareToRelease is safe until derived Ctor is called)
		/// </summary>
		/// <param name="DtmDeviceName"></param>
		/// <returns></returns>
		protected virtual bool CheckLicense(string DtmDeviceName)
		{
			return true;
		}

		/// <summary>
		/// Called if Release of the DTM takes place. 
		/// Cleanup AssemblyCatalog entries for the several DeviceTypes. Not really necessary but saves some
		/// Memory and consistency with the LicenseToken files
		/// </summary>
		protected virtual void UncheckLicense()
		{
		}

		/// <summary>
		/// Called if operation is not licensed
		/// </summary>
		/// <param name="licenseOperation">type of license operation</param>
		protected virtual void OperationNotLicensed(LICENSE_OPERATION licenseOperation)
		{
			switch (licenseOperation)
			{
					// default LicenseToken does not allow instantiation of DTM
				case LICENSE_OPERATION.INSTANTIATION:
					Events.OnErrorMessage("You don't have a valid license for instantiation of " + this.DtmDeviceName);
					break;
					// Print is not allowed with default LicenseToken
				case LICENSE_OPERATION.PRINT:
					Events.OnErrorMessage("You don't have a valid license for printing in " + this.DtmDeviceName);					
					break;
					// Save is not allowed with default LicenseToken
				case LICENSE_OPERATION.SAVE:
					Events.OnErrorMessage("You don't have a valid license for saving data of " + this.DtmDeviceName);					
					break;
					// Go Online is not allowed with default LicenseToken
				case LICENSE_OPERATION.ONLINE:
					Events.OnErrorMessage("You don't have a valid license for for going online with " + this.DtmDeviceName);
					break;
			}
		}

		public virtual void Handle_OnLicenseServerLost()
		{
		}

		public virtual void Handle_OnLicenseStateChanged(bool bOldState, bool bNewState)
		{
		}

		public virtual enumLicenseStatus GetLicenseStatus()
		{
			enumLicenseStatus result = enumLicenseStatus.Hidden;
			if (License != null)
			{
				if ((License.DefaultLicense == true && License.OnlineLicense == true) ||
					(License.DefaultLicense == true && License.OnlineLicense == true && License.DemoLicense == true) ||
					(License.DefaultLicense == true && License.TestLicense == true) ||
					(License.DefaultLicense == true && License.TestLicense == true && License.DemoLicense == true) ||
					(License.DefaultLicense == true))
				{
					result = enumLicenseStatus.DefaultLicense;
				}
				else if ((License.TestLicense == true) ||
						(License.TestLicense == true && License.DemoLicense == true))
				{
					result = enumLicenseStatus.TestLicense;
				}
				else if ((License.OnlineLicense == true) ||
						(License.OnlineLicense == true && License.DemoLicense == true))
				{
					result = enumLicenseStatus.OnlineLicense;
				}
			}
			return result;
		}

		public virtual void ConfigureLicenseStatus()
		{
			if (_LicenseStatus != null)
			{
				switch (this.GetLicenseStatus())
				{
					case enumLicenseStatus.Hidden:
						_LicenseStatus.ShowStatus = false;
						_LicenseStatus.Text = string.Empty;
						break;
					case enumLicenseStatus.OnlineLicense:
						_LicenseStatus.ShowStatus = true;
						_LicenseStatus.Text = this.Resource.GetResourceLabel("__LICENSE", "__ONLINE_LICENSE_STATUS_LABEL");
						break;
					case enumLicenseStatus.TestLicense:
						_LicenseStatus.ShowStatus = true;
						_LicenseStatus.Text = this.Resource.GetResourceLabel("__LICENSE", "__TEST_LICENSE_STATUS_LABEL");
						break;
					case enumLicenseStatus.DefaultLicense:
						_LicenseStatus.ShowStatus = true;
						_LicenseStatus.Text = this.Resource.GetResourceLabel("__LICENSE", "__DEFAULT_LICENSE_STATUS_LABEL");
						break;
				}
			}
		}

		#endregion license handling

		#region old TM module helper functions

		/// <summary>
		/// Derived from CWBaseDTM and called after IFdtDTM::Config
		/// Parse user data from TopologyMapper, set LicenseType from UserInfo and call LicenseCheck which is standard license check from GenericBase
		/// </summary>
		/// <param name="userInfo">FDT User Info</param>
		/// <returns>True, if successfull, otherwise false</returns>
		protected virtual bool HandleIDtm_Config(string userInfo)
		{
			if (Tracer.IsEnabled)
			{
				Tracer.TraceIn();
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.AVERAGED, userInfo);
			}

			string userName = "";
			USERLEVEL userLevel = USERLEVEL.USER_LEVEL_OBSERVER;
			string loginLocation = "";
			System.DateTime loginTime = new DateTime(2000,1,1,0,0,0);
			string projectName = "";
			bool administrator = false;
			bool oemService = false;

			try
			{
				GenericBase.BaseClasses.Xml.XmlSeeker seeker = new GenericBase.BaseClasses.Xml.XmlSeeker(userInfo);
				// UserLevel
				XmlNode tmpNode = seeker.SelectSingleNode(@"//x:FDT/x:FDTUserInformation/@userLevel");
				if (tmpNode != null)
				{
					switch (tmpNode.Value.ToUpper())
					{
						case "OBSERVER":
							userLevel = USERLEVEL.USER_LEVEL_OBSERVER;
							break;
						case "OPERATOR":
							userLevel = USERLEVEL.USER_LEVEL_OPERATOR;
							break;
						case "MAINTENANCE":
						case "MAINTENENCE":
							userLevel = USERLEVEL.USER_LEVEL_MAINTENENCE;
							break;
						case "PLANNINGENGINEER":
							userLevel = USERLEVEL.USER_LEVEL_PLANNING_ENGINEER;
							break;
					}

					// Administrator
					tmpNode = seeker.SelectSingleNode(@"//x:FDT/x:FDTUserInformation/@administrator");
					if (tmpNode != null)
					{
						if (System.Convert.ToUInt32(tmpNode.Value) == 1)
							administrator = true;
					}
                    // OEMService
                    tmpNode = seeker.SelectSingleNode(@"//x:FDT/x:FDTUserInformation/@oemService");
                    if (tmpNode != null)
                    {
                        if (System.Convert.ToUInt32(tmpNode.Value) == 1)
                            oemService = true;
                    }
				}
				else
				{
					Tracer.Error(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
						"IDtm_Config UserLevel information not found! -> Setting UserLevel to Observer");
					userLevel = USERLEVEL.USER_LEVEL_OBSERVER;
				}
				
				// UserName
				tmpNode = seeker.SelectSingleNode(@"//x:FDT/x:FDTUserInformation/@userName");
				if (tmpNode != null)
				{
					userName = tmpNode.Value;
				}
				else
				{
					Tracer.Error(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
						"IDtm_Config UserName information not found!");
				}

				// Login Location
				tmpNode = seeker.SelectSingleNode(@"//x:FDT/x:FDTUserInformation/@loginLocation");
				if (tmpNode != null)
				{
					loginLocation = tmpNode.Value;
				}

				// LoginTime
				tmpNode = seeker.SelectSingleNode(@"//x:FDT/x:FDTUserInformation/@loginTime");
				if (tmpNode != null)
				{
					string strDate = tmpNode.Value;
					loginTime = new System.DateTime(System.Convert.ToInt32(strDate.Substring(0,4)),
						System.Convert.ToInt32(strDate.Substring(5,2)),System.Convert.ToInt32(strDate.Substring(8,2)),
						System.Convert.ToInt32(strDate.Substring(11,2)),System.Convert.ToInt32(strDate.Substring(14,2)),System.Convert.ToInt32(strDate.Substring(17,2)));
				}
				
				// Projektname 
				tmpNode = seeker.SelectSingleNode(@"//x:FDT/x:FDTUserInformation/@projectName");
				if (tmpNode != null)
				{
					projectName = tmpNode.Value;
				}
			}
			catch (Exception e)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, e);
			}
			
			if(Tracer.IsEnabled && Tracer.CheckTraceLevel(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.AVERAGED))
			{
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.AVERAGED, "Setting UserInfo: ");
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.AVERAGED, "[Name:" + userName + "]");
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.AVERAGED, "[Login Location:" + loginLocation + "]");
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.AVERAGED, "[LoginTime:" + loginTime.ToString() + "]");
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.AVERAGED, "[ProjectName:" + projectName + "] ");
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.AVERAGED, "[Administrator:" + administrator.ToString() + "] ");
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.AVERAGED, "[OEMService:" + oemService.ToString() + "] ");
			}

			// Creating UserInfo structure and tell this structure to BusinessObject
			this.UserInfo = new GenericBase.BaseClasses.UserInfo(userName, userLevel, loginLocation, loginTime, projectName, administrator,oemService);
			this.BOModule.SetUserLevel(userLevel);
						
			// dtm supports license
			bool licenseStatus = CheckLicense(DtmDeviceName);
			
			if (!licenseStatus)
			{
				OperationNotLicensed(LICENSE_OPERATION.INSTANTIATION);				
			}

			Tracer.TraceOut();
			return licenseStatus;
		}

		/// <summary>
		/// Derived from CWBaseDTM and called after IFdtDTM::Environment
		/// Save the reference to the IFdtContainer
		/// </summary>
		/// <param name="systemTag"></param>
		/// <param name="container">Structure with Project Information, Handlers etc.</param>
		/// <returns>True, if successfull, otherwise false</returns>
		protected bool HandleIDtm_Environment(string systemTag, IFdtContainer container)
		{
			Tracer.TraceIn();
			if(Tracer.IsEnabled)
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.AVERAGED, systemTag);
			this.SystemTag = systemTag;
			this.FdtContainer = container;
			
			if(FdtContainer != null)
				this.XMLSchemaPath = FdtContainer.GetXmlSchemaPath();
			bool bReturn = (SystemTag != "" && FdtContainer != null);
			Tracer.TraceOut();
			return bReturn;
		}

		/// <summary>
		/// Derived from CWBaseDTM and called after IFdtDTM2::Environment2
		/// </summary>
		/// <param name="systemTag"></param>
		/// <param name="container">Structure with Project Information, Handlers etc.</param>
		/// <param name="frameinfo">Information about the hosting frame</param>
		protected virtual void HandleIDtm2_Environment2(string systemTag, IFdtContainer container, string frameinfo)
		{
		}

		/// <summary>
		/// Derived from CWBaseDTM and called after IFdtDTM2::SetSystemGuiLabel
		/// </summary>
		/// <param name="systemGuiLabel"></param>
		/// <returns>True, if successfull, otherwise false</returns>
		protected virtual bool HandleIDtm2_SetSystemGuiLabel(string systemGuiLabel)
		{
			return true;
		}

		#endregion

		/// <summary>
		/// Called after IDtm/GetFunctions was called. 
		/// This method fills the functinos xml-structure (or creates it new at first call)
		/// </summary>
		/// <param name="operationState">current OperationState</param>
		/// <param name="FktInfo">support functions</param>
		/// <returns>True, if successfull, otherwise false</returns>
		protected virtual bool HandleIDtm_GetFunctions(string operationState, ref string FktInfo)
		{
			Tracer.TraceIn();
			if(Tracer.IsEnabled)
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.AVERAGED, "OperationState: " + operationState);
			_OperationState = operationState;

			FktInfo = Functions.GetFunctionInfo();

			if(Tracer.IsEnabled)
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.AVERAGED, FktInfo);
			Tracer.TraceOut();
			return true;
		}

		/// <summary>
		/// Called after IDtm/SetCommunication is called
		/// </summary>
		/// <param name="communication">Communication interface provided by the frame</param>
		/// <returns>True, if successfull, otherwise false</returns>
		protected abstract bool HandleIDtm_SetCommunication(IFdtCommunication communication);

		/// <summary>
		/// Called after IDtmInformation/GetInformation is called
		/// </summary>
		/// <param name="DtmInfo">FDT Information about this DTM and the device it describes</param>
		protected abstract void HandleIDtmInformation_GetInformation(ref GenericBase.BaseClasses.InformationInfo DtmInfo);

		/// <summary>
		/// Called when the parameters of the DTM have to be calculated
		/// </summary>
		/// <param name="ParameterInfo">Parameters to fill</param>
		/// <returns>True, if successfull, otherwise false</returns>
		protected abstract bool CalculateParameters(ref GenericBase.BaseClasses.ParameterInfo ParameterInfo);

		/// <summary>
		/// Called after IDtmParameter/InitNew is called
		/// </summary>
		/// <param name="deviceType">Type of device that should be configured in DTM</param>
		/// <returns>True, if successfull, otherwise false</returns>
		protected virtual bool HandleIDtm_InitNew(string deviceType)
		{
			Tracer.TraceIn();
			if(Tracer.IsEnabled)
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.AVERAGED, deviceType);

			bool bReturn = false;

			this._DeviceType = deviceType;

			GenericBase.BaseClasses.Xml.XmlSeeker seeker = new GenericBase.BaseClasses.Xml.XmlSeeker(deviceType);
			XmlNode tmpNode = seeker.SelectSingleNode(@"//x:FDT/fdt:DtmDeviceType/fdt:VersionInformation/@name");
			if (tmpNode != null)
			{
				this.DtmDeviceName = tmpNode.Value;
				bReturn = true;
			}

			try
			{
                bReturn = bReturn & InitializeChannels(DtmDeviceName);

			}
			catch (Exception e)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.GENERICBASE,
					"Exception within handling of InitNew", e);
				bReturn = false;
			}
			Tracer.TraceOut();
			return bReturn;
		}

		/// <summary>
		/// Building block for 'InvokeFunction' mechanism. You should override this method in order to process
		/// functions and support InvokeFunction
		/// </summary>
		/// <param name="invokeId">InvokeId</param>
		/// <param name="functionId">Function-Number of method to be invoked</param>
		/// <param name="functionCall">XML Document with parameter (FdtXmlDocument)</param>
		/// <returns></returns>
		/// <remarks>Whenever a function method as public void SetIP( string ip ); is to be supported which is incoked InvokeId and functionId(e.g. 123123234),
		/// and parameters, then the InvokeFunctionRpdXpd method should identify this functionId, extracts the ip-parameter from FdtXmlDocument, and 
		/// calls SetIP.
		/// If function was handled, it should return true, otherwise false</remarks>
		protected virtual bool HandleIDtm_InvokeFunctionRequest(string invokeId, long functionId, string functionCall)
		{
			if (Tracer.IsEnabled)
			{
				Tracer.TraceIn();
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.AVERAGED,
					"InvokeId:" + invokeId + "   FunctionId:" + functionId.ToString() +
					"   FunctionCall:" + functionCall);
				Tracer.Error(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
					"IDtm_InvokeFunctionRequest not yet supported! You have to override HandleIDtm_InvokeFunctionRequest to handle non-GUI functions!"
					);
			}

			bool bReturn = false;

			if (Tracer.IsEnabled)
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.AVERAGED,
					"HandleIDtm_InvokeFunctionRequest returns " + bReturn.ToString());
			Tracer.TraceOut();
			return bReturn;
		}
		
		/// <summary>
		/// Called after IDtm/PrepareToDelete was called
		/// </summary>
		/// <returns>True, if successfull, otherwise false</returns>
		protected virtual bool HandleIDtm_PrepareToDelete()
		{
			Tracer.TraceIn();
			// nothing to do (support only) or we say yes is done.
			bool bReturn = true;

			if (Tracer.IsEnabled)
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.AVERAGED,
					"HandleIDtm_PrepareToDelete returns " + bReturn.ToString());
			Tracer.TraceOut();
			return bReturn;
		}

		/// <summary>
		/// Called after IDtm/PrepareToRelease was called
		/// </summary>
		/// <returns>True, if successfull, otherwise false</returns>
		protected virtual bool HandleIDtm_PrepareToRelease()
		{
			Tracer.TraceIn();
			// nothing to do (support only) or we say yes is done.
			bool bReturn = true;

			try
			{
				if (!this.ActiveX.CloseAllActiveXControls())
					this.OnPreparedToRelease();
			}
			catch (System.Exception ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
			}

			UncheckLicense();		// remove entry in AssemblyCatalog (not needed but saves memory)

			if (Tracer.IsEnabled)
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.AVERAGED,
					"HandleIDtm_PrepareToRelease returns " + bReturn.ToString());
			Tracer.TraceOut();
			return bReturn;
		}

		/// <summary>
		/// Called after IDtm/PrepareToReleaseCommunication was called
		/// </summary>
		/// <returns>True, if successfull, otherwise false</returns>
		/// <remarks>You should overwrite this method to implement UI 
		/// components (Progress-bar), which should work asynchronously 
		/// and may be executed before DTM is released (in other thread).
		/// Whenever you have done so, call GenericDTM.OnPareparedToReleaseCommunication()
		/// afterwards to signal that you are now ready releasing.
		/// Shouldn't be longer than 10 Seconds!
		/// </remarks>
		protected virtual bool HandleIDtm_PrepareToReleaseCommunication()
		{
			Tracer.TraceIn();
			// nothing to do (support only) or we say yes is done.
			bool bReturn = true;

			OnProgressTimer.Change(2500, 2500);

			if (Tracer.IsEnabled)
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.AVERAGED,
					"HandleIDtm_PrepareToReleaseCommunication returns " + bReturn.ToString());
			Tracer.TraceOut();
			return bReturn;
		}

		/// <summary>
		/// Called after IDtm/HandleIDtm_PrivateDialogEnabled was called
		/// </summary>
		/// <param name="enabled">if PrivateDialog is enabled</param>
		/// <returns>True, if successfull, otherwise false</returns>
		protected virtual bool HandleIDtm_PrivateDialogEnabled(bool enabled)
		{
			Tracer.TraceIn();
			if (Tracer.IsEnabled)
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.AVERAGED,
					"PrivateDialogEnabled is " + enabled.ToString());
			IsPrivateDialogEnabled = enabled;
			Tracer.TraceOut();
			return true;
		}

		/// <summary>
		/// Called after IDtm/ReleaseCommunication was called
		/// Remove internal communication instance
		/// </summary>
		/// <remarks>
		/// Submodule CommModules should be disconnected and released with cleanups, 
		/// which should happen in ReleaseComponents()
		/// </remarks>
		/// <returns>True, if successfull, otherwise false</returns>
		/// <seealso cref="ReleaseComponents()"/>
		protected virtual bool HandleIDtm_ReleaseCommunication()
		{
			bool bReturn = true;
			Tracer.TraceIn();

			this.FdtCommunication = null;

			if (Tracer.IsEnabled)
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.AVERAGED,
					"HandleIDtm_ReleaseCommunication returns " + bReturn.ToString());
			Tracer.TraceOut();
			return bReturn;
		}
		
		/// <summary>
		/// Called after IDtmParameter/GetParameters is called.
		/// Should provide the FDTInformation of the device, maybe even FDTParameter if data is available online or offline.
		/// </summary>
		/// <param name="parameterPath">Path to a particular field, denoted by "." as seperator, "USER" contains UserData,
		/// "*" is valid wildcard, "FDT" as 1 element path is accepted as only parameter.</param>
		/// <param name="Parameters">FDT Parameters</param>
		/// <returns>True, if successfull, otherwise false</returns>
		protected virtual bool HandleIDtmParameter_GetParameters(string parameterPath, ref string Parameters)
		{
			Tracer.TraceIn();
			Tracer.TraceOut();
			return false;
		}

		/// <summary>
		/// Called after IDtmParameter/SetParameters was called
		/// </summary>
		/// <param name="parameterPath">Path to a particular field, denoted by ".",
		/// "USER" contains UserData, "*" is valid wildcard</param>
		/// <param name="FdtXmlDocument">FDT Parameters</param>
		/// <returns>True, if successfull, otherwise false</returns>
		protected virtual bool HandleIDtmParameter_SetParameters(string parameterPath, string FdtXmlDocument)
		{
			bool bReturn = false;

			Tracer.TraceIn();

			if (UserInfo.UserLevel != USERLEVEL.USER_LEVEL_OBSERVER)
			{
				GenericBase.BaseClasses.Xml.XmlSeeker seeker = new GenericBase.BaseClasses.Xml.XmlSeeker(FdtXmlDocument);
				XmlNode TagNode = seeker.SelectSingleNode(@"//x:FDT/x:DtmDevice/@fdt:tag");

				if (TagNode != null)
				{
					if (this.Parameter != null)
					{
						if (this.Parameter.Tag != TagNode.InnerText)
						{
							if (Tracer.IsEnabled)
								Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
									"TAG changed old: " + this.Parameter.Tag + " new: " + TagNode.InnerText);
							this.Parameter.SetTransientValidModified();
						}
						this.Parameter.Tag = TagNode.InnerText;
					}

					bReturn = BOModule.ImportVariables(seeker, Configuration.ExportMode);
				}
			}
			else
			{
				if (Tracer.IsEnabled)
					Tracer.Error(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
						"SetParameters: Cannot write parameters if Userlevel is Observer");
			}
			
			Tracer.TraceOut();
			return bReturn;
		}

		/// <summary>
		/// called from GetDeviceIdentificationInformation. 
		/// Can be overwritten to provide identifyinformation in requested format protocolId
		/// </summary>
		/// <param name="request">format desired</param>
		/// <param name="protocolId">protocol id requested</param>
		/// <returns>Deviceidentification information</returns>
		protected virtual string HandleIDtmInformation2_GetDeviceIdentificationInformation(string request, string protocolId)
		{
			return "";
		}

		/// <summary>
		/// Called after IDtmActiveXInformation/IDtmActiveXInformation_GetActiveXGuid was called
		/// </summary>
		/// <param name="functionCall">FDT function call</param>
		/// <param name="iFunctionId">function id</param>
		/// <param name="Guid">ActiveX-Guid of function</param>
		/// <returns>True, if successfull, otherwise false</returns>
		protected virtual bool HandleIDtmActiveXInformation_GetActiveXGuid(string functionCall, int iFunctionId, ref string Guid)
		{
			Tracer.TraceIn();
			
			bool bReturn = false;
			string funcActiveXModule;
			if (this.Functions.IsFunctionAvailable(iFunctionId, true, out funcActiveXModule))
			{
				if (funcActiveXModule == "")
				{
					// GUIContainer
					bReturn = this.Components.GetGUIContainerGuid(iFunctionId, ref Guid);
					if (!bReturn)
					{
						Guid = Configuration.ContainerGuid;		// guess what the bad container might do
						if (Guid != "DCC7F374-2488-4936-898F-515F7077C09F")
						{
							RegistryKey childKey = Registry.CurrentUser.CreateSubKey(@"Software\ZenbeFen\GuiContainer\" + Configuration.ContainerProgId);
							childKey.SetValue("Width", Configuration.ContainerWidth);
							childKey.SetValue("Height", Configuration.ContainerHeight);
						}
						bReturn = true;
					}
				}
				else
				{
					// our own ActiveXModule
					System.Type typeFromProgID = null;
					typeFromProgID = System.Type.GetTypeFromProgID(funcActiveXModule, false);
					if (typeFromProgID != null)
					{
						Guid = typeFromProgID.GUID.ToString();
						bReturn = true;
					}
				}
			}
			Tracer.TraceOut();
			return bReturn;
		}

		/// <summary>
		/// Called after IDtmActiveXInformation/IDtmActiveXInformation_GetActiveXProgId was called
		/// </summary>
		/// <param name="functionCall">FDT function call</param>
		/// <param name="iFunctionId">function id</param>
		/// <param name="ProgId">ActiveX ProgId</param>
		/// <returns>True, if successfull, otherwise false</returns>
		protected virtual bool HandleIDtmActiveXInformation_GetActiveXProgId(string functionCall, int iFunctionId, ref string ProgId)
		{
			Tracer.TraceIn();

			bool bReturn = false;
			if (this.Functions.IsFunctionAvailable(iFunctionId, true, out ProgId))
			{
				if (ProgId == "")
				{
					// GUIContainer
					bReturn = this.Components.GetGUIContainerProgId(iFunctionId, ref ProgId);
					if (!bReturn)
					{
						ProgId = Configuration.ContainerProgId;
						if (ProgId != "CWGUICONTAINER.GUIContainer7")
						{
							RegistryKey childKey = Registry.CurrentUser.CreateSubKey(@"Software\ZenbeFen\GuiContainer\" + Configuration.ContainerProgId);
							childKey.SetValue("Width", Configuration.ContainerWidth);
							childKey.SetValue("Height", Configuration.ContainerHeight);
						}
						bReturn = true;
					}
				}
				else
					bReturn = true;
			}
			Tracer.TraceOut();
			return bReturn;
		}
	
		#region <EVENTS>

		/// <summary>
		/// Called after IFdtEvents/OnChildParameterChanged is called
		/// </summary>
		/// <param name="systemTag"></param>
		/// <returns></returns>
		protected virtual bool HandleIFdtEvents_OnChildParameterChanged(string systemTag)
		{
			Tracer.TraceIn();
			Tracer.TraceOut();
			return true;
		}
		
		/// <summary>
		/// Called after IFdtEvents/OnLockDataSet is called
		/// </summary>
		/// <param name="systemTag"></param>
		/// <param name="userName"></param>
		/// <returns></returns>
		protected virtual bool HandleIFdtEvents_OnLockDataSet(string systemTag, string userName)
		{
			Tracer.TraceIn();
			object obj = _SyncLocking;
			Monitor.Enter(obj);
			try
			{
				_iIsDatasetLocked++;
				this.BOModule.LockDataset();
			}
			finally
			{
				Monitor.Exit(obj);
			}
			Tracer.TraceOut();
			return true;
		}

		/// <summary>
		/// Called after IFdtEvents/OnParameterChanged is called
		/// </summary>
		/// <param name="systemTag"></param>
		/// <param name="parameter"></param>
		protected virtual void HandleIFdtEvents_OnParameterChanged(string systemTag, string parameter)
		{
			Tracer.TraceIn();

			if (UserInfo.UserLevel != USERLEVEL.USER_LEVEL_OBSERVER)
			{				
				GenericBase.BaseClasses.Xml.XmlSeeker Seeker = new GenericBase.BaseClasses.Xml.XmlSeeker(parameter);
				XmlNode TagNode = Seeker.SelectSingleNode(@"//x:FDT/x:DtmDevice/@fdt:tag");

				if (TagNode != null && Parameter != null)
				{
					this.Parameter.Tag = TagNode.InnerText;		
				}

				this.BOModule.ImportVariables(Seeker, this.Configuration.ExportMode);
			}
			else
			{
				if (this.Tracer.IsEnabled)
					Tracer.Error(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
						"SetParameters: Cannot write parameters if Userlevel is Observer");
			}
			Tracer.TraceOut();
		}

		/// <summary>
		/// Called after IFdtEvents/OnUnlockDataSet is called
		/// </summary>
		/// <param name="systemTag"></param>
		/// <param name="userName"></param>
		/// <returns></returns>
		protected virtual bool HandleIFdtEvents_OnUnlockDataSet(string systemTag, string userName)
		{
			Tracer.TraceIn();
			object obj = _SyncLocking;
			Monitor.Enter(obj);
			try
			{
				_iIsDatasetLocked--;
				this.BOModule.UnlockDataset();
			}
			finally
			{
				Monitor.Exit(obj);
			}
			Tracer.TraceOut();
			return true;
		}	

		#endregion	

		#region <DOCUMENTATION>

		/// <summary>
		/// Called after IDtmDocumentation/GetDocumentation is called
		/// </summary>
		/// <param name="strXMLFDTFunctionCall">Structure with documentation parameters</param>
		/// <param name="functionId">Id of function that is to be called (only if action == action_READ)</param>
		/// <param name="strXMLFDTDocumentation">FDT documentation</param>
		/// <returns>True if success, otherwise false</returns>
		protected virtual bool HandleIDtmDocumentation_GetDocumentation(
			string strXMLFDTFunctionCall,
			int functionId, 
			ref string strXMLFDTDocumentation)
		{
			return false;
		}

		#endregion

		#region <CHANNEL>

		/// <summary>
		/// Called after IDtmChannel/GetChannels is called
		/// </summary>
		/// <param name="ChannelCollection">Pointer to IFdtChannelCollection</param>
		/// <returns></returns>
		protected virtual bool	HandleIDtmChannel_GetChannels(ref IFdtChannelCollection ChannelCollection)
		{
			return false;
		}
		
		#endregion <CHANNEL>
        #region <Functions>
		/// <summary>
		/// Called when FunctionInfo-Table has to be calculated or updated (f.e. after change of descriptors
		/// In the default implementation, the call will be forwarded to the included  components implementing IUICallHandler,
		/// IFDT_Version1 and IOperationServices.
		/// Usually, this method should call the parents method so it will be processed in the Facilities also
		/// (Services and Handlers).
		/// </summary>
		/// <param name="FuncInfo">Function information to fill</param>
		/// <returns></returns>
		protected virtual bool CalculateFunctions(ref FunctionInfo FuncInfo)
		{
            Components.GetFunctions(ref FuncInfo);
			return true;
		}

		public bool RecalculateFunctions(bool bTriggerFrame)
		{
			Tracer.TraceIn();
			
			if (_FunctionInfo != null)
			{
				this._FunctionInfo.Release();
				_FunctionInfo = null;
			}

			_FunctionInfo = new FunctionInfo(this);
			CalculateFunctions(ref _FunctionInfo);

			bool rc = (!bTriggerFrame || this.Events.OnFunctionChanged());

			Tracer.TraceOut();
			return rc;
		}

		#endregion

		/// <summary>
		/// Called from background worker thread when the DTM was released after user request
		/// Activate UI after cleanups performed in ReleaseComponents() to prevent crashes
		/// </summary>
		public void OnPreparedToRelease()
		{
			Tracer.TraceIn();
			// Activate UI after cleanups performed in "ReleaseComponents()" - this will
			// prevent all those ugly crashes
			GenericBase.BaseClasses.ThreadUtil.FireAndForget(new AsyncVoid(AsyncOnPreparedToRelease), null);
			Tracer.TraceOut();
		}

		private void AsyncOnPreparedToRelease()
		{
			Tracer.TraceIn();
			System.Threading.Thread.Sleep(0);
			try
			{
				if (
					(this.CurrentState == FDT_STATE.CONFIGURED) ||
					(this.CurrentState == FDT_STATE.NEWENABLED) ||
					(this.CurrentState == FDT_STATE.DESTROYED)
					)
				{
					this.Events.OnPreparedToRelease();
					this.SetState(FDT_STATE.ZOMBIE);
					this.ReleaseComponents();
				}	
			}
			catch (System.Exception e)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, e);
			}
		}

		internal bool OnPreparedToReleaseCommunication()
		{
			Tracer.TraceIn();
			bool bReturn = false;
			// signal that we are ready;
			// we can now demand to unlink ourselves from the topology graph
			if (this.ReleaseCommSignaled)
			{
				// Graph can disconnect us if this is now TRUE
				this.ReleasingComm = true;
				this.ReleaseCommSignaled = false;
				this.OnProgressTimer.Change(-1, -1);
				this.Events.OnPreparedToReleaseCommunication();
			}
			Tracer.TraceOut();
			return bReturn;
		}

		/// <summary>
		/// Called from background worker thread when the DTM Parameter changed
		/// </summary>
		/// <param name="bTriggerFrame">Repaint function summary in main frame</param>
		public bool OnParameterChanged(bool bTriggerFrame)
		{
			Tracer.TraceIn();
			string strParam = "";
			if (!this.HandleIDtmParameter_GetParameters("FDT", ref strParam))
			{
				if(this._Parameter != null)
					strParam = this._Parameter.GetParameterInfo();
				else
					strParam = @"<?xml version=""1.0"" ?><FDT></FDT>";
			}
			bool rc = (!bTriggerFrame || this.Events.OnParameterChanged(strParam));

			Tracer.TraceOut();
			return rc;
		}
			
		#region IDTM Functions

		/// <summary>
		/// Asks the DTM for all available functions
		/// </summary>
		/// <param name="operationState">current operationstate</param>
		/// <returns>xml-document with function-summary</returns>
		public string GetFunctions(string operationState)
		{		
			Tracer.TraceIn();
			string strFktInfo = "";
			try
			{
				// check if current state is valid for this call
				if ((this.CurrentState == FDT_STATE.RUNNING) ||
					(this.CurrentState == FDT_STATE.CONFIGURED) ||
					(this.CurrentState == FDT_STATE.GOINGOFFLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE_VALIDATING) ||
					(this.CurrentState == FDT_STATE.GOINGONLINE) ||
					(this.CurrentState == FDT_STATE.COMMUNICATIONSET))
				{
					// Getting function string
					if(!this.HandleIDtm_GetFunctions(operationState, ref strFktInfo) || strFktInfo == "")
					{
						strFktInfo = @"<?xml version=""1.0"" ?>" +
							@"<FDT xmlns=""x-schema:DTMFunctionsSchema.xml"" xmlns:fdt=""x-schema:FDTDataTypesSchema.xml""" +
							@" xmlns:appId=""x-schema:FDTApplicationIdSchema.xml"" >" + "\t\t" +
							@"<Functions label=""Functions"" fdt:name="""" help=""""/>"  +
							@"</FDT>";						
					}
					if (Tracer.IsEnabled)
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.FREQUENTLY,
							"GetFunctions: " + strFktInfo);
				}
			}
			catch(System.Exception ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
			}
			Tracer.TraceOut();
			return strFktInfo;
		}

		/// <summary>
		/// Sets a new Language-id
		/// </summary>
		/// <param name="languageId">new LanguageId</param>
		/// <returns></returns>
		public bool SetLanguage(int languageId)
		{
			Tracer.TraceIn();
			bool bReturn = false;
			try
			{
				// check if current state is valid for this call
				if ((this.CurrentState == FDT_STATE.RUNNING) ||
					(this.CurrentState == FDT_STATE.CONFIGURED) ||
					(this.CurrentState == FDT_STATE.COMMUNICATIONSET) ||
					(this.CurrentState == FDT_STATE.GOINGOFFLINE) ||
					(this.CurrentState == FDT_STATE.GOINGONLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE_VALIDATING) ||
					(this.CurrentState == FDT_STATE.ONLINE) ||
					(this.CurrentState == FDT_STATE.NEWENABLED))
				{
					if (Parameter.IsSuppLanguage(languageId) == true)
					{
						bReturn = true;
						if (this.LanguageId != languageId)
						{
							if (Tracer.IsEnabled)
								Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.AVERAGED, "SetLanguage to " + languageId.ToString());						
							this.LanguageId = languageId;
							Delegates.OnLanguageIdChange(languageId);
							this.Events.OnFunctionChanged();
						}
						else
						{
							if (Tracer.IsEnabled)
								Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.AVERAGED,
									"Language is already set to " + languageId.ToString() + " -> no action");
						}
					}
					else
					{
						if (Tracer.IsEnabled)
							Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.AVERAGED,
								"Language is already set to " + languageId.ToString() + " -> no action");
					}
					ConfigureLicenseStatus();

					if (_LicenseStatus != null)
						_LicenseStatus.SetLicenseStatus();
				}
	
			}
			catch(System.Exception ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
			}
			Tracer.TraceOut();
			return bReturn;
		}

		public bool Config(string userInfo)
		{
			Tracer.TraceIn();
			bool bReturn = false;
			try
			{
				// check if current state is valid for this call
				if (this.CurrentState == FDT_STATE.RUNNING)
				{
					// check license for instantiation					
					if (!CheckLicense(DtmDeviceName))
					{
						OperationNotLicensed(LICENSE_OPERATION.INSTANTIATION);
					}
					else
					{
						ConfigureLicenseStatus();
						bReturn = HandleIDtm_Config(userInfo);
						if (bReturn)
							SetState(FDT_STATE.CONFIGURED);
					}					
				}
			}
			catch (System.Exception ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
			}
			Tracer.TraceOut();
			return bReturn;
		}

		public bool ReleaseCommunication()
		{
			Tracer.TraceIn();
			bool bReturn = false;
			try
			{
				// check if current state is valid for this call
				if (this.CurrentState == FDT_STATE.COMMUNICATIONSET)
				{
                    this.ReleaseCommSignaled = false;
                    if(this.CommModule != null)
                        this.CommModule.SetCommunication(null);
					bReturn = HandleIDtm_ReleaseCommunication();
					if (bReturn)
						this.SetState(FDT_STATE.CONFIGURED);
					ReleasingComm = false;
				}
			}
			catch (System.Exception ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
			}

			Tracer.TraceOut();
			return bReturn;
		}

		public bool PrepareToDelete()
		{
			Tracer.TraceIn();
			bool bReturn = false;
			try
			{
				// check if current state is valid for this call
				if (this.CurrentState == FDT_STATE.CONFIGURED)
				{
					bReturn = HandleIDtm_PrepareToDelete();
					if(bReturn)
						SetState(FDT_STATE.DESTROYED);
				}
			}
			catch (System.Exception ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
			}

			Tracer.TraceOut();
			return bReturn;
		}

		public bool InitNew(string deviceType)
		{
			Tracer.TraceIn();
			bool bReturn = false;
			try
			{
				// check if current state is valid for this call
				if (this.CurrentState == FDT_STATE.NEWENABLED)
				{
					bReturn = this.HandleIDtm_InitNew(deviceType);
					if (bReturn)
					{
						// if device is presented, then create module infrastructure
						if (this.BOModule != null)
						{
							// set calculated data for DTM that is read from connected device/deviced information
							try
							{
								this._Parameter = new GenericBase.BaseClasses.ParameterInfo(this);
								this.Parameter.SetStorageState = STORAGE_STATE.TRANSIENT;
								this.Parameter.SetDataSetState = DATASET_STATE.DEFAULT;
								BOModule.InitializeDataSet(DtmDeviceName);
								this.CalculateParameters(ref this._Parameter);
							}
							catch (System.Exception ex)
							{
								Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
								Events.OnErrorMessage("Error while initializing dataset: \n" + ex.Message);
							}
						}
						SetState(FDT_STATE.RUNNING);
					}
				}
			}
			catch (System.Exception ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
			}
			Tracer.TraceOut();
			return bReturn;
		}

		public bool PrepareToRelease()
		{
			Tracer.TraceIn();
			bool bReturn = false;
			try
			{
				// check if current state is valid for this call
				if ((this.CurrentState == FDT_STATE.NEWENABLED) ||
					(this.CurrentState == FDT_STATE.CONFIGURED) ||
					(this.CurrentState == FDT_STATE.DESTROYED))
				{
					if (!_bReleaseCalled)
					{
						_bReleaseCalled = true;

						if (FdtContainer != null)
						{
							try
							{
								if (Parameter != null && Parameter.StorageState == STORAGE_STATE.TRANSIENT)
								{
									// Save whatever data there is before quitting
									if (Tracer.IsEnabled)
										Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.GENERICBASE,
												GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
												"Sending SaveRequest");
									FdtContainer.SaveRequest(SystemTag);									
								}
							}
							catch (System.Exception ex)
							{
								Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, 
									"SaveRequest failed", ex);
							}
						}
						
						bReturn = this.HandleIDtm_PrepareToRelease();
						if (bReturn)
						{
							this.OnProgressTimer.Dispose();
							this.OnProgressTimer = null;
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
			}
			Tracer.TraceOut();
			return bReturn;
		}

		public bool Environment(string systemTag, IFdtContainer container)
		{
			Tracer.TraceIn();
			bool bReturn = false;
			try
			{
				// check if current state is valid for this call
				if ((this.CurrentState == FDT_STATE.NEWCREATED) ||
					(this.CurrentState == FDT_STATE.EXISTINGCREATED))
				{
					bReturn = this.HandleIDtm_Environment(systemTag, container);
					if (bReturn)
					{
						ArrayList arr = new ArrayList(3);
				        arr.Add("Waiting for releasing");
						arr.Add((short)10);
						arr.Add(false);
						OnProgressTimer = new System.Threading.Timer(new TimerCallback(this.StartOnProgress), arr, -1, -1);

						if (CurrentState == FDT_STATE.EXISTINGCREATED)
						{
							// set calculated data for DTM that is read from connected device/deviced information
							// connected devide is NOT needed (the data was deserialized in Load()
							this.CalculateParameters(ref this._Parameter);
							SetState(FDT_STATE.RUNNING);
						}
						else
						{
							SetState(FDT_STATE.NEWENABLED);
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
			}
			Tracer.TraceOut();
			return bReturn;
		}

		public bool PrepareToReleaseCommunication()
		{
			Tracer.TraceIn();
			bool bReturn = false;
			try
			{
				// check if current state is valid for this call
				if ((this.CurrentState == FDT_STATE.GOINGOFFLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE_VALIDATING) ||
					(this.CurrentState == FDT_STATE.GOINGONLINE) ||
					(this.CurrentState == FDT_STATE.COMMUNICATIONSET))
				{
					bReturn = this.HandleIDtm_PrepareToReleaseCommunication();
					if (bReturn)
					{
						bReturn = JobManager.QueueJob(new GenericBase.FdtStateMachine.FDTJob.clsFDTJobPrepareToReleaseCommunication(this.FdtJobExecuter));
					}
				}
			}
			catch (System.Exception ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
			}
			Tracer.TraceOut();
			return bReturn;
		}

		private bool PerformPrepareToReleaseCommunication()
		{
			bool bReturn = false;

			if ((this.CurrentState == FDT_STATE.GOINGOFFLINE) ||
				(this.CurrentState == FDT_STATE.ONLINE) ||
				(this.CurrentState == FDT_STATE.ONLINE_VALIDATING) ||
				(this.CurrentState == FDT_STATE.GOINGONLINE) ||
				(this.CurrentState == FDT_STATE.COMMUNICATIONSET))
			{
				this.ReleaseCommSignaled = true;
				if ((this.CurrentState == FDT_STATE.ONLINE) || (this.CurrentState == FDT_STATE.ONLINE_VALIDATING))
				{
					bReturn = this.CommModule.DisconnectRequest();
				}
				else if (this.CurrentState == FDT_STATE.COMMUNICATIONSET)
				{
					this.OnPreparedToReleaseCommunication();
				}
			}
			return bReturn;
		}

		public bool PrivateDialogEnabled(bool enabled)
		{
			Tracer.TraceIn();
			bool bReturn = false;
			try
			{
				// check if current state is valid for this call
				if ((this.CurrentState == FDT_STATE.CONFIGURED) ||
					(this.CurrentState == FDT_STATE.GOINGOFFLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE_VALIDATING) ||
					(this.CurrentState == FDT_STATE.GOINGONLINE) ||
					(this.CurrentState == FDT_STATE.COMMUNICATIONSET))
				{
					bReturn = HandleIDtm_PrivateDialogEnabled(enabled);
				}
			}
			catch (System.Exception ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
			}
			Tracer.TraceOut();
			return bReturn;
		}

		public bool SetCommunication(IFdtCommunication communication)
		{
			Tracer.TraceIn();
			bool bReturn = false;
			try
			{
				// check if current state is valid for this call
				if (this.CurrentState == FDT_STATE.CONFIGURED)
				{
					if (this.License == null || this.License.OnlineAllowed)
					{
						bReturn = HandleIDtm_SetCommunication(communication);
						if (bReturn)
						{
							// import communication interface to CWComm
							if (CommModule != null)
							{
								CommModule.SetCommunication(communication);
								SetState(FDT_STATE.COMMUNICATIONSET);

								if (CommModule.Configuration.DirectConnect || this.ActiveX.IsOnlineDialogOpened)
									CommModule.ConnectRequest();
							}
							else
							{
								bReturn = false;
							}
						}
					}
					else
					{
						Tracer.Error(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
							"Online operation is not licensed");
						OperationNotLicensed(LICENSE_OPERATION.ONLINE);
					}
				}
			}
			catch (System.Exception Ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, Ex);
			}

			Tracer.TraceOut();
			return bReturn;
		}

		public bool InvokeFunctionRequest(string invokeId, string functionCall)
		{
			Tracer.TraceIn();
			bool bReturn = false;

			try
			{
				// check if current state is valid for this call
				if ((CurrentState == FDT_STATE.CONFIGURED) ||
					(CurrentState == FDT_STATE.GOINGOFFLINE) ||
					(CurrentState == FDT_STATE.ONLINE) ||
					(CurrentState == FDT_STATE.ONLINE_VALIDATING) ||
					(CurrentState == FDT_STATE.GOINGONLINE) ||
					(CurrentState == FDT_STATE.COMMUNICATIONSET))
				{
					int iFunctionId = -1;
                    GenericBase.BaseClasses.Xml.XmlSeeker seeker = new GenericBase.BaseClasses.Xml.XmlSeeker(functionCall);
                    XmlNode tmpNode = seeker.SelectSingleNode(@"//x:FDT/x:FDTFunctionCall/@func:functionId");
					if (tmpNode != null)
                       iFunctionId = System.Convert.ToInt32(tmpNode.Value);

					bReturn = HandleIDtm_InvokeFunctionRequest(invokeId, iFunctionId, functionCall);
				}
			}
			catch (System.Exception ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
			}
			Tracer.TraceOut();
			return bReturn;
		}

		public bool SetParameters(string parameterPath, string FdtXmlDocument)
		{
			Tracer.TraceIn();
			bool bReturn = false;
			try
			{
				// check if current state is valid for this call
				if ((this.CurrentState == FDT_STATE.CONFIGURED) ||
					(this.CurrentState == FDT_STATE.GOINGOFFLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE_VALIDATING) ||
					(this.CurrentState == FDT_STATE.GOINGONLINE) ||
					(this.CurrentState == FDT_STATE.COMMUNICATIONSET))
				{
					// validate the document only if incoming validation is requested
					if ((this.CommModule.XMLConverter == null) ||
						(this.CommModule.XMLConverter.XmlValidater == null) ||
						(!this.CommModule.XMLConverter.XmlValidater.ValidateIncoming()) ||
						(this.CommModule.XMLConverter.XmlValidater.Validate(FdtXmlDocument)))
					{
						if (LockDataset())
						{
							try
							{
								bReturn = HandleIDtmParameter_SetParameters(parameterPath, FdtXmlDocument);
							}
							catch (System.Exception ex)
							{
								Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
							}
						}
						UnlockDataset();
					}
				}
			}
			catch (System.Exception ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
			}
			Tracer.TraceOut();
			return bReturn;
		}

		public string GetParameters(string parameterPath)
		{
			Tracer.TraceIn();
			string strParam = "";
			try
			{
				// check if current state is valid for this call
				if ((this.CurrentState == FDT_STATE.CONFIGURED) ||
					(this.CurrentState == FDT_STATE.GOINGOFFLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE_VALIDATING) ||
					(this.CurrentState == FDT_STATE.GOINGONLINE) ||
					(this.CurrentState == FDT_STATE.COMMUNICATIONSET))
				{
					// Getting information string					
					if(!this.HandleIDtmParameter_GetParameters(parameterPath, ref strParam) || strParam == "")
					{
						if(this._Parameter != null)
							strParam = this._Parameter.GetParameterInfo();
						else
							strParam = @"<?xml version=""1.0"" ?><FDT></FDT>";
					}
				}
			}
			catch (System.Exception ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
			}
			Tracer.TraceOut();
			return strParam;
		}

		/// <summary>
		/// Called after IDtmInformation/GetInformation() was called.
		/// Calls HandleIDtmInformation_GetInformation for user processing
		/// </summary>
		/// <returns>FDT Information about this DTM and the device it describes</returns>
		/// <seealso cref="HandleIDtmInformation_GetInformation"/>
		public string GetInformation()
		{
			Tracer.TraceIn();
			string strInfo = "";
			try
			{
				// check if current state is valid for this call
				if ((this.CurrentState == FDT_STATE.NEWENABLED) ||
					(this.CurrentState == FDT_STATE.RUNNING) ||
					(this.CurrentState == FDT_STATE.CONFIGURED) ||
					(this.CurrentState == FDT_STATE.GOINGOFFLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE_VALIDATING) ||
					(this.CurrentState == FDT_STATE.GOINGONLINE) ||
					(this.CurrentState == FDT_STATE.COMMUNICATIONSET))
				{
					// Getting information string
					if (this._DtmInformation == null)
						this._DtmInformation = new GenericBase.BaseClasses.InformationInfo(this._Environment2Called);
					try
					{
						this.HandleIDtmInformation_GetInformation(ref this._DtmInformation);
					}
					catch (System.Exception ex)
					{
						Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.GENERICBASE,
							"Call to HandleIDtmInformation_GetInformation threw exception", ex);
					}
					
					try
					{
						if (this._DtmInformation.IsInitialized == true)
							strInfo = this._DtmInformation.GetInformationInfo();
						else
							strInfo = @"<?xml version=""1.0"" ?><FDT></FDT>";
					}
					catch (System.Exception ex)
					{
						Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, 
							"Creating Information document failed", ex);
					}
				}
			}
			catch (System.Exception ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
			}
			Tracer.TraceOut();
			return strInfo;
		}

		public string GetActiveXProgId(string functionCall)
		{
			Tracer.TraceIn();
			string ProgId = "";
			try
			{
				// check if current state is valid for this call
				if ((this.CurrentState == FDT_STATE.RUNNING) ||
					(this.CurrentState == FDT_STATE.CONFIGURED) ||
					(this.CurrentState == FDT_STATE.GOINGOFFLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE_VALIDATING) ||
					(this.CurrentState == FDT_STATE.GOINGONLINE) ||
					(this.CurrentState == FDT_STATE.COMMUNICATIONSET))
				{
					int iFunctionId = -1;
                    GenericBase.BaseClasses.Xml.XmlSeeker seeker = new GenericBase.BaseClasses.Xml.XmlSeeker(functionCall);
                    XmlNode tmpNode = seeker.SelectSingleNode(@"//x:FDT/x:FDTFunctionCall/@func:functionId");
					if (tmpNode != null)
						iFunctionId = System.Convert.ToInt32(tmpNode.Value);

					if (!HandleIDtmActiveXInformation_GetActiveXProgId(functionCall, iFunctionId, ref ProgId))
						ProgId = "";
					if (Tracer.IsEnabled)
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
							"GetActiveXProgId for FunctionId " + iFunctionId.ToString() +
							": " + ProgId);
				}
			}
			catch (System.Exception ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
			}
			Tracer.TraceOut();
			return ProgId;
		}

		public string GetActiveXGuid(string functionCall)
		{
			Tracer.TraceIn();
			string strGuid = "";
			try
			{
				// check if current state is valid for this call
				if ((this.CurrentState == FDT_STATE.RUNNING) ||
					(this.CurrentState == FDT_STATE.CONFIGURED) ||
					(this.CurrentState == FDT_STATE.GOINGOFFLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE_VALIDATING) ||
					(this.CurrentState == FDT_STATE.GOINGONLINE) ||
					(this.CurrentState == FDT_STATE.COMMUNICATIONSET))
				{
					int iFunctionId = -1;
                    GenericBase.BaseClasses.Xml.XmlSeeker seeker = new GenericBase.BaseClasses.Xml.XmlSeeker(functionCall);
                    XmlNode tmpNode = seeker.SelectSingleNode(@"//x:FDT/x:FDTFunctionCall/@func:functionId");
					if (tmpNode != null)
						iFunctionId = System.Convert.ToInt32(tmpNode.Value);

					if (!HandleIDtmActiveXInformation_GetActiveXGuid(functionCall, iFunctionId, ref strGuid))
						strGuid = "";
					if (Tracer.IsEnabled)
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
							"GetActiveXGuid: " + strGuid);
				}
			}
			catch (System.Exception ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
			}
			Tracer.TraceOut();
			return strGuid;
		}

		public void OnLockDataSet(string systemTag, string userName)
		{
			Tracer.TraceIn();
			try
			{
				// check if current state is valid for this call
				if ((this.CurrentState == FDT_STATE.RUNNING) ||
					(this.CurrentState == FDT_STATE.CONFIGURED) ||
					(this.CurrentState == FDT_STATE.GOINGOFFLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE_VALIDATING) ||
					(this.CurrentState == FDT_STATE.GOINGONLINE) ||
					(this.CurrentState == FDT_STATE.COMMUNICATIONSET))
				{
					this.HandleIFdtEvents_OnLockDataSet(systemTag, userName);
				}
			}
			catch(System.Exception ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
			}
			Tracer.TraceOut();
		}

		public void OnParameterChanged(string systemTag, string parameter)
		{
			Tracer.TraceIn();
			try
			{
				// check if current state is valid for this call
				if ((this.CurrentState == FDT_STATE.RUNNING) ||
					(this.CurrentState == FDT_STATE.CONFIGURED) ||
					(this.CurrentState == FDT_STATE.GOINGOFFLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE_VALIDATING) ||
					(this.CurrentState == FDT_STATE.GOINGONLINE) ||
					(this.CurrentState == FDT_STATE.COMMUNICATIONSET))
				{
					this.HandleIFdtEvents_OnParameterChanged(systemTag, parameter);
				}
			}
			catch (System.Exception ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
			}
			Tracer.TraceOut();
		}			

		public bool OnUnlockDataSet(string systemTag, string userName)
		{
			Tracer.TraceIn();
			bool bReturn = false;
			try
			{
				// check if current state is valid for this call
				if ((this.CurrentState == FDT_STATE.RUNNING) ||
					(this.CurrentState == FDT_STATE.CONFIGURED) ||
					(this.CurrentState == FDT_STATE.GOINGOFFLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE_VALIDATING) ||
					(this.CurrentState == FDT_STATE.GOINGONLINE) ||
					(this.CurrentState == FDT_STATE.COMMUNICATIONSET))
				{
					bReturn = this.HandleIFdtEvents_OnUnlockDataSet(systemTag, userName);
				}
			}
			catch (System.Exception ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
			}
			Tracer.TraceOut();
			if (bReturn && this.Configuration.ExportMode == EXPORT.NOTHING)
                bReturn = !bReturn;
			return bReturn;
		}

		public void OnChildParameterChanged(string systemTag)
		{
			Tracer.TraceIn();
			try
			{
				// check if current state is valid for this call
				if ((this.CurrentState == FDT_STATE.RUNNING) ||
					(this.CurrentState == FDT_STATE.CONFIGURED) ||
					(this.CurrentState == FDT_STATE.GOINGOFFLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE_VALIDATING) ||
					(this.CurrentState == FDT_STATE.GOINGONLINE) ||
					(this.CurrentState == FDT_STATE.COMMUNICATIONSET))
				{
					this.HandleIFdtEvents_OnChildParameterChanged(systemTag);
				}
			}
			catch (System.Exception ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
			}
			Tracer.TraceOut();
		}

		public string GetDocumentation(string strXMLFDTFunctionCall)
		{
			Tracer.TraceIn();
			string strDoc = "";
			try
			{
				// Licensecheck for GetDocumentation
				if (License == null || License.PrintAllowed)
				{
					int iFunctionId = -1;
                    GenericBase.BaseClasses.Xml.XmlSeeker seeker = new GenericBase.BaseClasses.Xml.XmlSeeker(strXMLFDTFunctionCall);
                    XmlNode tmpNode = seeker.SelectSingleNode(@"//x:FDT/x:FDTFunctionCall/@func:functionId");
					if (tmpNode != null)
						iFunctionId = System.Convert.ToInt32(tmpNode.Value);

					if (!HandleIDtmDocumentation_GetDocumentation(strXMLFDTFunctionCall, iFunctionId, ref strDoc))
						strDoc = "";
				}
				else
				{
					Tracer.Error(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
						"Print operation is not licensed");
					OperationNotLicensed(LICENSE_OPERATION.PRINT);
					// Returning error message
					strDoc = this.CreateDocumentation("You don't have a valid license for printing", "", DATASET.OFFLINE);
				}
			}
			catch (System.Exception ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
				strDoc = "";
			}
			Tracer.TraceOut();
			return strDoc;
		}

		public Jigfdt.Fdt100.IFdtChannelCollection GetChannels()
		{
			IFdtChannelCollection tChannelCollection = null;
			try
			{
				// check if current state is valid for this call
				if ((this.CurrentState == FDT_STATE.RUNNING) ||
					(this.CurrentState == FDT_STATE.CONFIGURED) ||
					(this.CurrentState == FDT_STATE.GOINGOFFLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE_VALIDATING) ||
					(this.CurrentState == FDT_STATE.GOINGONLINE) ||
					(this.CurrentState == FDT_STATE.COMMUNICATIONSET))
				{
					if (!this.HandleIDtmChannel_GetChannels(ref tChannelCollection))
						tChannelCollection = this.ChannelCollection;
				}
			}
			catch (System.Exception ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
			}
			return tChannelCollection;
		}

		public ICWGUIConnector GetGuiConnector()
		{
			return this.HandlerICWGuiConnector_GetGuiConnector();
		}

		#endregion		

		/// <summary>
		/// Creates an xml documentation string (with optional module) for the DTM.
		/// This function preferrably is to be called by HandleIDtmDocumentation_GetDocumentation in
		/// respective GenericBase derived DTM class to get DTM Documentation. 
		/// (HandleIDtmDocumentation_GetDocumentation is called by GetDocumentation).
		/// </summary>
		/// <param name="strTitle">Title of the doc-table</param>
		/// <param name="strModule">Module for which documentation will be created</param>
		/// <param name="dataSet">Optional state: documentation will be shown for that particular dataset</param>
		/// <returns>Documentation string</returns>
		protected virtual string CreateDocumentation(
			string strTitle, 
			string strModule, 
			DATASET dataSet)
		{
			string strXMLFDTDocumentation = @"<?xml version=""1.0""?><FDT xmlns=""x-schema:DTMDocumentationSchema.xml"" xmlns:fdt=""x-schema:FDTDataTypesSchema.xml"" xmlns:dtmi=""x-schema:DTMInformationSchema.xml"" title=""" + 
			GenericBase.BaseClasses.BaseFunctions.XmlEscapeString(strTitle) + @""">";
			strXMLFDTDocumentation += 
				@"<fdt:VersionInformation name=""" + GenericBase.BaseClasses.BaseFunctions.XmlEscapeString(this.DtmDeviceName) + @""" ";
			if (this.Parameter != null)
			{
				strXMLFDTDocumentation +=
					@"vendor=""" + GenericBase.BaseClasses.BaseFunctions.XmlEscapeString(this.Parameter.Vendor) + @""" ";
				strXMLFDTDocumentation +=
					@"version=""" + GenericBase.BaseClasses.BaseFunctions.XmlEscapeString(this.Parameter.Version) + @""" ";
				strXMLFDTDocumentation +=
					@"date=""" + GenericBase.BaseClasses.BaseFunctions.XmlEscapeString(Parameter.Date.ToString("yyyy-MM-dd")) + @""" ";
				strXMLFDTDocumentation +=
					@"descriptor=""" + GenericBase.BaseClasses.BaseFunctions.XmlEscapeString(Parameter.Description) + @""" ";
			}
			strXMLFDTDocumentation += @"/>";
			strXMLFDTDocumentation += 
				@"<DocumentVariables fdt:name=""" + GenericBase.BaseClasses.BaseFunctions.XmlEscapeString(strTitle) + @""">";
			strXMLFDTDocumentation += this.BOModule.CreateDocumentation(strModule, dataSet);
			strXMLFDTDocumentation += @"</DocumentVariables>";
			strXMLFDTDocumentation += "</FDT>";
			return strXMLFDTDocumentation;
		}

		internal void ReadResources(System.Resources.ResXResourceReader resxml, ref Hashtable dict)
		{
			foreach (DictionaryEntry elem in resxml)
			{
				dict.Add(elem.Key, elem.Value);
			}
		}

		#region IPersistStreamInit Members

		public void GetClassID(out Guid pClassID)
		{
			Tracer.TraceIn();
			
			GuidAttribute attrInfo = Attribute.GetCustomAttribute(this.GetType(), typeof(GuidAttribute)) as GuidAttribute;			
			pClassID = new Guid(attrInfo.Value);
			
			Tracer.TraceOut();
		}

		public int IsDirty()
		{
			Tracer.TraceIn();
			int result = 0;
			Tracer.TraceOut();
			return result;
		}

		public void Load([In] UCOMIStream pstm)
		{
			Tracer.TraceIn();
			object obj = this._SyncPersistency;
			Monitor.Enter(obj);
			try 
			{
				IntPtr sizeRead = new System.IntPtr(0);
				int size;
				STATSTG ss;
				pstm.Stat(out ss, 1);
				size = System.Convert.ToInt32(ss.cbSize);
				if (Tracer.IsEnabled)
					Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
					"Persistent data length: " + size.ToString());
				byte[] PersistBuffer = new byte[size];
				pstm.Read(PersistBuffer, size, sizeRead);
				try
				{
					this.LoadPersistentData(PersistBuffer);
					SetState(FDT_STATE.EXISTINGCREATED);
				}
				catch (System.Exception ex)
				{
					Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, ex);
				}
			}
				finally 
			{
				Monitor.Exit(obj);
			}

			Tracer.TraceOut();
		}

		public virtual void Save([In] UCOMIStream pstm, [In, MarshalAs(UnmanagedType.Bool)] bool fClearDirty)
		{
			Tracer.TraceIn();
			object obj = this._SyncPersistency;
			Monitor.Enter(obj);
			try 
			{
				IntPtr sizeWritten = new System.IntPtr(0);

				if (!this._bPersistRead)
				{
					try
					{
						this.SavePersistentData(out this._PersistBuffer);
					}
					catch (System.Exception ex)
					{
						Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, ex);
					}
				}
				_bPersistRead = false;

				this.Parameter.SetStorageState = STORAGE_STATE.PERSISTENT;
				this.BOModule.DatasetChanged = false;
				if (Tracer.IsEnabled)
					Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
						"[IPersistStream::Save] LENGTH: " 
						+ this._PersistBuffer.GetLength(0).ToString());
				pstm.Write(this._PersistBuffer, this._PersistBuffer.GetLength(0), sizeWritten);
				this._PersistBuffer = null;

				// after saving parameter changed was sent allready (in HandleIDtmParameter_SetParameter)
				this.Events.OnParameterChanged(this.Parameter.GetParameterInfo());

				object objLock = _SyncLocking;
				Monitor.Enter(objLock);
				try 
				{
					if ((HasDatasetLock) && (_bIsSaveRequestSend))
					{
						// after saving save-request was sent already (in UnlockDataset)
						this._bIsSaveRequestSend = false;
						this._iHasDatasetLock--;
						if (_iHasDatasetLock == 0)
						{
							if (this.FdtContainer.UnlockDataSet(this.SystemTag) == true)
							{
								if (Tracer.IsEnabled)
									Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT,
										GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "Unlocking DataSet");
							}
							else
							{
								if (Tracer.IsEnabled)
									Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT,
										GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "Unlocking DataSet FAILED");
								Events.OnErrorMessage("ERROR! Cannot unlock database!");
							}
						}
					}
				}
				finally 
				{
					Monitor.Exit(objLock);
				}
			}
			finally 
			{
				Monitor.Exit(obj);
			}
			Tracer.TraceOut();
		}

		public void GetSizeMax(out long pcbSize)
		{
			Tracer.TraceIn();
			object obj = _SyncPersistency;
			Monitor.Enter(obj);
			try 
			{
				try
				{
					if (this.SavePersistentData(out this._PersistBuffer) == true)
						this._bPersistRead = true;
				}
				catch (System.Exception ex)
				{
					Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, ex);
				}
				pcbSize = this._PersistBuffer.Length;
			}
			finally 
			{
				Monitor.Exit(obj);
			}
			Tracer.TraceOut();
		}


		public void InitNew()
		{
			Tracer.TraceIn();
			SetState(FDT_STATE.NEWCREATED);
			Tracer.TraceOut();
		}

		#endregion

		/// <summary>
		/// Load persistent data to CWComm and CWBO.
		/// However, DTM specific header data is not passed to this metods
		/// because there might be a need for DTM to redefine
		/// the way the parameters are set
		/// </summary>
		/// <param name="ByteArray">Persistent data</param>
		/// <remarks>
		/// This version restores persistent data serialized in XmlResX format.
		/// </remarks>
		internal void LoadPersistentData(byte[] ByteArray)
		{
			// Prepare data stream for reading with ResXReader
			Tracer.TraceIn();

			MemoryStream fs = new MemoryStream(ByteArray, false);
			ResXResourceReader resxml = new ResXResourceReader(fs);
			Hashtable dict = new Hashtable();
			ReadResources(resxml, ref dict);

			DtmDeviceName = (string)GetEntry(dict, CINTERNALPERSISTPREFIX + "DtmDeviceName", "");
			_Parameter = new GenericBase.BaseClasses.ParameterInfo(this);

			Handle_LoadPersistentData(dict);

			CommModule.BusAddress = GetEntry(dict, CINTERNALPERSISTPREFIX + "BusAddress", "");

			resxml.Close();
			fs.Close();

			Parameter.Tag = System.Convert.ToString(GetEntry(dict, CINTERNALPERSISTPREFIX + "Tag", ""));
			switch (System.Convert.ToByte(GetEntry(dict, CINTERNALPERSISTPREFIX + "DataSetState",
				(byte)DATASET_STATE.INVALID_MODIFIED)))
			{
				case 0: Parameter.SetDataSetState = DATASET_STATE.DEFAULT; break;
				case 2: Parameter.SetDataSetState = DATASET_STATE.INVALID_MODIFIED; break;
				case 1: Parameter.SetDataSetState = DATASET_STATE.VALID_MODIFIED; break;
				case 3: Parameter.SetDataSetState = DATASET_STATE.ALL_DATA_LOADED; break;
				default: Parameter.SetDataSetState = DATASET_STATE.VALID_MODIFIED; break;
			}

			Parameter.SetStorageState = STORAGE_STATE.PERSISTENT;
			Tracer.TraceOut();
		}

		/// <summary>
		/// return the persistent data passed to a CWComm and CWBO.
		/// However, DTM specific header data is not passed to this metods
		/// because there might be a need for DTM to redefine the way the parameters are stored
		/// Returns the persistent data as byte-enumerator of all internal packages
		/// </summary>
		/// <param name="baBuffer">Persistent data</param>
		/// <returns>True, if successfull, otherwise false</returns>
		/// <remarks>
		/// This version serializes persistent data in XmlResX format.
		/// </remarks>
		private bool SavePersistentData(out byte[] baBuffer)
		{
			Tracer.TraceIn();
			bool bReturn = false;
			object obj = _SyncPersistency;
			Monitor.Enter(obj);
			try
			{
				if (Tracer.IsEnabled)
					Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
					"Collecting persistent data...");

				// Prepare data stream for reading; 
				ResXResourceWriter xmlres;
				MemoryStream fs = new MemoryStream();
				xmlres = new ResXResourceWriter(fs);

				xmlres.AddResource(CINTERNALPERSISTPREFIX + "DtmDeviceName", this.DtmDeviceName);
				xmlres.AddResource(CINTERNALPERSISTPREFIX + "BusAddress", this.CommModule.BusAddress);

				// if device is presented
				if (this._Parameter != null)
				{
					xmlres.AddResource(CINTERNALPERSISTPREFIX + "Tag", this.Parameter.Tag);
					xmlres.AddResource(CINTERNALPERSISTPREFIX + "DataSetState", (byte)this.Parameter.DataSetState);
				}

				if (License == null || License.SaveAllowed)
				{
					BOModule.SavePersistentData(xmlres);
					Handle_SavePersistentData(xmlres);
				}
				else
				{
					Tracer.Error(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
						"Save operation not licensed");
					OperationNotLicensed(LICENSE_OPERATION.SAVE);
				}
				
				xmlres.Close();
				fs.Close();
				baBuffer = fs.ToArray();
				bReturn = true;
			}
			finally 
			{
				Monitor.Exit(obj);
			}

			this.Tracer?.TraceOut();
			return bReturn;
		}

		internal Object GetEntry(Hashtable dict, string key, object defval)
		{
			if (!dict.Contains(key))
				return defval;
			return dict[key];
		}

		#region IPersistPropertyBag implementation

		protected internal virtual void Handle_LoadPersistentData(Hashtable dict)
		{
			// if device is presented, then create module infrastructure
			if (this.BOModule != null)
			{
				// set calculated data for DTM that is read from connected device/deviced information
				try
				{
					if (CurrentState == FDT_STATE.NOTLOADED)
						BOModule.InitializeDataSet(DtmDeviceName);
				}
				catch (System.Exception ex)
				{
					Events.OnErrorMessage("Error while initializing dataset: \n" + ex.Message);
				}
			}
			BOModule.LoadPersistentData(dict);

			InitializeChannels(DtmDeviceName);
			if(ChannelCollection != null)
				this.ChannelCollection.Load(dict);
		}

		protected internal virtual void Handle_SavePersistentData(ResXResourceWriter xmlres)
		{
			if(ChannelCollection != null)
				this.ChannelCollection.Save(xmlres);
		}

		void UCOMIPersistPropertyBag.Load(UCOMIPropertyBag pPropBag, UCOMIErrorLog pErrorLog)
		{
            Tracer?.TraceIn();
			object obj = _SyncPersistency;
			Monitor.Enter(obj);
			try
			{				
				object persistBuffer;
				pPropBag.Read("PersistentData", out persistBuffer, null);
				this.LoadPersistentData((byte[])persistBuffer);
				SetState(FDT_STATE.EXISTINGCREATED);
			}
			finally
			{
				Monitor.Exit(obj);
			}
            Tracer?.TraceOut();
        }

		void UCOMIPersistPropertyBag.Save(UCOMIPropertyBag pPropBag, bool fClearDirty, bool fSaveAllProperties)
		{
			Tracer?.TraceIn();
			object obj = _SyncPersistency;
			Monitor.Enter(obj);
			try
			{
				object persistentData;
				try
				{
					SavePersistentData(out _PersistBuffer);
					Parameter.SetStorageState = STORAGE_STATE.PERSISTENT;
					BOModule.DatasetChanged = false;
				}
				catch (System.Exception ex)
				{
					Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, ex);
					throw;
				}
				persistentData = _PersistBuffer;
				pPropBag.Write("PersistentData", ref persistentData);				
				_PersistBuffer = null;
			}
			finally
			{
				Monitor.Exit(obj);
			}
            Tracer?.TraceOut();
			// after saving parameter changed was sent allready (in HandleIDtmParameter_SetParameter)
			Events.OnParameterChanged(Parameter.GetParameterInfo());
			obj = _SyncLocking;
			Monitor.Enter(obj);
			try
			{
				if ((HasDatasetLock) && (_bIsSaveRequestSend))
				{
					// after saving save-request was sent already (in UnlockDataset)
					_bIsSaveRequestSend = false;
					this._iHasDatasetLock--;
					if (_iHasDatasetLock == 0)
					{
						if (this.FdtContainer.UnlockDataSet(this.SystemTag) == true)
						{
							if (Tracer.IsEnabled)
								Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT,
									GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "Unlocking DataSet");
						}
						else
						{
							if (Tracer.IsEnabled)
								Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT,
									GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "Unlocking DataSet FAILED");
							Events.OnErrorMessage("ERROR! Cannot unlock database!");
						}
					}
				}
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}

		#endregion
		
		#region Fdt Job Callback


		/// <summary>
		/// Sync Job callback
		/// </summary>
		/// <param name="Job">registered Job</param>
		/// <param name="bSynchronous">asynchron operation</param>
		/// <returns>operation result</returns>
		private bool ExecuteCall(AsyncJob Job, bool bSynchronous)
		{
			bool bExecuted = false;
			if(Job is GenericBase.FdtStateMachine.FDTJob.clsFDTJobPrepareToReleaseCommunication)
			{
				bExecuted = PerformPrepareToReleaseCommunication();
			}

			return bExecuted;
		}
		#endregion

		private void StartOnProgress(object state)
		{
			if (state is ArrayList)
			{
				string str = (string) ((ArrayList) state)[0];
				short num = (short) ((ArrayList) state)[1];
				bool flag = (bool) ((ArrayList) state)[2];
				this.Events.OnProgress(str, num, flag);
			}
		}

		#region IDtmChannel
		/// <summary>
		/// Indicates the presence of Channels
		/// </summary>
		/// <returns>true if the DTM needs to connect to more than one device</returns>
		protected internal bool DTMHasChannels()
		{
			return this.ChannelCollection != null && this.ChannelCollection.Count > 0;
		}
		/// <summary>
		/// Enables individual initialization of Channels of DTM
		/// </summary>
		/// <param name="deviceName">name of device to/from map Channels</param>
		/// <returns>true if Channels are initialized else false</returns>
		protected virtual bool InitializeChannels(string deviceName)
		{
			return true;
		}
		/// <summary>
		/// Adds CW Channels to the CW Channel collection
		/// Channels must be initialized by connecting CWConnectors in
		/// the UIDesigner when data is still offline
		/// </summary>
		/// <param name="Channel">Channel added</param>
		/// <returns></returns>
		public bool AddChannel(CWBaseChannel Channel)
		{
			return this.ChannelCollection.AddChannel(Channel);
		}
		/// <summary>
		/// Provides access to Channel by Name
		/// </summary>
		/// <param name="strChannelName">Channelname</param>
		/// <returns>reference to Channel if name matches else null</returns>
		public CWBaseChannel Channel(string strChannelName)
		{
			return this.ChannelCollection.Channel(strChannelName);
		}
		#endregion
		#region Overridable helper methods for Language handling
		/// <summary>
		/// Provides a mapping of LanguageIds to Strings for DTM
		/// </summary>
		/// <param name="langId">LanguageId to convert</param>
		/// <returns>Language supported by this DTM</returns>
		public virtual string GetLangStringFromLangId(int langId)
		{
			string lang;
			switch (langId)
			{
				case 1031:	// MS language code
					lang = "de";	// FdtLang_German
					break;
				case 1033:	// MS language code
					lang = "en";	// FdtLang_English
					break;
				case 1034:	// MS language code
					lang = "es";	// FdtLang_Spanish
					break;
				case 1036:	// MS language code
					lang = "fr";	// FdtLang_French
					break;
				case 1040:	// MS language code
					lang = "it";	// FdtLang_Italian
					break;
				default:
					lang = "en";	// FdtLang_English
					break;
			}
			return lang;
		}


		#endregion
#region Version 2 methods

		public string GetDeviceIdentificationInformation(string request, string protocolId)
		{
			Tracer.TraceIn();
			string strInfo = @"<?xml version=""1.0"" ?><FDT></FDT>";
			try
			{
				// check if current state is valid for this call
				if ((this.CurrentState == FDT_STATE.NEWENABLED) ||
					(this.CurrentState == FDT_STATE.RUNNING) ||
					(this.CurrentState == FDT_STATE.CONFIGURED) ||
					(this.CurrentState == FDT_STATE.GOINGOFFLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE) ||
					(this.CurrentState == FDT_STATE.ONLINE_VALIDATING) ||
					(this.CurrentState == FDT_STATE.GOINGONLINE) ||
					(this.CurrentState == FDT_STATE.COMMUNICATIONSET))
				{
					try
					{
						strInfo = this.HandleIDtmInformation2_GetDeviceIdentificationInformation(request, protocolId);
					}
					catch (System.Exception ex)
					{
						Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.GENERICBASE,
							"Call to HandleIDtmInformation2_GetDeviceIdentificationInformation threw exception", ex);
					}
				}
			}
			catch (System.Exception ex)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex);
			}
			Tracer.TraceOut();
			return strInfo;
		}
		#endregion  
		#region v2 Interfaces

		/// <summary>
		/// Sending SystemTag, Container. FrameInfo
		/// </summary>
		/// <param name="systemTag"></param>
		/// <param name="container"></param>
		/// <param name="frameInfo"></param>
		/// <returns></returns>
		public bool Environment2(string systemTag, IFdtContainer container, string frameInfo)
		{
			Tracer.TraceIn();
			bool bReturn = Environment(systemTag, container);
			if (bReturn)
			{
				FrameInfo = frameInfo;
				_Environment2Called = true;
                try
                {
                    HandleIDtm2_Environment2(systemTag, container, frameInfo);
                }
                catch (Exception e)
                {
					Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, e);
                }
			}
			Tracer.TraceOut();
			return bReturn;
		}

		/// <summary>
		/// Sets the GuiLabel, a String which is used to identify DTM instance in the connected UI container
		/// </summary>
		/// <param name="systemGuiLabel">Label used to identify DTM instance in the connected UI container</param>
		/// <returns></returns>
		public bool SetSystemGuiLabel(string systemGuiLabel)
		{
			Tracer.TraceIn();
			bool bReturn = false;

			try
			{
				// check if current state is valid for this call
				if ((CurrentState == FDT_STATE.NEWENABLED) ||
					(CurrentState == FDT_STATE.RUNNING) ||
					(CurrentState == FDT_STATE.CONFIGURED) ||
					(CurrentState == FDT_STATE.GOINGOFFLINE) ||
					(CurrentState == FDT_STATE.ONLINE) ||
					(CurrentState == FDT_STATE.ONLINE_VALIDATING) ||
					(CurrentState == FDT_STATE.GOINGONLINE) ||
					(CurrentState == FDT_STATE.COMMUNICATIONSET))
				{
					try
					{
						bReturn = HandleIDtm2_SetSystemGuiLabel(systemGuiLabel);
					}
					catch (System.Exception ex)
					{
						Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.GENERICBASE,
							"Call to HandleIDtm2_SetSystemGuiLabel threw exception", ex);
					}

					if (bReturn)
					{
						this.SystemGuiLabel = systemGuiLabel;
					}
				}
			}
			catch (Exception e)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, e);
			}
			Tracer.TraceOut();
			return bReturn;
		}
		#endregion

	}
}
#endregion v2 Interfaces
