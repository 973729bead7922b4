/*
 * Registers device variables and commands for a device and keeps them in step with the
 * communication state. Variables go into an offline dataset, and into a device-side dataset when
 * online variables are supported, along with their defaults, read-only rules and release values.
 * Commands are sorted into upload, download, connect and priority lists. The constructor builds
 * empty registries and picks the descriptor list. InitializeDataSet then picks a descriptor, lets
 * a derived class register variables through OnInitializeDataset and AddObjectInt, overlays
 * defaults from the descriptor's default file and loads range validation. DTM state changes drive
 * the connect and release handling, and OnRelease disposes and nulls most registries.
 */
namespace FdtBase.BusinessObject
{
    using Cmds;
    using Communication;
    using DeviceDescription;
    using General;
    using Localization;
    using Printing;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Xml;
    using Validation;
    using GenericBase.BaseClasses;
    using GenericBase.BusinessObject;
    using GenericBase.Communication;
    using GenericBase.DataBase;
    using GenericBase.FdtStateMachine;


    /// <summary>
    /// Derived classes supply device-specific data by overriding GetDeviceDescriptorList,
    /// GetVariableName, OnInitializeDataset and OnInitializeFinished. ITransactionCallback lets
    /// upload transaction state reach the registered cyclic readers.
    /// </summary>
    [ComVisible(false)]
    public class BaseBo : CWCustomBusinessObject, ITransactionCallback
    {
        /// <summary>
        /// Maps an enumExtensionVariable to the variable id registered for it. Only the
        /// AddObjectInt overload taking an extension variable fills it, and the first registration
        /// for a key wins.
        /// </summary>
        private Hashtable m_ExtensionVarHash;
        /// <summary>
        /// Ids of variables written to the device, with the variable name as value. WriteGUIValue
        /// and the reset methods mark these TO_BE_WRITTEN.
        /// </summary>
        private Hashtable m_DeviceVariableList;
        /// <summary>
        /// Default values keyed by variable name. They come from registrations with savedefvalue,
        /// and the descriptor's default file can replace them in InitializeDataSet.
        /// </summary>
        private Hashtable m_DefValueList;
        /// <summary>
        /// VariableDataItem entries for variables whose handling or value changes on connect or
        /// release. Only these entries are visited by OnCommunicationSet and
        /// OnCommunicationReleased.
        /// </summary>
        private ArrayList m_ResetReleaseCommunicationList;
        /// <summary>
        /// Range validator, created only when the descriptor names a range file. While it is null,
        /// WriteGUIValue reports every validation request as passed.
        /// </summary>
        private ValidationParameterList m_Validator;
        /// <summary>
        /// Print menus keyed by VariableId. AddPrintMenu keeps the first menu for each id.
        /// </summary>
        private Hashtable m_PrintMenus;
        /// <summary>
        /// Commands keyed by Hashkey. AddCmd uses Hashtable.Add, so a second command with the same
        /// key throws ArgumentException.
        /// </summary>
        private Hashtable m_CmdList;
        /// <summary>
        /// Cyclic readers notified when upload transactions end. Adding and removing lock on this
        /// list instance.
        /// </summary>
        private readonly ArrayList m_CyclicDataReaderList;
        /// <summary>
        /// Created on first read of the DianavLoc property and cleared in OnRelease.
        /// </summary>
        private DianavLoc m_DianavLoc;
        /// <summary>
        /// Function ids of UI functions currently open. It exists only when UI observation was
        /// requested, and every access is made under m_LockObject.
        /// </summary>
        private readonly List<int> m_UiOpenFuncIdList;
        private readonly bool m_ObserveUIFunctions;

        /// <summary>
        /// Chains to the full constructor with online variables and UI observation both turned off.
        /// </summary>
        public BaseBo(string datapath)
            : this(datapath, false, false)
        {
        }
        
        /// <summary>
        /// Guards the lazy creation of m_DianavLoc and every access to m_UiOpenFuncIdList.
        /// </summary>
        private readonly object m_LockObject = new object();
        /// <summary>
        /// DataPath is set before the virtual GetDeviceDescriptorList runs, so an override can use
        /// it. That call happens before any derived constructor body runs, so the override cannot
        /// rely on state that body sets.
        /// </summary>
        public BaseBo(string datapath, bool supportonlinevariables, bool observeuifunctions)
        {
            m_ObserveUIFunctions = observeuifunctions;
            if (m_ObserveUIFunctions)
            {
                m_UiOpenFuncIdList = new List<int>();
            }
            m_CyclicDataReaderList = new ArrayList();
            m_ExtensionVarHash = new Hashtable();
            m_CmdList = new Hashtable();
            UploadCmdList = new ArrayList();
            DownloadCmdList = new ArrayList();
            ConnectCmdList = new ArrayList();
            PriorityCmdList = new List<BaseCmd>();
            SupportOnlineVariables = supportonlinevariables;
            DataPath = datapath;
            // A null result falls back to a list read from the data path. An empty but non-null
            // result only shows a message and is kept.
            DeviceDescriptorList = GetDeviceDescriptorList();

            if (DeviceDescriptorList != null)
            {
                if (DeviceDescriptorList.Count == 0)
                {                    
                    MessageBox.Show("No device description for path <" + datapath + "> defined!");
                }
            }
            else
            {
                
                // The fallback list is read from the data path; its error message names
                // Devicelist.xml inside that folder.
                DeviceDescriptorList = new DeviceDescriptorList(Tracer, datapath, (string)null);
                if (DeviceDescriptorList.Count <= 0)
                {         
                    MessageBox.Show("The device list using file <" + datapath + "\\Devicelist.xml> could not be initialized!");
                }
            }
            if (SupportOnlineVariables)
            {
                // The first dataset is the device-side dataset. It exists only when online
                // variables are supported, and all DATASET.ONLINE accesses depend on this.
                base.SetDataSet(new CWBaseDataSet(), new CWBaseDataSet());
            }
            else
            {
                // Only the offline dataset exists here, so nothing backs the device-side slot.
                base.SetDataSet(null, new CWBaseDataSet());
            }
            // These registries are created after the datasets. Derived classes register variables
            // later, from OnInitializeDataset, once all of them exist.
            ParameterList = new ArrayList();
            m_DefValueList = new Hashtable();
            m_DeviceVariableList = new Hashtable();
            m_ResetReleaseCommunicationList = new ArrayList();
            m_PrintMenus = new Hashtable();


        }
        /// <summary>
        /// The lock keeps concurrent first reads from creating two instances. After OnRelease
        /// clears the field, the next read creates a new one.
        /// </summary>
        private void InitializeDianavLoc()
        {
            lock (m_LockObject)
            {
                if (m_DianavLoc == null)
                {
                    m_DianavLoc = new DianavLoc(DataPath);
                }
            }            
        }
       
        /// <summary>
        /// Subscribes to DTM state changes once the base initialization has run. Exceptions are
        /// traced and not rethrown.
        /// </summary>
        protected override void OnInitialized()
        {
            try
            {                                
                Tracer.TraceIn();
                // ReSharper disable once BaseMethodCallWithDefaultParameter
                base.OnInitialized();
                DTMModule.Delegates.DelegateStateChanged += OnStateChange;                               
                Tracer.TraceOut();
            }
            catch (Exception e)
            {                               
                Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.DTM1, e); 
            }
        }

        /// <summary>
        /// Exceptions from the connect and release handlers, which run inside this try, are traced
        /// here. Any entries a handler had not reached yet stay unprocessed.
        /// </summary>
        void OnStateChange(FDT_STATE oldState, FDT_STATE newState)
        {
            try
            {                               
                Tracer.TraceIn();
                switch (newState)
                {
                    case FDT_STATE.CONFIGURED:
                        // The flag and the connect and release handlers change only on a direct
                        // switch between CONFIGURED and COMMUNICATIONSET. Other transitions
                        // leave them untouched.
                        if (oldState == FDT_STATE.COMMUNICATIONSET)
                        {
                            IsCommunicationSet = false;
                            OnCommunicationReleased();
                        }
                        break;
                    case FDT_STATE.COMMUNICATIONSET:
                        if (oldState == FDT_STATE.CONFIGURED)
                        {
                            IsCommunicationSet = true;                            
                            OnCommunicationSet();
                        }
                        break;
                    // On RUNNING it starts listening for UI function open and close events if
                    // observation is on. It then pushes the values the extension variables already
                    // hold into the communication module and the DTM parameters, the same way
                    // their change handlers do for later edits.
                    case FDT_STATE.RUNNING:
                        if (m_ObserveUIFunctions)
                        {
                            DTMModule.ActiveX.AddDelegate(OnActiveXChange);
                        }
                        // When both address kinds are registered, this block runs first.
                        // BusAddress therefore ends up with the master-slave value set below.
                        if (m_ExtensionVarHash.ContainsKey(enumExtensionVariable.SlaveAddress))
                        {
                            var varname = GetObject(DATASET.OFFLINE, (int)m_ExtensionVarHash[enumExtensionVariable.SlaveAddress]);
                            if (varname != null)
                            {
                                // The slave address goes through the Byte view of the variable,
                                // while the master-slave address below uses its raw Value.
                                CommModule.BusAddress = varname.Byte;
                                DTMModule.Parameter.SetAddress(Convert.ToString(varname.Byte).PadLeft(1, '0'));                                
                            }
                        }
                        if (m_ExtensionVarHash.ContainsKey(enumExtensionVariable.MasterSlaveAddress))
                        {
                            var varname = GetObject(DATASET.OFFLINE, (int)m_ExtensionVarHash[enumExtensionVariable.MasterSlaveAddress]);
                            if (varname != null)
                            {
                                CommModule.BusAddress = varname.Value;                                
                                DTMModule.Parameter.SetPBInfo(varname.Value.ToString(), "");                                
                            }
                        }
                        if (m_ExtensionVarHash.ContainsKey(enumExtensionVariable.FdtTagName))
                        {
                            var varname = GetObject(DATASET.OFFLINE, (int)m_ExtensionVarHash[enumExtensionVariable.FdtTagName]);
                            if (varname != null)
                            {
                                DTMModule.Parameter.Tag = varname.String;
                            }
                        }
                        break;
                }                
                Tracer.TraceOut();
            }
            catch (Exception e)
            {
                Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.DTM1, e);
            }
        }

        /// <summary>
        /// Keeps the set of open function ids and recalculates functions only when membership
        /// actually changes. For example, opening function 5 twice recalculates once, and closing a
        /// function that was never opened does nothing. The recalculation runs outside the lock, so
        /// m_LockObject is not held during it.
        /// </summary>
        void OnActiveXChange(bool bOpened, int functionId, string instanceId, int nInstances)
        {
            var recalculateUi = false;
            lock (m_LockObject)
            {
                if (bOpened)
                {
                    if (!m_UiOpenFuncIdList.Contains(functionId))
                    {
                        m_UiOpenFuncIdList.Add(functionId);
                        recalculateUi = true;
                    }
                }
                else
                {
                    if (m_UiOpenFuncIdList.Contains(functionId))
                    {
                        m_UiOpenFuncIdList.Remove(functionId);
                        recalculateUi = true;
                    }
                }
            }
            if (recalculateUi)
            {
                DTMModule.RecalculateFunctions(true);
            }
        }
        /// <summary>
        /// Creates the localization object on first access. Every caller gets the same instance
        /// until OnRelease.
        /// </summary>
        public DianavLoc DianavLoc
        {
            get
            {
                InitializeDianavLoc();
                return m_DianavLoc;
            }
        }
        /// <summary>
        /// Returns the device descriptor list.
        /// </summary>
        public DeviceDescriptorList DeviceDescriptorList { get; private set; }
        
        /// <summary>
        /// List of commands for Connect, Disconnect and Commissioning
        /// </summary>
        internal ArrayList ConnectCmdList { get; private set; }
        
        /// <summary>
        /// Gets the highest priority command list which writes reset commands. 
        /// </summary>
        public List<BaseCmd> PriorityCmdList { get; }

        /// <summary>
        /// List of commands for Upload.
        /// </summary>
        public ArrayList UploadCmdList { get; private set; }

        /// <summary>
        /// List of commands for Download.
        /// </summary>
        public ArrayList DownloadCmdList { get; private set; }                
        /// <summary>
        /// Folder passed to the constructor. It is used for the fallback descriptor list and for
        /// DianavLoc.
        /// </summary>
        protected string DataPath { get; }

        /// <summary>
        /// The current device descriptor, set depending on the device name provided to InitializeDataSet.
        /// </summary>
        public DeviceDescriptor DeviceDescriptor { get; private set; }
        
        /// <summary>
        /// Is it allowed to action with the device? This is set when the connection state changes.
        /// </summary>
        public bool IsCommunicationSet { get; private set; }

        /// <summary>
        /// Names of variables registered with savedefvalue, in registration order. The reset,
        /// change-detection and default-file overlay code walk this list.
        /// </summary>
        internal ArrayList ParameterList { get; private set; }

        /// <summary>
        /// Id of the variable whose GUI writes carry validation requests. Set through
        /// SetValidationVariables.
        /// </summary>
        internal int ValidationVariable{ get; private set;  }

        /// <summary>
        /// Id of the variable that receives each validation result as "name:+" or "name:-".
        /// </summary>
        internal int LastValidationFailVariable{ get;private set;}
        
        protected bool SupportOnlineVariables { get; }        

        /// <summary>
        /// !!!NOT FOR INDIVIDUAL CLIENTS!!!
        /// </summary>
        /// <param name="Changed"></param>
        public void OnTagChanged(CWGenericDataType Changed)
        {
            // Copies the string view of the changed variable into the DTM tag and reports a
            // parameter change, the same steps as OnFdtTagChanged.
            try
            {                                
                Tracer.TraceIn();
                DTMModule.Parameter.Tag = Changed.String;                               
                DTMModule.OnParameterChanged(true);
                Tracer.TraceOut();
            }
            catch (Exception e)
            {
                Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.DTM1, e);
            }

        }

        /// <summary>
        /// Connect handling for each recorded entry. A ReadOnlyOnline variable's offline copy
        /// becomes read-only and a ReadOnlyOffline one becomes writable, the reverse of
        /// OnCommunicationReleased. It has no handler of its own, so an exception stops the loop
        /// and reaches OnStateChange.
        /// </summary>
        protected virtual void OnCommunicationSet()
        {
            for (var i = 0; i < m_ResetReleaseCommunicationList.Count; i++)
            {
                var vardesc = (VariableDataItem)m_ResetReleaseCommunicationList[i];
                if (vardesc.ReadonlyHandling == enumReadOnlyHandling.ReadOnlyOnline)
                {
                    GetObject(DATASET.OFFLINE, vardesc.VariableId).Handling = HANDLING.READONLY;
                }
                else if (vardesc.ReadonlyHandling == enumReadOnlyHandling.ReadOnlyOffline)
                {
                    GetObject(DATASET.OFFLINE, vardesc.VariableId).Handling = HANDLING.READWRITE;
                }
                // On connect the device-side copy becomes writable unless it was registered with
                // an initial online handling of READONLY. The default NOTHING is not
                // READONLY, so such variables start read-only and become writable here.
                if (SupportOnlineVariables && (int)vardesc.ReadonlyHandling != 0 && vardesc.InitialOnlineHandling != HANDLING.READONLY)
                {
                    GetObject(DATASET.ONLINE, vardesc.VariableId).Handling = HANDLING.READWRITE;
                }
            }
        }

        protected virtual void OnCommunicationReleased()
        {
            try
            {                                
                Tracer.TraceIn();
                VariableDataItem vardesc = null;
                for (var i = 0; i < m_ResetReleaseCommunicationList.Count; i++)
                {
                    vardesc = (VariableDataItem)m_ResetReleaseCommunicationList[i];
                    // A release value is written back on every release. The offline copy takes it
                    // only when the variable is not persistent, while the device-side copy always
                    // takes it when it exists.
                    if (vardesc.ReleaseCommunicationValue != null)
                    {
                        var tempDataObject = GetObject(DATASET.OFFLINE, vardesc.VariableId);
                        // Persistent variables keep their stored offline value across a release.
                        if (tempDataObject.MakePersistent == PERSISTENT.NOTHING)
                        {
                            tempDataObject.Value = vardesc.ReleaseCommunicationValue;
                        }
                        if (SupportOnlineVariables)
                        {
                            GetObject(DATASET.ONLINE, vardesc.VariableId).Value =
                                vardesc.ReleaseCommunicationValue;
                        }
                    }
                    if (vardesc.ReadonlyHandling == enumReadOnlyHandling.ReadOnlyOffline)
                    {
                        GetObject(DATASET.OFFLINE, vardesc.VariableId).Handling = HANDLING.READONLY;
                    }
                    else if (vardesc.ReadonlyHandling == enumReadOnlyHandling.ReadOnlyOnline)
                    {
                        GetObject(DATASET.OFFLINE, vardesc.VariableId).Handling = HANDLING.READWRITE;
                    }
                    // Without online variables the device dataset is null (see the constructor),
                    // so every DATASET.ONLINE access here and elsewhere is behind
                    // SupportOnlineVariables.
                    if (!SupportOnlineVariables)
                    {
                        continue;
                    }
                    // Undoes the connect-time rule, making the device-side copy read-only again
                    // unless it was registered as READONLY from the start.
                    if ((int)vardesc.ReadonlyHandling != 0 &&
                        vardesc.InitialOnlineHandling != HANDLING.READONLY)
                    {
                        GetObject(DATASET.ONLINE, vardesc.VariableId).Handling = HANDLING.READONLY;
                    }
                }                
                Tracer.TraceOut();
            }
            catch (Exception e)
            {
                Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.DTM1, e);
            }
        }

        /// <summary>
        /// Hook where a derived class registers its variables and commands for the chosen
        /// descriptor. It runs before defaults are overlaid and validation is loaded.
        /// </summary>
        protected virtual void OnInitializeDataset(DeviceDescriptor devdesc)
        {
        }

        /// <summary>
        /// Hook called at the end of InitializeDataSet, after the default file and the range file
        /// have been applied.
        /// </summary>
        protected virtual void OnInitializeFinished()
        {
        }

        /// <summary>
        /// Supplies the name for a variable id. The name keys m_DefValueList and ParameterList, and
        /// GetIdByName resolves names back to ids, so a derived class overrides this to give each
        /// id its own name.
        /// </summary>
        protected virtual string GetVariableName(int var)
        {
            return "";
        }

        /// <summary>
        /// This function is called, when the PC-tool is about to download all parameters to the device.
        /// </summary>  
        public virtual bool PrepareDownload()
        {
            // By default every download is allowed to proceed.
            return true;
        }

        /// <summary>
        /// Returning null makes the constructor read the descriptor list from the data path.
        /// </summary>
        protected virtual DeviceDescriptorList GetDeviceDescriptorList()
        {
            return null;
        }

        /// <summary>
        /// Called from the UI client; in this case (in the UICmd call) the related reset value is
        /// already set by using this object's SetVariableToDefault function.
        ///  It can be assumed that the related command is written to the device, too
        /// </summary>
        public virtual void OnResetAllVariablesToDefault()
        {
        }

        /// <summary>
        /// Returns true when given functionid is currently open. Only enabled when observeuifunctions flag was enabled in ctor. 
        /// </summary>
        /// <param name="functionid"></param>
        /// <returns></returns>
        public bool IsUiFunctionOpen(int functionid)
        {
            // Always false when UI observation was not requested in the constructor, because the
            // id list is never created then.
            var result = false;
            if (m_ObserveUIFunctions)
            {
                lock (m_LockObject)
                {
                    result = m_UiOpenFuncIdList.Contains(functionid);
                }
            }
            return result;
        }
        /// <summary>
        /// Returns the offline object mapped to the extension variable, or null when none was
        /// registered.
        /// </summary>
        public CWGenericDataType GetExtensionVar(enumExtensionVariable extensionvar)
        {
            CWGenericDataType result = null;
            if (m_ExtensionVarHash.ContainsKey(extensionvar))
            {
                result = GetObject(DATASET.OFFLINE, (int)m_ExtensionVarHash[extensionvar]);                
            }
            return result;            
        }

        /// <summary>
        /// Returns null for an unknown key instead of throwing.
        /// </summary>
        public BaseCmd GetCmd(string hashkey)
        {
            BaseCmd result = null;
            if (m_CmdList.ContainsKey(hashkey))
            {
                result = m_CmdList[hashkey] as BaseCmd;
            }
            return result;            
        }
        /// <summary>
        /// Only variables in ParameterList are checked, so device variables registered without
        /// savedefvalue never count. Stops at the first pending write, and an empty list gives
        /// false.
        /// </summary>
        public bool DeviceParameterChanged()
        {
            var result = false;
            for (var i = 0; i < ParameterList.Count; i++)
            {
                var obj = GetObject(DATASET.OFFLINE, GetIdByName(DATASET.OFFLINE, (string)ParameterList[i]));
                if (obj.Status == OBJECT_STATUS.TO_BE_WRITTEN)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Returns null when no menu was added for the variable id.
        /// </summary>
        public PrintRootMenu GetPrintMenu(string variableid)
        {
            PrintRootMenu result = null;
            if (m_PrintMenus.ContainsKey(variableid))
            {
                result = m_PrintMenus[variableid] as PrintRootMenu;
            }
            return result;
        }

        /// <summary>
        /// Both ids are set together; WriteGUIValue uses them to recognise validation requests and
        /// report results.
        /// </summary>
        public void SetValidationVariables(int validationvar, int lastvaidationfailvar)
        {
            ValidationVariable = validationvar;
            LastValidationFailVariable = lastvaidationfailvar;
        }

        /// <summary>
        /// An empty msgid skips the dialog. Otherwise the user must answer YES, with NO as the
        /// default button. Each saved-default variable gets its default back, device variables are
        /// marked for writing, and the hook runs. The return value tells whether the reset
        /// happened.
        /// </summary>
        public bool ResetAllValuesToDefault(string msgid)
        {
            bool proceed;
            if (msgid != "")
            {
                var messageBoxText = GetLangStringMsg(msgid, "");
                proceed = DTMModule.Dialog.FdtMessageBox(messageBoxText, MSGBOXTYPE.INFORMATION, MSGBOXBTNGROUP.YES_NO, MSGBOXBTN.NO) == MSGBOXBTN.YES;
            }
            else
            {
                proceed = true;
            }
            if (proceed)
            {
                for (var i = 0; i < ParameterList.Count; i++)
                {
                    var varobj = GetObject(DATASET.OFFLINE, GetIdByName(DATASET.OFFLINE, (string)ParameterList[i]));
                    // Defaults are looked up by name. The default-file overlay may have replaced
                    // the value stored at registration.
                    varobj.Value = m_DefValueList[(string)ParameterList[i]];
                    if (m_DeviceVariableList.ContainsKey(varobj.ID))
                    {
                        varobj.Status = OBJECT_STATUS.TO_BE_WRITTEN;
                    }
                }
                OnResetAllVariablesToDefault();
            }
            return proceed;
        }

        /// <summary>
        /// Restores a single variable by name. A variable registered without savedefvalue has no
        /// entry, and the Hashtable lookup then yields null.
        /// </summary>
        public void SetVariableToDefault(CWGenericDataType obj)
        {
            obj.Value = m_DefValueList[obj.Name];
            if (m_DeviceVariableList.ContainsKey(obj.ID))
            {
                obj.Status = OBJECT_STATUS.TO_BE_WRITTEN;
            }
        }

        /// <summary>
        /// Null when the variable was not registered with savedefvalue.
        /// </summary>
        public object GetVariableDefaultValue(string variablename)
        {
            return m_DefValueList[variablename];
        }
        /// <summary>
        /// The initial-data path sets InitValue, while the other path sets the current Value.
        /// </summary>
        internal void FillBoValue(CWGenericDataType gobj, bool initialdataflag, object datavalue)
        {
            // Either way the status ends as DEFAULT, meaning in step with the device rather
            // than pending a write.
            if (initialdataflag)
            {
                gobj.InitValue = datavalue;
            }
            else
            {
                gobj.Value = datavalue;
            }
            gobj.Status = OBJECT_STATUS.DEFAULT;
        }
        /// <summary>
        /// Resolves the id in the offline dataset before filling it.
        /// </summary>
        public void FillBoValue(int variable, bool initialdataflag, object datavalue)
        {
            var gobj = GetObject(DATASET.OFFLINE, variable);
            FillBoValue(gobj, initialdataflag, datavalue);
        }
        /// <summary>
        /// Clears the pending-write status of an offline variable without changing its value.
        /// </summary>
        public void ResetBoValueToBeWrittenState(int variable)
        {
            var gobj = GetObject(DATASET.OFFLINE, variable);
            ResetBoValueToBeWrittenState(gobj);
        }
        public void ResetBoValueToBeWrittenState(CWGenericDataType obj)
        {
            obj.Status = OBJECT_STATUS.DEFAULT;
        }

        /// <summary>
        /// Shortest overload: ReadWrite handling, no release value, and the variable counts as a
        /// device variable exactly when it is persistent.
        /// </summary>
        public CWGenericDataType AddObjectInt(int var, object defvalue, string unit, PERSISTENT persistent, bool validity, ObjectChanged changedcallback, bool savedefvalue)
        {
            return AddObjectInt(var, defvalue, unit, persistent, validity, changedcallback, enumReadOnlyHandling.ReadWrite, savedefvalue, persistent != PERSISTENT.NOTHING, null);
        }

        public CWGenericDataType AddObjectInt(int var, object defvalue, string unit, PERSISTENT persistent, bool validity, ObjectChanged changedcallback, enumReadOnlyHandling readonlyhandling, bool savedefvalue)
        {
            return AddObjectInt(var, defvalue, unit, persistent, validity, changedcallback, readonlyhandling, savedefvalue, persistent != PERSISTENT.NOTHING, null);
        }
        /// <summary>
        /// Passes HANDLING.NOTHING, so the device-side copy starts READONLY when online variables
        /// are supported.
        /// </summary>
        public CWGenericDataType AddObjectInt(int var, object defvalue, string unit, PERSISTENT persistent, bool validity, ObjectChanged changedcallback, enumReadOnlyHandling readonlyhandling, bool savedefvalue, bool devicevariableflag, object releasecommunicationvalue)
        {
            return AddObjectInt(var, defvalue, unit, persistent, validity, changedcallback, readonlyhandling, savedefvalue, devicevariableflag, releasecommunicationvalue, HANDLING.NOTHING);
        }
        /// <summary>
        /// Creates the offline object and applies the offline read-only rule. It then saves the
        /// default, sets up the device-side copy, records device variables and finally records the
        /// entry used on connect and release. It returns the offline object.
        /// </summary>
        public CWGenericDataType AddObjectInt(int var, object defvalue, string unit, PERSISTENT persistent, bool validity, ObjectChanged changedcallback, enumReadOnlyHandling readonlyhandling, bool savedefvalue, bool devicevariableflag, object releasecommunicationvalue, HANDLING initialonlinehandlng)
        {
            var varname = GetVariableName(var);
            var tempDataObject = new CWGenericDataType(varname, defvalue, unit, persistent);
            tempDataObject.Validity = validity;
            // Enum value 0 and ReadOnlyOffline start read-only offline, since there is no
            // connection at registration.
            if ((int)readonlyhandling == 0 || readonlyhandling == enumReadOnlyHandling.ReadOnlyOffline)
            {
                tempDataObject.Handling = HANDLING.READONLY;
            }
            AddObject(var, tempDataObject, changedcallback);
            if (savedefvalue)
            {
                // Hashtable.Add throws on a repeated name, so each name can save a default only
                // once. Registration order becomes ParameterList order.
                m_DefValueList.Add(varname, defvalue);
                ParameterList.Add(varname);
            }
            if (SupportOnlineVariables)
            {
                var handling = initialonlinehandlng;                
                if (handling == HANDLING.NOTHING)
                {
                    handling = HANDLING.READONLY;
                }
                // Looks up the device-side object under the same id, so both copies share one id.
                var devicedataitem = GetObject(DATASET.ONLINE, var);
                devicedataitem.Handling = handling;
                if (releasecommunicationvalue != null)
                {
                    devicedataitem.Value = releasecommunicationvalue;
                }
            }
            // Only persistent variables can be device variables. The shorter overloads pass
            // devicevariableflag as persistent != NOTHING.
            if ((persistent != PERSISTENT.NOTHING) & devicevariableflag)
            {
                // Adding the same id twice throws, as Hashtable.Add refuses duplicate keys.
                m_DeviceVariableList.Add(var, varname);
            }
            // An entry is kept when there is a release value, when the mode is ReadOnlyOffline or
            // ReadOnlyOnline, or, with online variables, when the mode has any value other than 0.
            // Without an entry, connect and release leave the variable alone.
            if (releasecommunicationvalue != null || readonlyhandling == enumReadOnlyHandling.ReadOnlyOffline || readonlyhandling == enumReadOnlyHandling.ReadOnlyOnline || SupportOnlineVariables && (int)readonlyhandling != 0)
            {
                m_ResetReleaseCommunicationList.Add(new VariableDataItem(var, releasecommunicationvalue, readonlyhandling, initialonlinehandlng));
            }
            return tempDataObject;
        }
        /// <summary>
        /// Registers the variable, then maps the extension role to its id and attaches the matching
        /// change handler, so later edits reach the DTM. A second registration for the same role
        /// still creates the variable but gets neither mapping nor handler. Always passes
        /// HANDLING.NOTHING.
        /// </summary>
        public CWGenericDataType AddObjectInt(int var, object defvalue, string unit, PERSISTENT persistent, bool validity, ObjectChanged changedcallback, enumReadOnlyHandling readonlyhandling, bool savedefvalue, bool devicevariableflag, object releasecommunicationvalue, enumExtensionVariable extensionvar)
        {
            CWGenericDataType tempDataObject = AddObjectInt(var, defvalue, unit, persistent, validity, changedcallback, readonlyhandling, savedefvalue, devicevariableflag, releasecommunicationvalue, HANDLING.NOTHING);
            if (!m_ExtensionVarHash.ContainsKey(extensionvar))
            {
                m_ExtensionVarHash.Add(extensionvar, var);                
                switch (extensionvar)
                {
                    case enumExtensionVariable.MasterSlaveAddress:
                        tempDataObject.AddDelegate(OnMasterSlaveAddressChanged);
                        break;
                    case enumExtensionVariable.SlaveAddress:
                        tempDataObject.AddDelegate(OnSlaveAddressChanged);
                        break;
                    case enumExtensionVariable.FdtTagName:
                        tempDataObject.AddDelegate(OnFdtTagChanged);
                        break;
                }
            }            
            return tempDataObject;            
        }

        /// <summary>
        /// Builds the localized text with the pipe-separated fill values and raises it as a DTM
        /// error event.
        /// </summary>
        public void ErrorMessage(string resname, string filltext = "")
        {
            var errVar = GetLangStringMsg(resname, filltext);
            DTMModule.Events.OnErrorMessage(errVar);
        }

        /// <summary>
        /// Placeholders are numbered from 1 in pipe order, with NextString taking one segment off
        /// filltext per pass until it is empty. For example, template "Range %s1 to %s2" with
        /// "5|10" gives "Range 5 to 10". A missing resource becomes "#Unknown message: name#", and
        /// a literal backslash-n in the template becomes a real line break.
        /// </summary>
        public string GetLangStringMsg(string resname, string filltext)
        {
            string result;
            var cnt = 0;
            var templateString = DTMModule.Resource.GetResourceLabel(resname);
            if (templateString == "")
            {
                templateString = "Unknown message: " + resname;
                templateString = "#" + templateString + "#";
            }
            // ReSharper disable once StringLiteralTypo
            templateString = templateString.Replace(@"\n", "\n");
            while (filltext != "")
            {
                cnt++;
                // ReSharper disable once StringLiteralTypo
                result = ToolFunctions.NextString(ref filltext, "|");
                // ReSharper disable once StringLiteralTypo
                templateString = templateString.Replace("%s" + cnt.ToString().Trim(), result);
            }
            return templateString;
        }

        /// <summary>
        /// When no resource is found, the default text is returned wrapped in # marks, e.g. "Gain"
        /// becomes "#Gain#".
        /// </summary>
        public string GetLangString(string resname, string deftext)
        {
            var resultString = DTMModule.Resource.GetResourceLabel(resname);
            if (resultString == "")
            {
                resultString = "#" + deftext + "#";
            }
            return resultString;
        }

        /// <summary>
        /// Same as the two-argument overload, but the resource is looked up within the given scope.
        /// </summary>
        public string GetLangString(string scope, string resname, string deftext)
        {
            var resultString = DTMModule.Resource.GetResourceLabel(scope, resname);
            if (resultString == "")
            {
                resultString = "#" + deftext + "#";
            }
            return resultString;
        }

        /// <summary>
        /// Returns false and keeps the first menu when one is already registered for that variable
        /// id.
        /// </summary>
        protected bool AddPrintMenu(PrintRootMenu menu)
        {
            var retValue = false;
            if (!m_PrintMenus.ContainsKey(menu.VariableId))
            {
                m_PrintMenus.Add(menu.VariableId, menu);
                retValue = true;
            }
            return retValue;
        }

        /// <summary>
        /// Adds the command to neither the connect list nor the priority list.
        /// </summary>
        public void AddCmd(BaseCmd cmd, bool uploadflag, bool downloadflag)
        {
            AddCmd(cmd, uploadflag, downloadflag, false);
        }

        /// <summary>
        /// One command can sit in several lists at once. The keyed Add runs first, so a duplicate
        /// Hashkey throws before any list changes.
        /// </summary>
        public void AddCmd(BaseCmd cmd, bool uploadflag, bool downloadflag, bool connectflag, bool priorityflag=false)
        {
            m_CmdList.Add(cmd.Hashkey, cmd);
            if (uploadflag)
            {
                UploadCmdList.Add(cmd);
            }
            if (downloadflag)
            {
                DownloadCmdList.Add(cmd);
            }
            if (connectflag)
            {
                ConnectCmdList.Add(cmd);
            }
            if (priorityflag)
            {
                PriorityCmdList.Add(cmd);
            }
        }

        /// <summary>
        /// Returns true only when the reader was not already in the list.
        /// </summary>
        protected bool AddCyclicDataReader(CyclicCmdReader reader)
        {
            bool result=false;
            lock(m_CyclicDataReaderList)
            {
                if (!m_CyclicDataReaderList.Contains(reader))
                {
                    m_CyclicDataReaderList.Add(reader);
                    result = true;
                }
            }
            return result;
        }
        /// <summary>
        /// Returns true only when the reader was in the list and has been removed.
        /// </summary>
        protected bool RemoveCyclicDataReader(CyclicCmdReader reader)
        {
            bool result = false;
            lock (m_CyclicDataReaderList)
            {
                if (m_CyclicDataReaderList.Contains(reader))
                {
                    m_CyclicDataReaderList.Remove(reader);
                    result = true;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Picks the descriptor by device name. If that fails, it takes the first name in the list,
        /// and if the list is empty it creates a fresh descriptor for the name. It then runs the
        /// derived registration, overlays defaults and loads ranges. Exceptions are traced, so a
        /// failure part way leaves the later steps undone.
        /// </summary>
        public override void InitializeDataSet(string DeviceName)
        {
            
            try
            {                                
                Tracer.TraceIn();                
                DeviceDescriptor devdesc = null;
                base.InitializeDataSet(DeviceName);
                devdesc = DeviceDescriptorList.GetDescriptionByName(DeviceName);
                if (devdesc == null && DeviceDescriptorList.Count > 0)
                {
                    var temparr = DeviceDescriptorList.GetDeviceNameList();
                    devdesc = DeviceDescriptorList.GetDescriptionByName(temparr[0]);
                }
                if (devdesc == null)
                {
                    devdesc = new DeviceDescriptor(Tracer, DeviceName);
                }
                DeviceDescriptor = devdesc;
                OnInitializeDataset(devdesc);
                if (devdesc != null)
                {
                    if (devdesc.DefFilename != "")
                    {
                        // The default file is imported into a name-keyed table. Only parameters
                        // present both there and in ParameterList are changed.
                        Hashtable defaults = new Hashtable();
                        CWGenericDataType obj = null;
                        ExportImportDeviceData temp = new ExportImportDeviceData(Tracer, this);
                        temp.ImportFromFile(devdesc.DefFilename, defaults);

                        for (int cnt = 0; cnt < ParameterList.Count; cnt++)
                        {
                            obj = GetObject(DATASET.OFFLINE, GetIdByName(DATASET.OFFLINE, (string)ParameterList[cnt]));
                            if (defaults.ContainsKey((string)ParameterList[cnt]))
                            {                                
                                // Replaces any default stored at registration, since Hashtable.Add
                                // would throw on the existing key. The new default also becomes
                                // the variable's InitValue.
                                if (m_DefValueList.ContainsKey((string)ParameterList[cnt]))
                                {
                                    m_DefValueList.Remove((string)ParameterList[cnt]);
                                }
                                m_DefValueList.Add((string)ParameterList[cnt], defaults[(string)ParameterList[cnt]]);
                                obj.InitValue = m_DefValueList[(string)ParameterList[cnt]];                                
                            }
                        }
                    }
                    if (devdesc.RangeFilename != "")
                    {
                        // Validation for WriteGUIValue is available only after this point.
                        m_Validator = new ValidationParameterList(Tracer, DTMModule, devdesc.RangeFilename);
                    }
                }
                OnInitializeFinished();
                Tracer.TraceOut();
            }
            catch (Exception e)
            {
                Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.DTM1, e);
            }
        }

        /// <summary>
        /// Base release runs first, then the localization object is dropped and the descriptor list
        /// and validator are disposed. Most registries are then set to null, while the cyclic
        /// reader list, the priority list and the open-function list are kept. DianavLoc can still
        /// be read afterwards because its getter recreates the object.
        /// </summary>
        protected override void OnRelease()
        {           
            // ReSharper disable once BaseMethodCallWithDefaultParameter
            base.OnRelease();
            lock (m_LockObject)
            {
                m_DianavLoc = null;
            }
            if (DeviceDescriptorList != null)
            {
                DeviceDescriptorList.Dispose();
                DeviceDescriptorList = null;
            }
            if (m_Validator != null)
            {
                m_Validator.Dispose();
                m_Validator = null;
            }
            ParameterList = null;
            m_DefValueList = null;
            m_DeviceVariableList = null;
            m_ResetReleaseCommunicationList = null;
            m_PrintMenus = null;
            m_CmdList = null;
            UploadCmdList = null;
            DownloadCmdList = null;
            ConnectCmdList = null;
            m_ExtensionVarHash = null;
        }

        /// <summary>
        /// A write to the validation variable carries a request such as "X:Gain=5|Min=0|Max=10".
        /// This yields the name Gain, the value 5 and the context pairs Min=0 and Max=10. The
        /// result goes to the fail variable as "Gain:+" or "Gain:-", and a value corrected by the
        /// validator is written back as "UPDATE:Gain=&lt;new&gt;". Every write then marks device
        /// variables pending before the base write.
        /// </summary>
        public override bool WriteGUIValue(DATASET enDataSet, int ObjectId, object Value)
        {            
            bool bValue = false;
            try
            {                                
                Tracer.TraceIn();            
                if (ObjectId == ValidationVariable)
                {
                    var failobj = GetObject(DATASET.OFFLINE, LastValidationFailVariable);
                    if (failobj != null)
                    {
                        var failedname = "";
                        var vstr = Value.ToString();
                        string paravlist;
                        // ReSharper disable once StringLiteralTypo
                        ToolFunctions.NextString(ref vstr, ":");
                        // ReSharper disable once StringLiteralTypo
                        paravlist = ToolFunctions.NextString(ref vstr, "|");
                        // ReSharper disable once StringLiteralTypo
                        failedname = ToolFunctions.NextString(ref paravlist, "=");
                        if (m_Validator != null)
                        {
                            var varid = 0;
                            object tempnewvalue;
                            var paraname = "";
                            Hashtable processhash = new Hashtable();
                            bool bchange = false;
                            while (vstr != "")
                            {
                                // ReSharper disable once StringLiteralTypo
                                paraname = ToolFunctions.NextString(ref vstr, "=");
                                // ReSharper disable once StringLiteralTypo
                                processhash.Add(paraname, ToolFunctions.NextString(ref vstr, "|"));
                            }
                            // A name that does not resolve to a positive id is reported as failed
                            // without calling the validator.
                            varid = GetIdByName(DATASET.OFFLINE, failedname);
                            if (varid > 0)
                            {
                                var bo = GetObject(DATASET.OFFLINE, GetIdByName(DATASET.OFFLINE, failedname));
                                tempnewvalue = paravlist;
                                if (!m_Validator.ValidateValue(varid, ref tempnewvalue, ref bchange, true, processhash))
                                {
                                    if (bchange)
                                    {
                                        // A corrected value for an integer variable is converted
                                        // to Int32 before it is formatted into the UPDATE text.
                                        if (bo.DataType == DATATYPES.TYPE_INT)
                                        {
                                            tempnewvalue = Convert.ToInt32(tempnewvalue);
                                        }
                                        // ReSharper disable once StringLiteralTypo
                                        GetObject(DATASET.OFFLINE, ObjectId).Value = "UPDATE:" + failedname + "=" + tempnewvalue.ToString();                                        
                                    }
                                    // ReSharper disable once StringLiteralTypo
                                    failobj.Value = failedname + ":-";                                    
                                }
                                else
                                {
                                    // ReSharper disable once StringLiteralTypo
                                    failobj.Value = failedname + ":+";
                                    // An integer variable that passes with an empty value is
                                    // reported back as "UPDATE:name=0".
                                    if (bo.DataType == DATATYPES.TYPE_INT && paravlist == "")
                                    {
                                        // ReSharper disable once StringLiteralTypo
                                        GetObject(DATASET.OFFLINE, ObjectId).Value = "UPDATE:" + failedname + "=0";
                                    }
                                }
                            }
                            else
                            {
                                // ReSharper disable once StringLiteralTypo
                                failobj.Value = failedname + ":-";
                            }
                        }
                        else
                        {
                            // ReSharper disable once StringLiteralTypo
                            failobj.Value = failedname + ":+";
                        }
                    }
                }
                // Marks the object pending in the dataset being written, before the base write.
                if (m_DeviceVariableList.ContainsKey(ObjectId))
                {
                    GetObject(enDataSet, ObjectId).Status = OBJECT_STATUS.TO_BE_WRITTEN;
                }
                bValue = base.WriteGUIValue(enDataSet, ObjectId, Value);                
                Tracer.TraceOut();
            }
            catch (Exception e)
            {                               
                Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.DTM1, e);
                bValue = false;
            }
            return bValue;
        }
        /// <summary>
        /// Before the base import, copies the FDT tag, the master-slave bus address and the slave
        /// address from the XML into their registered variables. Each one is read only if its
        /// extension role was registered. The seeker must resolve the x and fdt prefixes.
        /// </summary>
        public override bool ImportVariables(GenericBase.BaseClasses.Xml.XmlSeeker xmlSeeker, EXPORT exportMode)
        {
            XmlNode tempValue;
            if (m_ExtensionVarHash.ContainsKey(enumExtensionVariable.FdtTagName))
            {
                // ReSharper disable once StringLiteralTypo
                tempValue = xmlSeeker.SelectSingleNode("//x:FDT/x:DtmDevice/@fdt:tag");
                if (tempValue != null)
                {
                    WriteValue(DATASET.OFFLINE, (int)m_ExtensionVarHash[enumExtensionVariable.FdtTagName], tempValue.InnerText);
                }
            }
            if (m_ExtensionVarHash.ContainsKey(enumExtensionVariable.MasterSlaveAddress))
            {
                // ReSharper disable once StringLiteralTypo
                tempValue = xmlSeeker.SelectSingleNode("//x:FDT/x:DtmDevice/x:BusInformation/x:MasterSlaveBus/@busAddress");
                if (tempValue != null)
                {
                    GetObject(DATASET.OFFLINE, (int)m_ExtensionVarHash[enumExtensionVariable.MasterSlaveAddress]).Value = Convert.ToInt32(tempValue.InnerXml.Trim(), 10);                    
                }
            }
            if (m_ExtensionVarHash.ContainsKey(enumExtensionVariable.SlaveAddress))
            {
                // ReSharper disable once StringLiteralTypo
                tempValue = xmlSeeker.SelectSingleNode("//x:FDT/x:DtmDevice/x:BusInformation/x:SlaveAddress/@slaveAddress");
                if (tempValue != null)
                {
                    // Parsed as a decimal Int16 and narrowed to a byte, which keeps only the low
                    // eight bits.
                    var newaddr = (byte)Convert.ToInt16(tempValue.InnerXml.Trim(), 10);
                    WriteValue(DATASET.OFFLINE, (int)m_ExtensionVarHash[enumExtensionVariable.SlaveAddress], newaddr);
                }
            }            
            return base.ImportVariables(xmlSeeker, exportMode);
        }

        /// <summary>
        /// Reacts only to UPLOAD blocks. When the block is aborted, finished or cancelled, each
        /// cyclic reader gets Download(false), and a ZOMBIE block gives Download(true). RUNNING and
        /// WAITING change nothing.
        /// </summary>
        public virtual void OnTransactionBlockStateChange(TransactionBlock TBlock, TBLOCK_STATE blockState)
        {            
            if (TBlock.Type == TRANSACTION_TYPE.UPLOAD)
            {
                switch (blockState)
                {
                    case TBLOCK_STATE.ABORTED:
                    case TBLOCK_STATE.FINISHED:
                    case TBLOCK_STATE.CANCELLED:
                        foreach (CyclicCmdReader item in m_CyclicDataReaderList)
                        {
                            item.Download(false);
                        }
                        break;
                    case TBLOCK_STATE.RUNNING:
                    case TBLOCK_STATE.WAITING:
                        break;
                    case TBLOCK_STATE.ZOMBIE:
                        foreach (CyclicCmdReader item in m_CyclicDataReaderList)
                        {
                            item.Download(true);
                        }
                        break;                    
                }
            }
        }
        /// <summary>
        /// Empty hook for derived classes that handle transaction responses.
        /// </summary>
        public virtual void OnTransactionResponse(BaseTransactionInfo TInfo)
        {
        }

        /// <summary>
        /// Attached by the extension overload. It copies the byte address into the communication
        /// module and the DTM address, then reports a parameter change.
        /// </summary>
        void OnSlaveAddressChanged(CWGenericDataType Changed)
        {
            try
            {               
                Tracer.TraceIn();
                CommModule.BusAddress = Changed.Byte;                
                DTMModule.Parameter.SetAddress(Convert.ToString(Changed.Byte).PadLeft(1, '0'));                
                DTMModule.OnParameterChanged(true);                
                Tracer.TraceOut();
            }
            catch (Exception e)
            {              
                Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.DTM1, e);                
            }
            
        }
        /// <summary>
        /// Attached by the extension overload. It uses the raw value as the bus address and as the
        /// DTM bus info, then reports a parameter change.
        /// </summary>
        void OnMasterSlaveAddressChanged(CWGenericDataType Changed)
        {
            try
            {                                
                Tracer.TraceIn();
                CommModule.BusAddress = Changed.Value;
                DTMModule.Parameter.SetPBInfo(Changed.Value.ToString(), "");
                DTMModule.OnParameterChanged(true);                
                Tracer.TraceOut();
            }
            catch (Exception e)
            {                
                Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.DTM1, e);                
            }
            
        }
      
        /// <summary>
        /// Attached by the extension overload. It copies the string view into the DTM tag and
        /// reports a parameter change.
        /// </summary>
        void OnFdtTagChanged(CWGenericDataType Changed)
        {
            try
            {                
                Tracer.TraceIn();
                DTMModule.Parameter.Tag = Changed.String;
                DTMModule.OnParameterChanged(true);                
                Tracer.TraceOut();
            }
            catch (Exception e)
            {                
                Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.DTM1, e);                
            }           
        }
    }
}
