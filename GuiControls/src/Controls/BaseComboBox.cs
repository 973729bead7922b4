/*
 * Binds a combo box to an integer SDK variable whose value selects one item, with the item list
 * coming from a label-module enum list or from a separate item variable. setComboItems parses item
 * text of the form "data=text|data=text" into Items and a parallel m_ItemDataList. SetItem maps
 * item data to an index, and GetItemData maps an index back to item data. Observer callbacks are
 * moved to the UI thread and routed by observer id either to the item list or to the value. A user
 * selection turns bold, raises OnChanged through SetChanged, and is written at once in AutoWrite
 * mode or later by WriteValue. DiscardUnsavedChanges restores m_Value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using GenericSDK.ControlBase;
using GuiControls.Classes;
using GuiControls.Interfaces;
using SDKTYPELIBLib;
using CWBASEINTERFACESLib;
using System.Collections;

namespace GuiControls.Controls
{
    [ComVisible(false)]
    public class BaseComboBox : ComboBox, IBaseVariableManager, IBaseVariable
    {
        private System.ComponentModel.Container components;

        [DefaultValue(true)]
        public bool UseHandling { get; set; } = true;

        [DefaultValue("")]
        public string VariableName { get; set; } = "";

        [DefaultValue(true)]
        public bool ShowToBeWrittenState { get; set; } = true;

        [DefaultValue(enumWriteValueMode.UseContainerSetting)]
        public enumWriteValueMode WriteValueMode { get; set; } = enumWriteValueMode.UseContainerSetting;

        [DefaultValue(true)]
        public bool UseValidity { get; set; } = true;

        #region IBaseVariable - own members

        /// <summary>
        /// Observed only when ShowEnumItems is UseItemVariable; its value is the item string
        /// itself.
        /// </summary>
        public string ItemVariable { get; set; } = "";

        /// <summary>
        /// Raised for every selection change that passes the lock check, including programmatic
        /// ones.
        /// </summary>
        public event EventHandler ValueChanged;

        public string Scope { get; set; } = "GLOBAL";

        #region internal memberss
        private IXPComponentManager m_ComponentManager;
        private IBaseDisplayManager m_DisplayManager;
        private IBaseVariableWriter m_VariableWriter;
        /// <summary>
        /// Id of the item-list observer, compared in DoOnUpdate; it stays at its default of 0 when
        /// ShowEnumItems selects no item source.
        /// </summary>
        private int m_SDKItemVariableId;
        /// <summary>
        /// Null until the first item list arrives; while null, item data and index are the same
        /// number.
        /// </summary>
        private long[] m_ItemDataList;
        #endregion
        #region internal functions
        private ArrayList m_SdkIdList;
        private ObserverCallbackHelper m_ObserverCallbackHelper;


       private void AddObserver(int id, IXPComponent comp)
        {
            string id_str = id.ToString();

            m_SdkIdList.Add(id_str);
            m_ComponentManager.AddComponent(id_str, comp);
        }


        /// <summary>
        /// Only real transitions notify, so setting the same state twice raises OnChanged and
        /// informs the writer once.
        /// </summary>
        private void SetChanged(bool changed)
        {
            if (m_Changed != changed) {
                m_Changed = changed;

                OnChanged?.Invoke(this, m_Changed);
                m_VariableWriter?.OnChanged(this, m_Changed);
            }
        }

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


        /// <summary>
        /// Finds the index whose item data matches. With data {10,20,30}, 20 gives index 1 and 25
        /// gives -1, which means no selection. Without a list, 2 gives index 2 if at least three
        /// items exist. m_SelectedValue keeps the requested data even when it is not found, so a
        /// later item list can still select it.
        /// </summary>
        private void SetItem(long itemdata, bool force)
        {
            int selIndex = -1;

            if (m_ItemDataList == null) {
                selIndex = (int)itemdata;
            }
            else {
                for (int i = 0; i < m_ItemDataList.Length; i++) {
                    if (m_ItemDataList[i] == itemdata) {
                        selIndex = i;
                        break;
                    }
                }
            }

            m_SelectedValue = itemdata;
            if ((selIndex < 0) || (selIndex >= Items.Count))
                selIndex = -1;

            // force reapplies the index even when the cached one matches, as needed after
            // Items.Clear emptied the box.
            if ((m_SelectedIndex != selIndex) || force) {
                m_SelectedIndex = selIndex;
                SelectedIndex = selIndex;
            }
        }

       
        private long GetItemData()
        {
            return GetItemData(SelectedIndex);

        }

        private long GetItemData(int selectedindex)
        {
            // With data {10,20,30}, index 2 gives 30, and -1 or 3 give -1. Without a list the
            // index is returned unchanged.
            var data = (long)selectedindex;
            if (m_ItemDataList != null) {
                data = ((data >= 0) && (data < m_ItemDataList.Length)) ? m_ItemDataList[data] : -1;
            }

            return data;
        }

        /// <summary>
        /// With ReadOnlyBackColor left empty, the parent's color is used, or the default color
        /// while there is no parent. Normal colors and TabStop come from the values captured in
        /// the constructor.
        /// </summary>
        private void updateLockStatus()
        {
            if (m_bReadOnly || m_bLocked) {
                this.BackColor = ReadOnlyBackColor != Color.Empty ? ReadOnlyBackColor : Parent != null ? Parent.BackColor : m_DefBackColor;
                TabStop = false;
                Enabled = false;
            }
            else {
                this.BackColor = m_DefBackColor;
                TabStop = m_DefTabStop;
                Enabled = true;
            }
        }

        private void setComboItems(string newItems)
        {
            // Two passes: the first only counts entries so the data array can be sized, and the
            // second fills it. NextString consumes tmpString up to each "|". An empty string
            // leaves no items and an empty, non-null list, so every later lookup gives -1.
            int count = 0;
            string tmpString = newItems;
            while (tmpString != "") {
                count++;
                CToolFunctions.NextString(ref tmpString, "|");
            }

            // Blocks change tracking across Items.Clear and the reselection, so the selection
            // changes they cause are not taken as user edits.
            m_ChangeBlocked = true;
            Items.Clear();
            m_ItemDataList = new long[count];
            count = 0;
            tmpString = newItems;
            while (tmpString != "") {
                string curItem = CToolFunctions.NextString(ref tmpString, "|");
                // The text before "=" must parse as an Int32 and becomes the item data; the rest
                // is the shown text. For example, "0=Off|1=On" gives data {0,1} and items "Off"
                // and "On".
                m_ItemDataList[count] = Convert.ToInt32(CToolFunctions.NextString(ref curItem, "="));
                Items.Add(curItem);
                count++;
            }

            // Reapplies the last requested value against the new list.
            SetItem(m_SelectedValue, true);
            m_ChangeBlocked = false;
        }
        #endregion

        private delegate void DoOnUpdateDelegate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue);
        private void DoOnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
        {
            // Updates from the item-list observer replace the items; every other update concerns
            // the bound variable.
            if (iVariable == m_SDKItemVariableId) {
                DoOnUpdateItems(enObserver, newValue);
            }
            else {
                DoOnUpdateValue(enObserver, newValue);
            }
        }

        /// <summary>
        /// Only the Value attribute of the item source is used; it carries the item string.
        /// </summary>
        private void DoOnUpdateItems(enumSDKStdAttributeObserver enObserver, object newValue)
        {
            switch (enObserver) {
                case enumSDKStdAttributeObserver.Value:
                    setComboItems((string)newValue);
                    break;
            }//of switch
        }
        private void DoOnUpdateValue(enumSDKStdAttributeObserver enObserver, object newValue)
        {
            switch (enObserver) {
                // A value that does not convert becomes -1, which gives no selection. Unsaved
                // edits are discarded before the new value is applied, except in
                // AutoWrite mode. m_Value is set afterwards, so a later discard restores
                // this value.
                case enumSDKStdAttributeObserver.Value:
                    long newSelectedValue;
                    try {
                        newSelectedValue = Convert.ToInt64(newValue);
                    }
                    catch {
                        newSelectedValue = -1;
                    }

                    // discard entered values because new SDK value arrived
                    DiscardUnsavedChanges();

                    m_ChangeBlocked = true;
                    SetItem(newSelectedValue, false);
                    m_ChangeBlocked = false;
                    m_Value = newSelectedValue;
                    break;
                case enumSDKStdAttributeObserver.EditHandling:
                    if (UseHandling) {
                        // 1 means read-only; any other value makes the box editable. EditHandling
                        // updates are ignored when UseHandling is false.
                        if ((int)newValue == 1) { m_bReadOnly = true; } //readonly
                        else { m_bReadOnly = false; } //0: NORMAL, 2: NOFORCEDVALUEENTRY
                        updateLockStatus();
                    }
                    break;
                case enumSDKStdAttributeObserver.Validity:
                    if (UseValidity)
                        Visible = Convert.ToBoolean(newValue);
                    break;
                case enumSDKStdAttributeObserver.ObserverStatus:
                    // Unlike the other attributes, the fore color is set on every status update;
                    // it falls back to the constructor color unless the status is ToBeWritten and
                    // ShowToBeWrittenState is set.
                    ForeColor = (ShowToBeWrittenState && (enumSDKObserverStatusType)newValue == enumSDKObserverStatusType.ToBeWritten) ? CConsts.CCOLOR_TOBEWRITTEN : m_DefForeColor;
                    break;
            }
        }

        private void OnObserverUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
        {
            if (!IsDisposed) {
                // Callbacks from another thread are posted to the UI thread without waiting;
                // callbacks on the UI thread are applied directly.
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
            // Both enum-list observer types deliver the same item string, so the observer type is
            // not checked.
            setComboItems((string)newValue);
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
        /// Picks the item source in InitializeControl; any other value registers no item observer,
        /// and Items are then left to the caller.
        /// </summary>
        public enumSDKShowEnumItems ShowEnumItems { get; set; }

        #endregion

        public BaseComboBox ()
        {
            InitializeComponent();

            // Captured before any lock or status change, so updateLockStatus and ObserverStatus
            // updates can restore them.
            m_DefForeColor = ForeColor;
            m_DefBackColor = BackColor;
            m_DefTabStop = TabStop;
            m_SdkIdList = new ArrayList();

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

                // Unregisters each observer by the id string AddObserver used as its key.
                if (m_ComponentManager != null && m_SdkIdList != null)
                    for (int i = 0; i < m_SdkIdList.Count; i++)
                        m_ComponentManager.RemoveComponent((string)m_SdkIdList[i]);

                m_ObserverCallbackHelper?.Dispose();

                components?.Dispose();
            }

            m_SdkIdList = null;
            m_ObserverCallbackHelper = null;
            m_VariableWriter = null;
            m_ComponentManager = null;
            m_DisplayManager = null;

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }


        #region IBaseVariableManager members 
        void IBaseVariableManager.OnConnectionStatusChange (enumSDKConnectionState iStatus)
        {
            //nothing to do: do not write ObserverStatus dependant colors here!!!
        }

        void IBaseVariableManager.InitializeControl (IXPComponentManager componentmanager, IBaseDisplayManager displaymanager, IBaseVariableWriter variablewriter)
        {
            // Only the first call with a non-null component manager takes effect, so observers are
            // registered once.
            if (m_ComponentManager == null) {
                m_ComponentManager = componentmanager;
                m_DisplayManager = displaymanager;
                m_VariableWriter = variablewriter;

                if (m_UsedSDKAccessType == enumSDKAccessType.UNDEFINED || m_UsedSDKAccessType == enumSDKAccessType.BY_CONTAINER) {
                    m_UsedSDKAccessType = CToolFunctions.GetContainerAccessType(Parent);
                }

                if (VariableName != "") {
                    int id;
                    switch (ShowEnumItems) {
                        case enumSDKShowEnumItems.ValidItems:
                            id = SDKComponentObserverDesc.GetNextId();
                            m_SDKItemVariableId = id;
                            AddObserver(id, new CWLabelModuleObserver(m_UsedSDKAccessType, Scope, VariableName, m_ObserverCallbackHelper, id, new enumLabelModuleObserverType[] { enumLabelModuleObserverType.ValidEnumItemList }));
                            break;
                        case enumSDKShowEnumItems.AllItems:
                            id = SDKComponentObserverDesc.GetNextId();
                            m_SDKItemVariableId = id;
                            AddObserver(id, new CWLabelModuleObserver(m_UsedSDKAccessType, Scope, VariableName, m_ObserverCallbackHelper, id, new enumLabelModuleObserverType[] { enumLabelModuleObserverType.EnumItemList }));
                            break;
                        case enumSDKShowEnumItems.UseItemVariable:
                            id = SDKComponentObserverDesc.GetNextId();
                            m_SDKItemVariableId = id;
                            AddObserver(id, new CWSingleObserver(m_UsedSDKAccessType, ItemVariable, m_ObserverCallbackHelper, id, new[] { enumSDKStdAttributeObserver.Value }));
                            break;
                    }

                    // The value observer is registered after any item observer and gets its own
                    // id, which keeps it apart from m_SDKItemVariableId in DoOnUpdate.
                    id = SDKComponentObserverDesc.GetNextId();
                    AddObserver(id, new CWSingleObserver(m_UsedSDKAccessType, VariableName, m_ObserverCallbackHelper, id, new[] {
                                 enumSDKStdAttributeObserver.Value,
                                 enumSDKStdAttributeObserver.EditHandling,
                                 enumSDKStdAttributeObserver.Validity,
                                 enumSDKStdAttributeObserver.ObserverStatus
                    }));
                }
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


        [DefaultValue(enumHandling.ReadWrite)]
        public enumHandling Handling {
            get { if (m_bReadOnly) return enumHandling.ReadOnly; else return enumHandling.ReadWrite; }
            set { m_bReadOnly = (value == enumHandling.ReadOnly); updateLockStatus(); }
        }
        /// <summary>
        /// Raised by SetChanged with the new changed state.
        /// </summary>
        public event DelegateOnChanged OnChanged;

        public bool ValidateVariable()
        {
            return false;
        }

        [DefaultValue(enumSDKAccessType.BY_CONTAINER)]
        public enumSDKAccessType AccessType {
            get => m_SDKAccessType;
            set {
                m_SDKAccessType = value;
                m_UsedSDKAccessType = value;
            }
        }

        [DefaultValue(enumSDKLabelUsage.Text)]
        public enumSDKLabelUsage LabelUsage {
            // Always reports Text, and values assigned to it are ignored.
            get => enumSDKLabelUsage.Text;
            set { }
        }

        public bool WriteValue()
        {
            bool retVal;
            if (m_Changed && m_VariableWriter != null) {
                // Writes the item data of the current selection, or -1 when nothing is selected.
                // The font and change state are reset even if the writer returns false.
                retVal = m_VariableWriter.WriteVariable(m_UsedSDKAccessType, m_DisplayManager.WriteMenuName, VariableName, GetItemData());
                Font = new Font(Font, FontStyle.Regular);
                SetChanged(false);

            }
            else {
                retVal = true;
            }

            return retVal;
        }

        public bool DiscardUnsavedChanges()
        {
            bool retVal = false;

            if (ControlWriteValueMode != enumWriteValueMode.AutoWrite) {
                if (m_Changed) {
                    // SetItem runs without m_ChangeBlocked here, so the selection change it causes
                    // passes through OnSelectedIndexChanged as an edit. There the match with
                    // m_Value calls this method again. SetItem has already updated m_SelectedIndex
                    // by then, so the nested call only resets the font and the flag.
                    SetItem(m_Value, false);
                    Font = new Font(Font, FontStyle.Regular);
                    SetChanged(false);
                    retVal = true;
                }
            }
            return retVal;
        }


        public bool GetValue(ref object value)
        {
            bool retVal = false;

            // Answers only when the caller passes in a boxed long, which it replaces with the
            // current item data; otherwise value is left unchanged and false is returned.
            if (value is long) {
                value = GetItemData(SelectedIndex);
                retVal = true;
            }

            return retVal;
        }
        public bool SetValue(object value)
        {
            // The value also becomes the discard target. The pending-edit flag is left as it is.
            m_Value = Convert.ToInt64(value);
            m_ChangeBlocked = true;
            SetItem(m_Value, false);
            m_ChangeBlocked = false;

            return true;
        }

        #endregion

        #region Overrides and event handlers

        protected override void OnSelectedIndexChanged (EventArgs e)
        {
            // In the read-only or locked state the selection is put back. The restore raises this
            // handler once more, which assigns the same index and stops there.
            if (m_bReadOnly || m_bLocked) {
                // restore old setting
                SelectedIndex = m_SelectedIndex;
            }
            else {
                // ValueChanged fires for both programmatic and user changes.
                OnValueChanged(e);

                if (m_ChangeBlocked == false) { // user change
                    Font = new Font(Font, FontStyle.Bold);
                    SetChanged(true);

                    m_SelectedIndex = SelectedIndex;
                    m_SelectedValue = GetItemData(m_SelectedIndex);
                    if (ControlWriteValueMode == enumWriteValueMode.AutoWrite) {
                        WriteValue();
                    }
                    else if (m_Value == GetItemData(m_SelectedIndex)) {
                        DiscardUnsavedChanges();
                    }

                    // The SelectedIndexChanged event reaches subscribers only for user changes.
                    base.OnSelectedIndexChanged(e);
                }
            }
        }

        protected override void OnKeyDown (KeyEventArgs e)
        {
            if (m_bReadOnly || m_bLocked) {
                // Keys are swallowed while the box is read-only or locked.
                e.Handled = true;
            }

            base.OnKeyDown(e);
        }

        protected virtual void OnValueChanged (EventArgs e)
        {
            ValueChanged?.Invoke(this, e);
        }
        #endregion


        #region internal variables
        private bool m_bReadOnly;
        private bool m_bLocked;

        private bool m_Changed;
        private bool m_ChangeBlocked;

        private readonly Color m_DefBackColor;
        private readonly bool m_DefTabStop;
        private readonly Color m_DefForeColor;
        private SDKTYPELIBLib.enumSDKAccessType m_SDKAccessType = SDKTYPELIBLib.enumSDKAccessType.BY_CONTAINER;
        private SDKTYPELIBLib.enumSDKAccessType m_UsedSDKAccessType = SDKTYPELIBLib.enumSDKAccessType.BY_CONTAINER;


        /// <summary>
        /// m_SelectedIndex is the last index applied, used for reverting; m_SelectedValue is the
        /// last requested item data, reapplied after a new item list; m_Value is the last SDK or
        /// SetValue value, the discard target. -1 means none yet.
        /// </summary>
        private int m_SelectedIndex = -1;
        private long m_SelectedValue = -1L;
        private long m_Value = -1L;

        /// <summary>
        /// Left at Color.Empty, the read-only background follows the parent.
        /// </summary>
        public Color ReadOnlyBackColor { get; set; } = Color.Empty;
        #endregion
    }//of class
}//of namespace
