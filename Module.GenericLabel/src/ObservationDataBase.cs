using System;
using System.Collections;
using SDKTYPELIBLib;

namespace Module.GenericLabel
{
    /// <summary>
    /// Variable observation base class.
    /// </summary>
    public abstract class ObservationDataBase : ISDKObserverCallback
    {
        #region Private member
        /// <summary>
        /// Current language at construction time. It is used whenever a lookup is made with a null
        /// language, for example in Initialize for observations without their own language.
        /// </summary>
        private readonly string _bstrCurrentLangId;
        #endregion

        #region Constant

        /// <summary>
        /// These must equal the default scope and language in LabelModuleBase. Otherwise a
        /// parameter that passed ParameterExists might not be found by the fallback here.
        /// </summary>
        private readonly string _cstrGlobalScopeName = "GLOBAL";
        private readonly string _cstrDefaultLanguageName = "en";
        /// <summary>
        /// By default, try to get parameters by the following strategy:
        /// (1) Same language and same scope
        /// (2) Same language and GLOBAL scope
        /// (3) Default language and same scope
        /// (4) Default language and GLOBAL scope
        /// </summary>
        private readonly bool _bFallbackStrategy = true;
        #endregion

        #region Internal members

        /// <summary>
        /// List of active observers
        /// </summary>
        private Hashtable _ActiveObservers;

        #endregion

        #region Public properties

        /// <summary>
        /// Creator display module data
        /// </summary>
        public ModuleData ModData { get; private set; }
        /// <summary>
        /// Points to the parmeter data provider
        /// </summary>
        public IParamDataProvider ParamDataProvider { get; private set; }

        /// <summary>
        /// SDK manager pointer
        /// </summary>
        public ISDKManager SDKManager { get; private set; }

        /// <summary>
        /// Access type
        /// </summary>
        public enumSDKAccessType AccessType { get; }

        /// <summary>
        /// Variable names
        /// </summary>
        public string ParameterName { get; }

        /// <summary>
        /// Language identifier
        /// </summary>
        public string LanguageId { get; }

        /// <summary>
        /// Scope name
        /// </summary>
        public string Scope { get; }

        /// <summary>
        /// Handle passed for update processes
        /// </summary>
        public int HandleUpdate { get; }

        /// <summary>
        /// Handle returned by observe calls
        /// </summary>
        public int HandleOut { get; }

        /// <summary>
        /// Parameter data for observation
        /// </summary>
        public IParamData ParameterData { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ObservationDataBase(string bstrLanguageId, string bstrScope, string bstrParameter, string strCurrentLanguage, enumSDKAccessType enAccessType, int lUpdateHandle, int lOutHandle)
        {
            //First set the language id, if this one is NULL the current sdk languageid is asumed
            if (bstrLanguageId != null
                && bstrLanguageId.Length > 0)
            {
                // An empty language leaves LanguageId null. That marks the observation as
                // following the current language, which OnLanguageChange relies on.
                LanguageId = bstrLanguageId;
            }
            //Assure that scope is NULL always in case of Empty strings ""
            Scope = (bstrScope == null || bstrScope.Length == 0) ? null : bstrScope;

            ParameterName = bstrParameter;

            _bstrCurrentLangId = strCurrentLanguage;

            AccessType = enAccessType;

            HandleUpdate = lUpdateHandle;

            HandleOut = lOutHandle;
        }

        #endregion
        /// <summary>
        /// Initialize this instance.
        /// </summary>
        internal void Initialize(ModuleData pModuleData, IParamDataProvider pParamDataProvider, ISDKManager pSDKManager)
        {
            ModData = pModuleData;

            ParamDataProvider = pParamDataProvider;

            SDKManager = pSDKManager;

            // The lookup needs ParamDataProvider, so it runs after that is set. A null result
            // means no fallback step found the parameter.
            ParameterData = GetParamData(LanguageId, Scope, ParameterName);

            OnInitialized();
        }
        /// <summary>
        /// Optional initialize requst.
        /// </summary>
        protected virtual void OnInitialized()
        {
        }
        /// <summary>
        /// Release this instance.
        /// </summary>
        internal void Release()
        {
            // OnRelease failures are swallowed so the SDK observers below are still detached and
            // the references cleared.
            try
            {
                OnRelease();
            }
            catch (Exception)
            {
            }
            Hashtable activeObsData = null;
            // The table is taken and set to null under the lock, so a concurrent StopObservation
            // finds nothing and each observer is detached once.
            lock (this)
            {
                //we have to assure that all observers are released implcitely
                if (_ActiveObservers != null)
                {
                    activeObsData = _ActiveObservers.Clone() as Hashtable;

                    _ActiveObservers.Clear();

                    _ActiveObservers = null;
                }
            }
            if (activeObsData != null)
            {
                foreach (DictionaryEntry observerEntry in activeObsData)
                {
                    SDKObserveData observerData = observerEntry.Value as SDKObserveData;
                    if(!(observerData is null))
                    {
                        // Same order as StopObservation: disable, then detach, then release.
                        observerData.Observer.Disable(observerData.ObserverHandle);
                        observerData.Observer.Detach(observerData.ObserverHandle);
                        observerData.Release();
                    }
                }
            }
            ParamDataProvider = null;
            ModData = null;
            SDKManager = null;
            ParameterData = null;
        }
        /// <summary>
        /// Starts observation of a std value.
        /// </summary>
        /// <param name="enObserverType">Observer type</param>
        /// <param name="hObserver">Handle for callback</param>
        /// <returns>true if observer could be started</returns>
        protected bool StartObservation(enumSDKStdAttributeObserver enObserverType, int hObserver)
        {
            // Returns false when an observer of this type is already active, when the object ID,
            // object observer or std observer is null, or when any SDK call throws.
            bool bRetVal = false;

            bool isValidObserver;
            lock (this)
            {
                //only one std observer per observer type allowed
                isValidObserver = (_ActiveObservers == null
                                   || !_ActiveObservers.Contains(enObserverType));
            }

            if (isValidObserver)
            {
                //Checks against null instead of relying on exceptions:
                //If GetStdAttributeObserver fails, e.g. because the labelmodule is connected to a none indirect
                //without providing a valid handle, exceptions are unnecessary. In the current case of loading a 
                //dd the exception overhead results in loading the dd taking 30 minutes.
                try
                {
                    ISDKDDObjectID pObjectID = SDKManager.GetObjectID(AccessType, ParameterName);

                    if (pObjectID != null)
                    {
                        ISDKObjectObserver pObjObserver = SDKManager.GetObjectObserver(pObjectID);

                        if (pObjObserver != null)
                        {
                            ISDKObserver pObserver = pObjObserver.GetStdAttributeObserver(enObserverType);

                            if (pObserver != null)
                            {
                                int observeHandle = pObserver.Attach(hObserver, this as ISDKObserverCallback);

                                //Remember the observer so that it can be detached later.
                                lock (this)
                                {
                                    if (_ActiveObservers == null)
                                    {
                                        _ActiveObservers = new Hashtable();
                                    }
                                    // Recorded before Enable, so if Enable throws, the observer is
                                    // still in the table and Release or StopObservation can detach
                                    // it.
                                    _ActiveObservers.Add(enObserverType, new SDKObserveData(pObserver, observeHandle));
                                }
                                //Well we have to start the observation immediatly if we want to receive
                                //UpdateRepaintState. There is no problem however, since the module itself
                                //has been completly initilized by now.
                                pObserver.Enable(observeHandle);

                                bRetVal = true;
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            return bRetVal;
        }
        /// <summary>
        /// Stops observation of a std value.
        /// </summary>
        /// <param name="enObserverType">Observer type</param>
        /// <returns>true if done</returns>
        protected bool StopObservation(enumSDKStdAttributeObserver enObserverType)
        {
            // The entry is removed under the lock before the SDK calls, so a second stop for the
            // same type returns false. If the SDK calls throw, the entry stays removed and false
            // is returned.
            bool bRetVal = false;

            SDKObserveData observerData = null;

            lock (this)
            {
                //Find the observer in hash, which was saved there
                //in the StartObservation function.
                if (_ActiveObservers != null && _ActiveObservers.Contains(enObserverType))
                {
                    observerData = _ActiveObservers[enObserverType] as SDKObserveData;

                    _ActiveObservers.Remove(enObserverType);
                }
            }
            if (observerData != null)
            {
                try
                {
                    // set the enable mode of changing attributes singleObjObserver observer flag using hObserver to disable
                    observerData.Observer.Disable(observerData.ObserverHandle);
                    // detach hObserver from attribute singleObjObserver observer
                    observerData.Observer.Detach(observerData.ObserverHandle);

                    observerData.Release();

                    bRetVal = true;
                }
                catch (Exception)
                {
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Passes the parameter data.
        /// </summary>
        /// <param name="pParamData">new parameter data</param>
        protected virtual void OnParamDataChange(IParamData pParamData)
        {
        }
        /// <summary>
        /// Example with language "de" and scope "PAGE1": tries (de, PAGE1), (de, GLOBAL), (en,
        /// PAGE1), (en, GLOBAL). With "en" and "PAGE1" only the first two are tried. With "de" and
        /// "GLOBAL" only (de, GLOBAL) and (en, GLOBAL) are tried. Comparisons are ordinal and
        /// case-sensitive.
        /// </summary>
        protected virtual IParamData GetParamData(string bstrLanguageId, string bstrScope, string bstrParameter)
        {
            if (bstrLanguageId == null)
            {
                bstrLanguageId = _bstrCurrentLangId;
            }
            if (bstrScope == null)
            {
                bstrScope = _cstrGlobalScopeName;
            }

            IParamData new_param_data = ParamDataProvider.GetParameterData(bstrLanguageId, bstrScope, bstrParameter);
            //Check if we have to fallback
            if (new_param_data == null
                && _bFallbackStrategy)
            {
                //we ask for reduced requests
                if (bstrScope != _cstrGlobalScopeName)
                {
                    new_param_data = ParamDataProvider.GetParameterData(bstrLanguageId, _cstrGlobalScopeName, bstrParameter);
                }
                if (new_param_data == null // data not found still
                    && bstrLanguageId != _cstrDefaultLanguageName)
                {
                    new_param_data = ParamDataProvider.GetParameterData(_cstrDefaultLanguageName, bstrScope, bstrParameter);
                }
                if (new_param_data == null // data not found still
                    && bstrLanguageId != _cstrDefaultLanguageName
                    && bstrScope != _cstrGlobalScopeName)
                {
                    new_param_data = ParamDataProvider.GetParameterData(_cstrDefaultLanguageName, _cstrGlobalScopeName, bstrParameter);
                }
            }
            return new_param_data;
        }
        /// <summary>
        /// Actions which should be done when observation is stopped.
        /// </summary>
        protected virtual void OnRelease()
        {
        }
        /// <summary>
        /// Actions which should be done when the current language is changed.
        /// </summary>
        internal virtual void OnLanguageChange(string strNewLangId)
        {
            // Observations with their own language ignore language changes. The others reload for
            // the new language with the same scope and parameter.
            if (LanguageId == null)
                RefreshParamData(strNewLangId, Scope, ParameterName);
        }
        /// <summary>
        /// Reloads the parameter data and reports change if necessary
        /// </summary>
        internal virtual void RefreshParamData(string bstrLanguageId, string bstrScope, string bstrParameter)
        {
            // The comparison is by reference, so a different object from the provider counts as a
            // change even with equal content. OnParamDataChange then runs with the new value,
            // which may be null.
            IParamData new_param_data = GetParamData(bstrLanguageId, bstrScope, bstrParameter);
            //data has changed
            if (new_param_data != ParameterData)
            {
                ParameterData = new_param_data;

                OnParamDataChange(ParameterData);
            }
        }

        #region ISDKObserverCallback methodes

        /// <summary>
        /// Updates observers enough stuff changed.
        /// 
        /// (1) if the SDK offers here a complete receptor Update() the enIndirectUpdate already
        ///     reflects that informations value need to be fetched by the module
        /// (2) this function of the superclass is not automatically called by any derived callback
        ///     update functions because the derived callback observers differ and each of them
        ///     have to do some special stuff like getting values.
        /// </summary>
        /// <param name="hObserver">observer handle</param>
        /// <param name="varNewValue">enIndirectUpdate cast to virtual variant</param>
        public virtual void Update(int hObserver, object varNewValue)
        {
        }

        #endregion
    }
}
