using System;
using System.ComponentModel;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GenericSDK.ControlBase;
using SDKTYPELIBLib;
using GuiControls.Classes;
using GuiControls.Interfaces;

namespace GuiControls.Controls
{
    // -----------------------------------------------------------------------------    
    /// <summary>
    /// Class to hold and process SDK information comming from the SDK to display
    /// them in a groupbox
    /// </summary>
    // -----------------------------------------------------------------------------
    [ComVisible(false)]
    public class BaseGroupBox : GroupBox, IBaseVariableManager, IBaseVariable
    {
        #region Member Types
        /// <summary>
        /// Used to marshal attribute-observer updates to the UI thread.
        /// </summary>
        private delegate void DoOnUpdateDelegate(int iVariable,
                                                 enumSDKStdAttributeObserver enObserver,
                                                 object newValue);

        /// <summary>
        /// Used to marshal label-module updates to the UI thread.
        /// </summary>
        private delegate void DoOnUpdateLabelModuleDelegate(int iVariable,
                                                            enumLabelModuleObserverType enObserver,
                                                            object newValue);
        #endregion  // Member Types

        #region Private Member Variables
        private Container             components;
        private IXPComponentManager   m_ComponentManager;
        /// <summary>
        /// The configured access type. m_UsedSDKAccessType is the one passed to observers, and it
        /// is resolved from Parent at initialisation when Undefined.
        /// </summary>
        private enumSDKAccessType     m_SDKAccessType     = enumSDKAccessType.enumSDKUser;
        private enumSDKAccessType     m_UsedSDKAccessType = enumSDKAccessType.enumSDKUser;
        /// <summary>
        /// Parallel arrays filled from LabtypDAT: the entry at index i in m_ItemDataList maps to
        /// the label at the same index. Both always have the same length.
        /// </summary>
        private string[]              m_ItemDataList      = null;
        private string[]              m_ItemLabelList     = null;
        /// <summary>
        /// String forms of every observer id registered by AddObserver, so Dispose can remove each
        /// one.
        /// </summary>
        private ArrayList             m_SdkIdList         = null;
        private ObserverCallbackHelper m_ObserverCallbackHelper = null;
        #endregion  // Private Member Variables

        #region Public Member Variables
        /// <summary>
        /// Property used to determine which attribute of the variable is shown as text
        /// </summary>
        public EnumBaseLabelType LabelType { get; set; }
        /// <summary>
        /// Property used to determine wether the value observer should be used at all
        /// </summary>
        [DefaultValue(false)]
        public bool OnlyLabelObserver { get; set; }

        /// <summary>
        /// Property used to determine wether the validity observer should be used or not
        /// </summary>
        public bool UseValidity { get; set; } = true;
        /// <summary>
        /// Scope instance of the SDK the specified variable is run on
        /// </summary>
        [DefaultValue("GLOBAL")]
        public string Scope { get; set; } = "GLOBAL";
        /// <summary>
        /// Name of the variable displayed by the groupbox
        /// </summary>
        public string VariableName { get; set; } = "";
        #endregion  // Public Member Variables

        #region Constructor / Destructor

        /// <summary>
        /// Standard constructor
        /// </summary>
        public BaseGroupBox()  : base()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            m_SdkIdList = new ArrayList();

            // Both callbacks are set: attribute updates (value, unit, validity) and label-module
            // updates.
            m_ObserverCallbackHelper = new ObserverCallbackHelper(OnObserverUpdate,
                                                                  OnLabelObserverUpdate);
        }
        #endregion // Constructor / Destructor

        #region Public member functions
        #region protected overrides
        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Removes all resources from the component
        /// </summary>
        ///
        /// <param name="disposing">
        /// If true then also all resources of the components are cleared 
        /// </param>
        // -----------------------------------------------------------------------------    
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {

                // Every registered id is removed before the helper is disposed, so the manager
                // stops calling into this control first.
                if ((m_ComponentManager != null) &&
                    (m_SdkIdList != null))
                {
                    for(int i = 0;i < m_SdkIdList.Count;i++) 
                    {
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
            m_ItemDataList = null;
            m_ItemLabelList = null;
            m_ComponentManager = null;

            base.Dispose( disposing );
        }
        #endregion protected overrides
        #endregion // Public member functions

        #region Internals functions
        #region InitializeComponent
        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        // -----------------------------------------------------------------------------    
        private void InitializeComponent()
        {
            components = new Container();
        }
        #endregion // InitializeComponent

        #region AddObserver
        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Method to add an observer >or a component manager
        /// </summary>
        /// 
        /// <param name="id">
        /// ids of the observer should be rgister in the id list
        /// </param>
        /// <param name="comp">
        /// The component that should be added
        /// </param>
        // -----------------------------------------------------------------------------    
        private void AddObserver(int id, IXPComponent comp)
        {
            // The numeric id, as a string, is both the manager key and the id recorded for removal
            // on Dispose.
            string sId = id.ToString();
            m_SdkIdList.Add(sId);
            m_ComponentManager.AddComponent(sId,comp);
        }
        #endregion // AddObserver

        #region DoOnUpdate
        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Method to receEnd data
        /// </summary>
        /// 
        /// <param name="iVariable">
        /// identifies the svariable in regard to the observer
        /// </param>
        /// <param name="enObserver">
        /// identifies the type of the observer
        /// </param>
        /// <param name="newValue">
        /// The new value of the variable
        /// </param>
        // -----------------------------------------------------------------------------    
        private void DoOnUpdate(int iVariable, 
                                enumSDKStdAttributeObserver enObserver,
                                object newValue)
        {
            switch (enObserver)
            {
                case (enumSDKStdAttributeObserver.SDKStdAttrObsValue):
                case (enumSDKStdAttributeObserver.SDKStdAttrObsUnit):
                // This is the same cast value that Label updates are forwarded with, and that
                // InitializeControl uses when no label observer applies.
                case ((enumSDKStdAttributeObserver) 11 ):
                    string                  str;

                    // newValue must not be null here.
                    str = newValue.ToString();

                    // Example: data {"0","1"} and labels {"Off","On"} turn the value "1" into the
                    // text "On". A value with no match is shown unchanged.
                    if ((LabelType == EnumBaseLabelType.ValueEnum)&&
                        (m_ItemDataList != null))
                    {
                        for(int i=0;i < m_ItemDataList.Length;i++)
                        {
                            if (m_ItemDataList[i] == str)
                            {
                                str = m_ItemLabelList[i];
                                break;
                            }
                        }
                    }

                    Text = str;
                    break;

                case (enumSDKStdAttributeObserver.SDKStdAttrValidity):
                    if (UseValidity)
                    {
                        // Convert.ToBoolean treats a nonzero number as true and accepts
                        // "True"/"False". Other strings throw FormatException.
                        Visible = Convert.ToBoolean(newValue);
                    }
                    break;

            }
        }

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Delegate method to receEnd data
        /// </summary>
        /// 
        /// <param name="iVariable">
        /// identifies the svariable in regard to the observer
        /// </param>
        /// <param name="enObserver">
        /// identifies the type of the observer
        /// </param>
        /// <param name="newValue">
        /// The new value of the variable
        /// </param>
        // -----------------------------------------------------------------------------    
        private void OnObserverUpdate(int iVariable, 
                                      enumSDKStdAttributeObserver enObserver,
                                      object newValue)
        {
            if (IsDisposed == false)
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new DoOnUpdateDelegate(DoOnUpdate), new object[] { iVariable, enObserver, newValue });
                }
                else
                {
                    DoOnUpdate(iVariable, enObserver, newValue);
                }
            }
        }
        #endregion // DoOnUpdate

        #region LabelObserverUpdate
        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Method to receEnd data
        /// </summary>
        /// 
        /// <param name="iVariable">
        /// identifies the svariable in regard to the observer
        /// </param>
        /// <param name="enObserver">
        /// identifies the type of the observer
        /// </param>
        /// <param name="newValue">
        /// The new value of the variable
        /// </param>
        // -----------------------------------------------------------------------------    
        private void DoOnUpdateLabelModule(int iVariable,
                                           enumLabelModuleObserverType enObserver,
                                           object newValue)
        {
            string label;
            int count;

            switch (enObserver)
            {
                // new value of the variable is received
                case (enumLabelModuleObserverType.Label):
                    // Label values take the same path as observed values, so ValueEnum mapping
                    // also applies to them.
                    DoOnUpdate(iVariable,
                               (enumSDKStdAttributeObserver) 11,
                               newValue);
                    break;

                case (enumLabelModuleObserverType.EnumItemList):
                    string str = (string)newValue;

                    // count items
                    count = 0;
                    // The first pass only counts the items. Both passes must consume str the same
                    // way, or the arrays will not match their fill loop. An empty string gives two
                    // empty arrays, so no mapping happens.
                    while(str != "")
                    {
                        count++;
                        CToolFunctions.NextString(ref str, "|");
                    }

                    // split items into List
                    m_ItemLabelList = new string[count];
                    // Both arrays are replaced on every LabtypDAT update, so the old mapping is
                    // dropped completely.
                    m_ItemDataList  = new string[count];

                    count = 0;
                    str = (string)newValue;
                    while (str != "")
                    {
                        label = CToolFunctions.NextString(ref str, "|");

                        // The part before "=" is stored as the data value, and the remainder of
                        // the item becomes its label.
                        m_ItemDataList[count]  = CToolFunctions.NextString(ref label, "=");
                        m_ItemLabelList[count] = label;
                        count++;
                    }
                    break;
                    
                default:
                    // do nothing here
                    break;
            }
        }

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Delegate method to receEnd data
        /// </summary>
        /// 
        /// <param name="iVariable">
        /// identifies the svariable in regard to the observer
        /// </param>
        /// <param name="enObserver">
        /// identifies the type of the observer
        /// </param>
        /// <param name="newValue">
        /// The new value of the variable
        /// </param>
        // -----------------------------------------------------------------------------    
        private void OnLabelObserverUpdate(int iVariable, 
                                           enumLabelModuleObserverType enObserver,
                                           object newValue)
        {
            if (IsDisposed == false)
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new DoOnUpdateLabelModuleDelegate(DoOnUpdateLabelModule), new object[] { iVariable, enObserver, newValue });
                }
                else
                {
                    DoOnUpdateLabelModule(iVariable, enObserver, newValue);
                }
            }
        }

        #endregion // LabelObserverUpdate

        #endregion // Internals functions

        #region Public Interface Implements
        #region IBaseVariableManager
        void IBaseVariableManager.OnConnectionStatusChange(enumSDKConnectionState iStatus)
        {
            // nothing to do
        }

        void IBaseVariableManager.InitializeControl(IXPComponentManager componentmanager,
                                                    IBaseDisplayManager displaymanager,
                                                    IBaseVariableWriter variablewriter)
        {
            bool labelUsed = true;
            m_ComponentManager = componentmanager;
            int id;
            enumSDKStdAttributeObserver type;

            // The default is enumSDKUser, so this lookup only happens after AccessType was set to
            // Undefined.
            if (m_UsedSDKAccessType == enumSDKAccessType.enumSDKUndefined)
            {
                m_UsedSDKAccessType = CToolFunctions.GetContainerAccessType(Parent);
            }

            // With an empty VariableName no observer is registered, and the box keeps its designer
            // text and visibility.
            if (VariableName != "")
            {
                // Unit shows the unit, while Value and ValueEnum show the value. Any other
                // LabelType observes validity only.
                switch(LabelType)
                {
                    case EnumBaseLabelType.Unit:
                        type = enumSDKStdAttributeObserver.SDKStdAttrObsUnit;
                        break;
                    case EnumBaseLabelType.ValueEnum:
                    case EnumBaseLabelType.Value:
                        type = enumSDKStdAttributeObserver.SDKStdAttrObsValue;
                        break;
                    default:
                        labelUsed = false;
                        type = (enumSDKStdAttributeObserver)11;
                        break;
                }

                // Each observer gets its own id, which is the key for both the manager and the
                // callback.
                id = SDKComponentObserverDesc.GetNextId();
                // OnlyLabelObserver also skips the validity observer, so Visible is then never
                // driven by validity.
                if (!OnlyLabelObserver)
                {
                    if (labelUsed)
                    {
                        AddObserver(id,
                                    new CWSingleObserver(m_UsedSDKAccessType,
                                                         VariableName,
                                                         m_ObserverCallbackHelper,
                                                         id,
                                                         new enumSDKStdAttributeObserver[] {type, enumSDKStdAttributeObserver.SDKStdAttrValidity}));
                    }
                    else
                    {
                        AddObserver(id,
                                    new CWSingleObserver(m_UsedSDKAccessType,
                                                         VariableName,
                                                         m_ObserverCallbackHelper,
                                                         id,
                                                         new enumSDKStdAttributeObserver[] {enumSDKStdAttributeObserver.SDKStdAttrValidity}));
                    }
                }

                // if in multi mode - create a label observer too
                if ((LabelType == EnumBaseLabelType.ValueEnum) ||
                    (LabelType == EnumBaseLabelType.Value))
                {
                    id = SDKComponentObserverDesc.GetNextId();

                    // ValueEnum also needs LabtypDAT to build the mapping. The label observer is
                    // added even when OnlyLabelObserver skips the value observer.
                    if (LabelType == EnumBaseLabelType.ValueEnum)
                    {
                        AddObserver(id, new CWLabelModuleObserver(m_UsedSDKAccessType,
                                                                    Scope,
                                                                    VariableName,
                                                                    m_ObserverCallbackHelper,
                                                                    id,
                                                                    new enumLabelModuleObserverType[] {enumLabelModuleObserverType.Label, enumLabelModuleObserverType.EnumItemList}));
                    }
                    else
                    {
                        AddObserver(id, new CWLabelModuleObserver(m_UsedSDKAccessType,
                                                                    Scope,
                                                                    VariableName,
                                                                    m_ObserverCallbackHelper,
                                                                    id,
                                                                    new enumLabelModuleObserverType[] {enumLabelModuleObserverType.Label}));
                    }
                }
            }
        }

        /// <summary>
        /// This is a no-op. BaseControl.Lock still calls it when the group box is a direct child.
        /// </summary>
        void IBaseVariableManager.Lock()
        {
            // no funcionality yet
        }

        void IBaseVariableManager.Unlock()
        {
            // no funcionality yet
        }
        #endregion // IBaseVariableManager


        #region IBaseVariable
        [DefaultValue(true)]
        bool IBaseVariable.UseHandling { get; set; }

        [DefaultValue(enumHandling.ReadWrite)]
        enumHandling IBaseVariable.Handling
        {
            // Always ReadWrite; assigned values are discarded.
            get { return enumHandling.ReadWrite; }
            set { }
        }

        /// <summary>
        /// Handlers are dropped and the event is never raised.
        /// </summary>
        event DelegateOnChanged IBaseVariable.OnChanged
        { 
            // no funcionality yet
            add {  } 
            remove {  }
        }

        /// <summary>
        /// Always false; this class does no validation.
        /// </summary>
        public bool ValidateVariable()
        {
            // function not supported with this class
            return false;
        }


        /// <summary>
        /// Property used to determine the access level the variable is read at.
        /// </summary>
        public enumSDKAccessType AccessType
        {
            get
            {
                return m_SDKAccessType;
            }
            set
            {
                // Both fields are updated, so setting Undefined makes InitializeControl resolve
                // the type from Parent.
                m_SDKAccessType     = value;
                m_UsedSDKAccessType = value; 
            }
        }

        [DefaultValue(true)]
        public bool ShowToBeWrittenState
        {
            get { return true; }
            set { }
        }

        public enumSDKLabelUsage LabelUsage
        {
            get { return enumSDKLabelUsage.Text; }
            set { }
        }

        [DefaultValue(enumWriteValueMode.UseContainerSetting)]
        public enumWriteValueMode WriteValueMode
        {
            // Always AutoWrite; assigned values are discarded.
            get { return enumWriteValueMode.AutoWrite; }
            set { }
        }

        /// <summary>
        /// Returning true keeps BaseDisplayControl.WriteValues from reporting a failure because of
        /// a group box.
        /// </summary>
        public bool WriteValue()
        {
            // this function doesn't need to do anthing
            return true;
        }

        /// <summary>
        /// Returning false means a group box never counts as a discard in DiscardUsavedChanges.
        /// </summary>
        public bool DiscardUnsavedChanges()
        {
            // function not supported with this class
            return false;
        }

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Method to retrieve the currently displayed value of the variable
        /// </summary>
        ///
        /// <param name="value">
        /// currently dsplayed value of the variable
        /// </param>
        ///
        /// <returns>
        /// flag, true if current value of the variable could be retrieved, otherwise false
        /// </returns>
        // -----------------------------------------------------------------------------    
        public bool GetValue(ref object value)
        {
            // function not supported with this class
            return false;
        }

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Method to set the value to be edited - not functional with this control
        /// </summary>
        ///
        /// <param name="value">
        /// new value of to be edited
        /// </param>
        ///
        /// <returns>
        /// false, because not supported with this class
        /// </returns>
        // -----------------------------------------------------------------------------    
        public bool SetValue(object value)
        {
            // function not supported with this class
            return false;
        }
        #endregion IBaseVariable       
        #endregion // Public Interface Implements
    }
}
