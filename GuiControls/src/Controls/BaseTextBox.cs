using GenericSDK.ControlBase;
using GuiControls.Classes;
using GuiControls.Interfaces;
using SDKTYPELIBLib;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Versioning;
using System.Windows.Forms;

namespace GuiControls.Controls
{
	/// <summary>
	/// Text box bound to one SDK variable. It shows the value pushed by an observer, tracks local
	/// edits against the last value read, and writes them back according to the effective write
	/// mode. While m_ChangeBlocked is set, Text assignments made by the code are not counted as
	/// user edits.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
    public class BaseTextBox : System.Windows.Forms.TextBox, IBaseVariableManager, IBaseVariable
    {
        #region UI

        /// <summary>
        /// Initializes a new instance of the BaseTextBox class.
        /// </summary>
        public BaseTextBox()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

            // remember default controlstatus
            m_DefForeColor = ForeColor;
            // The defaults are captured after InitializeComponent so that UpdateLockStatus can
            // restore them when the control is unlocked.
            m_DefBackColor = BackColor;
            m_DefTabStop = TabStop;

            // This holds every id registered through AddObserver, so that Dispose can remove the
            // same components again.
            m_SdkIdList = new ArrayList();
            m_ObserverCallbackHelper = new ObserverCallbackHelper(OnObserverUpdate);
        }

        /// <summary>
        /// Releases the resources used by the BaseTextBox.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only AutoWrite flushes a pending edit on dispose; in other modes the edit is
                // dropped. WriteValue does nothing when no change is pending.
                if (m_VariableWriter != null && ControlWriteValueMode == enumWriteValueMode.AutoWrite)
                {
                    WriteValue(); // write pending change
                }

                // This runs before the manager reference is cleared below, because removal needs
                // the manager.
                if (m_ComponentManager != null && m_SdkIdList != null)
                {
                    for (int i = 0; i < m_SdkIdList.Count; i++)
                    {
                        m_ComponentManager.RemoveComponent((string)m_SdkIdList[i]);
                    }
                }
                m_ObserverCallbackHelper?.Dispose();
                components?.Dispose();
            }

            // These references are cleared on both the disposing and the finalizer path.
            m_SdkIdList = null;
            m_ObserverCallbackHelper = null;

            m_VariableWriter = null;
            m_ComponentManager = null;
            m_DisplayManager = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// Registers an observer based on indentifier. The identifiers are used to see to which variable an update should be routed.
        /// </summary>
        /// <param name="id">The identifier which is later used to match with the one given in the interface.</param>
        /// <param name="comp">Interface implementation instance of the needed type of observer.</param>
        private void AddObserver(int id, IXPComponent comp)
        {
            // The id is registered as its decimal string, for example 5 becomes "5". The same
            // string is kept for removal on dispose.
            string s = id.ToString();
            m_SdkIdList.Add(s);
            m_ComponentManager.AddComponent(s, comp);
        }

        /// <summary>
        /// Changes the changed status of the TextBox manager, and throws event OnChanged.
        /// </summary>
        /// <param name="changed">The new changed value.</param>
        private void SetChanged(bool changed)
        {
            // OnChanged and the writer are notified only on a real transition, so repeated calls
            // with the same value raise nothing.
            if (m_Changed != changed)
            {
                m_Changed = changed;
                OnChanged?.Invoke(this, m_Changed);
                m_VariableWriter?.OnChanged(this, m_Changed);
            }
        }

        #endregion

        #region members

        // Required designer variable.
        private System.ComponentModel.Container components;

        /// <summary>
        /// m_SDKAccessType is the configured type. m_UsedSDKAccessType is what observers and writes
        /// actually use, and it may be resolved from the container when it is Unknown.
        /// </summary>
        private SDKTYPELIBLib.enumSDKAccessType m_SDKAccessType = SDKTYPELIBLib.enumSDKAccessType.Plant;
        private SDKTYPELIBLib.enumSDKAccessType m_UsedSDKAccessType = SDKTYPELIBLib.enumSDKAccessType.Plant;
        private string[] m_AdditionalValidateVariables;
        private int m_SDKVariableId;
        private int m_ValidateVariableId;

        private GenericSDK.ControlBase.IXPComponentManager m_ComponentManager;
        private IBaseDisplayManager m_DisplayManager;
        private IBaseVariableWriter m_VariableWriter;
        private bool m_Changed;
        private bool m_Validate;
        private bool m_ChangeBlocked;
        private string m_Value = "";

        /// <summary>
        /// Default control visuals, used for generic invalidation.
        /// </summary>
        private readonly Color m_DefBackColor;
        private readonly bool m_DefTabStop;
        private readonly Color m_DefForeColor;
        private bool m_bReadonly;
        private bool m_bLocked;

        private ArrayList m_SdkIdList;
        private ObserverCallbackHelper m_ObserverCallbackHelper;

        #endregion

        #region properties

        /// <summary>
        /// Should control handle itself the showing/hiding and enabling/disabling based on _View and _Access attributes. 
        /// Enabled by default.
        /// </summary>
		[DefaultValue(true)] 
		public bool UseHandling { get; set; } = true;

		/// <summary>
		/// SDK variable name for this TextBox to display and write changes to.
		/// </summary>
		public string VariableName { get; set; } = "";

		/// <summary>
		/// Should we change the fontstyle of textbox during "to be written" state in write value mode "All".
		/// </summary>
		[DefaultValue(true)] 
		public bool ShowToBeWrittenState { get; set; } = true;

		/// <summary>
		/// Defines how the control should handle changes given on the UI.
		/// Container: The control behaviour is given by the container, if possible.
		/// AutoWrite: Write the value as soon as the changes are committed i.e. leave focus.
		/// EnterKeyTrigger: Write the value when Enter is pressed or leave focus is lost. Esc will discard the changes.
		/// Default: Container
		/// </summary>
		[DefaultValue(enumWriteValueMode.UseContainerSetting)] 
		public enumWriteValueMode WriteValueMode { get; set; } = enumWriteValueMode.UseContainerSetting;
	
		/// <summary>
		/// Should control support showing/hiding itself based on Javascript visibility condition/script on _View variable.
		/// </summary>
		[DefaultValue(true)] 
		public bool UseValidity { get; set; } = true;

		/// <summary>
		/// By default empty string
		/// </summary>
		[DefaultValue("")] 
		public string ValidCharacters { get; set; } = "";

		/// <summary>
		/// Get or set the background colour if this or a control in the read-only mode.
		/// </summary>
		[DefaultValue(typeof(Color), "")] 
		public Color ReadOnlyBackColor { get; set; } = Color.Empty;

		/// <summary>
		/// The control variable to use for validation purposes during write.
		/// </summary>
		[DefaultValue("")] 
		public string ValidationVariableName { get; set; } = "";

		/// <summary>
		/// Gets or sets the access type (Plant, System) used by the control.
		/// </summary>
		public SDKTYPELIBLib.enumSDKAccessType AccessType
        {
            get => m_SDKAccessType;
            set
            {
                m_SDKAccessType = value;
                // Setting the property also overwrites any type resolved from the container
                // earlier.
                m_UsedSDKAccessType = value;
            }
        }

        /// <summary>
        /// Check / set ReadWrite state.
        /// </summary>
        [DefaultValue(enumHandling.ReadWrite)]
        public enumHandling Handling
        {
            get => m_bReadonly ? enumHandling.ReadOnly : enumHandling.ReadWrite;
            set
            {
                // This works together with Lock: the control stays read-only while either
                // m_bReadonly or m_bLocked is set.
                m_bReadonly = (value == enumHandling.ReadOnly);
                UpdateLockStatus();
            }
        }

        /// <summary>
        /// Always Text.
        /// Just stays here as stubbed version to preserve forms build time compatibility.
        /// </summary>
        [DefaultValue(enumSDKLabelUsage.Text)]
        public enumSDKLabelUsage LabelUsage
        {
            // The setter ignores assignments, so designer-stored values still load.
            get => enumSDKLabelUsage.Text;
            set { }
        }

        #endregion

        #region events

        public event DelegateOnChanged OnChanged;

        #endregion

        #region delegates

        private delegate void DoOnUpdateDelegate(int iVariable, SDKTYPELIBLib.enumSDKStdAttributeObserver enObserver, object newValue);

        #endregion


        #region IBaseVariableManager Members

        void IBaseVariableManager.OnConnectionStatusChange(SDKTYPELIBLib.enumSDKConnectionState iStatus)
        {
        }

        void IBaseVariableManager.InitializeControl(GenericSDK.ControlBase.IXPComponentManager componentmanager, IBaseDisplayManager displaymanager, IBaseVariableWriter variablewriter)
        {
            m_ComponentManager = componentmanager;
            m_DisplayManager = displaymanager;
            m_VariableWriter = variablewriter;

            // Get the access type from the container if not set by hand
            if (m_UsedSDKAccessType == SDKTYPELIBLib.enumSDKAccessType.Unknown)
            {
                m_UsedSDKAccessType = CToolFunctions.GetContainerAccessType(Parent);
            }

            if (VariableName != "")
            {
                int id = SDKComponentObserverDesc.GetNextId();
                m_SDKVariableId = id;

                // The four attributes subscribed here are exactly the ones DoOnUpdate handles for
                // the main variable.
                AddObserver(id, new GenericSDK.ControlBase.CWSingleObserver(m_UsedSDKAccessType, VariableName, m_ObserverCallbackHelper, id, new SDKTYPELIBLib.enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.enumSDKSAOValue, enumSDKStdAttributeObserver.enumSDKSAOSecAccessLevel, enumSDKStdAttributeObserver.enumSDKSAOVisibilityStatus, enumSDKStdAttributeObserver.enumSDKSAOObserverStatus }));
            }

            if (ValidationVariableName != "")
            {
                m_ValidateVariableId = SDKComponentObserverDesc.GetNextId();
                // The validation variable is observed for its value only; that value carries the
                // validation reply parsed in DoOnUpdate.
                AddObserver(m_ValidateVariableId, new GenericSDK.ControlBase.CWSingleObserver(m_UsedSDKAccessType, ValidationVariableName, m_ObserverCallbackHelper, m_ValidateVariableId, new SDKTYPELIBLib.enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.enumSDKSAOValue }));
            }
        }

        /// <summary>
        /// Manually lock / unlock the control
        /// </summary>
        void IBaseVariableManager.Lock()
        {
            m_bLocked = true;
            UpdateLockStatus();
        }

        void IBaseVariableManager.Unlock()
        {
            m_bLocked = false;
            UpdateLockStatus();
        }
        #endregion

        /// <summary>
        /// Runs on the UI thread. Updates are routed by observer id: attributes of the main
        /// variable, or replies on the validation variable.
        /// </summary>
        void DoOnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
        {
            if (iVariable == m_SDKVariableId)
            {
                switch (enObserver)
                {
                    case SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKSAOValue:
                        // A pushed value first drops any pending edit (outside AutoWrite), then
                        // replaces the text without being counted as an edit.
                        m_ChangeBlocked = true;
                        DiscardUnsavedChanges();
                        Text = TranslateReadValue(newValue.ToString());
                        m_ChangeBlocked = false;
                        // m_Value holds the translated text, which is the baseline OnTextChanged
                        // and DiscardUnsavedChanges compare against.
                        m_Value = Text;
                        break;
                    case SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKSAOVisibilityStatus:
                        if (UseValidity)
                        {
                            Visible = Convert.ToBoolean(newValue);
                        }
                        break;
                    case SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKSAOSecAccessLevel:
                        if (UseHandling)
                        {
                            // newValue must be a boxed int here. A level of 1 makes the control
                            // read-only; any other value makes it read-write.
                            if ((int)newValue == 1) // ReadOnly
                            {
                                m_bReadonly = true;
                                UpdateLockStatus();
                            }
                            else
                            {
                                m_bReadonly = false;
                                UpdateLockStatus();
                            }
                        }
                        break;
                    case SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKSAOObserverStatus:
                        // In Enterkey trigger mode the changed colour taken care by Onleave/DiscardUnsavedChanges
                        if (ControlWriteValueMode != enumWriteValueMode.EnterKeyTrigger)
                        {
                            ForeColor = (ShowToBeWrittenState && (SDKTYPELIBLib.enumSDKObserverStatusType)newValue == enumSDKObserverStatusType.enumSDKOSTToBeWritten) ? CConsts.CCOLOR_TOBEWRITTEN : m_DefForeColor;
                        }
                        break;
                }
            }
            else if (iVariable == m_ValidateVariableId)
            {
                // The reply is split as ACTION:VARIABLE=VALUE. For example, "UPDATE:Speed=12" sets
                // the text to "12" when VariableName is "Speed"; any other action or variable is
                // ignored.
                string value = newValue.ToString();
                string action = CToolFunctions.NextString(ref value, ":");
                string variable = CToolFunctions.NextString(ref value, "=");
                if (action == "UPDATE" && variable == VariableName)
                {
                    m_ChangeBlocked = true;
                    Text = value;
                    m_ChangeBlocked = false;

                    enumWriteValueMode mode = ControlWriteValueMode;
                    if (mode == enumWriteValueMode.AutoWrite || mode == enumWriteValueMode.EnterKeyTrigger)
                    {
                        // m_Changed is set directly, raising no OnChanged, so that WriteValue
                        // writes the validated text. In other modes the text is only replaced.
                        m_Changed = true;
                        WriteValue();
                    }
                }
            }
        }

        /// <summary>
        /// Observer callbacks may arrive off the UI thread. They are dropped once the control is
        /// disposed.
        /// </summary>
        void OnObserverUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
        {
            
            if (IsDisposed)
            {
                return;
            }
            
            // This needs to be Begin invoke or UI hangs and channels will stop responding
            if (InvokeRequired)
            {
                BeginInvoke(new DoOnUpdateDelegate(DoOnUpdate), new object[] { iVariable, enObserver, newValue });
            }
            else
            {
                DoOnUpdate(iVariable, enObserver, newValue);
            }
            
            
        }

        #region IBaseVariable Members

        /// <summary>
        /// Validation: Check all relevant existing conditions and return true in success.
        /// 
        /// Start the SDK validation process if we have a validation variable name.
        /// Return true if we did, otherwise false if an error happens.
        /// </summary>
        public bool ValidateVariable()
        {
            // Sends "VALIDATE:<VariableName>=<Text>" plus "|name=value" for each additional
            // variable whose current value the display manager returns, for example
            // "VALIDATE:Speed=12|Unit=rpm". Returns false and writes nothing when no validation
            // variable is set.
            bool bret = false;

            if (ValidationVariableName != "")
            {
                var sb = new System.Text.StringBuilder($"VALIDATE:{VariableName}={Text}");
                if (m_AdditionalValidateVariables != null)
                {
                    object value = null;
                    for (int ind = 0; ind < m_AdditionalValidateVariables.Length; ind++)
                    {
                        if (m_DisplayManager.GetCurrentValue(m_AdditionalValidateVariables[ind], ref value))
                        {
                            sb.Append($"|{m_AdditionalValidateVariables[ind]}={value}");
                        }
                    }
                }
                m_VariableWriter.WriteVariable(m_UsedSDKAccessType, m_DisplayManager.WriteMenuName, ValidationVariableName, sb.ToString());
                bret = true;
            }

            return bret;
        }

        /// <summary>
        /// Write the variable with a current value.
        /// Return true if written, meaning after this the control must switch to a new mode.
        /// </summary>
        public bool WriteValue()
        {
            bool status;

            // With no pending change or no writer, this returns true without writing. The changed
            // state is cleared even when the writer reports failure; that result is what gets
            // returned.
            if (m_Changed && m_VariableWriter != null)
            {
                status = m_VariableWriter.WriteVariable(m_UsedSDKAccessType, m_DisplayManager.WriteMenuName, VariableName, TranslateWriteValue(Text));
                // EnterKeyTrigger marks a pending edit with a tooltip and the other modes use bold
                // text; the matching marker is undone here.
                if (ControlWriteValueMode == enumWriteValueMode.EnterKeyTrigger)
                {
                    m_DisplayManager?.ToolTip?.SetToolTip(this, "");
                }
                else
                {
                    Font = new Font(Font, FontStyle.Regular);
                }
                SetChanged(false);
            }
            else
            {
                status = true;
            }

            return status;
        }

        /// <summary>
        /// Discard all pending value changes and restore the last value read from the variable.
        /// Return true if there were changes to discard.
        /// </summary>
        public bool DiscardUnsavedChanges()
        {
            bool bret = false;

            // AutoWrite never discards, because its edits are written instead. Clearing m_Validate
            // keeps a discarded edit from being validated on leave.
            if (ControlWriteValueMode != enumWriteValueMode.AutoWrite && m_Changed)
            {
                // Restore the text only if nescessary
                if (Text != m_Value)
                {
                    m_ChangeBlocked = true;
                    Text = m_Value;
                    m_ChangeBlocked = false;
                }
                if (ControlWriteValueMode == enumWriteValueMode.EnterKeyTrigger)
                {
                    m_DisplayManager?.ToolTip?.SetToolTip(this, "");
                }
                else
                {
                    Font = new Font(Font, FontStyle.Regular);
                }
                SetChanged(false);
                m_Validate = false;
                bret = true;
            }

            return bret;
        }

        /// <summary>
        /// Copy of Childs value to the given parameter.
        /// Direction: Child => Parent
        /// </summary>
        /// <param name="value">return value</param>
        public bool GetValue(ref object value)
        {
            // This returns the displayed text, including edits not yet written.
            value = Text;
            return true;
        }

        /// <summary>
        /// Copy value from parent to this
        /// Direction: Child <= Parent
        /// </summary>
        /// <param name="value">new value</param>
        public bool SetValue(object value)
        {
            // This call is pointless so always return false
            return false;
        }

        /// <summary>
        /// Control to have additional variables to validate agains. These are used in addition to the main variable.
        /// </summary>
        /// <param name="variables">Name of variables to use. NULL to clear.</param>
        public void SetAdditionalValidationVariables(string[] variables)
        {
            // The array is kept by reference and read on each ValidateVariable call.
            m_AdditionalValidateVariables = variables;
        }
        #endregion

        #region TextBox overrides

        protected override void OnLeave(EventArgs e)
        {
            // Leave and WM_KILLFOCUS both commit. A repeat call after a completed write or discard
            // finds no pending change.
            ValidateAndWriteValue(false);
            base.OnLeave(e);
        }

        protected override void WndProc(ref Message m)
        {
            // WM_KILLFOCUS
            if (m.Msg == 0x8)
            {
                ValidateAndWriteValue(false);
            }
            base.WndProc(ref m);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (m_ChangeBlocked)
            {
                return;
            }

            bool validtext = true;
            if (ValidCharacters != "")
            {
                m_ChangeBlocked = true; // prevent virtuous loop
                validtext = CToolFunctions.ValidateControlText(this, ValidCharacters);
                if (!validtext)
                {
                    SelectionStart = Text.Length;
                }
                m_ChangeBlocked = false;
            }

            // Rejected text neither marks a change nor requests validation, but the base still
            // raises TextChanged.
            if (validtext)
            {
                // The first edit marks the control as changed. A later edit that returns to
                // m_Value clears the pending state, except in AutoWrite, where
                // DiscardUnsavedChanges does nothing.
                if (m_Changed == false)
                {
                    SetChanged(true);
                    if (ControlWriteValueMode == enumWriteValueMode.EnterKeyTrigger)
                    {
                        m_DisplayManager?.ToolTip?.SetToolTip(this, m_DisplayManager.KeyEnterTooltip);
                    }
                    else
                    {
                        Font = new Font(Font, FontStyle.Bold);
                    }
                }
                else
                {
                    // Check if we are back to original value, reset
                    if (m_Value == Text)
                    {
                        DiscardUnsavedChanges();
                    }
                }

                // Any accepted edit requests validation on the next leave or Enter.
                m_Validate = true;
            }

            base.OnTextChanged(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            char keyChar = e.KeyChar;

            // Check Enter
            if (keyChar == (char)13)
            {
                ValidateAndWriteValue(true);
                enumWriteValueMode mode = ControlWriteValueMode;
                if (mode == enumWriteValueMode.AutoWrite || mode == enumWriteValueMode.EnterKeyTrigger)
                {
                    e.Handled = true;
                }
            }
            // Check Escape
            else if (keyChar == (char)27)
            {
                // Escape discards only in EnterKeyTrigger.
                if (ControlWriteValueMode == enumWriteValueMode.EnterKeyTrigger)
                {
                    DiscardUnsavedChanges();
                    e.Handled = true;
                }
            }
            base.OnKeyPress(e);
        }

        /// <summary>
        /// Recomputes the lock visuals, because the read-only back colour can follow the parent's
        /// colour.
        /// </summary>
        protected override void OnParentBackColorChanged(EventArgs e)
		{
			UpdateLockStatus();
        }
        #endregion

        #region internal helpers

        /// <summary>
        /// Effective mode: WriteValueMode, or, for UseContainerSetting, the container default. It
        /// is AutoWrite while no display manager is set, that is, before InitializeControl.
        /// </summary>
        private enumWriteValueMode ControlWriteValueMode
        {
            get
            {
                enumWriteValueMode retMode = WriteValueMode;
                if (WriteValueMode == enumWriteValueMode.UseContainerSetting)
                {
                    retMode = m_DisplayManager != null ? (enumWriteValueMode)m_DisplayManager.DefaultWriteValueMode : enumWriteValueMode.AutoWrite;
                }
                return retMode;
            }
        }

        private void ValidateAndWriteValue(bool enterkeyflag)
        {
            enumWriteValueMode writemode = ControlWriteValueMode;
            // Validation is sent before the write. In EnterKeyTrigger it is sent only on Enter,
            // since leaving focus discards the edit instead.
            if (m_Validate && m_VariableWriter != null && ((writemode != enumWriteValueMode.EnterKeyTrigger) || enterkeyflag))
            {
                m_Validate = false;
                ValidateVariable();
            }

            // Other modes neither write nor discard here.
            switch (writemode)
            {
                case enumWriteValueMode.AutoWrite:
                    WriteValue();
                    break;

                case enumWriteValueMode.EnterKeyTrigger:
                    if (!enterkeyflag)
                    {
                        DiscardUnsavedChanges();
                    }
                    else
                    {
                        WriteValue();
                    }
                    break;
            }
        }

        private void UpdateLockStatus()
		{
			if (m_bReadonly || m_bLocked)
			{
				// The read-only colour is ReadOnlyBackColor when set, otherwise the parent's back
				// colour, and the current colour when there is no parent.
				BackColor = ReadOnlyBackColor == Color.Empty ? (Parent?.BackColor ?? BackColor) : ReadOnlyBackColor;
				TabStop = false;
				ReadOnly = true;
			}
			else
			{
				BackColor = m_DefBackColor;
                TabStop = m_DefTabStop;
                ReadOnly = false;
            }
		}

        #endregion

        #region New virtuals for derived classes

        /// <summary>
        /// Hooks for derived controls to convert between the displayed text and the stored value.
        /// The read result also becomes the m_Value baseline.
        /// </summary>
        protected virtual string TranslateWriteValue(string text)
        {
            return text;
        }

        protected virtual string TranslateReadValue(string text)
        {
            return text;
        }
        #endregion
    }
}
