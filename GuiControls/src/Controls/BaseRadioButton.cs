/*
 * A radio button tied to one variable by name. InitializeControl registers observers with the
 * component manager. Their callbacks run on the UI thread and turn the variable's value, label,
 * readonly, visibility and status attributes into Checked, Text, Enabled, Visible and ForeColor.
 * When the user selects the button, it is marked changed (bold font, OnChanged raised to
 * subscribers and the variable writer). In AutoWrite mode CheckValue is written at once; otherwise
 * a later WriteValue or DiscardUnsavedChanges settles the pending change. m_ChangeBlocked keeps
 * the code's own Checked assignments out of this change tracking.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using GenericSDK.ControlBase;
using SDKTYPELIBLib;
using GuiControls.Interfaces;
using GuiControls.Classes;

namespace GuiControls.Controls
{
    /// <summary>
    /// Summary description for BaseRadioButton.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class BaseRadioButton : System.Windows.Forms.RadioButton, IBaseVariableManager, IBaseVariable
    {
        /// <summary>
        /// Created by InitializeComponent and disposed in Dispose.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// These three are null until InitializeControl stores them; WriteValue and
        /// ControlWriteValueMode test for that.
        /// </summary>
        private IXPComponentManager m_ComponentManager;
        private IBaseDisplayManager m_DisplayManager;
        private IBaseVariableWriter m_VariableWriter;
        
        /// <summary>
        /// True while a user selection is pending. It is changed only through SetChanged, which
        /// raises events on each transition.
        /// </summary>
        private bool m_Changed;
        /// <summary>
        /// Set around code-driven Checked assignments so OnCheckedChanged skips its change tracking
        /// for them.
        /// </summary>
        private bool m_ChangeBlocked;
        /// <summary>
        /// Captured once in the constructor and restored whenever the status is not TOBEWRITTEN.
        /// </summary>
        private readonly Color m_DefForeColor;

        /// <summary>
        /// Readonly comes from the READONLY attribute or Handling, locked from Lock and Unlock;
        /// either one disables the control.
        /// </summary>
        private bool m_bReadonly;
        private bool m_bLocked;

        /// <summary>
        /// Checked state last implied by the VALUE observer. OnCheckedChanged compares against it,
        /// and DiscardUnsavedChanges restores from it.
        /// </summary>
        private bool m_Value;

        /// <summary>
        /// Keys of every observer added through AddObserver, removed from the component manager in
        /// Dispose.
        /// </summary>
        private ArrayList m_SdkIdList;
        /// <summary>
        /// Routes standard-attribute callbacks to OnObserverUpdate and label-module callbacks to
        /// OnLabelObserverUpdate.
        /// </summary>
        private ObserverCallbackHelper m_ObserverCallbackHelper;

        /// <summary>
        /// AccessType sets both fields. Only the used copy is replaced by the container's type, and
        /// only when it is DEFAULT at InitializeControl.
        /// </summary>
        private enumSDKAccessType m_SDKAccessType = enumSDKAccessType.enAccess_BEST;
        private enumSDKAccessType m_UsedSDKAccessType = enumSDKAccessType.enAccess_BEST;
        /// <summary>
        /// Scope passed to the label-module observer.
        /// </summary>
        private readonly string m_Scope = "GLOBAL";


        /// <summary>
        /// When false, READONLY updates are ignored.
        /// </summary>
        [DefaultValue(true)]
        public bool UseHandling { get; set; } = true;

        /// <summary>
        /// UseContainerSetting is resolved through ControlWriteValueMode.
        /// </summary>
        [DefaultValue(GuiControls.Interfaces.enumWriteValueMode.UseContainerSetting)]
        public GuiControls.Interfaces.enumWriteValueMode WriteValueMode { get; set; } = GuiControls.Interfaces.enumWriteValueMode.UseContainerSetting;       
        /// <summary>
        /// Left empty, InitializeControl registers no observers.
        /// </summary>
        public string VariableName { get; set; } = "";

        /// <summary>
        /// When false, STATUS updates leave ForeColor alone.
        /// </summary>
        [DefaultValue(true)]
        public bool ShowToBeWrittenState { get; set; } = true;

        /// <summary>
        /// When false, DVISIBLE updates leave Visible alone.
        /// </summary>
        public bool UseValidity { get; set; } = true;

        public BaseRadioButton()
        {
            InitializeComponent();
            // Read after InitializeComponent so the restored color is the one the control starts
            // with.
            m_DefForeColor = this.ForeColor;
            m_SdkIdList = new ArrayList();
            m_ObserverCallbackHelper = new ObserverCallbackHelper(new OnObserverUpdateDelegate(OnObserverUpdate), new OnLabelObserverUpdateDelegate(OnLabelObserverUpdate));
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup runs only when disposing; the field references are cleared on both
            // paths.
            if (disposing)
            {
                // In AutoWrite mode a pending selection is written before the writer reference
                // is dropped below. Moving the null assignments above this would lose it.
                if (m_VariableWriter != null)
                {
                    if (this.ControlWriteValueMode == enumWriteValueMode.AutoWrite)
                    {
                        this.WriteValue();
                    }
                }
                // Unregisters each observer key recorded by AddObserver.
                if (m_ComponentManager != null && m_SdkIdList != null)
                {
                    for (int i = 0; i < m_SdkIdList.Count; i++)
                    {
                        m_ComponentManager.RemoveComponent(((string)m_SdkIdList[i]));
                    } 
                }
                if (m_ObserverCallbackHelper != null)
                    m_ObserverCallbackHelper.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            m_SdkIdList = null;
            m_ObserverCallbackHelper = null;
            m_VariableWriter = null;
            m_ComponentManager = null;
            m_DisplayManager = null;
            base.Dispose(disposing);
        }

		#region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
		#endregion		

        #region IBaseVariableManager Member

        /// <summary>
        /// Connection state changes have no effect on this control.
        /// </summary>
        void IBaseVariableManager.OnConnectionStatusChange(enumSDKConnectionState iStatus)
        {
        }

        /// <summary>
        /// Stores the managers, then registers observers; LabelType, VariableName and AccessType
        /// must be set before this call.
        /// </summary>
        void IBaseVariableManager.InitializeControl(IXPComponentManager componentmanager, GuiControls.Interfaces.IBaseDisplayManager displaymanager, GuiControls.Interfaces.IBaseVariableWriter variablewriter)
        {
            bool bStdLabel = true;
            m_ComponentManager = componentmanager;
            m_DisplayManager = displaymanager;
            m_VariableWriter = variablewriter;

            // The fields start as BEST, so this applies only after AccessType was set to DEFAULT.
            if (m_UsedSDKAccessType == enumSDKAccessType.enAccess_DEFAULT)
            {
                m_UsedSDKAccessType = CToolFunctions.GetContainerAccessType(this.Parent);
            }

            if (this.VariableName != "")
            {
                enumSDKStdAttributeObserver enLabelType;
                // Picks the attribute that feeds the label: Unit sets Text from UNIT, Value and
                // ValueEnum use VALUE, and any other type adds no label attribute.
                switch (LabelType)
                {
                    case EnumBaseLabelType.Unit:
                        enLabelType = enumSDKStdAttributeObserver.enObserver_UNIT;
                        break;
                    case EnumBaseLabelType.Value:
                    case EnumBaseLabelType.ValueEnum:
                        enLabelType = enumSDKStdAttributeObserver.enObserver_VALUE;
                        break;
                    default:
                        bStdLabel = false;
                        enLabelType = enumSDKStdAttributeObserver.enObserver_INVALID;
                        break;
                }

                // One id serves as both the callback id and the component manager key.
                int labelobserverId = SDKComponentObserverDesc.GetNextId();

                if (bStdLabel)
                {
                    // Same attribute set as the else branch, plus the label attribute.
                    this.AddObserver(labelobserverId, new CWSingleObserver(m_UsedSDKAccessType, this.VariableName, m_ObserverCallbackHelper, labelobserverId, new enumSDKStdAttributeObserver[] { enLabelType, enumSDKStdAttributeObserver.enObserver_DVISIBLE, enumSDKStdAttributeObserver.enObserver_VALUE, enumSDKStdAttributeObserver.enObserver_READONLY, enumSDKStdAttributeObserver.enObserver_STATUS }));
                }
                else
                {
                    this.AddObserver(labelobserverId, new CWSingleObserver(m_UsedSDKAccessType, this.VariableName, m_ObserverCallbackHelper, labelobserverId, new enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.enObserver_DVISIBLE, enumSDKStdAttributeObserver.enObserver_VALUE, enumSDKStdAttributeObserver.enObserver_READONLY, enumSDKStdAttributeObserver.enObserver_STATUS }));
                }

                // ValueEnum and ValueText get a second, label-module observer. Only ValueEnum asks
                // for EnumItemList, which sets the text from the enumeration entry matching CheckValue.
                if (LabelType == EnumBaseLabelType.ValueEnum || LabelType == EnumBaseLabelType.ValueText)
                {
                    // A separate id, so the second observer gets its own key in m_SdkIdList.
                    int valueobserverId = SDKComponentObserverDesc.GetNextId();
                    if (LabelType == EnumBaseLabelType.ValueEnum)
                    {
                        this.AddObserver(valueobserverId, new CWLabelModuleObserver(m_UsedSDKAccessType, m_Scope, this.VariableName, m_ObserverCallbackHelper, valueobserverId, new enumLabelModuleObserverType[] { enumLabelModuleObserverType.CurrentEnumItem, enumLabelModuleObserverType.EnumItemList }));
                    }
                    else
                    {
                        this.AddObserver(valueobserverId, new CWLabelModuleObserver(m_UsedSDKAccessType, m_Scope, this.VariableName, m_ObserverCallbackHelper, valueobserverId, new enumLabelModuleObserverType[] { enumLabelModuleObserverType.CurrentEnumItem }));
                    }
                }
            }
        }

        /// <summary>
        /// Lock and Unlock combine with the readonly flag in updateLockStatus rather than setting
        /// Enabled directly.
        /// </summary>
        void IBaseVariableManager.Lock()
        {
            m_bLocked = true;
            updateLockStatus();
        }

        void IBaseVariableManager.Unlock()
        {
            m_bLocked = false;
            updateLockStatus();
        }

        #region Observer

        /// <summary>
        /// Used to queue DoOnUpdate onto the UI thread through BeginInvoke.
        /// </summary>
        private delegate void DoOnUpdateDelegate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue);
        /// <summary>
        /// Applies one attribute update; it must run on the UI thread because it sets control
        /// properties.
        /// </summary>
        private void DoOnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
        {
            switch (enObserver)
            {
                case enumSDKStdAttributeObserver.enObserver_UNIT:
                    this.Text = newValue.ToString();
                    break;
                case enumSDKStdAttributeObserver.enObserver_VALUE:
                    // The button is checked only when the integer value equals CheckValue. For
                    // example, CheckValue 2 and value 2 checks it; value 3 unchecks it. The block
                    // flag keeps this from counting as a user change.
                    m_ChangeBlocked = true;
                    this.Checked = (System.Convert.ToInt32(newValue) == CheckValue);
                    m_ChangeBlocked = false;
                    this.Font = new Font(this.Font, FontStyle.Regular);
                    // Recorded after the assignment, so m_Value mirrors the variable and not a
                    // user choice.
                    m_Value = this.Checked;
                    break;
                case enumSDKStdAttributeObserver.enObserver_READONLY:
                    if (this.UseHandling)
                    {
                        // Only 1 means readonly; any other integer makes the control writable.
                        // newValue must be a boxed int for the cast.
                        if ((int)newValue == 1)
                        {
                            m_bReadonly = true;
                            updateLockStatus();
                        }
                        else
                        {
                            m_bReadonly = false;
                            updateLockStatus();
                        }
                    }
                    break;
                case enumSDKStdAttributeObserver.enObserver_DVISIBLE:
                    if (this.UseValidity)
                    {
                        this.Visible = System.Convert.ToBoolean(newValue);
                    }
                    break;
                case enumSDKStdAttributeObserver.enObserver_STATUS:
                    if (this.ShowToBeWrittenState)
                    {
                        // Turns the text to the to-be-written color while a write is pending, and
                        // back to the captured default otherwise.
                        this.ForeColor = (((enumSDKObserverStatusType)newValue) == enumSDKObserverStatusType.enObserverStatus_TOBEWRITTEN) ? CConsts.CCOLOR_TOBEWRITTEN : m_DefForeColor;
                    }
                    break;
                // Also absorbs enObserver_INVALID, which DoOnUpdateLabelModule passes on.
                default:
                    break;
            }
        }

        /// <summary>
        /// Callbacks can arrive off the UI thread. BeginInvoke queues the work without waiting, and
        /// the IsDisposed test is made when the callback arrives.
        /// </summary>
        private void OnObserverUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
        {
            if (!this.IsDisposed)
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new DoOnUpdateDelegate(DoOnUpdate), new object[] { iVariable, enObserver, newValue });
                }
                else
                {
                    DoOnUpdate(iVariable, enObserver, newValue);
                }
            }
        }

        private delegate void DoOnUpdateLabelModuleDelegate(int iVariable, enumLabelModuleObserverType enObserver, object newValue);
        /// <summary>
        /// Applies label-module updates on the UI thread.
        /// </summary>
        private void DoOnUpdateLabelModule(int iVariable, enumLabelModuleObserverType enObserver, object newValue)
        {
            switch (enObserver)
            {
                case enumLabelModuleObserverType.CurrentEnumItem:
                    // Forwarded as INVALID, which matches no case in DoOnUpdate, so the update
                    // changes nothing here.
                    DoOnUpdate(iVariable, enumSDKStdAttributeObserver.enObserver_INVALID, newValue);
                    break;

                // The list holds "value=text" entries joined by "|". NextString consumes
                // literalString through its ref parameter until the string is empty.
                case enumLabelModuleObserverType.EnumItemList:
                    int nIndex = 0;
                    string literalString = (string)newValue;
                    string singleliteralstring;
                    string[] literals;
                    int[] cleanvalues;
                    // The first pass only counts entries so the arrays can be sized.
                    while (literalString != "")
                    {
                        nIndex++;
                        CToolFunctions.NextString(ref literalString, "|");
                    }

                    literals = new string[nIndex];
                    cleanvalues = new int[nIndex];
                    nIndex = 0;
                    // Reloaded from newValue because the counting pass emptied the string.
                    literalString = (string)newValue;
                    while (literalString != "")
                    {
                        singleliteralstring = CToolFunctions.NextString(ref literalString, "|");

                        // For "0=Off|1=On" this yields cleanvalues {0, 1} and literals {"Off",
                        // "On"}.
                        cleanvalues[nIndex] = CToolFunctions.ToInt(CToolFunctions.NextString(ref singleliteralstring, "="));
                        literals[nIndex] = singleliteralstring;
                        nIndex++;
                    }

                    // The first match wins; with CheckValue 1 the example above sets Text to "On".
                    // With no match, Text stays as it was.
                    for (int i = 0; i < cleanvalues.Length; i++)
                    {
                        if (cleanvalues[i] == this.CheckValue)
                        {
                            this.Text = literals[i];
                            break;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Same thread marshalling as OnObserverUpdate, for the label-module callbacks.
        /// </summary>
        private void OnLabelObserverUpdate(int iVariable, enumLabelModuleObserverType enObserver, object newValue)
        {
            if (!this.IsDisposed)
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new DoOnUpdateLabelModuleDelegate(DoOnUpdateLabelModule), new object[] { iVariable, enObserver, newValue });
                }
                else
                {
                    DoOnUpdateLabelModule(iVariable, enObserver, newValue);
                }
            }
        }
        #endregion Observer

        #endregion IBaseVariableManager Member

        #region IBaseVariable Member.
        /// <summary>
        /// Backed by m_bReadonly. A later READONLY update overrides this setting when UseHandling
        /// is true.
        /// </summary>
        [DefaultValue(GuiControls.Interfaces.enumHandling.ReadWrite)]
        public GuiControls.Interfaces.enumHandling Handling 
        {
            get
            {
                return m_bReadonly ? GuiControls.Interfaces.enumHandling.ReadOnly : GuiControls.Interfaces.enumHandling.ReadWrite;
            }
            set
            {
               m_bReadonly = (value == GuiControls.Interfaces.enumHandling.ReadOnly);
                updateLockStatus();
            }
        }

        /// <summary>
        /// Raised by SetChanged only when the changed flag actually flips.
        /// </summary>
        public event DelegateOnChanged OnChanged;

        public bool ValidateVariable()
        {
            // No validation is done; the result is always false.
            return false;
        }

        public enumSDKAccessType AccessType
        {
            get { return m_SDKAccessType;}
            set
            {
                m_SDKAccessType = value;
                m_UsedSDKAccessType = value;
            }
        }
        /// <summary>
        /// Does nothing unless a change is pending and a writer is set. An unchecked button writes
        /// nothing, yet still clears its change and returns false. With no pending change it
        /// returns true. m_DisplayManager is expected to be set together with the writer.
        /// </summary>
        public bool WriteValue()
        {
            bool bRetCode = false;
            if (m_Changed && m_VariableWriter != null)
            {
                //set font to nonbold
                this.Font = new Font(this.Font, System.Drawing.FontStyle.Regular);
                if (this.Checked)
                {
                    //write check value if selected
                    bRetCode = m_VariableWriter.WriteVariable(m_UsedSDKAccessType, m_DisplayManager.WriteMenuName, this.VariableName, this.CheckValue);
                }
                //reset changed status
                this.SetChanged(false,true);                
            }
            else
            {
                bRetCode = true;
            }
            return bRetCode;
        }

        public bool DiscardUnsavedChanges()
        {
            bool bRetCode = false;
            // In AutoWrite mode nothing is pending to discard, so this returns false without
            // touching state.
            if (this.ControlWriteValueMode != enumWriteValueMode.AutoWrite)
            {
                // Only a checked variable state is put back; when m_Value is false, Checked is
                // left as it is.
                if (m_Value)
                {
                    //temp. turn off eventhandler
                    m_ChangeBlocked = true;
                    //set back to default value
                    this.Checked = m_Value;
                    //restore eventhandling
                    m_ChangeBlocked = false;
                }
                //set font back to regular
                this.Font = new Font(this.Font, System.Drawing.FontStyle.Regular);
                // Raises events only if a change was actually pending.
                if (m_Changed)
                    this.SetChanged(false, true);
                bRetCode = true;
            }
            return bRetCode;
        }

        /// <summary>
        /// An unchecked button leaves value untouched and returns false.
        /// </summary>
        public bool GetValue(ref object value)
        {
            bool bRetCode = false;
            if (this.Checked)
            {
                value = this.CheckValue;
                bRetCode = true;
            }
            return bRetCode;
        }

        public bool SetValue(object value)
        {
            // Setting a value is not supported; the result is always false.
            return false;
        }
        #endregion

        #region overriden methods
        /// <summary>
        /// Within a radio group, selecting one button raises this on it (checked) and on the
        /// previously checked sibling (unchecked). For example, with the variable at 1 and
        /// CheckValue 2, selecting this button marks it changed; selecting a sibling afterwards
        /// unchecks it, Checked then equals m_Value (false), and the pending change is discarded.
        /// </summary>
        protected override void OnCheckedChanged(EventArgs e)
        {
            if (!m_ChangeBlocked)
            {
                if (!m_Changed)
                {
                    if (this.Checked)
                    {
                        //Set Changed to true 
                        SetChanged(true, true);
                        //set font to Bold
                        this.Font = new Font(this.Font, FontStyle.Bold);
                        //write value directly
                        if (this.ControlWriteValueMode == enumWriteValueMode.AutoWrite)
                        {
                            this.WriteValue();
                        }
                    }
                    else
                    {
                        //Set Changed to false 
                        SetChanged(false, false);
                        //set font to regular
                        this.Font = new Font(this.Font, FontStyle.Regular);
                    }
                }
                else
                {
                    // The user is back at the variable's own state, so the change is dropped with
                    // events.
                    if (m_Value == this.Checked)
                    {
                        DiscardUnsavedChanges();
                    }
                    else
                    {
                        //set font to regular
                        this.Font = new Font(this.Font, FontStyle.Regular);
                    }
                }
            }
            // Runs even while blocked, so CheckedChanged handlers still see code-driven changes.
            base.OnCheckedChanged(e);
        }              
        /// <summary>
        /// Keeps the button's background matched to its parent's.
        /// </summary>
        protected override void OnParentBackColorChanged(EventArgs e)
        {
            base.OnParentBackColorChanged(e);
            if (this.Parent != null)
            {
                this.BackColor = this.Parent.BackColor;
            }
        }
        

        #endregion overriden methods

        
        /// <summary>
        /// Adds Observer to XPComponent.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="comp"></param>
        private void AddObserver(int id, IXPComponent comp)
        {
            // The key is recorded before registration so Dispose can remove it; m_ComponentManager
            // must already be set.
            string sKey = id.ToString();
            m_SdkIdList.Add(sKey);
            m_ComponentManager.AddComponent(sKey, comp);
        }

        /// <summary>
        /// Acts only on a real transition. doevents false updates the flag silently.
        /// </summary>
        private void SetChanged(bool changed, bool doevents)
        {
            if (m_Changed != changed)
            {
                m_Changed = changed;
                if (doevents)
                {
                    if (OnChanged != null)
                        OnChanged(this, m_Changed);
                    if (m_VariableWriter != null)
                        m_VariableWriter.OnChanged(this, m_Changed);
                }
            }
        }

        /// <summary>
        /// The control's own mode wins unless it is UseContainerSetting.
        /// </summary>
        private enumWriteValueMode ControlWriteValueMode
        {
            get
            {
                enumWriteValueMode enReturnValue = this.WriteValueMode;
                if (this.WriteValueMode == enumWriteValueMode.UseContainerSetting)
                {
                   // Before InitializeControl supplies a display manager, container setting falls
                   // back to AutoWrite.
                   enReturnValue = m_DisplayManager != null ? m_DisplayManager.DefaultWriteValueMode : enumWriteValueMode.AutoWrite;
                }
                return enReturnValue;
            }
        }

        private void updateLockStatus()
        {
            // The control stays disabled while either the readonly or the locked flag is set.
            this.Enabled = !(m_bReadonly || m_bLocked);
        }

        /// <summary>
        /// The value this button stands for: the variable's value is compared with it, and it is
        /// written when the button is selected.
        /// </summary>
        public int CheckValue { get; set; }

        /// <summary>
        /// Read only in InitializeControl, where it chooses which observers are registered.
        /// </summary>
        public EnumBaseLabelType LabelType { get; set; }

        /// <summary>
        /// Stored but not read in this class.
        /// </summary>
        public GuiControls.Interfaces.enumSDKLabelUsage LabelUsage { get; set; }
    }

}
