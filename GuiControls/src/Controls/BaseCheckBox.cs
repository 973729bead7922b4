/*
 * Binds a WinForms check box to one SDK variable. InitializeControl registers observers with the
 * component manager, and their callbacks are moved to the UI thread and applied in DoOnUpdate. A
 * user toggle marks the box bold and is written through the variable writer at once in AutoWrite
 * mode, or later by WriteValue. m_ChangeBlocked separates SDK-driven changes of Checked from user
 * edits, and m_Value keeps the last SDK value so DiscardUnsavedChanges can restore it. The real
 * enabled state combines a read-only flag, set by Enabled, Handling and EditHandling, with a lock
 * flag set by Lock and Unlock.
 */
using GenericSDK.ControlBase;
using GuiControls.Classes;
using GuiControls.Interfaces;
using SDKTYPELIBLib;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Collections;
using System.Threading;
using System.Windows.Forms;

namespace GuiControls.Controls
{
    [ComVisible(false)]
    public class BaseCheckBox : CheckBox, IBaseVariableManager, IBaseVariable
    {
        private System.ComponentModel.Container components;


        /// <summary>
        /// Scope is passed only to the label-module observer.
        /// </summary>
        [DefaultValue("GLOBAL")]
        public string Scope { get; set; } = "GLOBAL";

        [DefaultValue(true)]
        public bool UseHandling { get; set; } = true;

        #region IBaseVariableManager

        private IXPComponentManager m_ComponentManager;
        private IBaseDisplayManager m_DisplayManager;
        private IBaseVariableWriter m_VariableWriter;

        /// <summary>
        /// m_SDKAccessType is the configured value; m_UsedSDKAccessType is what observers and the
        /// writer receive, and InitializeControl replaces it with the container's access type when
        /// it is UNDEFINED or BY_CONTAINER.
        /// </summary>
        private enumSDKAccessType m_SDKAccessType = enumSDKAccessType.BY_CONTAINER;
        private enumSDKAccessType m_UsedSDKAccessType = enumSDKAccessType.BY_CONTAINER;
        /// <summary>
        /// Set by a user toggle in OnCheckedChanged, cleared by WriteValue and
        /// DiscardUnsavedChanges.
        /// </summary>
        private bool m_Changed;
        private bool m_ChangeBlocked;
        private readonly Color m_DefForeColor;

        /// <summary>
        /// While this stays empty, InitializeControl registers no observers and the box is not
        /// bound.
        /// </summary>
        public string VariableName { get; set; } = "";
        #endregion


        public BaseCheckBox ()
        {
            InitializeComponent();
            // Captured before any observer update can recolor the box, so the ObserverStatus
            // handling can restore it.
            m_DefForeColor = ForeColor;
            m_SdkIdList = new ArrayList();

            // One helper carries both callbacks and is handed to every observer this control
            // registers.
            m_ObserverCallbackHelper = new ObserverCallbackHelper(OnObserverUpdate, OnLabelObserverUpdate);
        }


        protected override void Dispose (bool disposing)
        {
            if (disposing) {
                // A pending edit is written before teardown only when the effective mode is
                // AutoWrite.
                if (m_VariableWriter != null && ControlWriteValueMode == enumWriteValueMode.AutoWrite) {
                    WriteValue();
                }

                // Unregisters each observer by the same id string that AddObserver used as its
                // key.
                if (m_ComponentManager != null && m_SdkIdList != null)
                    for (int i = 0; i < m_SdkIdList.Count; i++)
                        m_ComponentManager.RemoveComponent((string)m_SdkIdList[i]);

                m_ObserverCallbackHelper?.Dispose();

                components?.Dispose();
            }

            // These references are dropped whether or not disposing is true.
            m_ObserverCallbackHelper = null;
            m_SdkIdList = null;
            m_VariableWriter = null;
            m_ComponentManager = null;
            m_DisplayManager = null;

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// Hides Control.Enabled and maps onto the read-only flag only. The box can still be
        /// disabled by Lock: with Enabled = true while locked, the getter returns true but
        /// base.Enabled stays false.
        /// </summary>
        [DefaultValue(true)]
        public new bool Enabled
        {
            get { return !m_bReadonly; }
            set { m_bReadonly = !value; updateLockStatus(); }
        }


        #region IBaseVariableManager members

        /// <summary>
        /// When true, only the label observer is registered, so Value, EditHandling, Validity and
        /// ObserverStatus updates never arrive.
        /// </summary>
        [DefaultValue(false)]
        public bool OnlyLabelObserver { get; set; }

        private ArrayList m_SdkIdList;
        private ObserverCallbackHelper m_ObserverCallbackHelper;

        void IBaseVariableManager.OnConnectionStatusChange (enumSDKConnectionState iStatus)
        {
            //nothing to do: do not write ObserverStatus dependant colors here!!!
        }

        void IBaseVariableManager.InitializeControl (IXPComponentManager componentmanager, IBaseDisplayManager displaymanager, IBaseVariableWriter variablewriter)
        {
            m_ComponentManager = componentmanager;
            m_DisplayManager = displaymanager;
            m_VariableWriter = variablewriter;

            // UNDEFINED and BY_CONTAINER are resolved from the parent container, so Parent must
            // already be set here.
            if (m_UsedSDKAccessType == enumSDKAccessType.UNDEFINED || m_UsedSDKAccessType == enumSDKAccessType.BY_CONTAINER) {
                m_UsedSDKAccessType = CToolFunctions.GetContainerAccessType(Parent);
            }

            // Each registered observer gets a fresh id from GetNextId: a single observer for the
            // variable's attributes, unless OnlyLabelObserver is set, and a label-module observer
            // for its label.
            if (VariableName != "") {
                int iObserverId;

                if (!OnlyLabelObserver) {
                    iObserverId = SDKComponentObserverDesc.GetNextId();
                    AddObserver(iObserverId, new CWSingleObserver(m_UsedSDKAccessType, VariableName, m_ObserverCallbackHelper, iObserverId, new[] {
                                 enumSDKStdAttributeObserver.Value,
                                 enumSDKStdAttributeObserver.EditHandling,
                                 enumSDKStdAttributeObserver.Validity,
                                 enumSDKStdAttributeObserver.ObserverStatus
                    }));
                }

                iObserverId = SDKComponentObserverDesc.GetNextId();
                AddObserver(iObserverId, new CWLabelModuleObserver(m_UsedSDKAccessType, Scope, VariableName, m_ObserverCallbackHelper, iObserverId, new enumLabelModuleObserverType[] { enumLabelModuleObserverType.Label }));
            }
        }

        void IBaseVariableManager.Lock()
        {
            m_bLocked = true; updateLockStatus();
        }

        void IBaseVariableManager.Unlock()
        {
            m_bLocked = false; updateLockStatus();
        }

        private delegate void DoOnUpdateDelegate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue);
        /// <summary>
        /// Runs on the UI thread and applies one attribute update; iVariable is not used, since
        /// every update concerns the same variable.
        /// </summary>
        private void DoOnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
        {
            switch (enObserver) {
                // Label-module updates arrive here as BE_DataDesc through DoOnUpdateLabelModule.
                // LabelUsage decides whether the label goes to Text, to the tooltip, or to both;
                // the tooltip needs a display manager.
                case enumSDKStdAttributeObserver.BE_DataDesc:
                    switch (LabelUsage) {
                        case enumSDKLabelUsage.Text: Text = newValue.ToString(); break;
                        case enumSDKLabelUsage.Tooltip: m_DisplayManager?.SetTooltip(this, newValue.ToString()); break;
                        case enumSDKLabelUsage.TextAndTooltip:
                            Text = newValue.ToString();
                            m_DisplayManager?.SetTooltip(this, newValue.ToString());
                            break;
                    }
                    break;
                case enumSDKStdAttributeObserver.Value:
                    // m_ChangeBlocked keeps OnCheckedChanged from treating this assignment as a
                    // user edit. m_Value then records the SDK value as the target for
                    // DiscardUnsavedChanges.
                    m_ChangeBlocked = true;
                    this.Checked = Convert.ToBoolean(newValue);
                    m_Value = Checked;
                    m_ChangeBlocked = false;
                    break;
                case enumSDKStdAttributeObserver.EditHandling:
                    if (this.UseHandling) {
                        // A value of 1 makes the box read-only; any other value makes it editable.
                        // The update is ignored when UseHandling is false.
                        if ((int)newValue == 1) { 
                            m_bReadonly = true; updateLockStatus();
                        }
                        else //0: NORMAL, 2: NOFORCEDVALUEENTRY
                        {
                            m_bReadonly = false; updateLockStatus();
                        }
                    }

                    break;
                case enumSDKStdAttributeObserver.Validity:
                    // A false validity hides the box when UseValidity is set.
                    if (UseValidity)
                        Visible = Convert.ToBoolean(newValue);
                    break;
                case enumSDKStdAttributeObserver.ObserverStatus:
                    if (ShowToBeWrittenState) {
                        // The fore color switches between the to-be-written color and the color
                        // captured in the constructor.
                        this.ForeColor = (enumSDKObserverStatusType)newValue == enumSDKObserverStatusType.ToBeWritten ? CConsts.CCOLOR_TOBEWRITTEN : m_DefForeColor;
                    }

                    break;
            }
        }

        /// <summary>
        /// Observer callbacks may come from another thread, so BeginInvoke posts them to the UI
        /// thread without waiting; on the UI thread they are applied directly.
        /// </summary>
        private void OnObserverUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
        {
            if (!IsDisposed) {
                if (InvokeRequired) {
                    BeginInvoke(new DoOnUpdateDelegate(DoOnUpdate), new object[] { iVariable, enObserver, newValue });
                }
                else {
                    DoOnUpdate(iVariable, enObserver, newValue);
                }
            }
        }

        private delegate void DoOnUpdateLabelModuleDelegate(int iVariable, enumLabelModuleObserverType enObserver, object newValue);
        private void DoOnUpdateLabelModule(int iVariable, enumLabelModuleObserverType enObserver, object newValue)
        {
            // Every label-module update is treated as label text, whatever its observer type.
            DoOnUpdate(iVariable, enumSDKStdAttributeObserver.BE_DataDesc, newValue);
        }

        private void OnLabelObserverUpdate(int iVariable, enumLabelModuleObserverType enObserver, object newValue)
        {
            if (!IsDisposed) {
                if (InvokeRequired) {
                    BeginInvoke(new DoOnUpdateLabelModuleDelegate(DoOnUpdateLabelModule), new object[] { iVariable, enObserver, newValue });
                }
                else {
                    DoOnUpdateLabelModule(iVariable, enObserver, newValue);
                }
            }
        }


        /// <summary>
        /// Shares m_bReadonly with Enabled, and an EditHandling update can overwrite it.
        /// </summary>
        [DefaultValue(enumHandling.ReadWrite)]
        public enumHandling Handling {
            get => m_bReadonly ? enumHandling.ReadOnly : enumHandling.ReadWrite;
            set { m_bReadonly = (value == enumHandling.ReadOnly); updateLockStatus(); }
        }
        /// <summary>
        /// Handlers added through IBaseVariable are accepted and ignored, so this control never
        /// raises OnChanged.
        /// </summary>
        event DelegateOnChanged IBaseVariable.OnChanged {
            add { }
            remove { }
        }

        public bool ValidateVariable()
        {
            return false;
        }

        /// <summary>
        /// Setting AccessType also resets the used type; a value of BY_CONTAINER or UNDEFINED is
        /// resolved from the parent again at the next InitializeControl.
        /// </summary>
        public enumSDKAccessType AccessType {
            get => m_SDKAccessType;
            set {
                m_SDKAccessType = value;
                m_UsedSDKAccessType = value;
            }
        }
        public enumSDKLabelUsage LabelUsage { get; set; }

        [DefaultValue(true)]
        public bool ShowToBeWrittenState { get; set; } = true;

        [DefaultValue(enumWriteValueMode.UseContainerSetting)]
        public enumWriteValueMode WriteValueMode { get; set; } = enumWriteValueMode.UseContainerSetting;

        public bool UseValidity { get; set; } = true;

        /// <summary>
        /// Writes 1 for checked and 0 for unchecked, and returns the writer's result. With no
        /// pending edit or no writer it returns true without writing. m_Changed is cleared after
        /// the call even when the writer returns false. The menu name is read from
        /// m_DisplayManager, which InitializeControl supplies together with the writer.
        /// </summary>
        public bool WriteValue()
        {
            bool retVal = false;

            if (m_Changed && m_VariableWriter != null) {
                // Removing the bold style ends the unsaved-edit marker.
                Font = new Font(Font, FontStyle.Regular);
                retVal = m_VariableWriter.WriteVariable(m_UsedSDKAccessType, m_DisplayManager.WriteMenuName, VariableName, Checked ? 1 : 0);
                m_Changed = false;
            }
            else {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Does nothing in AutoWrite mode, where edits are already written. Returns true
        /// only when an edit was reverted.
        /// </summary>
        public bool DiscardUnsavedChanges()
        {
            bool retVal = false;

            if (ControlWriteValueMode != enumWriteValueMode.AutoWrite) {
                if (m_Changed) {
                    // m_ChangeBlocked keeps the restore of m_Value from counting as a new edit.
                    m_ChangeBlocked = true;
                    Checked = m_Value;
                    m_ChangeBlocked = false;
                    Font = new Font(Font, FontStyle.Regular);
                    m_Changed = false;
                    retVal = true;
                }
            }
            return retVal;
        }

        public bool GetValue(ref object value)
        {
            return false;
        }

        public bool SetValue(object value)
        {
            return false;
        }

        #endregion


        /// <summary>
        /// Only user edits reach this branch, because SDK updates set m_ChangeBlocked first. Until
        /// InitializeControl supplies a writer, edits are not tracked at all. Bold marks an unsaved
        /// edit. In AutoWrite mode the edit is written at once.
        /// </summary>
        protected override void OnCheckedChanged(EventArgs e)
        {
            if ((m_ChangeBlocked == false) && (m_VariableWriter != null)) {
                Font = new Font(Font, FontStyle.Bold);
                m_Changed = true;
                if (ControlWriteValueMode == enumWriteValueMode.AutoWrite) {
                    WriteValue();
                }
            }

            // The base handler runs for both SDK-driven and user changes, so CheckedChanged
            // subscribers see both.
            base.OnCheckedChanged(e);

        }

        protected override void OnParentBackColorChanged(EventArgs e)
        {
            base.OnParentBackColorChanged(e);

            // Keeps the box's background in step with its parent's.
            if (Parent != null)
                BackColor = Parent.BackColor;
        }

        private void AddObserver(int id, IXPComponent comp)
        {
            // The id string is both the component key and the entry kept for removal in Dispose.
            string str = id.ToString();

            m_SdkIdList.Add(str);
            m_ComponentManager.AddComponent(str, comp);
        }

        /// <summary>
        /// UseContainerSetting resolves to the display manager's default, or to AutoWrite
        /// before InitializeControl has run.
        /// </summary>
        private enumWriteValueMode ControlWriteValueMode
        {
            get {
                var writeValueMode = WriteValueMode;
                if (WriteValueMode == enumWriteValueMode.UseContainerSetting) {
                    writeValueMode = m_DisplayManager != null ? m_DisplayManager.DefaultWriteValueMode : enumWriteValueMode.AutoWrite;
                }
                return writeValueMode;
            }
        }

        #region internal variables
        /// <summary>
        /// m_bReadonly comes from Enabled, Handling and EditHandling; m_bLocked only from Lock and
        /// Unlock; m_Value is the last SDK value.
        /// </summary>
        private bool m_bReadonly;
        private bool m_bLocked;
        private bool m_Value;
        #endregion
        #region internal functions
        private void updateLockStatus()
        {
            // The box is usable only when it is neither read-only nor locked.
            base.Enabled = (!m_bReadonly && !m_bLocked);
        }
        #endregion
    }//of class
}//of namespace
