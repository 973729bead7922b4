using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GenericSDK.ControlBase;
using GuiControls.Classes;
using GuiControls.Controls;
using GuiControls.Interfaces;
using GuiControls.Jobs;
using JobManagement;
using SDKTYPELIBLib;

namespace GuiControls.Containers
{
    /// <summary>
    /// Container for SDK-bound child controls. Initialization, lock, unlock, connection state,
    /// write, validate, discard and value lookup all walk the whole child control tree recursively
    /// in depth-first order.
    /// </summary>
    [ComVisible(true)]
    public class FDTGuiControlContainer : FDTSDKGuiContainer, IBaseDisplayManager, IBaseVariableWriter
    {
        #region Idesign members declaration

        private System.ComponentModel.Container components;
        private System.Windows.Forms.ToolTip BaseToolTip;

        #endregion

        private string m_ActiveDisplay = "";
        private bool m_WriteMenuNameSet;
        private string m_WriteMenuName = "";
        /// <summary>
        /// Set only in the constructors. The parameterless constructor keeps the default true.
        /// </summary>
        private readonly bool m_HandleDisplays = true; //only children which are derived from BaseDisplay are handled how displays are shown and hidden
        private SDKTYPELIBLib.enumSDKAccessType m_AccessType = enumSDKAccessType.enumACCESS_ONLINE; // defines the access method to the variables (ONLINE/OFFLINE) used by composite/variable objects
        private JobManager m_JobManager;

        private string m_KeyEnterTooltipText = "Press [Enter] to accept the new value.";
        private int m_KeyEnterTooltipVariableId; //Enter-key tooltip variable - this one connects the module to the variable id, which was send by the call back
        string m_LastErrorValue = "";              // last error value - this one connects the module to the variable id, which was send by the call back
        int m_LastErrorSDKVariableId = 0;          // sdk variable id - this one connects the module to the variable id, which was send by the call back
        private string m_LastErrorVariable = "";   // variable name - this one connects the module to the variable id, which was send by the call back
        bool m_LastErrorFail = false;          // action was successful or not
        enumWriteValueMode m_DefaultWriteValueMode;

        ObserverCallbackHelper m_ObserverCallbackHelper;

        public string DefaultDisplay { get; set; } = "";

        /// <summary>
        /// Sets the DD variable name that displays the tooltip. <br />
        /// If this property is not set the Enter-key tooltip is not updated from DD. <br />
        /// The Variable type must be DT_STRING
        /// </summary>
        [DefaultValue("")]
        public string VariableKeyEnterTooltip { get; set; } = "";

        #region Constructors

        /// <summary>
        /// Creates a new instance of FDTGuiControlContainer
        /// </summary>
        /// <param name="bHandleDisplays"><c>true</c> if displays should be handled by children</param>
        /// <param name="bUseLabelModule"><c>true</c> if the label module should be connected</param>
        public FDTGuiControlContainer(bool bHandleDisplays, bool bUseLabelModule)
            : base(bUseLabelModule)
        {
            m_HandleDisplays = bHandleDisplays;
            // This call is required by the Windows.Forms Designer.
            m_ObserverCallbackHelper = new ObserverCallbackHelper(OnObserverUpdate);
            InitializeComponent();
        }

        /// <summary>
        /// Creates a new instance of FDTGuiControlContainer
        /// </summary>
        /// <param name="handledisplays"><c>true</c> if displays should be handled by children</param>
        public FDTGuiControlContainer(bool handledisplays) : base(true)
        {
            m_HandleDisplays = handledisplays;
            // This call is required by the Windows.Forms Designer.
            m_ObserverCallbackHelper = new ObserverCallbackHelper(OnObserverUpdate);
            InitializeComponent();
        }

        /// <summary>
        /// Creates a new instance of FDTGuiControlContainer
        /// </summary>
        public FDTGuiControlContainer() :
            base(true)
        {
            // This call is required by the Windows.Forms Designer.
            m_ObserverCallbackHelper = new ObserverCallbackHelper(OnObserverUpdate);
            InitializeComponent();
        }

        /// <summary>
        /// Releases all resources used by this instance of FDTGuiControlContainer
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
                m_ObserverCallbackHelper?.Dispose();
            }
            // Cleared on both the dispose and the finalizer path. The helper itself is disposed
            // only on the dispose path.
            m_ObserverCallbackHelper = null;
            m_JobManager = null;

            base.Dispose(disposing);
        }

        #region Windows Forms Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            BaseToolTip = new ToolTip(components);
            // 
            // CWFDTGuiControlContainer
            // 
            this.Name = "CWFDTGuiControlContainer";
            this.Size = new System.Drawing.Size(524, 396);
        }

        #endregion

        #endregion

        #region FDTSDKUIContainer-Implementation

        /// <summary>
        /// Called when the UI is initialized and ready to be displayed.
        /// </summary>
        protected override void OnInitialized()
        {
            // Children must receive the ComponentManager before the tooltip observer registers and
            // before the connection state is pushed to them.
            InitControls(this);
            if (VariableKeyEnterTooltip != "")
            {
                m_KeyEnterTooltipVariableId = SDKComponentObserverDesc.GetNextId();
                ComponentManager.AddComponent(m_KeyEnterTooltipVariableId.ToString(),
                    new CWSingleObserver(m_AccessType, VariableKeyEnterTooltip, m_ObserverCallbackHelper, m_KeyEnterTooltipVariableId,
                        enumSDKStdAttributeObserver.enumSTDATTR_STRLABEL));
            }
            // The base class only records connection changes that arrive before initialization.
            // The current state is therefore replayed here, once the children have been
            // initialized.
            OnConnectionStateChange(CurrentConnectionState);
        }

        /// <summary>
        /// locks all childs 
        /// </summary>
        private void OnLock(Control ctrlcontainer)
        {
            // Recursion continues into every control, including IBaseVariableManager children, so
            // nested managers are locked too.
            foreach (Control childctrl in ctrlcontainer.Controls)
            {
                IBaseVariableManager SdkCtrl = childctrl as IBaseVariableManager;
                if (SdkCtrl != null)
                {
                    SdkCtrl.Lock();
                }
                OnLock(childctrl);
            }
        }

        /// <summary>
        /// handles old data connection loss
        /// </summary>
        protected override void OnLock()
        {
            OnLock(this);
            base.OnLock();
        }

        /// <summary>
        /// unlocks all childs 
        /// </summary>
        private void OnUnlock(Control ctrlcontainer)
        {
            // Same traversal as locking, so every IBaseVariableManager at any depth is unlocked.
            foreach (Control childctrl in ctrlcontainer.Controls)
            {
                IBaseVariableManager SdkCtrl = childctrl as IBaseVariableManager;
                if (SdkCtrl != null)
                {
                    SdkCtrl.Unlock();
                }
                OnUnlock(childctrl);
            }
        }

        /// <summary>
        /// unlocks the GUI 
        /// </summary>
        protected override void OnUnlock()
        {
            OnUnlock(this);
            base.OnUnlock();
        }
        #endregion

        #region class interface

        /// <summary>
        /// Validates all variable-controls within the container 
        /// </summary>
        /// <param name="errorvariable">variable name used as error display</param>
        /// <returns><c>true</c> if all values are valid</returns>
        public bool ValidateValues(string errorvariable)
        {
            // A temporary observer on the error variable delivers each validation result to
            // OnObserverUpdate under a fresh id. The same id, as a string, is the component key.
            if (errorvariable != "")
            {
                m_LastErrorSDKVariableId = SDKComponentObserverDesc.GetNextId();
                ComponentManager.AddComponent(m_LastErrorSDKVariableId.ToString(),
                                              new CWSingleObserver(m_AccessType, errorvariable, m_ObserverCallbackHelper, m_LastErrorSDKVariableId,
                                              enumSDKStdAttributeObserver.enumSTDATTR_STRCURR)
                            );
            }
            else
            {
                m_LastErrorSDKVariableId = 0;
            }

            // Reset before the walk so that a name or failure left from the previous run can
            // neither end the wait loop early nor fail this run.
            m_LastErrorVariable = "";
            m_LastErrorValue = "";
            m_LastErrorFail = false;

            ValidateValues(this);

            // The observer is removed after the walk and the id cleared, so later updates for it
            // no longer match in OnObserverUpdate.
            if (errorvariable != "")
            {
                // unregister component
                ComponentManager.RemoveComponent(m_LastErrorSDKVariableId.ToString());
                m_LastErrorSDKVariableId = 0;
            }
            return (!m_LastErrorFail);
        }

        /// <summary>
        /// Shows data one control with the given name. Sets the DisplayName-Property to all parent controls
        /// of this one control to true. Sets the DisplayName-Property to all child controls of one control
        /// to false.
        /// </summary>
        /// <returns><c>true</c> if a control with the given Name has been found</returns>
        private bool ShowDisplay(Control ctrlcontainer, string displayname)
        {
            bool found = false;
            foreach (Control childctrl in ctrlcontainer.Controls)
            {
                BaseDisplayControl disp = childctrl as BaseDisplayControl;

                // check if the control is the one searched for
                if (disp != null && disp.DisplayName == displayname)
                {
                    childctrl.Visible = true;
                    // Once found is true, the short-circuit below skips the matching control's own
                    // children and all later siblings' subtrees. Only the first match in
                    // depth-first order is made visible.
                    found = true;
                }

                // parent controls are with the new display
                found = found || ShowDisplay(childctrl, displayname);
            }

            // Runs at every nesting level on the path to the match. Example: a display placed
            // inside a plain panel of this container triggers OnShowDisplay twice, once at panel
            // level and once at container level.
            if (found)
            {
                // calls the virtual function that have been implemented in a derived class
                OnShowDisplay(displayname);
            }

            return found;
        }

        /// <summary>
        /// Searches through all child controls and makes them invisible.
        /// </summary>
        /// <remarks>
        /// To be used by derived classes to make all displays invisible.
        /// </remarks>
        private void MakeInvisible(Control ctrlcontainer)
        {
            foreach (Control childctrl in ctrlcontainer.Controls)
            {
                if (childctrl is BaseDisplayControl)
                {
                    childctrl.Visible = false;
                }
                MakeInvisible(childctrl);
            }
        }

        /// <summary>
        /// Makes all display controls invisible which belong to this container and 
        /// activates the display control with the given name.
        /// </summary>
        /// <param name="displayname">Name of the display to be shown.</param>
        /// <returns><c>true</c> if the display (control) could be activated</returns>
        public virtual bool ShowDisplay(string displayname)
        {
            SuspendLayout();

            // Everything is hidden first, so after this call the display found below is the only
            // BaseDisplayControl that was made visible.
            MakeInvisible(this);
            // Cleared before the search so that an unknown name leaves ActiveDisplay falling back
            // to DefaultDisplay.
            m_ActiveDisplay = "";
            bool success;
            // An empty name hides every display and still reports success.
            if (displayname != "")
            {
                success = ShowDisplay(this, displayname);
                if (success) m_ActiveDisplay = displayname;
            }
            else
            {
                success = true;
            }

            ResumeLayout(true);
            return success;
        }

        /// <summary>
        /// Writes all values from the controls within this container
        /// without sending the changed menu(s).
        /// </summary>
        /// <returns><c>true</c> if all values could be written</returns>
        public bool WriteValues()
        {
            return WriteValues(this);
        }

        #endregion

        #region Internal class members (redefines the properties/method of the FDTSDKUserInterfaceControl)

        /// <summary>
        /// Gets the name of the actually active display.
        /// </summary>
        public string ActiveDisplay
        {
            get
            {
                // Before any display has been activated, or after a failed activation, the
                // DefaultDisplay name is reported.
                if (m_ActiveDisplay == "") return DefaultDisplay;
                return m_ActiveDisplay;
            }
        }

        /// <summary>
        /// Gets/Sets the AccessType property (SDK related) of the control, which will be 
        /// used for the variable update.
        /// </summary>
        public SDKTYPELIBLib.enumSDKAccessType AccessType
        {
            get { return m_AccessType; }
            set {
                m_AccessType = value;
                // NOTSET is coerced to ONLINE. The access type is read when an observer is
                // created, so a change affects only observers registered afterwards.
                if (m_AccessType == enumSDKAccessType.enumACCESS_NOTSET)
                {
                    m_AccessType = enumSDKAccessType.enumACCESS_ONLINE;
                }
            }
        }

        /// <summary>
        /// Gets the JobManager.
        /// </summary>
        public JobManager JobManager
        {
            get
            {
                // Created lazily on first use. Dispose only drops the reference.
                if (m_JobManager == null)
                {
                    string asmname = GetType().Assembly.FullName;
                    m_JobManager = new JobManager(false, -1, GetType(), asmname.Substring(0, asmname.IndexOf(',')));
                }

                return m_JobManager;
            }
        }

        /// <summary>
        /// Closes UI window, intended to close the method window after the start method command has been accepted
        /// </summary>
        public bool CloseUI()
        {
            // The return value only tells whether the destroy job was queued.
            return JobManager.QueueJob(new JobDestroyModule(SDKManager, ModuleID,
                JobDestroyModule.DestroyModuleJobExecuter));
        }

        /// <summary>
        /// Starts the execution of one method with the active display.
        /// </summary>
        /// <param name="method">DD Menu name or ObjectID</param>
        /// <returns><c>true</c> if the method execution has been started and values have been written properly</returns>
        public bool StartMethod(string method)
        {
            bool success = false;
            ISDKDDObjectID oidDisplay = null, oidMethod = null;

            oidMethod = SDKManager.GetObjectID(m_AccessType, method);
            success = (oidMethod != null); // even an empty display string is ok

            // ActiveDisplay falls back to DefaultDisplay. The resulting display id is not checked
            // and may reach the job as null.
            if (success) oidDisplay = SDKManager.GetObjectID(m_AccessType, ActiveDisplay);
            if (success)
            {
                // true means the job was queued, not that the method has run.
                success = JobManager.QueueJob(new JobStartMethod(SDKManager,
                    oidDisplay,
                    oidMethod,
                    JobStartMethod.StartMethodJobExecuter));
            }

            return success;
        }

        /// <summary>
        /// Discard all unsaved changes
        /// </summary>
        /// <returns><c>true</c> if the new value setdefault has been handled</returns>
        public bool DiscardUnsavedChanges()
        {
            bool success = DiscardUnsavedChanges(this);
            // The hook is called even when nothing was discarded.
            OnDiscardUnsavedChanges(success);

            return success;
        }

        /// <summary>
        /// Get the variablevalue 
        /// </summary>
        /// <returns><c>true</c> if the variable name has been found</returns>
        public bool GetCurrentValue(string variablename, ref object value)
        {
            return GetCurrentValue(this, variablename, ref value);
        }

        /// <summary>
        /// Gets/Sets the defaul write value method for this container. The setting can be overwritten in
        /// every control that uses the WriteValue method of the container.
        /// </summary>
        public enumWriteValueMode DefaultWriteValueMode
        {
            get { return m_DefaultWriteValueMode; }
            set
            {
                // enumWriteValueMode.UseContainerSetting not supported here.
                if (value != enumWriteValueMode.UseContainerSetting)
                {
                    // Any other mode replaces the current one. A rejected value leaves the
                    // previous mode in place.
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

        string IBaseDisplayManager.KeyEnterTooltip
        {
            get { return m_KeyEnterTooltipText; }
        }

        System.Windows.Forms.ToolTip IBaseDisplayManager.ToolTip
        {
            get { return BaseToolTip; }
        }

        /// <summary>
        /// Sets a specific write menu (Live View case).
        /// If the menuname is null the default mode is restored (The write menu is the ActiveDisplay)
        /// </summary>
        public void SetWriteMenu(string menuname)
        {
            // Only null restores the default. An empty string is kept as an explicit write menu
            // name.
            if (menuname != null)
            {
                m_WriteMenuName = menuname;
                m_WriteMenuNameSet = true;
            }
            else
            {
                // The stored name is kept but ignored until another non-null name is set.
                m_WriteMenuNameSet = false;
            }
        }

        /// <summary>
        /// Returns the write menu name (The write menu is the ActiveDisplay if not other was set)
        /// </summary>
        public string WriteMenuName
        {
            // Uses the raw field, not ActiveDisplay. Without an explicit write menu this is ""
            // until a display has been activated, and DefaultDisplay is never used.
            get { return m_WriteMenuNameSet ? m_WriteMenuName : m_ActiveDisplay; }
        }

        /// <summary>
        /// Displays the text to the user using the user interface manager.
        /// </summary>
        /// <param name="text">Text to write needs to be localised before passing.</param>
        void IBaseDisplayManager.ShowErrorMessage(string text)
        {
            // Without the SDK user-interaction interface, a plain message box is shown with
            // ModuleID as its caption.
            ISDKUserInteraction SDKUInteraction = SDKManager as ISDKUserInteraction;
            if (SDKUInteraction != null)
            {
                // use the error message display of the SDK
                SDKUInteraction.ErrorMessage(ModuleID, text);
            }
            else
            {
                // no SDK present, use own message box
                MessageBox.Show(text, ModuleID);
            }
        }

        /// <summary>
        /// Write the given value to the given variable
        /// </summary>
        /// <param name="accesstype">online/offline</param>
        /// <param name="displayname">DD menu that is used for writing before module specific write</param>
        /// <param name="variablename">variable name that is used for the value to write</param>
        /// <param name="newvalue">new value to be written</param>
        /// <returns><c>true</c> if the value has been written successfully</returns>
        public bool WriteVariable(enumSDKAccessType accesstype, string displayname, string variablename, object newvalue)
        {
            return WriteVariable(accesstype, displayname, variablename, newvalue, null);
        }

        /// <summary>
        /// Write the given value to the given variable using a ISDKAsyncStatus
        /// </summary>
        /// <param name="accesstype">online/offline</param>
        /// <param name="displayname">DD menu that is used for writing before module specific write</param>
        /// <param name="variablename">variable name that is used for the value to write</param>
        /// <param name="newvalue">new value to be written</param>
        /// <param name="status">see ISDKAsyncStatus</param>
        /// <returns><c>true</c> if the value has been written successfully</returns>
        public bool WriteVariable(enumSDKAccessType accesstype, string displayname, string variablename, object newvalue, ISDKAsyncStatus status)
        {
            bool bResult;

            try
            {
                ISDKDDObjectID oidDisplay = null;

                // With an empty display name, the value is executed without a menu context and
                // with a null display id.
                bResult = true;
                // check for display name
                if (displayname != "")
                {
                    oidDisplay = SDKManager.GetObjectID(accesstype, displayname);
                    // A display name that does not resolve fails the whole write.
                    bResult = (oidDisplay != null); // even an empty display string is ok
                }

                // check value
                if (bResult)
                {
                    ISDKDDObjectID oidObject = SDKManager.GetObjectID(accesstype, variablename);
                    if ((oidObject != null) && (SDKProcessing != null))
                    {
                        // Do the write operation in the two-step mode
                        if (oidDisplay != null)
                        {
                            // Start and Enter come before the write, and the Exit calls follow in
                            // reverse order. Both brackets are skipped together when there is no
                            // display id. Only the execute step receives the status object.
                            SDKProcessing.StartMenu(oidDisplay, null);
                            SDKProcessing.EnterMenuObject(oidDisplay, oidObject, null);
                        }

                        SDKProcessing.ExecuteMenuObject(oidDisplay, oidObject, newvalue, status);

                        if (oidDisplay != null)
                        {
                            SDKProcessing.ExitMenuObject(oidDisplay, oidObject, null);
                            SDKProcessing.ExitMenu(oidDisplay, null);
                        }
                    }
                }
            }
            catch
            {
                // Any exception from the SDK becomes a false result.
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// Called from a (child-)control when its values have changed.
        /// </summary>
        /// <param name="sender">(child) control</param>
        /// <param name="changed"><c>true</c> if the values has been changed</param>
        public virtual void OnChanged(object sender, bool changed)
        {
        }

        /// <summary>
        /// Called when the display is shown with the given name finally.
        /// </summary>
        /// <param name="displayname">Name of the current display</param>
        protected virtual void OnShowDisplay(string displayname)
        {

        }

        /// <summary>
        /// Called after a DiscardUnsavedChanges has been handled.
        /// </summary>
        /// <param name="success">Tells if one control has been set back to default</param>
        protected virtual void OnDiscardUnsavedChanges(bool success)
        {
        }

        #endregion

        #region Window-Events overloading FDTSDKUserInterfaceControl

        /// <summary>
        /// Called when the control is loaded.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Only direct children are hidden here. Nested displays keep their visibility until
            // ShowDisplay runs.
            if (m_HandleDisplays)
            {
                // make all children, which are part of the ActiveXControl invisible. The active 
                // display will later be activated, if the variable update is triggered.
                foreach (object child in Controls.Cast<object>().Where(ctrl => ctrl is BaseDisplayControl))
                {
                    ((BaseDisplayControl)child).Visible = false;
                }
            }
        }

        /// <summary>
        /// Called when the connection status is changing.
        /// </summary>
        protected override void OnConnectionStateChange(enumSDKConnectionState newstate)
        {
            // Children are notified before the base hook.
            OnConnectionStateChange(this, newstate);
            base.OnConnectionStateChange(newstate);
        }

        /// <summary>
        /// Write all Values childs Values.
        /// </summary>
        /// <returns><c>true</c> if the values has been written successfully</returns>
        private bool WriteValues(Control pctrl)
        {
            bool success = true;
            foreach (Control childctrl in pctrl.Controls)
            {
                // A control whose own write failed skips its display-level write. Every child
                // subtree is still written, so one failure does not stop the remaining writes. The
                // result is false if any write failed.
                IBaseVariable iCtrl = childctrl as IBaseVariable;
                // call only leafs
                if (iCtrl != null && !iCtrl.WriteValue())
                {
                    success = false;
                }
                else
                {
                    // and cast to BaseDisplayControl
                    BaseDisplayControl bdc = childctrl as BaseDisplayControl;
                    if (bdc != null)
                    {
                        // Write  values
                        if (!bdc.WriteValues()) success = false;
                    }
                }

                // write all childs variables
                if (!WriteValues(childctrl)) success = false;
            }
            return success;
        }


        /// <summary>
        /// checks sdk-visible value entries for errors and sets m_LastErrorSDKVariableId
        /// used for scaled entry fields
        /// </summary>
        /// <param name="pctrl">parent control</param>
        private void ValidateValues(Control pctrl)
        {
            foreach (Control childctrl in pctrl.Controls)
            {
                IBaseVariable iCtrl = childctrl as IBaseVariable;
                if (iCtrl != null)
                {
                    if (iCtrl.ValidateVariable())
                    {
                        // With no error variable registered the id is 0. The result is then not
                        // awaited, and the outcome of ValidateVariable has no effect on the return
                        // value.
                        if (m_LastErrorSDKVariableId != 0)
                        {
                            // the else case can only happen when ValidateValues has been called w/o calling it's environment - e.g.
                            // when a module existing in a tabconntrol-tab other than the first one is selected from call devicemenu (without startmethod, hence validatevalues, call)
                            string lastErrorVariableName = iCtrl.VariableName;
                            DateTime dt = DateTime.Now;
                            // Busy-waits up to 3000 ms until the error variable reports a result
                            // for this control's variable. Application.DoEvents keeps pumping
                            // messages meanwhile, so other queued UI work can run, including
                            // events that call back into this container. A timeout counts as a
                            // validation failure.
                            while (m_LastErrorVariable != lastErrorVariableName)
                            {
                                if ((DateTime.Now - dt).TotalMilliseconds >= 3000)
                                {
                                    // timeout exit - fail
                                    m_LastErrorFail = true;
                                    break;
                                }

                                Application.DoEvents();
                            }
                        }
                    }

                    if (m_LastErrorFail)
                    {
                        return;
                    }
                }

                ValidateValues(childctrl);
                if (m_LastErrorFail)
                {
                    // break is just for performance reasons
                    return;
                }
            }
        }


        /// <summary>
        /// Discard all unsaved changes
        /// </summary>
        /// <returns><c>true</c> if the new value setdefault has been handled</returns>
        private bool DiscardUnsavedChanges(Control pctrl)
        {
            bool success = false;
            // The result is true if at least one control discarded something. All controls are
            // visited either way.
            foreach (Control childctrl in pctrl.Controls)
            {
                IBaseVariable iCtrl = childctrl as IBaseVariable;
                // call only leafs
                if (iCtrl != null && iCtrl.DiscardUnsavedChanges())
                {
                    // discard the leafs unsaved changes
                    success = true;
                }
                else
                {
                    // and cast to BaseDisplayControl
                    BaseDisplayControl bdc = childctrl as BaseDisplayControl;
                    if (bdc != null)
                    {
                        // discard the display own unsaved changes
                        if (bdc.DiscardUsavedChanges()) success = true;
                    }
                }

                // discard all childs unsaved changes
                if (DiscardUnsavedChanges(childctrl)) success = true;
            }
            return success;
        }

        /// <summary>
        /// Get the variablevalue 
        /// </summary>
        /// <returns><c>true</c> if the variable name has been found</returns>
        private bool GetCurrentValue(Control pctrl, string variablename, ref object value)
        {
            bool bResult = false;
            foreach (Control childctrl in pctrl.Controls)
            {
                IBaseVariable basectrl = childctrl as IBaseVariable;
                // The search stops at the first control, in depth-first order, whose name matches
                // and which returns a value. A match whose GetValue fails does not stop the
                // search.
                if ((basectrl != null) && (basectrl.VariableName == variablename) &&
                    (basectrl.GetValue(ref value)))
                {
                    bResult = true;
                    break;
                }
                BaseDisplayControl bdc = childctrl as BaseDisplayControl;
                if ((bdc != null) && (bdc.GetCurrentValue(variablename, ref value)))
                {
                    bResult = true;
                    break;
                }

                if (GetCurrentValue(childctrl, variablename, ref value))
                {
                    bResult = true;
                    break;
                }
            }

            return bResult;
        }

        /// <summary>
        /// initialize all childs 
        /// </summary>
        private void InitControls(Control ctrlcontainer)
        {
            foreach (Control childctrl in ctrlcontainer.Controls)
            {
                IBaseVariableManager Sdkctrl = childctrl as IBaseVariableManager;
                if (Sdkctrl != null)
                {
                    Sdkctrl.InitializeControl(ComponentManager, this, this);
                }
                // A BaseControl initialises its own children.
                if (!(childctrl is BaseControl))
                    InitControls(childctrl);
            }
        }

        private void OnConnectionStateChange(Control ctrlcontainer, SDKTYPELIBLib.enumSDKConnectionState newstate)
        {
            foreach (Control childctrl in ctrlcontainer.Controls)
            {
                IBaseVariableManager Sdkctrl = childctrl as IBaseVariableManager;
                if (Sdkctrl != null)
                {
                    Sdkctrl.OnConnectionStatusChange(newstate);
                }
                // CWSDKBaseControl has to be called - otherwise events are never fired
                OnConnectionStateChange(childctrl, newstate);
            }
        }

        #endregion

        private void OnObserverUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
        {
            if (iVariable == m_LastErrorSDKVariableId)
            {
                switch (enObserver)
                {
                    case enumSDKStdAttributeObserver.enumSTDATTR_STRCURR:
                        {
                            string newErrorValue = newValue.ToString();
                            // An identical repeated string is ignored. ValidateValues clears
                            // m_LastErrorValue before each run, so the first result of a new run
                            // is never dropped as a repeat.
                            if (newErrorValue != m_LastErrorValue)
                            {
                                m_LastErrorValue = newErrorValue;
                                // The token taken up to ':' must equal the VariableName that the
                                // wait loop in ValidateValues compares against. Whatever then
                                // remains of newErrorValue decides pass or fail.
                                m_LastErrorVariable = CToolFunctions.NextString(ref newErrorValue, ":");
                                m_LastErrorFail = (newErrorValue != "+"); // "+" if OK                        
                            }
                            break;
                        }
                }
            }
            else if (iVariable == m_KeyEnterTooltipVariableId && enObserver == enumSDKStdAttributeObserver.enumSTDATTR_STRLABEL)
            {
                // Read back through IBaseDisplayManager.KeyEnterTooltip. This observer exists only
                // when VariableKeyEnterTooltip was set.
                m_KeyEnterTooltipText = newValue.ToString();
            }
        }
    }

}
