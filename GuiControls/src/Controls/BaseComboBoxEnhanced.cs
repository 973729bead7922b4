using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GenericSDK.ControlBase;
using SDKTYPELIBLib;
using GuiControls.Interfaces;
using GuiControls.Classes;

namespace GuiControls.Controls
{
    /// <summary>
    /// A combox box for DTM
    /// </summary>
    [ComVisible(false)]
    public class BaseComboBoxEnhanced : ComboBox, IBaseVariableManager, IBaseVariable
    {
        private Container components;
        private enumSDKAccessType m_SDKAccessType = enumSDKAccessType.manufacturerSDK;
        private enumSDKAccessType m_UsedSDKAccessType = enumSDKAccessType.manufacturerSDK;
        private int m_SelectedIndex = -1;
        private string m_SelectedValue = "";
        private string m_Value = "";
        private int m_SDKItemVariableId;
        private IXPComponentManager m_ComponentManager;
        private IBaseDisplayManager m_DisplayManager;
        private IBaseVariableWriter m_VariableWriter;
        private bool m_Changed;
        private bool m_ChangeBlocked;
        private bool m_bReadOnly;
        private bool m_bLocked;
        private readonly Color m_DefBackColor;
        private readonly bool m_DefTabStop = false;
        private readonly Color m_DefForeColor;
        private System.Collections.ArrayList m_SdkIdList;
        private ObserverCallbackHelper m_ObserverCallbackHelper;

        /// <summary>
        /// Gets or sets a value indicating whether [use handling].
        /// </summary>
        /// <value><c>true</c> if [use handling]; otherwise, <c>false</c>.</value>
        [DefaultValue(true)]
        public bool UseHandling { get; set; } = true;

        /// <summary>
        /// Gets or sets the name of the variable.
        /// </summary>
        /// <value>The name of the variable.</value>
        [DefaultValue("")]
        public string VariableName { get; set; } = "";

        /// <summary>
        /// Gets or sets a value indicating whether to show a changed value.
        /// </summary>
        [DefaultValue(true)]
        public bool ShowToBeWrittenState { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether a value shound be written automaticly or manual.
        /// The holding container must calls the WriteValue method of this control, if the value should be written.
        /// </summary>
        [DefaultValue(enumWriteValueMode.UseContainerSetting)]
        public enumWriteValueMode WriteValueMode { get; set; } = enumWriteValueMode.UseContainerSetting;

        /// <summary>
        /// Gets or sets a value indicating whether [use validity].
        /// </summary>
        /// <value><c>true</c> if [use validity]; otherwise, <c>false</c>.</value>
        [DefaultValue(true)]
        public bool UseValidity { get; set; } = true;

        /// <summary>
        /// Gets or sets the item variable.
        /// </summary>
        public string ItemVariable { get; set; }="";

        /// <summary>
        /// Gets or sets the scope.
        /// </summary>
        public string Scope { get; set; } = "GLOBAL";

        /// <summary>
        /// Gets or sets the back color used while the control is read only or locked.
        /// If empty, the back color of the parent is used.
        /// </summary>
        public Color ReadOnlyBackColor { get; set; } = Color.Empty;

        /// <summary>
        /// Updates the variable.
        /// </summary>
        private delegate void DoOnUpdateDelegate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue);

		/// <summary>
		/// do the change that result from a OnUpdate call
		/// for invoke in the main thread
		/// </summary>
		/// <param name="iVariable">The i variable.</param>
		/// <param name="enObserver">The observer.</param>
        /// <param name="newValue">The value.</param>
        private void DoOnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
        {
			// Only the item observer's id is stored. Every other id belongs to the observer of
			// VariableName and is treated as a value update.
			if (iVariable == m_SDKItemVariableId)
				DoOnUpdateItems(enObserver, newValue);
			else
				DoOnUpdateValue(enObserver, newValue);
        }

		/// <summary>
		/// do the change that result from a OnUpdate call
		/// for invoke in the main thread
		/// </summary>
        /// <param name="enObserver">The observer.</param>
        /// <param name="newValue">The value.</param>
        private void DoOnUpdateItems(enumSDKStdAttributeObserver enObserver, object newValue)
        {
            switch (enObserver)
            {
                case enumSDKStdAttributeObserver.enObserverValue:
                    // Only the value attribute of the item source is used. The cast expects a
                    // string of items.
                    SetComboItems((string)newValue);
                    break;
            }
        }

        /// <summary>
        /// do the change that result from a OnUpdate call
        /// for invoke in the main thread
        /// write colors depending on the value state.
        /// </summary>
        /// <param name="enObserver">The observer.</param>
        /// <param name="newValue">The value.</param>
        private void DoOnUpdateValue(enumSDKStdAttributeObserver enObserver, object newValue)
        {
            switch (enObserver)
            {
                case enumSDKStdAttributeObserver.enObserverValue:
                    {
                        string sValue = newValue.ToString();
                        // In manual mode a pending user selection is dropped so the device value
                        // wins. This runs before m_Value is replaced, so the discard briefly
                        // restores the previous device value. In automatic mode nothing is
                        // pending, so it does nothing.
                        DiscardUnsavedChanges();
                        // Keeps the device value from being marked as a user change and written
                        // back.
                        m_ChangeBlocked = true;
                        SetItem(sValue, false);
                        m_ChangeBlocked = false;
                        m_Value = sValue;
                        break;
                    }
                case enumSDKStdAttributeObserver.enObserverHandling:
                    if (UseHandling)
                    {
                        // A handling value of 1 means read-only. Any other value makes the control
                        // editable. The cast expects a boxed int.
                        if ((int)newValue == 1)
                            m_bReadOnly = true;
                        else
                            m_bReadOnly = false;

                        updateLockStatus();
                    }
                    break;
                case enumSDKStdAttributeObserver.enObserverValidity:
                    if (UseValidity)
                        Visible = System.Convert.ToBoolean(newValue);
                    break;
                case enumSDKStdAttributeObserver.enObserverObservervalueStatus:
                    // The pending color appears only for the reload status. Every other status
                    // restores the default fore color captured in the constructor.
                    ForeColor = ShowToBeWrittenState && (enumSDKObserverStatusType)newValue == enumSDKObserverStatusType.enObtainedViaReload ? CConsts.CCOLOR_TOBEWRITTEN : m_DefForeColor;
                    break;
            }
        }

        /// <summary>
        /// Receives updates from the device
        /// </summary>
        /// <param name="iVariable"></param>
        /// <param name="enObserver"></param>
        private void OnObserverUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
        {
            // This check only covers the moment the callback arrives. A call queued by BeginInvoke
            // runs later on the UI thread without checking again.
            if (!IsDisposed)
            {
                if (InvokeRequired)
                {
                    // BeginInvoke does not wait, so the observer thread is never blocked by the UI
                    // thread.
                    BeginInvoke(new DoOnUpdateDelegate(DoOnUpdate), new object[] { iVariable, enObserver, newValue });
                }
                else
                {
                    DoOnUpdate(iVariable, enObserver, newValue);
                }
            }
        }


        private delegate void DoOnUpdateLabelModuleDelegate(
            int iVariable, enumLabelModuleObserverType enObserver, object newValue);
        /// <summary>
        /// do the change that result from a OnUpdate call
        /// for invoke in the main thread
        /// write colors depending on the value state.
        /// </summary>
        /// <param name="iVariable">SDK variable to observe.</param>
        /// <param name="enObserver">SDK Observer for this SDK variable.</param>
        /// <param name="newValue">new value.</param>
        private void DoOnUpdateLabelModule(int iVariable, enumLabelModuleObserverType enObserver, object newValue)
        {
            SetComboItems((string)newValue);
        }

        /// <summary>
        /// Updates the UI by a new value of the label module.
        /// </summary>
        /// <param name="iVariable">SDK variable to observe.</param>
        /// <param name="enObserver">SDK Observer for this SDK variable.</param>
        /// <param name="newValue">new value.</param>
        private void OnLabelObserverUpdate(int iVariable, enumLabelModuleObserverType enObserver, object newValue)
        {
            if (!IsDisposed)
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new DoOnUpdateLabelModuleDelegate(DoOnUpdateLabelModule),
                        new object[] { iVariable, enObserver, newValue });
                }
                else
                {
                    DoOnUpdateLabelModule(iVariable, enObserver, newValue);
                }
            }
        }

        /// <summary>
        /// Gets or sets the show enum items.
        /// </summary>
        /// <value>The show enum items.</value>
        public enumSDKShowEnumItems ShowEnumItems
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseComboBoxEnhanced"/> class.
        /// </summary>
        public BaseComboBoxEnhanced()
        {
            // Required for Windows.Forms Class Composition Designer support
            InitializeComponent();

            // Captured after InitializeComponent. updateLockStatus and the status update restore
            // these values.
            m_DefForeColor = this.ForeColor;
            m_DefBackColor = BackColor;
            m_DefTabStop = TabStop;

            m_SdkIdList = new System.Collections.ArrayList();
            m_ObserverCallbackHelper = 
                new ObserverCallbackHelper(OnObserverUpdate, OnLabelObserverUpdate);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// Writes a pending value in automatic mode and removes the observers.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A pending value is written before the observers are removed and the managers are
                // cleared. WriteValue still needs m_VariableWriter and m_DisplayManager here.
                if (m_VariableWriter != null && ControlWriteValueMode == enumWriteValueMode.AutoWrite)
                {
                    WriteValue();
                }
                if (m_ComponentManager != null && m_SdkIdList != null)
                {
                    for (int i = 0; i < m_SdkIdList.Count; i++)
                    {
                        // The ids were registered as strings in AddObserver, so the same keys are
                        // used for removal.
                        m_ComponentManager.RemoveComponent((string)m_SdkIdList[i]);
                    }
                }
                if (m_ObserverCallbackHelper != null)
                {
                    m_ObserverCallbackHelper.Dispose();
                }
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

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
        }

        #region --- IBaseVariableManager ---

        /// <summary>
        /// Informs the control about connection status change
        /// </summary>
        /// <param name="iStatus">status of the connection</param>
        void IBaseVariableManager.OnConnectionStatusChange(enumSDKConnectionState iStatus)
        {
        }

        /// <summary>
        /// Initializes the dtm control.
        /// </summary>
        /// <param name="componentmanager">Manager of the control.</param>
        /// <param name="displaymanager">Manager of the display variables and windows.</param>
        /// <param name="variablewriter">Manager of the write operations.</param>
        void IBaseVariableManager.InitializeControl(IXPComponentManager componentmanager,
                                                  IBaseDisplayManager displaymanager,
                                                  IBaseVariableWriter variablewriter)
        {
            // nur einmal initialisieren!
            if (m_ComponentManager == null)
            {
                m_ComponentManager = componentmanager;
                m_DisplayManager = displaymanager;
                m_VariableWriter = variablewriter;

                // An access type of -1 is resolved from the parent container once, at
                // initialization. The AccessType setter overwrites the resolved value.
                if ((int)m_UsedSDKAccessType == -1)
                {
                    m_UsedSDKAccessType = CToolFunctions.GetContainerAccessType(Parent);
                }
                // Without a variable name no observers are registered and the control stays
                // unbound.
                if (VariableName != "")
                {
                    int iId;

                    // Other ShowEnumItems values register no item observer. Items then come only
                    // from SetComboItems(ComboItem[]).
                    switch (ShowEnumItems)
                    {
                        case enumSDKShowEnumItems.ValidItems:

                            iId = SDKComponentObserverDesc.GetNextId();
                            m_SDKItemVariableId = iId;
                            AddObserver(iId,
                                        new CWLabelModuleObserver(
                                            m_UsedSDKAccessType,
                                            Scope,
                                            VariableName,
                                            m_ObserverCallbackHelper,
                                            iId,
                                            new enumLabelModuleObserverType[] {
                                            enumLabelModuleObserverType.ValidEnumItemList
                                            }));
                            break;
                        case enumSDKShowEnumItems.AllItems:
                            iId = SDKComponentObserverDesc.GetNextId();
                            m_SDKItemVariableId = iId;
                            AddObserver(iId,
                                        new CWLabelModuleObserver(
                                            m_UsedSDKAccessType,
                                            Scope,
                                            VariableName,
                                            m_ObserverCallbackHelper,
                                            iId,
                                            new enumLabelModuleObserverType[] {
                                            enumLabelModuleObserverType.EnumItemList
                                            }));
                            break;
                        case enumSDKShowEnumItems.UseItemVariable:
                            iId = SDKComponentObserverDesc.GetNextId();
                            m_SDKItemVariableId = iId;
                            AddObserver(iId,
                                        new CWSingleObserver(
                                            m_UsedSDKAccessType,
                                            ItemVariable,
                                            m_ObserverCallbackHelper,
                                            iId,
                                            new enumSDKStdAttributeObserver[] {
                                            enumSDKStdAttributeObserver.enObserverValue
                                            }));
                            break;

                    }

                    // The value observer is always added, whichever item source is used. It
                    // delivers value, handling, validity and status.
                    iId = SDKComponentObserverDesc.GetNextId();
                    AddObserver(iId,
                                new CWSingleObserver(
                                    m_UsedSDKAccessType,
                                    VariableName,
                                    m_ObserverCallbackHelper,
                                    iId,
                                    new enumSDKStdAttributeObserver[] {
                                        enumSDKStdAttributeObserver.enObserverValue,
                                        enumSDKStdAttributeObserver.enObserverHandling,
                                        enumSDKStdAttributeObserver.enObserverValidity,
                                        enumSDKStdAttributeObserver.enObserverObservervalueStatus
                                        }
                    ));
                }
            }
        }

        /// <summary>
        /// Lock changes by the usermessage.
        /// </summary>
        void IBaseVariableManager.Lock()
        {
            // Lock is kept apart from the read-only flag. The control is editable only when both
            // are cleared.
            m_bLocked = true;
            updateLockStatus();
        }

        /// <summary>
        /// Unlock changes by the usermessage.
        /// </summary>
        void IBaseVariableManager.Unlock()
        {
            m_bLocked = false;
            updateLockStatus();
        }


        #endregion

        #region --- Properties ---

        /// <summary>
        /// Gets or sets a Value indicating if the control is Read/Writeable or ReadOnly
        /// </summary>
        [DefaultValue(enumHandling.ReadWrite)]
        public enumHandling Handling
        {
            get
            {
                return m_bReadOnly ? enumHandling.ReadOnly : enumHandling.ReadWrite;
            }
            set
            {
                // A handling update from the device overwrites this setting when UseHandling is
                // true.
                m_bReadOnly = value == enumHandling.ReadOnly ? true : false;
                updateLockStatus();
            }
        }

        /// <summary>
        /// Represents the method that will handle the OnChanged event.
        /// If Changed is true the Value of the TextBox differs from the Value of the Variable.
        /// </summary>
        public event DelegateOnChanged OnChanged;

        /// <summary>
        /// Occurs when we leave onChange and the Value has changed
        /// </summary>
        public event EventHandler ValueChanged;
        #endregion

        #region --- IBaseVariable ---
        /// <summary>
        /// Validate the variable.
        /// </summary>
        /// <returns></returns>
        public bool ValidateVariable()
        {
            return false;
        }

        /// <summary>
        /// Gets or sets the type determines which description is used.
        /// </summary>
        /// <value>The type of the access.</value>
        [DefaultValue(enumSDKAccessType.manufacturerSDK)]
        public enumSDKAccessType AccessType
        {
            get { return m_SDKAccessType; }
            set 
            { 
                m_SDKAccessType = value;
                m_UsedSDKAccessType = value;
            }
        }

        /// <summary>
        /// Gets or sets the label usage.
        /// </summary>
        /// <value>The label usage.</value>
        [DefaultValue(enumSDKLabelUsage.Text)]
        public enumSDKLabelUsage LabelUsage
        {
            // The label usage is fixed to text. Assignments are ignored.
            get { return enumSDKLabelUsage.Text; }
            // kann nicht veraendert werden
            set { }
        }

        /// <summary>
        /// Writes the value to the DD variable
        /// </summary>
        /// <returns></returns>
        public bool WriteValue()
        {
            bool bRet;
            // Returns true when nothing is pending or no writer is set. Otherwise the writer's
            // result is returned.
            if (m_Changed && m_VariableWriter != null)
            {
                bRet = m_VariableWriter.WriteVariable(m_UsedSDKAccessType, m_DisplayManager.WriteMenuName, VariableName, GetItemData());
                // Regular font marks a written value. Bold marks a pending one.
                Font = new System.Drawing.Font(Font, System.Drawing.FontStyle.Regular);
                SetChanged(false);
            }
            else
                bRet = true;
            return bRet;
        }

        /// <summary>
        /// Discards the content.
        /// </summary>
        /// <returns></returns>
        public bool DiscardUnsavedChanges()
        {
            bool bRet = false;

            // In automatic mode changes are already written, so there is nothing to discard.
            // Returns true only when a pending selection was reverted.
            if (ControlWriteValueMode != enumWriteValueMode.AutoWrite && m_Changed)
            {
                SetItem(m_Value, false);
                Font = new System.Drawing.Font(Font, System.Drawing.FontStyle.Regular);
                SetChanged(false);

                bRet = true;
            }

            return bRet;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public bool GetValue(ref object value)
        {
            // An empty selection yields an empty string.
            value = GetItemData(SelectedIndex);
            return true;
        }

        /// <summary>
        /// Sets the value which is passed from outside 
        /// to the Control.
        /// </summary>
        /// <param name="value">Value of the variable as XMLSchemaDOM.</param>
        /// <returns>true if item was selected</returns>
        public bool SetValue(object value)
        {
            bool bRet = false;
            if (value != null)
            {
                // Returns true for any non-null value, found among the items or not. An unknown
                // value leaves the selection at -1 and is remembered for the next item list.
                m_Value = value.ToString();
                SetItem(m_Value, false);
                bRet = true;
            }

            return bRet;
        }
        #endregion

        #region --- Overrides of ComboBox control ---

        /// <summary>
        /// Restores the selection while read only or locked, otherwise marks the value as changed.
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (m_bReadOnly || m_bLocked)
            {
                // Puts back the last accepted index, so a selection made while read-only or locked
                // never reaches the changed state or the device.
                SelectedIndex = m_SelectedIndex;
            }
            else
            {
                // ValueChanged fires for every accepted selection change, including blocked
                // programmatic ones. The base SelectedIndexChanged event below fires only for user
                // changes.
                OnValueChanged(e);
                if (!m_ChangeBlocked)
                {
                    Font = new System.Drawing.Font(Font, System.Drawing.FontStyle.Bold);
                    SetChanged(true);
                    m_SelectedIndex = SelectedIndex;
                    ComboItem ci = SelectedItem as ComboItem;
                    // The remembered value is updated only for ComboItem entries.
                    if (ci != null)
                        m_SelectedValue = ci.ItemValue;

                    if (ControlWriteValueMode == enumWriteValueMode.AutoWrite)
                    {
                        WriteValue();
                    }
                    else if (m_Value == GetItemData(m_SelectedIndex))
                    {
                        DiscardUnsavedChanges();
                    }
                    base.OnSelectedIndexChanged(e);
                }
            }
        }

        /// <summary>
        /// Suppresses key input while read only or locked.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The key is swallowed while read-only or locked, but base handling still runs.
            if (m_bReadOnly || m_bLocked)
                e.Handled = true;

            base.OnKeyDown(e);
        }
        #endregion

        #region --- private methods ---

        /// <summary>
        /// Adds the observer.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="comp">The comp.</param>
        private void AddObserver(int id, IXPComponent comp)
        {
            string sId = id.ToString();
            // The id is recorded before registration so that Dispose removes every observer that
            // was added.
            m_SdkIdList.Add(sId);
            m_ComponentManager.AddComponent(sId, comp);
        }

        /// <summary>
        /// Sets a value indicating whether changed or not.
        /// </summary>
        /// <param name="changed">if set to <c>true</c> [changed].</param>
        private void SetChanged(bool changed)
        {
            // Listeners are told only on an actual transition, so repeated calls with the same
            // state send nothing.
            if (m_Changed != changed)
            {
                m_Changed = changed;
                if (OnChanged != null)
                {
                    OnChanged(this, m_Changed);
                }
                if (m_VariableWriter != null)
                {
                    m_VariableWriter.OnChanged(this, m_Changed);
                }
            }
        }

        /// <summary>
        /// Gets the write value mode of this control.
        /// </summary>
        private enumWriteValueMode ControlWriteValueMode
        {
            get
            {
                enumWriteValueMode mode = WriteValueMode;
                if (WriteValueMode == enumWriteValueMode.UseContainerSetting)
                {
                    // Before initialization there is no display manager, so the container setting
                    // falls back to automatic writing.
                    mode = m_DisplayManager != null
                        ? (enumWriteValueMode)m_DisplayManager.DefaultWriteValueMode
                        : enumWriteValueMode.AutoWrite;
                }

                return mode;
            }
        }

        /// <summary>
        /// Sets the item with the specified itemdata.
        /// </summary>
        /// <param name="itemdata">The itemdata.</param>
        /// <param name="force">if set to <c>true</c> [force].</param>
        private void SetItem(string itemdata, bool force)
        {
            if (!IsDisposed)
            {
                int iPos = -1;
                for (int i = 0; i < Items.Count; i++)
                {
                    if (((ComboItem)Items[i]).ItemValue == itemdata)
                    {
                        iPos = i;
                        break;
                    }
                }

                // wenn das selektierte nicht in den durch die Datenbank gelieferten Daten gefunden wird,
                // dann merken und beim naechsten Mal wieder reinsetzen.
                m_SelectedValue = itemdata;

                if (iPos < 0 || iPos >= Items.Count)
                {
                    iPos = -1;
                }

                // Skipping an unchanged index avoids raising a selection change for the same item.
                if (m_SelectedIndex != iPos || force)
                {
                    m_SelectedIndex = iPos;
                    // m_SelectedIndex is assigned before SelectedIndex on purpose. Setting
                    // SelectedIndex re-enters OnSelectedIndexChanged, and while read-only or
                    // locked that handler restores m_SelectedIndex. With this order a device
                    // update shows up even on a read-only control instead of being undone.
                    SelectedIndex = iPos;
                }
            }
        }

        /// <summary>
        /// Gets the item data.
        /// </summary>
        /// <returns></returns>
        private string GetItemData()
        {
            return GetItemData(SelectedIndex);
        }

        /// <summary>
        /// Gets the item data.
        /// </summary>
        /// <param name="selectedindex">The index of the selected.</param>
        /// <returns></returns>
        private string GetItemData(int selectedindex)
        {
            string itemData = "";
            // An index of -1 or past the end yields an empty string.
            if (!IsDisposed && selectedindex >= 0 && selectedindex < Items.Count)
                itemData = ((ComboItem)Items[selectedindex]).ItemValue;

            return itemData;
        }

        /// <summary>
        /// Updates the lock status.
        /// </summary>
        private void updateLockStatus()
        {
            if (m_bReadOnly || m_bLocked)
            {
                // When ReadOnlyBackColor is empty, the back color of the parent is used, or the
                // default back color while there is no parent.
                BackColor = ReadOnlyBackColor != Color.Empty ? ReadOnlyBackColor : Parent != null ? Parent.BackColor : m_DefBackColor;
                TabStop = false;
                Enabled = false;
            }
            else
            {
                BackColor = m_DefBackColor;
                TabStop = m_DefTabStop;
                Enabled = true;
            }
        }

        /// <summary>
        /// Set the combo items from the SDK enum definition
        /// </summary>
        /// <param name="data">string containing enum items</param>
        private void SetComboItems(string data)
        {
            // Blocks the selection change caused by Clear and by the reselect below, so rebuilding
            // the list never marks the value as changed or writes it to the device.
            m_ChangeBlocked = true;
            Items.Clear();
            // The loop ends only once NextString has consumed data down to an empty string. An
            // empty string leaves the list empty.
            while (data != "")
            {
                string val = CToolFunctions.NextString(ref data, "|");
                string text = CToolFunctions.NextString(ref val, "=");
                ComboItem ci = new ComboItem(val, text);
                Items.Add(ci);
            }
            // Force is needed because Items.Clear leaves the box at -1 while m_SelectedIndex still
            // holds the old index. If the remembered value lands at that same index again, say 2,
            // the unforced call would see 2 == 2 and leave the box empty.
            SetItem(m_SelectedValue, true);
            m_ChangeBlocked = false;

            // Only the string overload calls this hook. SetComboItems(ComboItem[]) does not.
            OnComboItemsSet();
        }

        /// <summary>
        /// Sets the combo items.
        /// </summary>
        /// <param name="items">The items.</param>
        protected void SetComboItems(ComboItem[] items)
        {
            // Same blocking and forced reselect as the string overload, for lists supplied by
            // derived controls.
            m_ChangeBlocked = true;
            Items.Clear();
            Items.AddRange(items);
            SetItem(m_SelectedValue, true);
            m_ChangeBlocked = false;
        }

        /// <summary>
        /// Called when the combo items have been set from the SDK enum definition.
        /// </summary>
        protected virtual void OnComboItemsSet()
        { 
        }

        /// <summary>
        /// Raises the <see cref="E:ValueChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnValueChanged(EventArgs e)
        {
            if (ValueChanged != null)
                ValueChanged(this, e);
        }
        #endregion
    }
}
