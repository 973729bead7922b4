using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Resources;
using Microsoft.Win32;

using Jigfdt.Fdt100;
using Jigfdt.COMInterop;
using CWBASEINTERFACESLib;
using GenericBase.FdtStateMachine;
using GenericBase.FdtStateMachine.FDTJob;
using JobManagement;
using GenericBase.Communication;
using GenericBase.BusinessObject;
using GenericBase.Tracer;
using GenericBase.Channel;
using GenericBase.BaseClasses;
using GenericBase.License;
using GenericBase.BaseClasses.Xml;

namespace GenericBase.FdtStateMachine
{
	/// <summary>
	/// Provides the basic functionality for a DTM.
	/// For a full implementation protocol-specific code should inherit from this class
	/// and override the protected handler of GenericBase
	/// </summary>
	public abstract partial class CWBaseDTM
	{
		#region Constructor, destructor

		#endregion Constructor
		#region Getters, Setters (DataMembers)

		/// <summary>
		/// Current state of the FDT state machine
		/// </summary>
		public FDT_STATE CurrentState { get; private set; }

		/// <summary>
		/// Container of the frame application hosting this DTM
		/// </summary>
		internal IFdtContainer FdtContainer { get; private set; }
		
		/// <summary>
		/// Istance of Communication module
		/// </summary>
		public CWBaseComm CommModule { get; private set; }

		/// <summary>
		/// Instance of BusinessObject module
		/// </summary>
		public CWBaseBusinessObject BOModule { get; private set; }

		/// <summary>
		/// Instance of Tracer module
		/// </summary>
		public CWTracer Tracer { get; }

		/// <summary>
		/// Instance of Initialization (management of configuration values) module
		/// </summary>
		public DTMConfiguration Configuration { get; private set; }


		/// <summary>
		/// Informational data about this DTM and the device to which it connects
		/// </summary>
		public InformationInfo DtmInformation
		{
			get
			{
				return _DtmInformation;
			}
		}

		/// <summary>
		/// Contains all parameter calculated by the DTM to be used by the container
		/// and can be surveyed by CWTableControls
		/// </summary>
		public GenericBase.BaseClasses.ParameterInfo Parameter
		{
			get
			{
				return _Parameter;
			}
		}

		/// <summary>
		/// Contains all support functions calculated by the DTM to be used by the container
		/// and can be surveyed by CWTableControls
		/// </summary>
		public FunctionInfo Functions
		{
			get
			{
				// Built lazily on first read and only while the field is null; later reads return
				// the same object without recalculating, so changes that affect the functions are
				// not picked up unless the field is reset to null.
				if (_FunctionInfo == null)
				{
					_FunctionInfo = new FunctionInfo(this);
					// Passed by ref, so CalculateFunctions may replace the instance just created;
					// the getter returns whatever it leaves in the field.
					CalculateFunctions(ref _FunctionInfo);
				}
				return _FunctionInfo;
			}
		}

		/// <summary>
		/// Path to location where DTM may store temporary data or register internal assemblies
		/// </summary>
		public string DtmDataPath { get; private set; }

		/// <summary>
		/// Initializer for DtmDataPath - data member
		/// </summary>
		internal string SetDtmDataPath
		{
			// A write-only internal setter lets code inside the assembly set DtmDataPath while the
			// public property keeps its private setter.
			set	{ DtmDataPath = value; }
		}

		/// <summary>
		/// Stores information about the Userlevel and name of the user working with DTM
		/// </summary>
		public UserInfo	UserInfo { get; private set; }

		/// <summary>
		/// Tag Name by which DTM can be identified
		/// </summary>
		public string SystemTag { get; private set; }

		/// <summary>
		/// Type of the device to which the DTM connects; this is the full product name
		/// </summary>
		public string DtmDeviceName { get; private set; }

		/// <summary>
		/// Initializer for DtmDeviceName - data member
		/// </summary>
		internal string SetDtmDeviceName
		{
			// Write-only internal setter for the same reason as SetDtmDataPath: external callers
			// can only read DtmDeviceName.
			set	{ DtmDeviceName = value; }
		}

		/// <summary>
		/// Name of the assembly provienced by DTM
		/// </summary>
		public string AssemblyName { get; private set; }

		/// <summary>
		/// Version of the assembly
		/// </summary>
		public System.Version AssemblyVersion { get; }

		/// <summary>
		/// Cached path to eds or bin for Validation
		/// </summary>
		public string XMLSchemaPath { get; private set; }

		/// <summary>
		/// Set by FDTContainer when the enabling of PrivateDialog is changed
		/// </summary>
		public bool IsPrivateDialogEnabled { get; private set; }
		
		#region Communication-Interface

		/// <summary>
		/// Pointer to IFdtCommunication for this device (created and managed by FDT)
		/// </summary>
		internal IFdtCommunication FdtCommunication { get; set; }

		#endregion Communication-Interface
		#region old TM module (v1)
		
		public int LanguageId { get; private set; }
		
		/// <summary>
		/// Releasing is demanded from the Communication-link
		/// Releasing in progress
		/// </summary>
		internal bool ReleaseCommSignaled { get; set; }

		/// <summary>
		/// Are we currently releasing the communication
		/// </summary>
		internal bool ReleasingComm { get; private set; }

		/// <summary>
		/// Personal interface for license handling 
		/// If NULL, quietly ignore all licensing
		/// </summary>
		public GenericBase.License.ILicense License { get; set; }
		
		#endregion old TM module (v1)

		public GenericBase.License.CLicenseStatus LicenseStatus
		{
			// Plain pass-through to the backing field with no checks, so any value, including
			// null, is stored as given.
			get { return _LicenseStatus; }
			set { _LicenseStatus = value; }
		}

		#endregion
		#region Getters, Setters (FDT-syntesis)

		#region Job handling

		/// <summary>
		/// Manage waiting jobs for intelligent synchronization
		/// </summary>
		public JobManager JobManager { get; }

		/// <summary>
		/// Get-only, so it can be assigned only in a constructor or initializer of this class and
		/// the delegate cannot be swapped afterwards.
		/// </summary>
		internal delAsyncJobExecute FdtJobExecuter { get; }

		/// <summary>
		/// Timer to send OnProgress-events
		/// </summary>
		internal System.Threading.Timer OnProgressTimer { get; private set; }
		#endregion

		#region ActiveX - ContainerConnection

		/// <summary>
		/// Used to identify DTM instance in the connected UI container
		/// </summary>
		public string SystemGuiLabel { get; private set; } = "";

		/// <summary>
		/// Information which frame is used to host this dtm
		/// </summary>
		public string FrameInfo { get; private set; } = "";

		/// <summary>
		/// Readonly, so the object used as the lock target never changes; replacing it would let
		/// two threads lock on different objects.
		/// </summary>
		private readonly object _SyncLocking = new object();
		#endregion ActiveX - ContainerConnection

		/// <summary>
		/// Manages all channel connections
		/// </summary>
		public CWChannelCollection ChannelCollection { get; private set; }
		#endregion
	}
}
