using System;
using System.Collections;
using System.Runtime.InteropServices;
using GenericSDK.ModuleBase;
using SDKTYPELIBLib;

namespace Module.GenericLabel
{
    /// <summary>
    /// Label module base class. This is the COM interface class.
    /// It handles the COM specific threading problems and all abstractly advised functionality.
    /// You can derive from this class to implement custom label modules. In this case for 
    /// advised behavior you only must override the GetLabelObservationObject and the 
    /// GetHelpFileObservationObject methods. So the minimal implementation looks like this: 
    /// 
    /// class MyLabelModule : LabelModuleBase
    /// (
    ///     /// <summary>
    ///     /// Constructor
    ///     /// </summary>
    ///     public MyLabelModule() : base()
    ///     (
    ///     }
    ///     
    ///     public override ObservationDataBase GetLabelObservationObject(int hModuleHandle, enumSDKAccessType enAccessType, string bstrParameter, string bstrLanguageId, string bstrScope, int lUpdateHandle, int lOutHandle)
    ///     {
    ///         ObservationDataLabel observationObject;
    ///         observationObject = new ObservationDataLabel(bstrLanguageId, bstrScope, bstrParameter, CurrentLanguage, enAccessType, lUpdateHandle, lOutHandle); 
    ///         return observationObject;
    ///     )
    ///     
    ///     public override ObservationDataBase GetHelpFileObservationObject(int hModuleHandle, string bstrLanguageId, int lUpdateHandle, int lOutHandle)
    ///     {
    ///         ObservationDataLabel observationObject;
    ///         observationObject = new ObservationDataLabel(bstrLanguageId, "__LABEL_MODULE_PARAMETERS", "__LABEL_MODULE_PARAM_HELPFILE_FREF", CurrentLanguage, enumSDKAccessType.enSDKASindirectAdjust, lUpdateHandle, lOutHandle); 
    ///         
    ///         return observationObject;
    ///     )
    /// )
    /// 
    /// </summary>
    public class LabelModuleBase : CWBaseSDKControl, ISDKLabelModule2
    {
        #region Constants

        /// <summary>
        /// Key used by ParameterExists. It must equal the default language in ObservationDataBase,
        /// so that every parameter accepted here is also reached by that class's fallback lookup.
        /// </summary>
        const string _cstrDefaultLanguage = "en";

        /// <summary>
        /// Compared with ==, which is ordinal and case-sensitive. A scope spelled "global" counts
        /// as a scope of its own and is checked before this one.
        /// </summary>
        const string _cstrDefaultScope = "GLOBAL";

        /// <summary>
        /// Name of the init parameter that lists extra localization files. It is read once, in
        /// OnInitialized.
        /// </summary>
        const string _cstrAdditionalDianavLocFiles = "AdditionalFiles";
        #endregion

        #region Private members

        /// <summary>
        /// Connected display modules
        /// </summary>
        private Hashtable _AttachedModules;

        /// <summary>
        /// Counts the variable objects
        /// </summary>
        private int _LastModuleIndex;

        /// <summary>
        /// Connected variables
        /// </summary>
        private Hashtable _ObservedObjects;

        /// <summary>
        /// Counts the variable objects
        /// </summary>
        private int _LastVariableIndex;

        #endregion

        #region Public properties

        /// <summary>
        /// Null until OnInitialized runs and null again after OnRelease. Every Start method and
        /// ParameterExists dereference it, so observations can only be started between those two
        /// calls.
        /// </summary>
        internal DianavLocExposer DianavLoc { get; private set; }

        /// <summary>
        /// Read live from the base control. Each observation copies this value when it is
        /// constructed and keeps that copy for lookups made with a null language.
        /// </summary>
        internal string CurrentLanguage => CurrentLanguageID;

        #endregion
        
        /// <summary>
        /// Constructor
        /// </summary>
        public LabelModuleBase()
            : base(false)
        {
            // Each table is guarded by its own SyncRoot. Code that calls out of this object copies
            // the table under the lock and iterates the copy, so a callback that starts or stops
            // observations never changes the table being enumerated.
            _AttachedModules = new Hashtable();
            _ObservedObjects = new Hashtable();
        }
        /// <summary>
        /// Called when init parameters have been read
        /// </summary>
        protected override void OnInitialized()
        {
            string[] additionalDianavLocFiles = null;
            // A missing or empty value leaves additionalDianavLocFiles null rather than an empty
            // array.
            string additionalFilesParam = GetInitParameter(_cstrAdditionalDianavLocFiles);
            if (!(additionalFilesParam is null) && additionalFilesParam.Length > 0)
            {
                // Example: "a,b+c" gives the three entries a, b and c. Split keeps empty strings,
                // so "a,,b" also yields an empty middle entry.
                additionalDianavLocFiles = additionalFilesParam.Split(',', '+');
            }
            DianavLoc = new DianavLocExposer(SDKManager.DDInformation.DataPath, additionalDianavLocFiles);

            base.OnInitialized();
        }

        /// <summary>
        /// Called before this instance is released
        /// </summary>
        protected override void OnRelease()
        {
            // Release display modules
            Hashtable attachedModules = null;
            // Release order is display modules first, then observations, then DianavLoc. Each
            // observation was initialized with DianavLoc as its parameter provider and keeps that
            // reference until its own Release clears it.
            lock (_AttachedModules.SyncRoot)
            {
                attachedModules = _AttachedModules.Clone() as Hashtable;
            }
            // ReleaseLabelModule is called on the copy, outside the lock. A callback that calls
            // back into Detach then removes entries from the live table, not from the one being
            // enumerated.
            foreach (DictionaryEntry displayData in attachedModules)
            {
                (displayData.Value as ModuleData)?.Callback.ReleaseLabelModule();
            }
            lock (_AttachedModules.SyncRoot)
            {
                _AttachedModules.Clear();
            }
            // Any later call to Attach, Detach or a Start method dereferences null, so no such
            // call may follow OnRelease.
            _AttachedModules = null;
            // Release observations
            lock (_ObservedObjects.SyncRoot)
            {
                attachedModules = _ObservedObjects.Clone() as Hashtable;
            }
            foreach (DictionaryEntry obs in attachedModules)
            {
                ObservationDataBase observation = obs.Value as ObservationDataBase;
                if(observation != null)
                {
                    // StopObservation removes the entry from the live table and releases it.
                    // Entries already removed by a callback are found missing there and skipped.
                    StopObservation(observation.HandleOut);
                }
            }
            lock (_ObservedObjects.SyncRoot)
            {
                _ObservedObjects.Clear();
            }
            _ObservedObjects = null;
            DianavLoc.Release();
            DianavLoc = null;
        }

        /// <summary>
        /// Language has changed
        /// </summary>
        protected override void OnLangIDChange(string strNewLangID)
        {
            Hashtable observations = null;
            lock (_ObservedObjects.SyncRoot)
            {
                // Observations are notified from a copy, outside the lock, so an observation that
                // stops itself or another one during its refresh does not disturb the enumeration.
                // Only observations created without their own language react; see
                // ObservationDataBase.OnLanguageChange.
                observations = _ObservedObjects.Clone() as Hashtable;
            }
            foreach (DictionaryEntry observationEntry in observations)
            {
                (observationEntry.Value as ObservationDataBase)?.OnLanguageChange(strNewLangID);
            }
        }
        #region ISDKLabelModule2 Members

        /// <summary>
        /// Attaches a display module to your SDK
        /// (IUnknown)
        /// 
        /// An displaymodule attaches itselfs to all SDKs to which it should be accessable 
        /// calls this method and saves the returned handle (see "(6) DisplayModule disconnect"). 
        /// 
        /// (1) Use the vtable interface object IID_ISDKLabelModuleCB in the 
        ///     argument pDisplayModuleCB.
        /// (2) your SDK has to remember the pDisplayModuleCB pointer and it 
        ///     should call the initialisation of the display library for the
        ///     new display module and it should save the returned handle with the 
        ///     display module pointer in a list.
        /// (3) For one module your SDK may get this method called multiple times.
        /// (4) In this documentation the value returned as handle is called 
        ///     DisplayModuleHandle.
        /// (5) Your SDK should save the bstrModuleName for later use.
        /// (6) For all module handles of your SDK you must call ReleaseDisplayModule
        ///     before your SDK is released.
        /// (7) Attach with module handle 0 is possible. The display library releases
        ///     all modules itself and can't access the pointers itself.
        /// (8) Allways return a valid handle only if all other structures in your
        ///     module are initialized, because the Attach call may cause all other
        ///     displayModule methods to be called recursivly. (Since one call to Attach
        ///     might cause multiple connected modules and helps, see DisplayManual.doc)
        /// </summary>
        /// <param name="pLabelModuleCB">callback interface</param>
        /// <param name="bstrModuleName">name of interface</param>
        /// <returns>handle identifying connection</returns>
        public int Attach(ISDKLabelModuleCB pLabelModuleCB, string bstrModuleName)
        {
            // Module handles count up from 1 under the lock and are never handed out twice, so 0
            // never names a module and every Start method rejects it. Attaching the same callback
            // again yields a second, independent handle with its own ModuleData.
            int hModuleHandle = 0;
            lock (_AttachedModules.SyncRoot)
            {
                _LastModuleIndex++;
                hModuleHandle = _LastModuleIndex;
                _AttachedModules.Add(hModuleHandle, new ModuleData(pLabelModuleCB, hModuleHandle));
            }
            return hModuleHandle;
        }

        /// <summary>
        /// Detachs a display module from your SDK
        /// (IUnknown)
        /// 
        /// (1) This method is called by multiple display modules and helps when readbacks
        ///     start/stop, during Saving and Releasing in the display library or when the
        ///     current language is changed.
        /// 
        ///     If is done multiple times from different sources and maybe other atteched
        ///     code calls indexed SDK methods. So the access to this methods must be
        ///     synchronized in a thread save way.
        /// (2) Remove the display module from your list.
        /// (3) For the given module you may see multiple calls of Release and ReleaseDisplayModule. 
        ///     So block calls, which don't need to close what was opened. For example the 
        ///     StopObservation method may tell you to stop the observation, which you don't have.
        /// (4) Call the ReleaseDisplayModule method in the DisplayModuleCB interface.
        /// </summary>
        /// <param name="hModuleHandle">handle to release</param>
        public void Detach(int hModuleHandle)
        {
            ModuleData moduleData = null;
            lock (_AttachedModules.SyncRoot)
            {
                //Find modulefor which to stop observation
                if (_AttachedModules.Contains(hModuleHandle))
                {
                    moduleData = _AttachedModules[hModuleHandle] as ModuleData;

                    // Clearing the callback on the shared ModuleData also cuts it off for every
                    // observation of this module, because each one holds this same instance from
                    // Initialize.
                    moduleData.Callback = null;

                    _AttachedModules.Remove(hModuleHandle);
                }
            }
            // An unknown or already detached handle finds nothing above and skips the observation
            // cleanup, so repeated Detach calls do nothing.
            if (moduleData != null)
            {
                //Find the observations for the module
                // Release observations
                Hashtable observations = null;
                lock (_ObservedObjects.SyncRoot)
                {
                    observations = _ObservedObjects.Clone() as Hashtable;
                }
                foreach (DictionaryEntry observationEntry in observations)
                {
                    ObservationDataBase observation = observationEntry.Value as ObservationDataBase;
                    // Only observations started through this module handle are stopped;
                    // observations of other modules stay active.
                    if (!(observation is null) && observation.ModData.ModuleHandle == hModuleHandle)
                    {
                        StopObservation(observation.HandleOut);
                    }
                }
                observations.Clear();
            }
        }

        /// <summary>
        /// Starts the observation of a named variable with given value access
        /// (ISDKLabelModule)
        /// 
        /// (1) The handle for the display module is the parameter hModuleHandle.
        ///     The handle you have to save in your observer list is the one in
        ///     lUpdateHandle.
        /// 
        ///     The reason for this are observe after observe calls by modules. Currently
        ///     no SDK observer attaches to a callback, which supports multiple observers,
        ///     which gives back the update handle. So the SDK like an indirect display
        ///     variable object can call this method multiple times for the same variable
        ///     and these observection attach, detach and updates can take place in the
        ///     middle of observer callbacks.
        /// (2) If the bstrScope parameter is NULL or empty, use "GLOBAL" as scope.
        /// (3) If the bstrLanguageId ist NULL or empty, use the current SDK language like in
        ///     the remarks section of the interface.
        /// (3) If the display library queries your SDK for keys with hModuleHandle==0
        ///     then return alway S_FALSE (no key available).
        /// </summary>
        /// <param name="hModuleHandle">module handle</param>
        /// <param name="enAccessType">access type</param>
        /// <param name="bstrParameter">parameter name</param>
        /// <param name="bstrLanguageId">language identifier or NULL</param>
        /// <param name="bstrScope">scope or NULL</param>
        /// <param name="lHandle">update handle</param>
        /// <param name="lObservationHandle">Observer handle, or -1 if error</param>
        /// <returns>return code</returns>
        public int StartLabelObservation(int hModuleHandle, enumSDKAccessType enAccessType, string bstrParameter, string bstrLanguageId, string bstrScope, int lHandle, out int lObservationHandle)
        {
            // Result codes: 0 with a positive handle on success. -1 with handle 0 when the
            // parameter is null or empty, or the module handle is not attached. -2 with handle -1
            // when the factory returns null, which the default factory does when the parameter
            // does not exist in the default language.
            int iRetVal = -1; //Generic failure
            int hObservationHandle = 0;

            //If pszVariableName is ZERO or empty or ismodule 0, then return E_FAIL.
            if (!(bstrParameter is null)
                && bstrParameter.Length > 0)
            {
                bool isValidModule = false;
                lock (_AttachedModules.SyncRoot)
                {
                    //Look for module handle in attach list
                    //If hModuleHandle is not in list return E_FAIL.
                    isValidModule = _AttachedModules.Contains(hModuleHandle);
                }

                if (isValidModule)
                {

                    // The handle is taken before the factory runs, so the factory receives as
                    // lOutHandle the same value that is returned to the caller. A failed factory
                    // call still uses up that number.
                    hObservationHandle = GetNextHandle();

                    //Create new observation object
                    ObservationDataBase observationObject = GetLabelObservationObject(hModuleHandle, enAccessType, bstrParameter, bstrLanguageId, bstrScope, lHandle, hObservationHandle);
                    if (!(observationObject is null))
                    {
                        ModuleData moduleData = null;
                        lock (_AttachedModules.SyncRoot)
                        {
                            moduleData = _AttachedModules[hModuleHandle] as ModuleData;
                        }

                        // Initialize loads the parameter data and runs OnInitialized before the
                        // object is stored. StopObservation, Detach and language changes therefore
                        // only ever see fully initialized observations.
                        observationObject.Initialize(moduleData, DianavLoc, SDKManager);

                        lock (_ObservedObjects.SyncRoot)
                        {
                            //insert the variable into a list,
                            _ObservedObjects.Add(hObservationHandle, observationObject);
                        }


                        //return hObservationHandle > 0 and S_OK.
                        iRetVal = 0; // Ok
                    }
                    else
                    {
                        hObservationHandle = -1;
                        iRetVal = -2; // Invalid key
                    }
                }
            }
            lObservationHandle = hObservationHandle;
            return iRetVal;

        }

        /// <summary>
        /// Starts the observation of a tooltip
        /// (ISDKLabelModule)
        /// 
        /// (1) Specif tooltips are not more than newer variants of an existing bitmap.
        /// (2) The handle for the display module is the parameter hModuleHandle.
        ///     The handle you have to save in your observer list is the one in
        ///     lUpdateHandle.
        /// 
        ///     The reason for this are observe after observe calls by modules. Currently
        ///     no SDK observer attaches to a callback, which supports multiple observers,
        ///     which gives back the update handle. So the SDK like an indirect display
        ///     variable object can call this method multiple times for the same variable
        ///     and these observection attach, detach and updates can take place in the
        ///     middle of observer callbacks.
        /// (3) If the bstrScope parameter is NULL or empty, use "GLOBAL" as scope.
        /// (4) If the bstrLanguageId ist NULL or empty, use the current SDK language like in
        ///     the remarks section of the interface.
        /// (5) If the display library queries your SDK for keys with hModuleHandle==0
        ///     then return alway S_FALSE (no key available).
        /// 
        /// (6) Further explanations:
        /// 
        ///     The access parameter the module that whats more than just one bitmap
        ///     for all knot lines must parse this string as expected.
        /// 
        ///     In addition it is important to know, that for the 
        ///     UponPriorityStateChanged() method is called for every observed
        ///     variable when the variable gets a new news priority state.
        /// </summary>
        /// <param name="hModuleHandle">module handle</param>
        /// <param name="enAccessType">access type</param>
        /// <param name="bstrParameter">parameter name</param>
        /// <param name="bstrLanguageId">language identifier or NULL</param>
        /// <param name="bstrScope">scope or NULL</param>
        /// <param name="lHandle">update handle</param>
        /// <param name="lObservationHandle">Observer handle, or -1 if error</param>
        /// <returns>return code</returns>
        public int StartTooltipObservation(int hModuleHandle, enumSDKAccessType enAccessType, string bstrParameter, string bstrLanguageId, string bstrScope, int lHandle, out int lObservationHandle)
        {
            // Same checks, order and result codes as StartLabelObservation; only the factory
            // differs.
            int iRetVal = -1; //Generic failure
            int hObservationHandle = 0;

            if (!(bstrParameter is null)
                && bstrParameter.Length > 0)
            {
                bool isValidModule = false;
                lock (_AttachedModules.SyncRoot)
                {
                    //Look for module handle in attach list
                    isValidModule = _AttachedModules.Contains(hModuleHandle);
                }

                if (isValidModule)
                {

                    hObservationHandle = GetNextHandle();

                    //Create new observation object
                    ObservationDataBase observationObject = GetTooltipObservationObject(hModuleHandle, enAccessType, bstrParameter, bstrLanguageId, bstrScope, lHandle, hObservationHandle);
                    if (!(observationObject is null))
                    {
                        ModuleData moduleData = null;
                        lock (_AttachedModules.SyncRoot)
                        {
                            moduleData = _AttachedModules[hModuleHandle] as ModuleData;
                        }
                        // Initialized before it is stored, for the same reason as in
                        // StartLabelObservation.
                        observationObject.Initialize(moduleData, DianavLoc, SDKManager);
                        lock (_ObservedObjects.SyncRoot)
                        {
                            _ObservedObjects.Add(hObservationHandle, observationObject);
                        }
                        //return hObservationHandle > 0 and S_OK.
                        iRetVal = 0; // Ok
                    }
                    else
                    {
                        hObservationHandle = -1;
                        iRetVal = -2; // Invalid key
                    }
                }
            }
            lObservationHandle = hObservationHandle;
            return iRetVal;
        }


        /// <summary>
        /// Starts the observation of an enum list
        /// (ISDKLabelModule)
        /// 
        /// (1) The handle for the display module is the parameter hModuleHandle.
        ///     The handle you have to save in your observer list is the one in
        ///     lUpdateHandle.
        /// 
        ///     The reason for this are observe after observe calls by modules. Currently
        ///     no SDK observer attaches to a callback, which supports multiple observers,
        ///     which gives back the update handle. So the SDK like an indirect display
        ///     variable object can call this method multiple times for the same variable
        ///     and these observection attach, detach and updates can take place in the
        ///     middle of observer callbacks.
        /// (2) If the bstrScope parameter is NULL or empty, use "GLOBAL" as scope.
        /// (3) If the bstrLanguageId ist NULL or empty, use the current SDK language.
        /// (4) If the display library queries your SDK for keys with hModuleHandle==0
        ///     then return alway S_FALSE (no key available).
        /// </summary>
        /// <param name="hModuleHandle">module handle</param>
        /// <param name="enAccessType">access type</param>
        /// <param name="bstrParameter">parameter name</param>
        /// <param name="bstrLanguageId">language identifier or NULL</param>
        /// <param name="bstrScope">scope or NULL</param>
        /// <param name="lHandle">update handle</param>
        /// <param name="lObservationHandle">Observer handle, or -1 if error</param>
        /// <returns>return code</returns>
        public int StartEnumListObservation(int hModuleHandle, enumSDKAccessType enAccessType, string bstrParameter, string bstrLanguageId, string bstrScope, int lHandle, out int lObservationHandle)
        {
            // Same checks, order and result codes as StartLabelObservation, with
            // GetEnumListObservationObject as the factory.
            int iRetVal = -1; //Generic failure
            int hObservationHandle = 0;

            if (bstrParameter != null
                && bstrParameter.Length > 0)
            {
                bool isValidModule = false;
                lock (_AttachedModules.SyncRoot)
                {
                    //Look for module handle in attach list
                    isValidModule = _AttachedModules.Contains(hModuleHandle);
                }

                if (isValidModule)
                {

                    hObservationHandle = GetNextHandle();

                    //Create new observation object
                    ObservationDataBase observationObject = GetEnumListObservationObject(hModuleHandle, enAccessType, bstrParameter, bstrLanguageId, bstrScope, lHandle, hObservationHandle);
                    if (observationObject != null)
                    {
                        ModuleData moduleData = null;
                        lock (_AttachedModules.SyncRoot)
                        {
                            moduleData = _AttachedModules[hModuleHandle] as ModuleData;
                        }
                        observationObject.Initialize(moduleData, DianavLoc, SDKManager);
                        lock (_ObservedObjects.SyncRoot)
                        {
                            _ObservedObjects.Add(hObservationHandle, observationObject);
                        }
                        //return hObservationHandle > 0 and S_OK.
                        iRetVal = 0; // Ok
                    }
                    else
                    {
                        hObservationHandle = -1;
                        iRetVal = -2; // Invalid key
                    }
                }
            }
            lObservationHandle = hObservationHandle;
            return iRetVal;
        }
        /// <summary>
        /// Starts the observation of an enum item.
        /// </summary>
        public int StartEnumItemObservation(int hModuleHandle, enumSDKAccessType enAccessType, string bstrParameter, int iItemIndex, string bstrLanguageId, string bstrScope, int lHandle, out int lObservationHandle)
        {
            int iRetVal = -1; //Generic failure
            int hObservationHandle = 0;

            // The module check runs before the parameter check here, but the outcome is the same:
            // -1 with handle 0 if either fails.
            bool isValidModule = false;
            lock (_AttachedModules.SyncRoot)
            {
                //Look for module handle in attach list
                isValidModule = _AttachedModules.Contains(hModuleHandle);
            }

            if (isValidModule
                && bstrParameter != null
                && bstrParameter.Length > 0)
            {
                // The item index is passed on widened to long, which cannot overflow. No range
                // check is made on it here.
                hObservationHandle = GetNextHandle();

                //Create new observation object
                ObservationDataBase observationObject = GetEnumItemObservationObject(hModuleHandle, enAccessType, bstrParameter, Convert.ToInt64(iItemIndex), bstrLanguageId, bstrScope, lHandle, hObservationHandle);
                if (observationObject != null)
                {
                    ModuleData moduleData = null;
                    lock (_AttachedModules.SyncRoot)
                    {
                        moduleData = _AttachedModules[hModuleHandle] as ModuleData;
                    }
                    observationObject.Initialize(moduleData, DianavLoc, SDKManager);
                    lock (_ObservedObjects.SyncRoot)
                    {
                        _ObservedObjects.Add(hObservationHandle, observationObject);
                    }
                    iRetVal = 0; // Ok
                }
                else
                {
                    hObservationHandle = -1;
                    iRetVal = -2; // Invalid key
                }
            }
            //return hObservationHandle > 0 and S_OK.
            lObservationHandle = hObservationHandle;

            return iRetVal;
        }

        /// <summary>
        /// Stops the observation (attached earlier) of a variable
        /// (ISDKLabelModule)
        /// 
        /// (1) The handle is the same that is obtained when well observer is activated; 
        /// (2) Thus the variable removed from the list.
        ///     it's because of the detach and release methodes in your SDK. 
        /// (3) It may happen, that observers are stoped in the observer callback
        ///     of another observer. In case the observer is released and destroyed
        ///     right there. In this case ignore all method calls.
        /// </summary>
        /// <param name="lObservationHandle">observer handle</param>
        public void StopObservation(int lObservationHandle)
        {
            // Removing under the lock means an unknown or already stopped handle finds nothing.
            // Repeated calls from Detach, OnRelease and observer callbacks therefore do nothing.
            ObservationDataBase observationObject = null;
            lock (_ObservedObjects.SyncRoot)
            {
                {
                    //Find handle associate with name in hash
                    if (_ObservedObjects.Contains(lObservationHandle))
                    {
                        observationObject = _ObservedObjects[lObservationHandle] as ObservationDataBase;

                        _ObservedObjects.Remove(lObservationHandle);
                    }
                }
            }
            // Released outside the lock. The entry is already gone, so a callback during Release
            // that stops the same handle finds nothing.
            observationObject?.Release();
        }

        /// <summary>
        /// observe the help topic attached to a help text variable
        /// (ISDKLabelModule2)
        /// 
        ///  (1) The caller passes the handle of a helptextvariable or the topic
        ///      in the bstrParameter. Indirect variable syntax is possible too.
        ///      Free only one help topic references are required.
        ///  (2) The SDK must call the SetString() method of the Callbackinterface
        ///      with enStringType=enSDKSThelpTopicRef and INVALID_HUPDATE as update
        ///      handle so the module knows to pass in RequestString() a buffer for
        ///      permanent storage of the string so that storage responsibillity is
        ///      untill the end of the ReleaseLabelModule call. Also make sure that
        ///      SetString() and the readback or printoutcallback code arent blocked
        ///      in any way, since these callbacks can be called during Observation
        ///      by the display module.
        /// </summary>
        /// <param name="hModuleHandle">module handle</param>
        /// <param name="enAccessType">access type</param>
        /// <param name="bstrParameter">parameter name</param>
        /// <param name="bstrLanguageId">language identifier or NULL</param>
        /// <param name="bstrScope">scope or NULL</param>
        /// <param name="lHandle">update handle</param>
        /// <param name="lObservationHandle">Observer handle, or -1 if error</param>
        /// <returns>return code</returns>
        public int StartHelpTopicObservation(int hModuleHandle, enumSDKAccessType enAccessType, string bstrParameter, string bstrLanguageId, string bstrScope, int lHandle, out int lObservationHandle)
        {
            // Same checks, order and result codes as StartLabelObservation, with
            // GetHelpTopicObservationObject as the factory.
            int iRetVal = -1; //Generic failure
            int hObservationHandle = 0;

            if (bstrParameter != null
                && bstrParameter.Length > 0)
            {
                bool isValidModule = false;
                lock (_AttachedModules.SyncRoot)
                {
                    //Look for module handle in attach list
                    isValidModule = _AttachedModules.Contains(hModuleHandle);
                }

                if (isValidModule)
                {

                    hObservationHandle = GetNextHandle();

                    //Create new observation object
                    ObservationDataBase observationObject = GetHelpTopicObservationObject(hModuleHandle, enAccessType, bstrParameter, bstrLanguageId, bstrScope, lHandle, hObservationHandle);
                    if (observationObject != null)
                    {
                        ModuleData moduleData = null;
                        lock (_AttachedModules.SyncRoot)
                        {
                            moduleData = _AttachedModules[hModuleHandle] as ModuleData;
                        }
                        observationObject.Initialize(moduleData, DianavLoc, SDKManager);
                        lock (_ObservedObjects.SyncRoot)
                        {
                            _ObservedObjects.Add(hObservationHandle, observationObject);
                        }
                        iRetVal = 0; // Ok
                    }
                    else
                    {
                        hObservationHandle = -1;
                        iRetVal = -2; // Invalid key
                    }
                }
            }
            //return hObservationHandle > 0 and S_OK.
            lObservationHandle = hObservationHandle;

            return iRetVal;
        }

        /// <summary>
        /// start the variable observe method with SApropValidEnumList
        /// as access type.
        /// 
        /// (ISDKLabelModule2)
        /// 
        /// (1) Parameter notice to parameter bstrAccess of the method StringObserveEx in the
        ///     Description topic of the interface IDDObjStringIndirect.
        /// (2) If the bstrScope parameter is NULL or empty, use "GLOBAL" as scope.
        /// (3) If the bstrLanguageId ist NULL or empty, use the current SDK language.
        /// </summary>
        /// <param name="hModuleHandle">module handle</param>
        /// <param name="enAccessType">access type</param>
        /// <param name="bstrParameter">parameter name</param>
        /// <param name="bstrLanguageId">language identifier or NULL</param>
        /// <param name="bstrScope">scope or NULL</param>
        /// <param name="bUseLegends">flag</param>
        /// <param name="lHandle">update handle</param>
        /// <param name="lObservationHandle">Observer handle, or -1 if error</param>
        /// <returns>return code</returns>
        public int StartValidEnumListObservation(int hModuleHandle, enumSDKAccessType enAccessType, string bstrParameter, string bstrLanguageId, string bstrScope, bool bUseLegends, int lHandle, out int lObservationHandle)
        {
            // Same checks and result codes as StartLabelObservation. bUseLegends is only passed on
            // to the factory.
            int iRetVal = -1; //Generic failure
            int hObservationHandle = 0;

            if (bstrParameter != null
                && bstrParameter.Length > 0)
            {
                bool isValidModule = false;
                lock (_AttachedModules.SyncRoot)
                {
                    //Look for module handle in attach list
                    isValidModule = _AttachedModules.Contains(hModuleHandle);
                }

                if (isValidModule)
                {

                    hObservationHandle = GetNextHandle();

                    //Create new observation object
                    ObservationDataBase observationObject = GetValidEnumListObservationObject(hModuleHandle, enAccessType, bstrParameter, bstrLanguageId, bstrScope, bUseLegends, lHandle, hObservationHandle);
                    if (observationObject != null)
                    {
                        ModuleData moduleData = null;
                        lock (_AttachedModules.SyncRoot)
                        {
                            moduleData = _AttachedModules[hModuleHandle] as ModuleData;
                        }
                        observationObject.Initialize(moduleData, DianavLoc, SDKManager);
                        lock (_ObservedObjects.SyncRoot)
                        {
                            _ObservedObjects.Add(hObservationHandle, observationObject);
                        }
                        iRetVal = 0; // Ok
                    }
                    else
                    {
                        hObservationHandle = -1;
                        iRetVal = -2; // Invalid key
                    }
                }
            }
            //return hObservationHandle > 0 and S_OK.
            lObservationHandle = hObservationHandle;
            return iRetVal;
        }

        /// <summary>
        /// start observation of the name of the helpfile associated
        /// with the LabelModule's SDK control to display Help.
        /// (ISDKLabelModule2)
        /// 
        /// (1) The caller passes the update handle and the languageID to
        ///     the method.
        /// (2) The SDK must call the SetString() ethod of the Callbackfunction
        ///     with enStringType=enSDKSTHelpFileRef and the update handle so the
        ///     module knows to re-pass the filename to the method and call the
        ///     RepaintAll() method to refresh the label.
        /// (3) If an SDK does not call SetString with this Type, Help will not
        ///     be available. If an attempt is made to call an SDK function for
        ///     help, that SDK will return E_NOTIMPL so the display library can
        ///     handle this appropriately.
        /// (4) This methode is different from the first three in the way, that
        ///     observation is allways running,  since the helpfile can theoretically
        ///     change from page to page (Actually this doesn't happen, but since
        ///     observation must be attached when the page is live there is no 
        ///     downside in implementing it as it is). It would also be possible to
        ///     use this functionality to allow buttons with dynamic helptexts, but
        ///     this must be prepared by the SDK in every detail so that the 
        ///     pages can be easyly navigated with the help buttons since it would
        ///     be imposible to express it though the interface here.
        /// (5) enumSDKAccessType isn't a problem here because the COM framework simply
        ///     asumes, that under the helpfile's object id the string have to be asked
        ///     for using indirect display.
        /// </summary>
        /// <param name="hModuleHandle">module handle</param>
        /// <param name="bstrLanguageId">language identifier or NULL</param>
        /// <param name="lHandle">update handle</param>
        /// <param name="lObservationHandle">Observer handle, or -1 if error</param>
        /// <returns>return code</returns>
        public int StartHelpFileObservation(int hModuleHandle, string bstrLanguageId, int lHandle, out int lObservationHandle)
        {
            // There is no parameter check here because the factory fixes the parameter, so only an
            // unattached module gives -1. The default factory never returns null, so -2 can only
            // come from an override.
            int iRetVal = -1; //Generic failure
            int hObservationHandle = 0;

            bool isValidModule = false;
            lock (_AttachedModules.SyncRoot)
            {
                //Look for module handle in attach list
                isValidModule = _AttachedModules.Contains(hModuleHandle);
            }

            if (isValidModule)
            {
                hObservationHandle = GetNextHandle();

                //Create new observation object
                ObservationDataBase observationObject = GetHelpFileObservationObject(hModuleHandle, bstrLanguageId, lHandle, hObservationHandle);
                if (observationObject != null)
                {
                    ModuleData moduleData = null;
                    lock (_AttachedModules.SyncRoot)
                    {
                        moduleData = _AttachedModules[hModuleHandle] as ModuleData;
                    }
                    observationObject.Initialize(moduleData, DianavLoc, SDKManager);
                    lock (_ObservedObjects.SyncRoot)
                    {
                        _ObservedObjects.Add(hObservationHandle, observationObject);
                    }
                    iRetVal = 0; // Ok
                }
                else
                {
                    hObservationHandle = -1;
                    iRetVal = -2; // Invalid key
                }
            }

            lObservationHandle = hObservationHandle;

            return iRetVal;
        }


        /// <summary>
        /// start the variable observe method with SApropEnumCurrentItem
        /// as access type.
        /// 
        /// (ISDKLabelModule2)
        /// 
        /// (1) Parameter notice to parameter bstrAccess of the method StringObserveEx in the
        ///     Description topic of the interface IDDObjStringIndirect.
        /// (2) If the bstrScope parameter is NULL or empty, use "GLOBAL" as scope.
        /// (3) If the bstrLanguageId ist NULL or empty, use the current SDK language.
        /// </summary>
        /// <param name="hModuleHandle">module handle</param>
        /// <param name="enAccessType">access type</param>
        /// <param name="bstrParameter">parameter name</param>
        /// <param name="bstrLanguageId">language identifier or NULL</param>
        /// <param name="bstrScope">scope or NULL</param>
        /// <param name="bUseLegends">flag</param>
        /// <param name="lHandle">update handle</param>
        /// <param name="lObservationHandle">Observer handle, or -1 if error</param>
        /// <returns>return code</returns>
        public int StartCurrentEnumItemObservation(int hModuleHandle, enumSDKAccessType enAccessType, string bstrParameter, string bstrLanguageId, string bstrScope, bool bUseLegends, int lHandle, out int lObservationHandle)
        {

            //WARNING: This is a advanced variable observe function call, which is
            //          not supported in SDK's which just support the StringObserve()
            //          interface method. To check you may search for the identifier
            //          DLOBSERVE_VERSION_1_2 in your sourcecode.

            int iRetVal = -1; //Generic failure
            // Same checks and result codes as StartLabelObservation. bUseLegends is only passed on
            // to the factory.
            int hObservationHandle = 0;

            if (bstrParameter != null
                && bstrParameter.Length > 0)
            {
                bool isValidModule = false;
                lock (_AttachedModules.SyncRoot)
                {
                    //Look for module handle in attach list
                    isValidModule = _AttachedModules.Contains(hModuleHandle);
                }

                if (isValidModule)
                {

                    hObservationHandle = GetNextHandle();

                    //Create new observation object
                    ObservationDataBase observationObject = GetCurrentEnumItemObservationObject(hModuleHandle, enAccessType, bstrParameter, bstrLanguageId, bstrScope, bUseLegends, lHandle, hObservationHandle);
                    if (observationObject != null)
                    {
                        ModuleData moduleData = null;
                        lock (_AttachedModules.SyncRoot)
                        {
                            moduleData = _AttachedModules[hModuleHandle] as ModuleData;
                        }
                        observationObject.Initialize(moduleData, DianavLoc, SDKManager);
                        lock (_ObservedObjects.SyncRoot)
                        {
                            _ObservedObjects.Add(hObservationHandle, observationObject);
                        }
                        iRetVal = 0; // Ok
                    }
                    else
                    {
                        hObservationHandle = -1;
                        iRetVal = -2; // Invalid key
                    }
                }
            }

            //return hObservationHandle > 0 and S_OK.
            lObservationHandle = hObservationHandle;

            return iRetVal;
        }

        #endregion

        /// <summary>
        /// Each default factory returns null when ParameterExists finds no entry, and the Start
        /// methods report that as -2. The existence check consults only the default language, so a
        /// text present only in another language is rejected.
        /// </summary>
        public virtual ObservationDataBase GetLabelObservationObject(int hModuleHandle, enumSDKAccessType enAccessType, string bstrParameter, string bstrLanguageId, string bstrScope, int lInHandle, int lOutHandle)
        {
            ObservationDataBase createdObject = null;
            if (ParameterExists(bstrScope, bstrParameter))
            {
                createdObject = new ObservationDataLabel(bstrLanguageId, bstrScope, bstrParameter, CurrentLanguage, enAccessType, lInHandle, lOutHandle);
            }
            return createdObject;
        }
        public virtual ObservationDataBase GetTooltipObservationObject(int hModuleHandle, enumSDKAccessType enAccessType, string bstrParameter, string bstrLanguageId, string bstrScope, int lInHandle, int lOutHandle)
        {
            ObservationDataBase createdObject = null;
            if (ParameterExists(bstrScope, bstrParameter))
            {
                createdObject = new ObservationDataTooltip(bstrLanguageId, bstrScope, bstrParameter, CurrentLanguage, enAccessType, lInHandle, lOutHandle);
            }
            return createdObject;
        }
        public virtual ObservationDataBase GetEnumItemObservationObject(int hModuleHandle, enumSDKAccessType enAccessType, string bstrParameter, long lItemIndex, string bstrLanguageId, string bstrScope, int lInHandle, int lOutHandle)
        {
            ObservationDataBase createdObject = null;
            if (ParameterExists(bstrScope, bstrParameter))
            {
                createdObject = new ObservationDataEnumItem(bstrLanguageId, bstrScope, bstrParameter, CurrentLanguage, enAccessType, lItemIndex, lInHandle, lOutHandle);
            }
            return createdObject;
        }
        public virtual ObservationDataBase GetEnumListObservationObject(int hModuleHandle, enumSDKAccessType enAccessType, string bstrParameter, string bstrLanguageId, string bstrScope, int lInHandle, int lOutHandle)
        {
            ObservationDataBase createdObject = null;
            if (ParameterExists(bstrScope, bstrParameter))
            {
                createdObject = new ObservationDataEnumList(bstrLanguageId, bstrScope, bstrParameter, CurrentLanguage, enAccessType, lInHandle, lOutHandle);
            }
            return createdObject;
        }
        public virtual ObservationDataBase GetHelpTopicObservationObject(int hModuleHandle, enumSDKAccessType enAccessType, string bstrParameter, string bstrLanguageId, string bstrScope, int lInHandle, int lOutHandle)
        {
            ObservationDataBase createdObject = null;
            if (ParameterExists(bstrScope, bstrParameter))
            {
                createdObject = new ObservationDataHelpTopic(bstrLanguageId, bstrScope, bstrParameter, CurrentLanguage, enAccessType, lInHandle, lOutHandle);
            }
            return createdObject;
        }
        public virtual ObservationDataBase GetValidEnumListObservationObject(int hModuleHandle, enumSDKAccessType enAccessType, string bstrParameter, string bstrLanguageId, string bstrScope, bool bUseLegends, int lInHandle, int lOutHandle)
        {
            ObservationDataBase createdObject = null;
            if (ParameterExists(bstrScope, bstrParameter))
            {
                createdObject = new ObservationDataValidEnumList(bstrLanguageId, bstrScope, bstrParameter, CurrentLanguage, enAccessType, bUseLegends, lInHandle, lOutHandle);
            }
            return createdObject;

        }
        /// <summary>
        /// Fixed scope and parameter names with indirect adjust access. There is no existence
        /// check, so the observation is created even when no help file entry is defined; its
        /// ParameterData is then null.
        /// </summary>
        public virtual ObservationDataBase GetHelpFileObservationObject(int hModuleHandle, string bstrLanguageId, int lInHandle, int lOutHandle)
        {
            return new ObservationDataLabel(bstrLanguageId, "__LABEL_MODULE_PARAMETERS", "__LABEL_MODULE_PARAM_HELPFILE_FREF", CurrentLanguage, enumSDKAccessType.enSDKASindirectAdjust, lInHandle, lOutHandle);
        }
        //Create a current eum item observation object, if the parameter exists
        public virtual ObservationDataBase GetCurrentEnumItemObservationObject(int hModuleHandle, enumSDKAccessType enAccessType, string bstrParameter, string bstrLanguageId, string bstrScope, bool bUseLegends, int lInHandle, int lOutHandle)
        {
            ObservationDataBase createdObject = null;
            if (ParameterExists(bstrScope, bstrParameter))
            {
                createdObject = new ObservationDataCurrentEnumItem(bstrLanguageId, bstrScope, bstrParameter, CurrentLanguage, enAccessType, bUseLegends, lInHandle, lOutHandle);
            }
            return createdObject;
        }

        #region Helpers

        /// <summary>
        /// Observation handles start at 1 and come from a counter separate from the module handles,
        /// so an observation and a module may carry the same number.
        /// </summary>
        private int GetNextHandle()
        {
            int newObservationHandle;
            lock (this)
            {
                _LastVariableIndex++;
                newObservationHandle = _LastVariableIndex;
            }
            return newObservationHandle;
        }

        /// <summary>
        /// Lookups use the default language only. A non-empty scope other than "GLOBAL" is tried
        /// first, then "GLOBAL". Example: scope "PAGE1" tries (en, PAGE1), then (en, GLOBAL). A
        /// null, empty or "GLOBAL" scope tries only (en, GLOBAL), which matches how
        /// ObservationDataBase treats an empty scope.
        /// </summary>
        protected bool ParameterExists(string strScope, string strParameter)
        {
            bool exists = false;

            if (strScope != null
                && strScope.Length > 0
                && _cstrDefaultScope != strScope
                && DianavLoc.GetParameterData(_cstrDefaultLanguage, strScope, strParameter) != null)
            {
                exists = true;
            }
            if (!exists
                && DianavLoc.GetParameterData(_cstrDefaultLanguage, _cstrDefaultScope, strParameter) != null)
            {
                exists = true;
            }
            return exists;
        }
        #endregion
    }

    /// <summary>
    /// Container Class for display module data.
    /// </summary>
    public class ModuleData
    {
        #region Public properties

        /// <summary>
        /// Callback interface
        /// </summary>
        public ISDKLabelModuleCB Callback { get; set; }

        /// <summary>
        /// Internal display module handle
        /// </summary>
        public int ModuleHandle { get; }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ModuleData(ISDKLabelModuleCB pLabelModuleCB, int hModule)
        {
            // Callback stays settable so Detach can clear it. The same instance is shared by every
            // observation of the module.
            Callback = pLabelModuleCB;
            ModuleHandle = hModule;
        }
    }
}
