using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GenericSDK.ControlBase;
using GuiControls.Interfaces;
using SDKTYPELIBLib;
using System.Reflection;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using JobManagement;

using GuiControls.Classes;
using GuiControls.Jobs;

namespace GuiControls.Controls
{
	/// <summary>
	/// Base container control which manages displays and variable controls.
	/// </summary>
	[ComVisible(false)]
	public class BaseContainerControl : CWBaseSDKControl, IBaseDisplayManager, IBaseVariableWriter
	{
		private System.ComponentModel.Container components;
		private System.Windows.Forms.ToolTip BaseToolTip;

		private string m_WriteMenuName = "";

		private bool m_WriteMenuNameSet=false;

		private enumSDKAccessType m_AccessType=enumSDKAccessType.DD_ACTION ;

		private readonly bool m_HandleDisplays;

		private JobManager m_JobManager=null;

		private int m_KeyEnterTooltipVariableId=0;

		private string m_KeyEnterTooltipText="Press [Enter] to accept the new value.";

		private bool m_LastErrorFail=false;

		private int m_LastErrorSDKVariableId=0;

		private string m_LastErrorValue="";

		private string m_LastErrorVariable="";

		private enumWriteValueMode m_DefaultWriteValueMode;

		private int m_ActiveModalFunctionId = 0;
		private int m_ActiveModalFunctionIdVariableId = 0;
		private bool m_Locked = false;

		private ObserverCallbackHelper m_ObserverCallbackHelper = null;

		[DefaultValue("")] 
		public string VariableKeyEnterTooltip { get; set; } = "";

		public string ActiveDisplay { get; private set; } = "";

		/// <summary>
		/// Registers the user control as a control under programmatic identifier CONTROL.GUID.Version where
		/// GUID is user control's GUID and Version is the user control's major.minor version.
		/// 
		/// For this control to be fully functional it must be registered in the registry. This can be done
		/// programmatically (as done by this function) or externally so that control's CLSID information
		/// is available on the system.
		/// </summary>
		/// <param name="t">The type to register as ActiveX control.</param>
		static public void ComRegisterGui(System.Type t)
		{
			// OpenSubKey returns null when the CLSID key does not exist, so the type's COM class
			// must already be registered before this runs. Writing under HKEY_CLASSES_ROOT needs
			// administrative rights.
			string key;   // Holds component key

			// Create subkey word using class's GUID
			key = String.Format(@"CLSID\{0}", t.GUID.ToString("B"));

			// Open the registry's CLSID within HKEY_CLASSES_ROOT hive
			using(RegistryKey clsid = Registry.ClassesRoot.OpenSubKey
											(key, true))
			{
				// Add a control component
				clsid.CreateSubKey("Control").Close();

				// Add control's MiscStatus information
				using(RegistryKey misc = clsid.CreateSubKey("MiscStatus"))
				{

					/*  131457 
                    *   131073 
                    *   65537  
                    *   65549  
                    *  
                    *   131457  --> 0000 0010 0000 0000 0000 00 01 0100 0001     - Can Windowless Activate
                    *  
                    *   65537  -->  0000 0001 0000 0000 0000 00 01 0100 0001
                    *   65549  -->  0000 0001 0000 0000 0000 00 01 0100 1101	    - DRAWASPECT_ICON
                    *  
                    *   (00000002)  	Retain unsaved view changes. 
                    *   (00000004)  	This object sets its display bitmap rather than the container. 
                    *   (00000040)  	Automatically invalidates a clean object and redraws its moniker. 
                    *   (00000100)  	Can be activated windowless. 
                    *   (00000200)  	This object is a pure message target and does not need a site on the form. 
                    *   (00000400)  	Does not lose focus when it is activated.
                    *   (00001000)  	Activates when its window is visible.
                    *   (00002000)  	Activates when it gets focus (which usually makes a control visible).
                    *   (00004000)  	Requires a designer site (to the form its sited on) before it's instantiable.) 
                    *  
                    *   (00000001)    Draw via IAdviseSink.
                    *   (00000004)    Draw via GetClassBits.
                    *   (00000008)    Draw via GetClassBits of the default-icon handler.
                    *  
                    *  Keep using 131457
                    */

					misc.SetValue("", "131457");

				}//using

				// Add type library information

				// Find the class in type library* 
				using(RegistryKey typelib = clsid.CreateSubKey("TypeLib"))
				{
					// Get the GUID for assembly's type lib
					Guid libid = Marshal.GetTypeLibGuidForAssembly(t.Assembly);

					// Set type lib GUID 
					typelib.SetValue("", libid.ToString("B"));
				}//using

				// Set component's version
				using(RegistryKey version = clsid.CreateSubKey("Version"))
				{
					// Get User Control's version
					Version ver = t.Assembly.GetName().Version;

					// Build the version string
					string sVersion = string.Format("{0}.{1}",
									   ver.Major, ver.Minor);

					// Avoid version like "0.0"
					if (sVersion == "0.0") 
						sVersion = "1.0";

					// Set version info under Control registry
					version.SetValue("", sVersion);
				}//using

			}//using
		}//ComRegisterGui()

		/// <summary>
		/// Unregisters the given control class from registry as an ActiveX control. This completely removes 
		/// CONTROL.GUID.Version from registry.
		/// </summary>
		/// <param name="t">The type to unregister as ActiveX control.</param>
		static public void ComUnregisterGui(System.Type t)
		{
		   // Removes the whole CLSID key with everything under it. DeleteSubKeyTree throws if the
		   // key does not exist.
		   string key;   // Holds component key string

		   // Construct the component's key
		   key = String.Format(@"CLSID\{0}", t.GUID.ToString("B"));

		   // Remove all its data from registry at once
		   Registry.ClassesRoot.DeleteSubKeyTree(key);

		}//ComUnRegisterGui()

		public BaseContainerControl( bool bHandleDisplays, bool bUseLabelModule)
			: base(bUseLabelModule)
		{
			// Decides whether OnLoad hides the directly contained displays.
			m_HandleDisplays= bHandleDisplays;

			// Created before InitializeComponent. All observers registered by this control share
			// this one callback and are told apart by their id.
			m_ObserverCallbackHelper = new ObserverCallbackHelper(OnObserverUpdate);

			InitializeComponent();
		}

		public BaseContainerControl(bool handledisplays) : this(handledisplays, true) { }
		public BaseContainerControl() : this(true, true) { }

		/// <summary>
		/// The ids are removed under the same string keys used in OnInitialized. They are reset to
		/// 0 so that a second Dispose does not remove them again.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (ComponentManager != null)
				{
					if (m_KeyEnterTooltipVariableId != 0)
					{
						ComponentManager.RemoveComponent(m_KeyEnterTooltipVariableId.ToString());

						m_KeyEnterTooltipVariableId = 0;
					}

					if (m_ActiveModalFunctionIdVariableId != 0)
					{
						ComponentManager.RemoveComponent(m_ActiveModalFunctionIdVariableId.ToString());

						m_ActiveModalFunctionIdVariableId = 0;
					}
				}

				m_ObserverCallbackHelper?.Dispose();

				components?.Dispose();
			}

			m_JobManager = null;
			m_ObserverCallbackHelper = null;

			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.BaseToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.Name = "BaseContainerControl";
			this.Size = new System.Drawing.Size (524, 396);
		}
		#endregion
		
		#region CWBaseSDKCtlBase - overriden virtual methods

		/// <summary>
		/// Called when the associated SDK module is closed or deleted. The module will no longer be available 
		/// once this method returns, and any call to SDKManager, SDKProcessing or ComponentManager will fail 
		/// (the object pointer that these interfaces return will be null).
		/// </summary>
		/// <returns>Specifies module's disconnect status. If the module has unsaved changes and the user has
		/// the choice of saving them, the module's status should be set to BeingClosedButCanBeSaved so the
		/// module is closed only if the user decides to actually save it.</returns>
		protected override enumSDKQueryDisconnectResult OnQueryDisconnect()
		{
			if(!this.IsDisposed || !this.Disposing)
				this.Dispose();

			return base.OnQueryDisconnect ();
		}

		/// <summary>
		/// Called when the user interface is initialized and completely ready for operation. User interface 
		/// objects have all been loaded and standard transactions have completed for display name, display 
		/// table and function table for the module.
		/// </summary>
		protected override void OnInitialized()
		{
			// Children are initialised before the observers are added. Replaying
			// CurrentConnectionState brings them in line with the connection without waiting for
			// the next state change.
			InitControls(this);

			if(this.VariableKeyEnterTooltip!="")
			{
				// This observer is only added when a tooltip variable is named. Until its
				// description arrives, the built-in default text is used.
				m_KeyEnterTooltipVariableId = SDKComponentObserverDesc.GetNextId();

				this.ComponentManager.AddComponent(m_KeyEnterTooltipVariableId.ToString(), new CWSingleObserver(enumSDKAccessType.DD_ACTION, VariableKeyEnterTooltip, m_ObserverCallbackHelper, m_KeyEnterTooltipVariableId,new enumSDKStdAttributeObserver[]{enumSDKStdAttributeObserver.DDOBSTD_DESCRIPTION}));
			}

			// This observer is always registered, because OnLock and the unlock in the callback
			// depend on m_ActiveModalFunctionId.
			m_ActiveModalFunctionIdVariableId = SDKComponentObserverDesc.GetNextId();
			ComponentManager.AddComponent(m_ActiveModalFunctionIdVariableId.ToString(), new CWSingleObserver(enumSDKAccessType.DD_ACTION, "__DDC__ACTIVEMODALFUNCTIONID", m_ObserverCallbackHelper, m_ActiveModalFunctionIdVariableId, new enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.DDOBSTD_VALUE }));

			OnConnectionStateChange(CurrentConnectionState);
		}

		protected override void OnLock()
		{
			// No lock is applied while the device's active modal function is this control's own
			// FunctionID. m_Locked records that a lock was applied so the observer callback can
			// release it later.
			if (m_ActiveModalFunctionId != FunctionID)
			{
				m_Locked = true;
				OnLock(this);

				base.OnLock();
			}
		}

		protected override void OnUnlock()
		{
			m_Locked = false;
			OnUnlock(this);

			base.OnUnlock();
		}

		/// <summary>
		/// Registers a temporary observer on the error variable under a fresh id, validates every
		/// IBaseVariable in tree order, and stops at the first failure. The observer is then
		/// removed again, so Dispose does not need to clean it up.
		/// </summary>
		public bool ValidateValues(string errorvariable)
		{
			// register the error variable.
			if(errorvariable!="")
			{
				m_LastErrorSDKVariableId = SDKComponentObserverDesc.GetNextId();
				this.ComponentManager.AddComponent(m_LastErrorSDKVariableId.ToString(), new CWSingleObserver(m_AccessType, errorvariable, m_ObserverCallbackHelper, m_LastErrorSDKVariableId,new enumSDKStdAttributeObserver[]{enumSDKStdAttributeObserver.DDOBSTD_VALUE}));
			}
			else
			{
				m_LastErrorSDKVariableId = 0;
			}

			// Reset before the walk. A variable name or value left from an earlier run would
			// otherwise end the wait at once or hide the first update.
			m_LastErrorVariable="";
			m_LastErrorValue="";

			m_LastErrorFail=false;

			ValidateValues(this);

			// Remove the error variable.
			if(errorvariable!="")
			{
				ComponentManager.RemoveComponent(m_LastErrorSDKVariableId.ToString());
				m_LastErrorSDKVariableId=0;
			}

			return !m_LastErrorFail;
		}

		#endregion
		#region Public methods

		/// <summary>
		/// Every BaseDisplayControl at any depth is hidden first, and the layout stays suspended
		/// until the matching display is shown. An empty name leaves all displays hidden, returns
		/// true and still calls OnShowDisplay with "". An unknown name leaves ActiveDisplay as ""
		/// and returns false without calling OnShowDisplay.
		/// </summary>
		public virtual bool ShowDisplay(string displayname)
		{
			// store the active display 
			SuspendLayout();
			MakeInvisible(this);

			ActiveDisplay="";

			bool bFound;

			if(displayname!="")
			{
				bFound=ShowDisplay(this,displayname);

				if(bFound)
					ActiveDisplay = displayname;
			}
			else
			{
				bFound=true;
			}

			ResumeLayout(true);

			if (bFound)
			{
				OnShowDisplay(displayname);
			}

			return bFound;
		}

		/// <summary>
		/// Write all variables with changed contents to the device.
		/// </summary>
		/// <returns>true if all  successfully written</returns>
		public bool WriteValues()
		{
			return WriteValues(this);
		}
		#endregion

		#region Access to Properties
		public enumSDKAccessType AccessType
		{
			get
			{
				return m_AccessType;
			}
			set
			{
				// DD_NONE is turned into DD_ACTION, so the getter never returns DD_NONE.
				m_AccessType = value;
				if (m_AccessType == enumSDKAccessType.DD_NONE)
				{
					m_AccessType = enumSDKAccessType.DD_ACTION;
				}
			}
		}
		public string WriteMenuName
		{
			get
			{
				// Falls back to ActiveDisplay until SetWriteMenu gets a non-null name. An empty
				// string still counts as set. Passing null restores the fallback.
				if (m_WriteMenuNameSet)
					return m_WriteMenuName;
				else
					return ActiveDisplay;
			}
		}

		public void SetWriteMenu(string menuname)
		{
			if (menuname != null)
			{
				m_WriteMenuName = menuname;
				m_WriteMenuNameSet = true;
			}
			else
				m_WriteMenuNameSet = false;
		}

		public JobManager JobManager
		{
			get
			{
				if(m_JobManager==null)
				{
					var assemblyname = GetType().Assembly.FullName;

					m_JobManager = new JobManager( false, -1, this.GetType(), assemblyname.Substring(0, assemblyname.IndexOf(',')) );
				}

				return m_JobManager;
			}
		}
		#endregion

		#region IBaseDisplayManager Members
		public bool CloseUI()
		{
			return JobManager.QueueJob(new JobDestroyModule(SDKManager, this.ModuleID, JobDestroyModule.DestroyModuleJobExecuter));
		}

		public bool StartMethod(string method)
		{
			bool bSuccess = false;
			ISDKDDObjectID moduleid = null;
			ISDKDDObjectID displayid = null;

			// The method is looked up first. ActiveDisplay is only resolved once the method
			// exists.
			displayid = SDKManager.GetObjectID( AccessType, method);

			bSuccess = displayid!=null;

			if (bSuccess)
				moduleid = SDKManager.GetObjectID( AccessType, ActiveDisplay);

			if (bSuccess)
				bSuccess = JobManager.QueueJob(new JobStartMethod(SDKManager, moduleid, displayid, JobStartMethod.StartMethodJobExecuter));

			return bSuccess;
		}

		public bool DiscardUnsavedChanges()
		{
			return DiscardUnsavedChanges(this);
		}

		public bool GetCurrentValue(string variablename, ref object value)
		{
			return GetCurrentValue(this, variablename, ref value);
		}

		public enumWriteValueMode DefaultWriteValueMode
		{
			get
			{
				return m_DefaultWriteValueMode;
			}
			set
			{
				// UseContainerSetting is ignored, so this property never holds it.
				if (value != enumWriteValueMode.UseContainerSetting)
				{
					m_DefaultWriteValueMode = value;
				}
			}
		}

		#endregion
		#region IBaseDisplayManager Members
		void IBaseDisplayManager.SetTooltip(Control control, string text)
		{
			BaseToolTip.SetToolTip(control, text);
		}

		string IBaseDisplayManager.KeyEnterTooltip { get { return m_KeyEnterTooltipText; } }

		ToolTip IBaseDisplayManager.ToolTip { get { return BaseToolTip; } }

		void IBaseDisplayManager.ShowErrorMessage(string text)
		{
			// When SDKManager does not offer ISDKUserInteraction, a plain MessageBox is shown with
			// ModuleID as its caption.
			ISDKUserInteraction errdialog = SDKManager as ISDKUserInteraction;

			if(errdialog!=null)
				errdialog.ErrorMessage(ModuleID, text);
			else
				MessageBox.Show(text, this.ModuleID);
		}
		#endregion

		#region IBaseVariableWriter Members
		/// <summary>
		/// Write the given variable - wrapper for writing a variable.
		/// </summary>
		/// <param name="variablename"></param>
		/// <param name="newvalue"></param>
		/// <returns></returns>
		public bool WriteVariable(enumSDKAccessType accesstype, string displayname, string variablename, object newvalue)
		{
			return WriteVariable( accesstype, displayname, variablename, newvalue, null);
		}
		
		/// <summary>
		/// With an empty displayname, the variable is executed with a null display id and no menu
		/// is entered. A named display that cannot be found returns false. Start/Enter and
		/// Exit/ExitMenu are paired around the execute call, but if it throws, the exit calls are
		/// skipped and false is returned.
		/// </summary>
		public bool WriteVariable(enumSDKAccessType accesstype, string displayname, string variablename, object newvalue, ISDKAsyncStatus status)
		{
			bool bSuccess=false;

			try
			{
				ISDKDDObjectID displayid=null;

				bSuccess=true;

				if(displayname!="")
				{
					displayid = SDKManager.GetObjectID( accesstype, displayname);
					bSuccess = (displayid!=null);
				}

				if(bSuccess)
				{
					ISDKDDObjectID variable = SDKManager.GetObjectID(accesstype, variablename);

					if(variable!=null && SDKProcessing != null)
					{
						if (displayid != null)
						{
							SDKProcessing.StartMenu(displayid, null);
							SDKProcessing.EnterMenuObject(displayid, variable, null);	
						}

						SDKProcessing.ExecuteMenuObject(displayid, variable, newvalue, status);

						if (displayid != null)
						{
							SDKProcessing.ExitMenuObject(displayid, variable, null);
							SDKProcessing.ExitMenu(displayid, null);
						}
					}
				}
			}
			catch
			{
				bSuccess=false;
			}

			return bSuccess;
		}
		#endregion

		#region Virtual Methods
		/// <summary>
		/// Can be overridden to handle the event.
		/// </summary>
		public virtual void OnChanged(object sender, bool changed)
		{

		}

		virtual protected void OnShowDisplay(string displayname)
		{
		}
		#endregion

		#region Special Event Handling
		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad (e);

			if (m_HandleDisplays)
			{
				// Only direct children are hidden here. Nested displays keep their designed
				// visibility until ShowDisplay runs.
				foreach(BaseDisplayControl ctrl in Controls.Cast<object>().Where<object>(item => item is BaseDisplayControl))
				{
					ctrl.Visible = false;
				}
			}
		}

		protected override void OnConnectionStateChange(enumSDKConnectionState newstate)
		{
			OnConnectionStateChange(this, newstate);

			base.OnConnectionStateChange(newstate);
		}
		#endregion

		#region Helper Methods
		private bool ShowDisplay(Control ctrlcontainer, string displayname)
		{
			bool bDisplayShown=false;

			foreach (Control control in ctrlcontainer.Controls)
			{
				BaseDisplayControl ctrl = control as BaseDisplayControl;

				if (ctrl != null) 
				{
					if (ctrl.DisplayName == displayname)
					{
						control.Visible = true;
						bDisplayShown = true;
					}
				}

				// The || short-circuits. After a match, later children are only checked by name
				// and are not searched inside. Within the matched display itself, deeper displays
				// are not searched either.
				bDisplayShown = bDisplayShown || ShowDisplay(control, displayname);
			}

			return bDisplayShown;
		}
		
		private void MakeInvisible(Control ctrlcontainer)
		{
			foreach (Control control in ctrlcontainer.Controls)
			{
				if (control is BaseDisplayControl)
				{
					control.Visible = false;
				}

				MakeInvisible(control);
			}
		}

		private void InitControls(Control ctrlcontainer)
		{
			foreach (Control control in ctrlcontainer.Controls)
			{
				IBaseVariableManager ctrl = control as IBaseVariableManager;

				if (ctrl != null)
				{
					ctrl.InitializeControl(ComponentManager, this, this);
				}

				// A BaseControl initialises its own children.
				if (!(control is BaseControl))
					InitControls(control);
			}
		}

		/// <summary>
		/// Write all variables with changed contents to the device.
		/// </summary>
		/// <param name="pctrl"></param>
		bool WriteValues(Control pctrl)
		{
			bool bSuccess=true;

			foreach (Control control in pctrl.Controls)
			{
				bool bVarSuccess = true;
				IBaseVariable var = control as IBaseVariable;

				if(var!=null)
				{
					bVarSuccess = var.WriteValue();
				}

				if(bVarSuccess)
				{
					BaseDisplayControl disp = control as BaseDisplayControl;

					if(disp!=null)
					{
						bVarSuccess = disp.WriteValues();
					}
				}

				if(bVarSuccess)
				{
					bVarSuccess=WriteValues(control);
				}

				if(!bVarSuccess)
				{
					bSuccess=false;
				}
			}

			return bSuccess;
		}

		void ValidateValues(Control pctrl)
		{
			foreach (Control control in pctrl.Controls)
			{
				IBaseVariable var = control as IBaseVariable;

				if(var!=null)
				{
					// Once a variable has sent its validation, wait for the error observer to
					// report that same variable name. Application.DoEvents keeps the message loop
					// running so OnObserverUpdate can arrive meanwhile, and other UI events can
					// run here too. After 3000 ms with no matching name, the run counts as failed.
					// Nothing is awaited when no error variable was given.
					if(var.ValidateVariable())
					{
						if(m_LastErrorSDKVariableId!=0)
						{
							string varname = var.VariableName;
							DateTime now = DateTime.Now;

							// Wait until the result has arrived (or 3000 ms elapsed)
							while(m_LastErrorVariable!=varname)
							{
								if((DateTime.Now-now).TotalMilliseconds>=3000)
								{
									m_LastErrorFail=true;
									break;
								}
								else
									Application.DoEvents();
							}
						}
					}

					// Error ocured or Validation failed
					if(m_LastErrorFail)
						return;
				}

				ValidateValues(control);

				// Error ocured or Validation failed
				if(m_LastErrorFail)
					return;
			}
		}


		/// <summary>
		/// Discard the unsaved changes of all variables.
		/// </summary>
		/// <param name="pctrl"></param>
		bool DiscardUnsavedChanges(Control pctrl)
		{
			bool bChanged=false;

			foreach (Control control in pctrl.Controls)
			{
				bool bVarChanged = false;
				IBaseVariable var = control as IBaseVariable;

				if(var!=null)
				{
					bVarChanged = var.DiscardUnsavedChanges();
				}

				if(!bVarChanged)
				{
					BaseDisplayControl disp = control as BaseDisplayControl;

					if(disp!=null)
					{
						bVarChanged = disp.DiscardUsavedChanges();
					}
				}

				if(!bVarChanged)
				{
					bVarChanged=DiscardUnsavedChanges(control);
				}

				if(bVarChanged)
				{
					bChanged=true;
				}
			}

			return bChanged;
		}

		private void OnConnectionStateChange(Control ctrlcontainer, enumSDKConnectionState newstate)
		{
			foreach (Control control in ctrlcontainer.Controls)
			{
				IBaseVariableManager ctrl = control as IBaseVariableManager;

				if (ctrl != null)
				{
					ctrl.OnConnectionStatusChange(newstate);
				}

				OnConnectionStateChange(control,newstate);
			}
		}

		/// <summary>
		/// Find the variable name within the controls and return its current value
		/// </summary>
		/// <param name="pctrl"></param>
		/// <param name="variablename"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		private bool GetCurrentValue(Control pctrl, string variablename, ref object value)
		{
			bool bFoundVariable = false;

			foreach (Control control in pctrl.Controls)
			{
				IBaseVariable var = control as IBaseVariable;

				if (var != null)
				{
					if (var.VariableName == variablename)
					{
						// Don't return the current value for display name/description
						bool bRetrieveValue=true;

						if(control is BaseLabel)
							bRetrieveValue = ((BaseLabel)control).LabelType == EnumBaseLabelType.Value;

						if(bRetrieveValue && var.GetValue(ref value))
						{
							bFoundVariable = true;

							break;
						}
					}
				}
				else
				{
					BaseDisplayControl displ = control as BaseDisplayControl;

					if (displ != null)
					{
						if (displ.GetCurrentValue(variablename, ref value))
						{
							bFoundVariable = true;

							break;
						}
					}

				}

				if (GetCurrentValue(control, variablename, ref value))
				{
					bFoundVariable = true;

					break;
				}
			}

			return bFoundVariable;
		}
		#endregion

		#region Locking
		private void OnLock(Control ctrlcontainer)
		{
			foreach (Control control in ctrlcontainer.Controls)
			{
				IBaseVariableManager ctrl = control as IBaseVariableManager;

				if (ctrl != null)
				{
					ctrl.Lock();
				}

				OnLock(control);
			}
		}

		private void OnUnlock(Control ctrlcontainer)
		{
			foreach (Control control in ctrlcontainer.Controls)
			{
				IBaseVariableManager ctrl = control as IBaseVariableManager;

				if (ctrl != null)
				{
					ctrl.Unlock();
				}

				OnUnlock(control);
			}
		}

		#endregion Locking

		#region Callback Handing
		/// <summary>
		/// This method handles SDK observer update callback for all observer variables
		/// </summary>
		/// <param name="iVariable">Variable id</param>
		/// <param name="enObserver">> type of observer</param>
		/// <param name="newValue">new value</param>
		private void OnObserverUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
		{
			// Only a changed value is handled, so a repeated identical result would be ignored.
			// ValidateValues clears m_LastErrorValue before each run so that a result repeated
			// from the last run still counts. The text before the ':' split becomes
			// m_LastErrorVariable. Whatever NextString leaves in LastError must be exactly "+", or
			// the validation counts as failed.
			if (iVariable == m_LastErrorSDKVariableId)
			{
				if (enObserver == enumSDKStdAttributeObserver.DDOBSTD_VALUE)
				{
					string LastError = newValue.ToString();

					if (LastError != m_LastErrorValue)
					{
						m_LastErrorValue = LastError;
						m_LastErrorVariable = CToolFunctions.NextString(ref LastError, ":");
						m_LastErrorFail = LastError != "+";
					}
				}
			}
			else if (iVariable == m_KeyEnterTooltipVariableId)
			{
				if (enObserver == enumSDKStdAttributeObserver.DDOBSTD_DESCRIPTION)
				{
					m_KeyEnterTooltipText = newValue.ToString();
				}
			}
			else if (iVariable == m_ActiveModalFunctionIdVariableId)
			{
				if (enObserver == enumSDKStdAttributeObserver.DDOBSTD_VALUE)
				{
					// When the modal function switches to this control while it is locked, unlock
					// it. This mirrors the check in OnLock.
					m_ActiveModalFunctionId = Convert.ToInt32(newValue);

					if (m_Locked && m_ActiveModalFunctionId == FunctionID)
					{
						OnUnlock();
					}
				}
			}
		}
		#endregion
	}//class BaseContainerControl
}//namespace GuiControls.Controls
