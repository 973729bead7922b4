/*
 * Adapts a DTM's business object, DTM and channels to the SDK COM interfaces: object IDs,
 * device-description information, a per-channel manager wrapper, menu processing, attribute
 * observers and a Modbus communication server. SDKDDProcessing turns menu calls into
 * business-object or channel calls, choosing the ONLINE dataset for OOP access and OFFLINE
 * otherwise. SDKObjectObserver caches attribute observers, counts attached and enabled callbacks,
 * and tells an SDKObserverManager when the first is attached or enabled and when the last is
 * disabled or detached. SDKCommServer turns SDK Modbus requests into ModBusTransactionInfo
 * requests on its communication module and completes the caller's ISDKAsyncStatus when the
 * response comes back. The information and processing objects must be given their components
 * before their dependent members are used.
 */
namespace CustomSDKManagement.Management
{
    using System;
    using SDKTYPELIBLib;
    using System.Collections;
    using GenericBase.Tracer;
    using GenericBase.Communication;
    using GenericBase.BaseClasses;
    using CustomSDKManagement.Channel;

    #region SDKObjectID --------------------------------------------------------------------------

    /// <summary>
    /// Holds an ID and an access mode for a device-description object. ExecuteMenuObject reads
    /// Channel to route a write: a null Channel sends it to the business object, a non-null one to
    /// that channel.
    /// </summary>
    public class SDKObjectID : ISDKDDObjectID
    {
        public SDKObjectID()
        {
        }

        internal CustomChannelGui Channel { get; set; }

        #region ISDKDDObjectID members

        public enumSDKAccessType AccessMode { get; set; }
        public int ID { get; set; }

        #endregion
    }

    #endregion

    #region SDKDDInformation ---------------------------------------------------------------------

    /// <summary>
    /// Answers device-description queries partly from the DTM and business object given to
    /// InitializeComponents and partly with fixed values. Members that read m_DTM or m_BO throw
    /// NullReferenceException before initialization or after ReleaseComponents.
    /// </summary>
    public class SDKDDInformation : ISDKDDInformation3, ISDKDDInformation2, ISDKDDInformation
    {
        GenericBase.BusinessObject.CWBaseBusinessObject m_BO;
        GenericBase.FdtStateMachine.CWBaseDTM m_DTM;

        public SDKDDInformation()
        {
            // Nothing special to do !
        }

        /// <summary>
        /// Stores both references and always returns true; nothing is checked for null, so a null
        /// module only shows up when a property reads it.
        /// </summary>
        internal bool InitializeComponents(GenericBase.FdtStateMachine.CWBaseDTM DTMModule, GenericBase.BusinessObject.CWBaseBusinessObject BOModule)
        {
            m_BO = BOModule;
            m_DTM = DTMModule;

            return true;
        }

        /// <summary>
        /// Drops both references and always returns true; afterwards LanguageIdentifier, DataPath,
        /// CompilationTime, DtmDescription, DtmInstanceID and DtmVersion can no longer be read.
        /// </summary>
        internal bool ReleaseComponents()
        {
            m_BO = null;
            m_DTM = null;

            return true;
        }

        #region ISDKDDInformation3 Members

        /// <summary>
        /// DeviceID, DDLVersion, ManufacturerID and DeviceVersion return constants and read no
        /// field, so they work even before InitializeComponents.
        /// </summary>
        public int DeviceID
        {
            // NOTE : 'get' only
            get
            {
                return 0;
            }
        }

        #endregion

        #region ISDKDDInformation2 Members

        public string LanguageIdentifier
        {
            // NOTE : 'get' only
            get
            {
                // Converts the DTM's numeric language ID into a two-letter code through
                // GetLangStringFromLangId, e.g. 1036 gives "fr".
                return GetLangStringFromLangId(m_DTM.LanguageId);
            }
        }

        public string DDLVersion
        {
            // NOTE : 'get' only
            get
            {
                return "0.0.0.0";
            }
        }

        public string DataPath
        {
            // NOTE : 'get' only
            get
            {
                return m_BO.DtmDataPath;
            }
        }

        public string CompilationTime
        {
            // NOTE : 'get' only
            get
            {
                // Assume that file datestamp = DTM version
                // Only one file date is taken into account, could be enhanced on demand !
                DateTime   dtm2XDate = DateTime.Today;
                // Uses the assembly that defines the runtime type of m_DTM, which can be a derived
                // class, so the date is that of the assembly file holding the concrete DTM class.
                // Today's date remains only when no assembly is found.
                System.Reflection.Assembly  aBOModule = System.Reflection.Assembly.GetAssembly(m_DTM.GetType());

                if (aBOModule != null)
                {
                    // Last write time, in local time, of the file at the assembly's Location.
                    dtm2XDate = System.IO.File.GetLastWriteTime(aBOModule.Location);
                }

                // ToString() without a format uses the current culture, so the text depends on the
                // machine's regional settings.
                return dtm2XDate.ToString();
            }
        }

        public int ManufacturerID
        {
            // NOTE : 'get' only
            get
            {
                return 252;
            }
        }

        public int DeviceVersion
        {
            // NOTE : 'get' only
            get
            {
                return 0;
            }
        }

        #endregion
        

        #region ISDKDDInformation Members

        public string DtmDescription
        {
            get
            {
                return m_DTM.DtmDeviceName;
            }
        }

        public string DtmInstanceID
        {
            get
            {
                return m_DTM.SystemTag;
            }
        }

        public string DtmCategoryGroup
        {
            get
            {
                return null;
            }
        }

        public string Manufacturer
        {
            get
            {
                return null;
            }
        }

        public string StandardCodePath
        {
            get
            {
                return null;
            }
        }

        public string DtmVersion
        {
            get
            {
                // Reads through m_DTM.Parameter, so both m_DTM and its Parameter object must be
                // set.
                return m_DTM.Parameter.Version;
            }
        }
        #endregion

        #region Private functions

        /// <summary>
        /// Only the five listed IDs get their own code; every other value, e.g. 0 or 2052, falls
        /// through to the default and returns "en".
        /// </summary>
        internal string GetLangStringFromLangId(int langId)
        {
            switch (langId)
            {
                case 1031:
                    return "de";
                case 1033:
                    return "en";
                case 1034:
                    return "es";
                case 1036:
                    return "fr";
                case 1040:
                    return "it";
                default:
                    return "en"; //redirect all other languages to English
            }
        }
        #endregion
    }

    #endregion

    #region SDKChannelWrapper ----------------------------------------------------------------------
    /// <summary>
    /// Per-channel facade over CustomSDKManager. Every member forwards to m_XPManager unchanged,
    /// except GetObjectID, which also passes the wrapped channel so the ID it returns is tied to
    /// that channel.
    /// </summary>
    public class SDKChannelWrapper : ISDKManager
    { 
        readonly CustomSDKManager m_XPManager;
        readonly CustomChannelGui m_Channel;

        /// <summary>
        /// Both references are kept for the wrapper's lifetime and are not checked for null.
        /// </summary>
        public SDKChannelWrapper(CustomChannelGui Channel, CustomSDKManager XPManager)
        {
            m_Channel = Channel;
            m_XPManager = XPManager;
        }

        public ISDKDDProcessing DDProcessing
        {
            get
            {
                return m_XPManager.DDProcessing;
            }
        }

        public void FdtPrint(string xmlDocument, ISDKAsyncStatus pAsyncStatus)
        {
            m_XPManager.FdtPrint(xmlDocument, pAsyncStatus);
        }

        public ISDKCommServer CreateCommunicationObject()
        {
            return m_XPManager.CreateCommunicationObject();
        }

        public void UnlockGUI()
        {
            m_XPManager.UnlockGUI();
        }

        public ISDKDDObjectID GetObjectID(enumSDKAccessType enAccessType, string bstrVarName)
        {
            // The only forwarding call that adds m_Channel; GetObjectObserver below, for example,
            // passes no channel.
            return m_XPManager.GetObjectID(m_Channel, enAccessType, bstrVarName);
        }

        public ISDKDDInformation DDInformation
        {
            get 
            {
                return m_XPManager.DDInformation;
            }
        }

        public void RequestModule(string moduleID, ISDKAsyncStatus pSDKAsyncObject)
        {
            m_XPManager.RequestModule(moduleID, pSDKAsyncObject);
        }

        public void Print(object PrintData, int lType, ISDKAsyncStatus pAsyncStatus)
        {
            m_XPManager.Print(PrintData, lType, pAsyncStatus);
        }

        public string GetInstanceRelatedPath()
        {
            return m_XPManager.GetInstanceRelatedPath();
        }

        /// <summary>
        /// Get the path (absolute) to the data associated to the current project.
        /// </summary>
        /// <returns></returns>
        public string GetProjectRelatedPath()
        {
            return m_XPManager.GetProjectRelatedPath();
        }

        /// <summary>
        /// Prevents end-users from changing any data in the connected messages dialog (does not prevent external data changes).
        /// </summary>
        public void LockGUI()
        {
            m_XPManager.LockGUI();
        }

        /// <summary>
        /// Get the Observer for the specified object
        /// </summary>
        /// <param name="pDDObject"></param>
        /// <returns></returns>
        public ISDKObjectObserver GetObjectObserver(ISDKDDObjectID pDDObject)
        {
            return m_XPManager.GetObjectObserver(pDDObject);
        }

        /// <summary>
        /// Destroys a module which had been previously created by CreateModule.
        /// </summary>
        /// <param name="moduleID">unique ID of Module</param>
        /// <returns></returns>		
        public enumSDKQueryDisconnectResult DestroyModule(string moduleID)
        {
            return m_XPManager.DestroyModule(moduleID);
        }

    }
    #endregion 
    #region SDKDDProcessing ----------------------------------------------------------------------

    /// <summary>
    /// Turns SDK menu calls into business-object calls. The dataset is ONLINE when the menu ID's
    /// access mode is enumSDKAccessOOP and OFFLINE for every other mode, including
    /// enumSDKAccessNone. Initialize must be called first, and after ReleaseComponents the menu
    /// methods throw NullReferenceException.
    /// </summary>
    public class SDKDDProcessing : ISDKDDProcessing
    {
        GenericBase.BusinessObject.CWBaseBusinessObject m_BO;

        public SDKDDProcessing()
        {
            // Nothing special to do !
        }

        /// <summary>
        /// Stores the business object and always returns true.
        /// </summary>
        internal bool Initialize(GenericBase.BusinessObject.CWBaseBusinessObject BOModule)
        {
            m_BO = BOModule;
            return true;
        }

        internal bool ReleaseComponents()
        {
            m_BO = null;
            return true;
        }

        #region ISDKDDProcessing Members

        public void StartMenu(ISDKDDObjectID pMenuID, ISDKAsyncStatus pAsyncStatus)
        {
            // None of the menu methods writes to pAsyncStatus; each returns once the business
            // object or channel call returns.
            if (pMenuID.AccessMode == enumSDKAccessType.enumSDKAccessOOP)
                m_BO.StartMenu(DATASET.ONLINE, pMenuID.ID);
            else
                m_BO.StartMenu(DATASET.OFFLINE, pMenuID.ID);
        }

        public void EnterMenuObject(ISDKDDObjectID pMenuID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus)
        {
            // The dataset follows the menu's access mode, not the element's; from the element only
            // its ID is passed on.
            if (pMenuID.AccessMode == enumSDKAccessType.enumSDKAccessOOP)
                m_BO.EnterMenuObject(DATASET.ONLINE, pMenuID.ID, pElementID.ID);
            else
                m_BO.EnterMenuObject(DATASET.OFFLINE, pMenuID.ID, pElementID.ID);
        }

        public void ExecuteMenuObject(ISDKDDObjectID pMenuID, ISDKDDObjectID pElementID, object NewValue, ISDKAsyncStatus pAsyncStatus)
        {
            // Same dataset rule as the other menu methods, computed once because both branches
            // below need it.
            DATASET CurrentDataset = (pMenuID.AccessMode == enumSDKAccessType.enumSDKAccessOOP) ? DATASET.ONLINE : DATASET.OFFLINE;

            // Casts the element to SDKObjectID, so any other ISDKDDObjectID implementation throws
            // InvalidCastException here. A null Channel routes the value to the business object,
            // otherwise to that channel.
            if(((SDKObjectID)pElementID).Channel == null)
            {
                // NewValue is passed by reference, so pre-validation may replace it, and the
                // possibly changed value is the one written.
                if (m_BO.PreValidateGUIValue(CurrentDataset, pElementID.ID, ref NewValue))
                    m_BO.WriteGUIValue(CurrentDataset, pElementID.ID, NewValue);
                else
                {
                    // Only the business-object path traces a rejected value; the channel path
                    // below does not trace.
                    if(m_BO.Tracer.IsEnabled)
                        m_BO.Tracer.Error(TRACE_MODULE.SDK, TRACE_LEVEL.ALWAYS, "PreValidateGUIValue failed for " + pElementID.ToString());
                    // On a rejected value nothing is written; ShowObject is called for the element
                    // in the same dataset instead.
                    m_BO.ShowObject(CurrentDataset, pElementID.ID);
                }
                
            }
            else
            {
                // Channel path with the test inverted: a rejected value calls the channel's
                // ShowObject, an accepted one is written through the channel.
                if(!((SDKObjectID)pElementID).Channel.PreValidateGUIValue(CurrentDataset, pElementID.ID, ref NewValue))
                    ((SDKObjectID)pElementID).Channel.ShowObject(CurrentDataset, pElementID.ID);
                else
                    ((SDKObjectID)pElementID).Channel.WriteGUIValue(CurrentDataset, pElementID.ID, NewValue);
            }
        }

        public void ExitMenuObject(ISDKDDObjectID pMenuID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus)
        {
            // Same dataset rule; the menu and element IDs are passed on to leave the element.
            if (pMenuID.AccessMode == enumSDKAccessType.enumSDKAccessOOP)
                m_BO.ExitMenuObject(DATASET.ONLINE, pMenuID.ID, pElementID.ID);
            else
                m_BO.ExitMenuObject(DATASET.OFFLINE, pMenuID.ID, pElementID.ID);
        }

        public void ExitMenu(ISDKDDObjectID pMenuID, ISDKAsyncStatus pAsyncStatus)
        {
            // Same dataset rule; only the menu ID is passed on to close the menu.
            if (pMenuID.AccessMode == enumSDKAccessType.enumSDKAccessOOP)
                m_BO.ExitMenu(DATASET.ONLINE, pMenuID.ID);
            else
                m_BO.ExitMenu(DATASET.OFFLINE, pMenuID.ID);
        }

        #region ISDKDDProcessing Members


        public void ExitWriteAsOne(ISDKDDObjectID pWriteAsOneID, ISDKAsyncStatus pAsyncStatus)
        {
     
        }

        public void ExitWriteAsOneObject(ISDKDDObjectID pWriteAsOneID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus)
        {
           
        }

        #endregion

        #region ISDKDDProcessing Members

        public void ExecuteEditDisplayObject(ISDKDDObjectID pEditDisplayID, ISDKDDObjectID pElementID, object NewValue, ISDKAsyncStatus pAsyncStatus)
        {
          
        }

        #endregion

        #region ISDKDDProcessing Members

        public ISDKDDObjectID GetDDObjectIDFromName(enumSDKAccessType AccessMode, string ObjectName)
        {
             
            return new SDKObjectID();
        }

        #endregion

        #region ISDKDDProcessing Members

        public void StartWriteAsOne(ISDKDDObjectID pWriteAsOneID, ISDKAsyncStatus pAsyncStatus)
        {
        }

        #endregion

        #region ISDKDDProcessing Members

        public void EnterRecordObject(ISDKDDObjectID pRecordID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus)
        {
            
        }

        #endregion

        #region ISDKDDProcessing Members

        public void ExitRecordObject(ISDKDDObjectID pRecordID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus)
        {
           
        }

        #endregion

        #region ISDKDDProcessing Members

        public void ExecuteRecordObject(ISDKDDObjectID pRecordID, ISDKDDObjectID pElementID, object NewValue, ISDKAsyncStatus pAsyncStatus)
        {
           
        }

        #endregion

        #region ISDKDDProcessing Members

        public ISDKDDObjectID GetDDObjectIDFromID(enumSDKAccessType AccessMode, int ID)
        {
            return new SDKObjectID();
        }

        #endregion

        #region ISDKDDProcessing Members

        public void ExitRecord(ISDKDDObjectID pRecordID, ISDKAsyncStatus pAsyncStatus)
        {
            
        }

        #endregion

        #region ISDKDDProcessing Members

        public void StartRecord(ISDKDDObjectID pRecordID, ISDKAsyncStatus pAsyncStatus)
        {
        }

        #endregion

        #region ISDKDDProcessing Members

        public void ExitEditDisplay(ISDKDDObjectID pEditDisplayID, ISDKAsyncStatus pAsyncStatus)
        {
        }

        #endregion

        #region ISDKDDProcessing Members


        public void ExitEditDisplayObject(ISDKDDObjectID pEditDisplayID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus)
        {
        }

        #endregion

        #region ISDKDDProcessing Members

        public void EnterEditDisplayObject(ISDKDDObjectID pEditDisplayID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus)
        {
        }

        #endregion

        #region ISDKDDProcessing Members

        public void ExecuteWriteAsOneObject(ISDKDDObjectID pWriteAsOneID, ISDKDDObjectID pElementID, object NewValue, ISDKAsyncStatus pAsyncStatus)
        {
        }

        #endregion

        #region ISDKDDProcessing Members

        public void StartEditDisplay(ISDKDDObjectID pEditDisplayID, ISDKAsyncStatus pAsyncStatus)
        {
        }

        #endregion

        #region ISDKDDProcessing Members

        public void EnterWriteAsOneObject(ISDKDDObjectID pWriteAsOneID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus)
        {
        }
        #endregion

        #endregion

    }

    #endregion

    #region SDKObjectObserver --------------------------------------------------------------------

    /// <summary>
    /// Holds the attribute observers and attached callbacks for one data object. Attribute
    /// observers are created on demand and cached per standard attribute ID. Callbacks are
    /// registered with Attach under handles that are unique across instances, and the
    /// SDKObserverManager is told when the first is attached or enabled and when the last is
    /// disabled or detached. ShowObject passes a changed data object to the enabled callbacks.
    /// </summary>
    public class SDKObjectObserver : ISDKObjectObserver
    {
        public SDKObjectObserver()
        {
            // Both tables start empty; Initialize must also run before GetStdAttributeObserver or
            // Attach, because they use the data object, DTM and manager it sets.
            AttributeObservers = new Hashtable();
            AttachedObservers = new Hashtable();
        }

        #region ISDKObjectObserver Members

        public ISDKObserver GetAttributeObserver(string strProgID)
        {
            return null;
        }

        /// <summary>
        /// Returns the cached observer for this ID if there is one; otherwise creates, caches and
        /// initializes a new one. Menu items and method-associated menu share a class but are
        /// cached under separate keys, so they get separate instances; the same holds for unit and
        /// unit relation.
        /// </summary>
        public ISDKObserver GetStdAttributeObserver(enumSDKStdAttributeObserver idStdAttributeObserver)
        {
            SDKObserver pObserver = null;
            if(!AttributeObservers.Contains((int)idStdAttributeObserver))
            {
                switch(idStdAttributeObserver)
                {
                    case enumSDKStdAttributeObserver.enumSDKStdAttribObs_Value:
                        pObserver = new SDKObserverValue();
                        break;
                    case enumSDKStdAttributeObserver.enumSDKStdAttribObs_MenuItems:
                    case enumSDKStdAttributeObserver.enumSDKStdAttribObs_MethodAssociatedMenu:
                        pObserver = new SDKObserverMenuItems();
                        break;
                    case enumSDKStdAttributeObserver.enumSDKStdAttribObs_Icon:
                        pObserver = new SDKObserverIcon();
                        break;
                    case enumSDKStdAttributeObserver.enumSDKStdAttribObs_Unit:
                    case enumSDKStdAttributeObserver.enumSDKStdAttribObs_UnitRelation:
                        pObserver = new SDKObserverUnit();
                        break;
                    case enumSDKStdAttributeObserver.enumSDKStdAttribObs_Status:
                        pObserver = new SDKObserverStatus();
                        break;
                    case enumSDKStdAttributeObserver.enumSDKStdAttribObs_Custom01: // "Custom01" is used to retrieve tested class
                        pObserver = new SDKObserverCustom01();
                        break;
                    case enumSDKStdAttributeObserver.enumSDKStdAttribObs_Validity:
                        pObserver = new SDKObserverValidity();
                        break;
                    case enumSDKStdAttributeObserver.enumSDKStdAttribObs_Handling:
                        pObserver = new SDKObserverHandling();
                        break;
                    case enumSDKStdAttributeObserver.enumSDKStdAttribObs_Ranges:
                        pObserver = new SDKObserverRanges();
                        break;
                    case enumSDKStdAttributeObserver.enumSDKStdAttribObs_ValidEnumItems:
                        pObserver = new SDKObserverValidEnumItems();
                        break;
                    case enumSDKStdAttributeObserver.enumSDKStdAttribObs_Available:
                        pObserver = new SDKObserverAvailable();
                        break;
                }
                // An ID without a case leaves pObserver null: nothing is cached and null is
                // returned, so a later call for that ID goes through the switch again.
                if(pObserver != null)
                {
                    // The entry is cached before Initialize and SetDataObject run, so if either of
                    // them throws, the entry stays in the cache.
                    AttributeObservers.Add((int)idStdAttributeObserver, pObserver);
                    pObserver.Initialize((int)idStdAttributeObserver, this);
                    // m_DataObject and m_DTMModule come from Initialize; if it has not run yet,
                    // both are passed as null.
                    pObserver.SetDataObject(m_DataObject, m_DTMModule); 
                }
            }
            else
                pObserver = (SDKObserver)AttributeObservers[(int) idStdAttributeObserver];
            return pObserver;
        }

        // Implementation members

        readonly Hashtable AttributeObservers;

        /// <summary>
        /// Defaults until Initialize sets them; the access type and parent handle are passed to
        /// every SDKObserverManager call to identify this object.
        /// </summary>
        enumSDKAccessType m_AccessType = enumSDKAccessType.enumSDKAccessNone;
        int m_hParent = -1;

        /// <summary>
        /// Bookkeeping per Attach handle: the callback, the attribute-observer key given as
        /// hObserver, whether the callback is enabled, and whether its removal waits for ShowObject
        /// to finish.
        /// </summary>
        class UpdateInfoType
        {
            public SDKObserver pAttrObserver;
            public int hObserver;
            public bool bEnabled;
            public bool bToRemove;
        }

        readonly Hashtable AttachedObservers; // => UpdateInfoType, no duplicates
        /// <summary>
        /// Static, so one counter serves every instance and handles are unique across them; the
        /// first Attach in the process returns 1.
        /// </summary>
        static int m_lLastSDKHandle;           // handed over as hAttach
        int m_lEnabledCounter;                 // fast test if any enabled observer

        GenericBase.DataBase.CWGenericDataType m_DataObject;
        CustomChannelGui m_Channel;

        /// <summary>
        /// Sets manager, DTM, tracer, access mode, parent handle, data object and channel, and
        /// always returns true. DTMModule must not be null, because its Tracer is read here.
        /// </summary>
        internal bool Initialize(SDKObserverManager pParent, GenericBase.FdtStateMachine.CWBaseDTM DTMModule, enumSDKAccessType AccessType, int lHandle,
                                 GenericBase.DataBase.CWGenericDataType DataObject, CustomChannelGui Channel)
        {
            m_ObserverManager = pParent;
            m_DTMModule = DTMModule;
            m_Tracer = DTMModule.Tracer;
            m_AccessType = AccessType;
            m_hParent = lHandle;
            m_DataObject = DataObject;
            m_Channel = Channel;
            return true;
        }

        /// <summary>
        /// Clears only the channel; the manager, DTM and data object references remain.
        /// </summary>
        internal bool Release()
        {
            m_Channel = null;

            return true;
        }

        #endregion

        #region ISDKObjectObserver Members

        /// <summary>
        /// A new callback starts disabled and receives nothing until Enable. Only the attachment
        /// that brings the table count to 1 registers this object with the manager. Example: in a
        /// fresh process, two Attach calls return 1 and 2 and call the manager once.
        /// </summary>
        public int Attach(int hObserver, SDKObserver pSDKObserverCallback)
        {
            UpdateInfoType pInfo = new UpdateInfoType();
            pInfo.pAttrObserver = pSDKObserverCallback;
            pInfo.hObserver = hObserver;
            pInfo.bEnabled = false;
            pInfo.bToRemove = false;

            m_lLastSDKHandle++;
            AttachedObservers[m_lLastSDKHandle] = pInfo;
            if(AttachedObservers.Count == 1 )
                m_ObserverManager.Attach(m_hParent, m_AccessType, m_Channel);

            return m_lLastSDKHandle;
        }

        public void Enable(int hCallback)
        {
            // Unknown handles and already enabled entries are ignored, so repeated Enable calls do
            // not inflate m_lEnabledCounter.
            if(AttachedObservers.Contains(hCallback))
            {
                UpdateInfoType pInfo = (UpdateInfoType)AttachedObservers[hCallback];
                if(!pInfo.bEnabled) // Not already enabled
                {
                    pInfo.bEnabled = true;
                    // Post-increment test: a counter going from 0 to 1 enables the manager. For
                    // the second and later enabled callbacks the manager is already enabled, so
                    // the callback is instead given the last changed object at once, if ShowObject
                    // has seen one.
                    if(m_lEnabledCounter++ == 0) // First Enabled
                        m_ObserverManager.Enable(m_hParent, m_AccessType, m_Channel);
                    else if(LastUpdatedObject != null) // Show last dataset update
                        pInfo.pAttrObserver.ShowObject(LastUpdatedObject);
                }

            }
        }

        /// <summary>
        /// Mirror of Enable: only an enabled entry is counted down, and the manager is disabled
        /// when the count returns to 0; e.g. two enabled callbacks need two Disable calls.
        /// </summary>
        public void Disable(int hCallback)
        {
            if(AttachedObservers.Contains(hCallback))
            {
                UpdateInfoType pInfo = (UpdateInfoType)AttachedObservers[hCallback];
                if(pInfo.bEnabled) // Already enabled
                {
                    pInfo.bEnabled = false;
                    if(--m_lEnabledCounter == 0) // Last Disabled
                        m_ObserverManager.Disable(m_hParent, m_AccessType, m_Channel);
                }
            }
        }

        /// <summary>
        /// Removes a callback, either at once or, when called while ShowObject is delivering
        /// updates, after that delivery finishes. Unknown handles are ignored.
        /// </summary>
        public void Detach(int hCallback)
        {
            if(AttachedObservers.Contains(hCallback))
            {
                UpdateInfoType pInfo = (UpdateInfoType)AttachedObservers[hCallback];
                // An enabled entry is disabled first, so the enabled counter stays right.
                Disable(hCallback);
                // Not inside ShowObject, so the entry is removed right away.
                if(!m_bUpdating) // do it immediately
                {
                    pInfo.pAttrObserver = null;
                    AttachedObservers.Remove(hCallback);
                    // hObserver is used as a key into AttributeObservers, so the cached attribute
                    // observer stored under that ID is dropped and GetStdAttributeObserver will
                    // create a new one next time.
                    if(AttributeObservers.Contains(pInfo.hObserver))
                        AttributeObservers.Remove(pInfo.hObserver);
                    // Last callback gone: the manager is told to detach and the reference to it is
                    // dropped.
                    if(AttachedObservers.Count == 0)
                    {
                        m_ObserverManager.Detach(m_hParent, m_AccessType, m_Channel);
                        m_ObserverManager = null;
                    }
                }
                else // updated in progress, delayed removal
                {
                    // During an update the cached attribute observer is still dropped at once, but
                    // the entry stays in AttachedObservers flagged bToRemove, and m_bDirty makes
                    // ShowObject remove it after its loop.
                    if(AttributeObservers.Contains(pInfo.hObserver))
                        AttributeObservers.Remove(pInfo.hObserver);
                    pInfo.bEnabled = false;
                    pInfo.bToRemove = true;
                    m_bDirty = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// m_bUpdating is true only while ShowObject calls callbacks; m_bDirty records that Detach
        /// deferred at least one removal during that time.
        /// </summary>
        bool m_bUpdating;
        bool m_bDirty;
        SDKObserverManager m_ObserverManager;
        GenericBase.Tracer.CWTracer m_Tracer;
        GenericBase.FdtStateMachine.CWBaseDTM m_DTMModule;
        /// <summary>
        /// Last non-null object passed to ShowObject; Enable replays it to callbacks enabled after
        /// the first.
        /// </summary>
        GenericBase.DataBase.CWGenericDataType LastUpdatedObject;

        internal void ShowObject(GenericBase.DataBase.CWGenericDataType changedObject)
        {
            // A null change is ignored entirely and does not replace LastUpdatedObject.
            if (changedObject != null)
            {
                UpdateInfoType info;
                // Enumerates a copy, so a callback that attaches another observer does not modify
                // the collection being enumerated, which would make the Hashtable enumerator
                // throw. The copy holds the same UpdateInfoType objects, so flags changed by
                // Disable or Detach during the loop take effect at once.
                IDictionaryEnumerator enumerator = ((Hashtable)AttachedObservers.Clone()).GetEnumerator();
                m_bUpdating = true;
                while(enumerator.MoveNext())
                {
                    info = (UpdateInfoType)enumerator.Value;
                    // Entries disabled or detached earlier in this same loop are skipped, because
                    // their bEnabled flag is already false.
                    if(info.bEnabled)
                        info.pAttrObserver.ShowObject(changedObject);
                }
                // Stored before the deferred removals run, so callbacks enabled later get this
                // object from Enable.
                LastUpdatedObject = changedObject;
                m_bUpdating = false;
                if(m_bDirty)
                {
                    m_bDirty = false;
                    bool bFound = true;
                    // Removing from a Hashtable invalidates its enumerator, so each pass removes
                    // at most one flagged entry and then starts over. Example: two flagged entries
                    // take three passes, the last finding none.
                    while(bFound)
                    {
                        bFound = false;
                        enumerator = AttachedObservers.GetEnumerator();
                        while(!bFound && enumerator.MoveNext()) // special search since collection is modified 
                        {
                            info = (UpdateInfoType)enumerator.Value;
                            if(info.bToRemove)
                            {
                                info.pAttrObserver = null;
                                AttachedObservers.Remove(enumerator.Key);
                                bFound = true;
                                // Same last-callback rule as in Detach.
                                if(AttachedObservers.Count == 0)
                                {
                                    m_ObserverManager.Detach(m_hParent, m_AccessType, m_Channel);
                                    m_ObserverManager = null;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    #endregion


    #region SDKCommServer ------------------------------------------------------------------------

    /// <summary>
    /// Connects the SDK communication server interface to the base communication module CommModule:
    /// requests go out through CommModule.TransactionRequest with this object as the response
    /// target, and OnTransactionResponse completes the caller's status.
    /// </summary>
    public class SDKCommServer : GenericBase.Communication.CWBaseCommunicationBypass, ISDKCommServer
    {
        private ISDKCommClient m_commClient = null;

        #region Public members

        public SDKCommServer(GenericBase.Communication.CWBaseComm baseComm) :
            base(baseComm)
        {
        }

        #endregion

        #region ISDKCommServer members

        public void Attach(ISDKCommClient pCommClient)
        {
            m_commClient = pCommClient;
        }

        public void Detach()
        {
            m_commClient = null;
        }

        public void RequestExclusive(ISDKAsyncStatus pStatus)
        {
            // Not supported so far
        }

        public void ReleaseExclusive()
        {
            // Not supported so far
        }

        public void OnPreparedToReleaseCommServer()
        {
            // Not supported so far
        }

        /// <summary>
        /// Data that is an ISDKHProtocol or a command type with no mapping ends without touching
        /// pStatus. Data of neither protocol, or any exception while building the request, sets
        /// pStatus to error. One example is a bus address above 255, which makes Convert.ToByte
        /// throw. Exceptions are not passed on.
        /// </summary>
        public void AsynchronousTransaction(ISDKAsyncStatus pStatus, object data)
        {
            ISDKHProtocol HData = null;
            try
            {
                // For an object that does not implement ISDKHProtocol the cast throws and the
                // empty catch leaves HData null. A null data object passes both casts as null;
                // reading CommandType below then throws, and pStatus is set to error.
                HData = (ISDKHProtocol)data;
            }
            catch
            {
                
            }

            if (HData == null)
            {
                // OK so it's a Modbus response
                try
                {
                    // Anything that is not an ISDKHProtocol is tried as ISDKMODBUSProtocol.
                    ISDKMODBUSProtocol modBusProtocol = (ISDKMODBUSProtocol)data;
                    MODBUS_COMMAND commandType = MODBUS_COMMAND.UNDEFINED;
                    // Maps the SDK command type to the base library's MODBUS_COMMAND; a value
                    // without a case stays UNDEFINED.
                    switch (modBusProtocol.CommandType)
                    {
                        case enumSDKModBusCommandType.enSDK_MODBUS_READ_INPUT_STATUS:
                            { commandType = MODBUS_COMMAND.READ_INPUT_STATUS; break; }
                        case enumSDKModBusCommandType.enSDK_MODBUS_READ_COILS_STATUS:
                            { commandType = MODBUS_COMMAND.READ_COILS_STATUS; break; }
                        case enumSDKModBusCommandType.enSDK_MODBUS_WRITE_SINGLE_COIL:
                            { commandType = MODBUS_COMMAND.WRITE_SINGLE_COIL; break; }
                        case enumSDKModBusCommandType.enSDK_MODBUS_WRITE_MULTIPLE_COILS:
                            { commandType = MODBUS_COMMAND.WRITE_MULTIPLE_COILS; break; }
                        case enumSDKModBusCommandType.enSDK_MODBUS_WRITE_REGISTERS:
                            { commandType = MODBUS_COMMAND.WRITE_MULTIPLE_REGISTER; break; }
                        case enumSDKModBusCommandType.enSDK_MODBUS_WRITE_SINGLE_REGISTER:
                            { commandType = MODBUS_COMMAND.WRITE_SINGLE_REGISTER; break; }
                        case enumSDKModBusCommandType.enSDK_MODBUS_ENCAPSULATED_INTERFACE_TRANSPORT:
                            { commandType = MODBUS_COMMAND.ENCAPSULATED_INTERFACE_TRANSPORT; break; }
                        // The SDK read-write-registers type is sent as MODBUS_COMMAND.DIAGNOSTIC,
                        // which below uses SubFunction and a UInt16 payload converted to bytes.
                        case enumSDKModBusCommandType.enSDK_MODBUS_READ_WRITE_REGISTERS:
                            { commandType = MODBUS_COMMAND.DIAGNOSTIC; break; }      
                    }
                    ModBusTransactionInfo trans = null;
                    // Chooses the constructor by command: MEI transport and diagnostic take a
                    // one-byte code and a payload but no register range; the two read-status
                    // commands take a range and no payload; the four write commands take a range
                    // and a UInt16 payload converted to bytes.
                    switch (commandType)
                    {
                        case GenericBase.Communication.MODBUS_COMMAND.ENCAPSULATED_INTERFACE_TRANSPORT:
                            {
                                // MEI request data must already be a byte array, while the other
                                // payloads must be UInt16 arrays; a wrong array type throws and
                                // ends in the error status. Each context carries pStatus, the
                                // original data object and MODBUS, which is what
                                // OnTransactionResponse needs to deliver the reply.
                                trans = new ModBusTransactionInfo(null, Convert.ToByte(CommModule.BusAddress),
                                                                   (byte)modBusProtocol.MEIType,
                                                                   (Byte[])modBusProtocol.RequestData,
                                                                   new CommServerContextInfo(pStatus, data, DIRECT_PROTOCOL.MODBUS));
                                break;
                            }
                        case GenericBase.Communication.MODBUS_COMMAND.DIAGNOSTIC:
                            {
                                trans = new ModBusTransactionInfo(null, Convert.ToByte(CommModule.BusAddress),
                                                                   (byte)modBusProtocol.SubFunction,
                                                                   GenericBase.BaseClasses.BaseFunctions.ConvertUInt16ArrayToByteArray((UInt16[])modBusProtocol.RequestData),
                                                                   new CommServerContextInfo(pStatus, data, DIRECT_PROTOCOL.MODBUS));
                                break;
                            }
                        case GenericBase.Communication.MODBUS_COMMAND.READ_COILS_STATUS:
                        case GenericBase.Communication.MODBUS_COMMAND.READ_INPUT_STATUS:
                            {
                                trans = new ModBusTransactionInfo(null, commandType, Convert.ToByte(CommModule.BusAddress),
                                                                    (UInt16)modBusProtocol.RegisterStart, (UInt16)modBusProtocol.RegisterQuantity,
                                                                    null,
                                                                    new CommServerContextInfo(pStatus, data, DIRECT_PROTOCOL.MODBUS));
                                break;
                            }
                        case GenericBase.Communication.MODBUS_COMMAND.UNDEFINED:
                            {

                                break;
                            }
                        default:
                            {
                                trans = new ModBusTransactionInfo(null, commandType, Convert.ToByte(CommModule.BusAddress),
                                                                    (UInt16)modBusProtocol.RegisterStart, (UInt16)modBusProtocol.RegisterQuantity,
                                                                    GenericBase.BaseClasses.BaseFunctions.ConvertUInt16ArrayToByteArray((UInt16[])modBusProtocol.RequestData),
                                                                    new CommServerContextInfo(pStatus, data, DIRECT_PROTOCOL.MODBUS));
                                break;
                            }
                    }

                    // true from TransactionRequest means the request was queued: the status goes
                    // to pending and is completed later by OnTransactionResponse; false sets error
                    // at once.
                    if (trans != null)
                        pStatus.Status = CommModule.TransactionRequest(trans, this) == true ? enumSDKAsyncStatus.enSDK_ASYNC_PENDING : enumSDKAsyncStatus.enSDK_ASYNC_ERROR;
                }
                catch
                {
                    // With a null pStatus the exception is dropped without any report.
                    if (pStatus != null)
                        pStatus.Status = enumSDKAsyncStatus.enSDK_ASYNC_ERROR;
                }
            }
        }

        public void SynchronousTransaction(ISDKAsyncStatus pStatus, object data)
        {
            // Not supported so far
        }
        #endregion

        #region Helper objects

        /// <summary>
        /// Object to pass in GenericBase
        /// </summary>
        public class CommServerContextInfo : GenericBase.Communication.BaseContextInfo
        {
            /// <summary>
            /// Set once by the constructor and only read afterwards; OnTransactionResponse
            /// completes this status.
            /// </summary>
            private ISDKAsyncStatus m_asyncStatus;
            public ISDKAsyncStatus AsyncStatus
            {
                get { return m_asyncStatus; }
            }

            private DIRECT_PROTOCOL m_eProtocol;
            /// <summary>
            /// Protocol ID
            /// </summary>
            public DIRECT_PROTOCOL Protocol
            {
                get { return m_eProtocol; }
            }

            private object m_ProtocolData;
            /// <summary>
            /// Protocol object used to obtain response  or data information
            /// </summary>
            public object ProtocolData
            {
                get { return m_ProtocolData; }
            }


            /// <summary>
            /// ctor
            /// </summary>
            /// <param name="pStatus">ISDK async observer object which must be notify servers response</param>
            /// <param name="protocolData">Data object related to the protocol used.
            /// </param>
            /// <param name="protocol">protocol type</param>
            public CommServerContextInfo(ISDKAsyncStatus pStatus, object protocolData, DIRECT_PROTOCOL protocol)
            {
                m_eProtocol = protocol;
                m_ProtocolData = protocolData;
                m_asyncStatus = pStatus;
            }
        }
        
        // Direct channel transaction protocols
        public enum DIRECT_PROTOCOL
        {
            /// <summary>
            /// AsynchronousTransaction creates contexts only with MODBUS, and OnTransactionResponse
            /// acts only on that value.
            /// </summary>
            UNDEFINED,
            HART,
            PB_DPV1,
            MODBUS
        };
        #endregion Helper objects

        public override void OnTransactionResponse(GenericBase.Communication.BaseTransactionInfo TBaseInfo)
        {
            // The cast needs ContextInfo to be a CommServerContextInfo, as every request built by
            // AsynchronousTransaction provides. Protocols other than MODBUS fall out of the switch
            // without action.
            CommServerContextInfo context = (CommServerContextInfo)TBaseInfo.ContextInfo;
            DIRECT_PROTOCOL protocol = context.Protocol;

            switch (protocol)
            {
                case DIRECT_PROTOCOL.MODBUS:
                    {
                        // A failure in any of these steps is swallowed, so the caller's status
                        // keeps the value set by AsynchronousTransaction.
                        try
                        {
                            ModBusTransactionInfo trans = (ModBusTransactionInfo)TBaseInfo;
                            ISDKMODBUSProtocol protocolData = (ISDKMODBUSProtocol)context.ProtocolData;
                            // Only MEI transport replies stay raw bytes; every other command's
                            // reply is converted from the byte response to a UInt16 array,
                            // matching the UInt16 request payloads.
                            if (trans.ModbusCommandType != GenericBase.Communication.MODBUS_COMMAND.ENCAPSULATED_INTERFACE_TRANSPORT)
                                protocolData.ReplyData = (object)GenericBase.BaseClasses.BaseFunctions.ConvertByteArrayToUInt16Array(trans.DataResponse);
                            else
                                protocolData.ReplyData = (Object)trans.DataResponse;
                            // The error code is copied as an object; Result and Status are set
                            // after the reply data, so the client finds the reply and error code
                            // in place when the status turns complete.
                            protocolData.ErrorCode = (Object)trans.ModbusErrorCode;
                            context.AsyncStatus.Result = true;
                            context.AsyncStatus.Status = enumSDKAsyncStatus.enSDK_ASYNC_COMPLETE;
                        }
                        catch
                        {
                        }
                    }
                    break;
            }
        }

        public override void OnTransactionBlockStateChange(GenericBase.Communication.TransactionBlock TBlock, GenericBase.BaseClasses.TBLOCK_STATE blockState)
        {
            // Not supported so far...
        }
    }
    #endregion

}
