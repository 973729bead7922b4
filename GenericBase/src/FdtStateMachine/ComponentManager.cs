using System;
using System.Collections;
using System.Runtime.InteropServices;
using GenericBase.BaseClasses;

namespace GenericBase.FdtStateMachine
{
    ///<summary> This module contains the ComponentManager class</summary>
    
    /// <summary>
    /// This class implements CWGUIConnector2 to provide the callback
    /// from the FDT container.
    /// In addition to the implemented methods the Release() method should be
    /// called to release the instance of the class.
    /// It holds a collection of Pacs, eg Hart-Component or Pb-Component.
    /// These acts from a visible perspective as these are the COMM-Classes.
    /// The Communication class is not the module that controlls, but it is
    /// handeled by the Component-Manager.
    /// </summary>
    public class ComponentManager : IComponentManager, CWBASEINTERFACESLib.ICWGUIConnector, CWBASEINTERFACESLib.ICWGUIConnector2
    {
        #region Atributes

        private CWBaseDTM _DTMModule = null;
        private GenericBase.Communication.CWBaseComm _CommModule = null;
        private GenericBase.BusinessObject.CWBaseBusinessObject _BOModule = null;
        /// <summary>
        /// Keyed by component name. Hashtable enumeration order is not insertion order, so when
        /// several providers handle the same function id, the order they were added in does not
        /// decide which one the loops below find first.
        /// </summary>
        private Hashtable _Components = null;
        /// <summary>
        /// Keyed by invokeId. Entries exist only for calls that OnInit accepted, and they are
        /// removed when the release job runs in ExecuteCall.
        /// </summary>
        private Hashtable _Invocations = null;

        #endregion Atributes
        #region Constructor and Initialization

        public ComponentManager()
        {
            _Components = new Hashtable();
            _Invocations = new Hashtable();
        }
        
        /// <summary>
        /// Must run before AddComponent, which passes these modules and _DTMModule.Tracer on to
        /// each component.
        /// </summary>
        internal void InitializeComponent(CWBaseDTM DTMModule, GenericBase.Communication.CWBaseComm CommModule, GenericBase.BusinessObject.CWBaseBusinessObject BOModule)
        {
            _DTMModule = DTMModule;
            _CommModule = CommModule;
            _BOModule = BOModule;
        }

        /// <summary>
        /// Components are released while the table is being enumerated, so ReleaseComponent must
        /// not add or remove components, because a Hashtable throws when changed during
        /// enumeration. After this, other members fail on the null fields.
        /// </summary>
        internal void Release()
        {
            _Invocations.Clear();
            _Invocations = null;
            foreach (DictionaryEntry deComponent in _Components)
            {
                IComponent Component = (IComponent)deComponent.Value;
                Component.ReleaseComponent();
            }
            _Components.Clear();
            _Components = null;
            _DTMModule = null;
            _CommModule = null;
            _BOModule = null;
        }


        #endregion Constructor and Initialization
        #region IComponentManager

        public void AddComponent(string strComponentName, IComponent pComponent)
        {
            // Hashtable.Add throws on a duplicate or null name before the new component is
            // initialized, and the existing entry stays in place.
            _Components.Add(strComponentName, pComponent);
            pComponent.InitializeComponent(_DTMModule, _CommModule, _BOModule, _DTMModule.Tracer);
            
            // Is it a IPacResource? Then register!
            IPacResource PacResource = pComponent as IPacResource;
            if (PacResource != null)
            {
                _DTMModule.Resource.SetResourceManager(PacResource);
            }
        }

        public void RemoveComponent(string strComponentName)
        {
            if (_Components.Contains(strComponentName))
            {
                ((IComponent)(_Components[strComponentName])).ReleaseComponent();
                _Components.Remove(strComponentName);
            }
        }

        public IComponent GetComponent(string strComponentName)
        {
            IComponent Component = null;
            if (_Components.Contains(strComponentName))
            {
                Component = ((IComponent)_Components[strComponentName]);
            }
            return Component;
        }

        #endregion IComponentManager

        #region CWGUIConnector implementation
        /// <summary> Callback function of the FDT-Container in order to
        /// retrieve a reference of the container. No further action is
        /// performed at this moment by the DTM. </summary>
        /// <param name="invokeId">int: Unique ID for a project and subproject</param>
        /// <param name="functionCall">string: Input/Output Parameter,
        /// which is an XML-Dataset, which contains a functionID, identifying
        /// the FDT-Function. This functioID is refering the according Entry in
        /// the ActiveXList in the Functions-Table, which results in a
        /// CLSID from the spezified ProgID. </param>
        /// <returns>bool: Flag, showing if the function is handled, or not.
        /// If handled the output is not null.
        /// </returns>
        public bool OnInit(string invokeId, string functionCall)
        {
            bool bHandled = false;
            int iFunctionId = GetFunctionId(functionCall);

            // ActiveXStarted is called for every invokeId, handled or not. ExecuteCall calls
            // ActiveXStopped without checking _Invocations, which keeps the two calls paired.
            _DTMModule.ActiveX.ActiveXStarted(invokeId, iFunctionId);

            // The DTM's own function table is checked first, and components are asked only when it
            // has no entry.
            if (_DTMModule.Functions.GetFunctionEntry(iFunctionId) != null)
            {
                bHandled = true;
            }
            else
            {
                foreach (DictionaryEntry deComponent in _Components)
                {
                    ICompModuleProvider CompModuleProvider = deComponent.Value as ICompModuleProvider;
                    if (CompModuleProvider != null)
                    {
                        if (CompModuleProvider.IsHandlingFunction(iFunctionId))
                        {
                            bHandled = true;
                            break;
                        }
                    }
                }
            }
            if (bHandled)
            {
                // ProgId starts empty and is filled in by GetInnerControlGUID, and ModuleProvider
                // by OnInnerControlCreated. Hashtable.Add throws if the same invokeId is still
                // registered from an earlier OnInit.
                _Invocations.Add(invokeId, new InvocationInfo(iFunctionId, invokeId, "", null));
            }
            _DTMModule.Tracer.Trace(Tracer.TRACE_MODULE.SDK, Tracer.TRACE_LEVEL.ALWAYS, "Init returns " + bHandled.ToString());
            return bHandled;
        }

        /// <summary> Callback function of the FDT-Container which expects
        /// a Guid, specifying the nested DTM control, which is accessed by the
        /// delivered functions. </summary>
        /// <param name="invokeId">int: Unique ID for a project and subproject</param>
        /// <param name="functionCall">string: Input/Output Parameter,
        /// which is an XML-Dataset, which contains a functionID, identifying
        /// the FDT-Function. This functioID is refering the according Entry in
        /// the ActiveXList in the Functions-Table, which results in a
        /// CLSID from the spezified ProgID. </param>
        /// <returns>string: This Guid is used, in order to create the
        /// nested DTM. </returns>
        public string GetInnerControlGUID(string invokeId, string functionCall)
        {
            string strProgId = null;
            try
            {
                // The value returned is a ProgID. It is null when neither the function table nor a
                // component knows the function, or when anything in this block throws.
                int iFunctionId = GetFunctionId(functionCall);
                FunctionInfo.FunctionEntry fe;
                if ((fe = _DTMModule.Functions.GetFunctionEntry(iFunctionId)) != null)
                {
                    strProgId = fe.ProgID;
                }
                // a component handling the function id takes precedence
                foreach (DictionaryEntry deComponent in _Components)
                {
                    if (deComponent.Value is ICompModuleProvider)
                    {
                        ICompModuleProvider CompModuleProvider = (ICompModuleProvider)deComponent.Value;
                        if (CompModuleProvider.IsHandlingFunction(iFunctionId))
                        {
                            strProgId = CompModuleProvider.GetInnerProgID(iFunctionId);
                            break;
                        }
                    }
                }
                // Stored so that OnInnerControlCreated can pass the ProgID to StartActiveXModule.
                // Invocations that OnInit declined are not recorded.
                if (_Invocations.Contains(invokeId)) 
                {
                    ((InvocationInfo)_Invocations[invokeId]).ProgId = strProgId;
                }
            }
            catch (System.Exception exc)
            {
                _DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.SDK, exc);
                strProgId = null;
            }
            _DTMModule.Tracer.Trace(Tracer.TRACE_MODULE.SDK, Tracer.TRACE_LEVEL.ALWAYS, "GetInnerControlGuid returns " + strProgId);
            return strProgId;
        }

        /// <summary> Callback function of the FDT-Container. The reference of
        /// the nested DTM control is passed with the argument. The reference
        /// is
        /// stored toghether with the accepted ProgId in the ActiveXClientsList.
        /// </summary>
        /// <param name="invokeId">int: Unique ID for a project and subproject</param> 
        /// <param name="ctlInner">object: Reference of the nested PAC,
        /// which is used, in order to call the InitModule-function. </param>
        public void OnInnerControlCreated(string invokeId, object ctlInner)
        {
            try
            {
                ICompModuleProvider CompModuleProvider = null;
                foreach (DictionaryEntry deComponent in _Components)
                {
                    if (deComponent.Value is ICompModuleProvider)
                    {
                        CompModuleProvider = (ICompModuleProvider)deComponent.Value;
                        
                        // The first provider that claims the control ends the search even when
                        // invokeId is unknown, so no other provider is offered the control.
                        if (CompModuleProvider.IsHandlingControl(ctlInner))
                        {
                            if (_Invocations.Contains(invokeId))
                            {
                                InvocationInfo Info = (InvocationInfo)_Invocations[invokeId];
                                // Set before StartActiveXModule, so if the start throws, the
                                // release job still calls CloseActiveXModule on this provider.
                                Info.ModuleProvider =  CompModuleProvider;
                                CompModuleProvider.StartActiveXModule(Info.ProgId, Info.Functionid, Info.InvokeId, ctlInner);
                            }
                            break;
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                _DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.SDK, exc);
            }
        }

        /// <summary> Callback function of the  FDT-Container. This function
        /// needs to return a a successfully shutdown the nested DTM,
        /// in no case the whole application should be stopped from the
        /// nested DTM. When the DTM handles the shutdown with application-wide
        /// shutdown, this is made via the general shutdown process
        /// of the FDT-Container. </summary>
        /// <param name="invokeId">int: Unique ID for a project and subproject</param> 
        /// <returns>bool: True, when successfully closed, otherwise false.
        /// </returns>
        public bool OnPrepareToRelease(string invokeId)
        {
            // Returns true at once. The module is closed later, when the queued job reaches
            // ExecuteCall, and not before this method returns.
            bool bShutDownCompleted = true;
            // run .NET in its own thread model..
            // go from the single thread context (DCOM callback) to the .NET scheme
            ((JobManagement.InvokeManager)_DTMModule.JobManager).QueueJob(new GenericBase.FdtStateMachine.PacJob.clsPacJobOnPrepareToRelease(invokeId, new JobManagement.delAsyncJobExecute(ExecuteCall)));
            return bShutDownCompleted;
        }
        
        /// <summary> Callback function of the FDT-Container in order to
        /// signalize an error </summary>
        /// <param name="invokeId">int: Unique ID for a project and subproject</param> 
        /// <param name="Message">string: Errordescription</param>
        public void OnError(string invokeId, string Message)
        {
        }

        /// <summary> Callback function of the FDT-Container, which passes
        /// the informer of the GUI container for the given invocation.
        /// </summary>
        /// <param name="invokeId">string: Unique ID for a project and subproject</param> 
        /// <param name="pInformer">ICWGUIInformer: Informer of the GUI container</param>
        public void SetGuiInformer(string invokeId, CWBASEINTERFACESLib.ICWGUIInformer pInformer)
        {
            _DTMModule.ActiveX.SetGUIContainer(invokeId, pInformer);
        }

        #endregion CWGUIConnector implementation

        internal void GetFunctions(ref BaseClasses.FunctionInfo FuncInfo)
        {
            foreach (DictionaryEntry deComponent in _Components)
            {
                ICompModuleProvider CompModuleProvider = deComponent.Value as ICompModuleProvider;
                if (CompModuleProvider != null)
                {
                    CompModuleProvider.GetFunctions(ref FuncInfo);
                }
            }
        }
        /// <summary>
        /// Only the first provider that handles the function is asked. If its outer ProgID is null,
        /// the result is false and strProgId has already been overwritten with null. Later
        /// providers are not tried.
        /// </summary>
        internal bool GetGUIContainerProgId(int iFunctionId, ref string strProgId)
        {
            bool bSuccess = false;
            ICompModuleProvider CompModuleProvider = null;
            foreach (DictionaryEntry deComponent in _Components)
            {
                if (deComponent.Value is ICompModuleProvider)
                {
                    CompModuleProvider = (ICompModuleProvider)deComponent.Value;
                    if (CompModuleProvider.IsHandlingFunction(iFunctionId))
                    {
                        strProgId = CompModuleProvider.GetOuterProgID(iFunctionId);
                        if (strProgId == null)
                        {
                            break;
                        }
                        bSuccess = true;
                        break;
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Same rule as GetGUIContainerProgId, applied to the outer GUID.
        /// </summary>
        internal bool GetGUIContainerGuid(int iFunctionId, ref string strGuid)
        {
            bool bSuccess = false;
            foreach (DictionaryEntry deComponent in _Components)
            {
                ICompModuleProvider CompModuleProvider = deComponent.Value as ICompModuleProvider;
                if (CompModuleProvider != null && CompModuleProvider.IsHandlingFunction(iFunctionId))
                {
                    strGuid = CompModuleProvider.GetOuterGuid(iFunctionId);
                    if (strGuid == null)
                    {
                        break;
                    }
                    bSuccess = true;
                    break;
                }
            }
            return bSuccess;
        }

        #region privates..
        /// <summary>
        /// Returns -1 when the call has no functionId attribute. A non-numeric value makes
        /// Convert.ToInt32 throw. OnInit lets that exception propagate, while GetInnerControlGUID
        /// catches it.
        /// </summary>
        private int GetFunctionId(string strFunctionCall)
        {
            int iFunctionId = -1;
            GenericBase.BaseClasses.Xml.XmlSeeker XmlFunc = new BaseClasses.Xml.XmlSeeker(strFunctionCall);
            System.Xml.XmlNode FunctionIdNode = XmlFunc.SelectSingleNode("//x:FDT//x:FDTFunctionCall/@func:functionId");
            if (FunctionIdNode != null)
            {
                iFunctionId = System.Convert.ToInt32(FunctionIdNode.InnerText);
            }
            return iFunctionId;
        }
        #endregion privates..
        #region thread-context callback methods
        /// <summary>
        /// Runs on the job manager's thread. Only the PrepareToRelease job is handled, and any
        /// other job returns false.
        /// </summary>
        private bool ExecuteCall(JobManagement.AsyncJob Job, bool bSynchronous)
        {
            bool bExecuted = false;
            if (Job is GenericBase.FdtStateMachine.PacJob.clsPacJobOnPrepareToRelease)
            {
                GenericBase.FdtStateMachine.PacJob.clsPacJobOnPrepareToRelease PrepareToReleaseJob = (GenericBase.FdtStateMachine.PacJob.clsPacJobOnPrepareToRelease)Job;

                string strInvokeId = PrepareToReleaseJob.InvokeId;
                if (_Invocations.Contains(strInvokeId))
                {
                    InvocationInfo info = (InvocationInfo)_Invocations[strInvokeId];
                    if (info.ModuleProvider != null)
                    {
                        info.ModuleProvider.CloseActiveXModule(info.Functionid, info.InvokeId);
                    }
                    _Invocations.Remove(strInvokeId);
                }
                // Called even when invokeId was never registered, which matches the unconditional
                // ActiveXStarted in OnInit.
                _DTMModule.ActiveX.ActiveXStopped(strInvokeId);
                _DTMModule.Events.OnApplicationClosed(strInvokeId);
                bExecuted = true;
            }
            return bExecuted;
        }
        #endregion thread-context callback methods
        /// <summary>
        /// Per-invocation state that is built up across OnInit, GetInnerControlGUID and
        /// OnInnerControlCreated. The function id and invoke id are fixed at creation.
        /// </summary>
        internal class InvocationInfo
        {
            public int Functionid { get; }
            public string InvokeId { get; }
            public string ProgId { get; set; }
            public ICompModuleProvider ModuleProvider { get; set; }

            public InvocationInfo(int iFunctionId, string strInvokeId, string strProgId, ICompModuleProvider pModuleProvider)
            {
                Functionid = iFunctionId;
                InvokeId = strInvokeId;
                ProgId = strProgId;
                ModuleProvider = pModuleProvider;
            }
        }
    }
}
