/*
 * Abstract base for a device's communication side. Subclasses implement the connect, disconnect
 * and transaction requests, while this class holds the DTM, business object, tracer and XML
 * converter it is wired to. InitializeComponents stores those references and then runs the
 * OnInitialized hook. ReleaseComponents runs OnRelease first and clears the references afterwards.
 * Upload, download and cancel calls come in through internal methods that forward to protected
 * virtual hooks, and those hooks decline or report an error by default.
 */
using System;
using Jigfdt.Fdt100;
using GenericBase.Communication;
using GenericBase.FdtStateMachine;
using GenericBase.BusinessObject;
using GenericBase.Tracer;
using GenericBase.Channel;
using GenericBase.BaseClasses;

namespace GenericBase.Communication
{
    /// <summary>
    /// Base class for communication, devices inherited this class for communication related functionalities.
    /// </summary>
    public abstract class CWBaseComm
    {
        /// <summary>
        /// This member is both internal and abstract, so a concrete subclass can only be written in
        /// the same assembly, because only there can it be overridden.
        /// </summary>
        internal abstract void SetCommunication(IFdtCommunication fdtCommunication);
        public abstract bool ConnectRequest();
        public abstract bool ConnectRequest(BaseTransactionInfo TInfo);

        public abstract bool DisconnectRequest();
        public abstract bool DisconnectRequest(BaseTransactionInfo TInfo);


        public abstract bool TransactionRequest(BaseTransactionInfo TInfo);
        public abstract bool TransactionRequest(BaseTransactionInfo TInfo, TRANSACTION_PRIORITY priority);
        public abstract bool TransactionRequest(BaseTransactionInfo TInfo,
            ITransactionCallback TCallback);
        public abstract bool TransactionRequest(BaseTransactionInfo TInfo,
            ITransactionCallback TCallback, TRANSACTION_PRIORITY priority);
        /// <summary>
        /// The queue overloads submit several transactions in one call, together with a transaction
        /// type, an invoke id and a progress-bar string.
        /// </summary>
        public abstract bool TransactionRequest(TransactionQueue TInfos,
            TRANSACTION_TYPE type, string invokeId, string strProgressBar);
        public abstract bool TransactionRequest(TransactionQueue TInfos,
            ITransactionCallback TCallback, TRANSACTION_PRIORITY priority,
            TRANSACTION_TYPE type, string invokeId, string strProgressBar);
        public abstract bool TransactionRequest(TransactionBlock TBlock);
        public abstract bool TransactionBlockCancel(string invokeId);

        /// <summary>
        /// Null until InitializeComponents runs and again after ReleaseComponents. SystemTag and
        /// the default failure handlers dereference it, so they only work between those two calls.
        /// </summary>
        public CWBaseDTM DTMModule { get; private set; } = null;
        public CWBaseBusinessObject BOModule { get; private set; } = null;
        public CWTracer Tracer { get; private set; } = null;
        public CWBaseXMLConverter XMLConverter { get; private set; } = null;
        /// <summary>
        /// Call SetXMLConverter in class constructor to initialize DeviceSchema variable
        /// </summary>
        protected CWBaseXMLConverter SetXMLConverter { set { if (XMLConverter != null) { XMLConverter.ReleaseComponents(); XMLConverter = null; }
                                                            // Replacing the converter releases the previous one
                                                            // first. A non-null new converter is then
                                                            // initialized with this instance and a null second
                                                            // argument, while assigning null only releases the
                                                            // old one.
                                                            XMLConverter = value; if (XMLConverter != null) XMLConverter.InitializeComponents(this, null); } }
        public string CommunicationReference { get; private set; } = "";
        /// <summary>
        /// Communicationreference must be set in the DTM Create Comm Request using this property
        /// </summary>
        internal string SetCommunicationReference { set { CommunicationReference = value; } }

        /// <summary>
        /// Throws NullReferenceException while DTMModule is null, that is, before initialization or
        /// after release.
        /// </summary>
        public string SystemTag { get { return DTMModule.SystemTag; } }
        internal string DownloadRequestInvokeId { get; set; } = "";
        internal string UploadRequestInvokeId { get; set; } = "";

        /// <summary>
        /// Untyped address that defaults to a boxed int 0, so readers must cast to whatever type is
        /// actually stored.
        /// </summary>
        public Object BusAddress { get; set; } = 0;

        internal bool TriedConnect { get; set; } = false;

        private CommConfiguration _Configuration = null;
        public CommConfiguration Configuration { get { return _Configuration; } }


        public CWBaseComm()
        {
            CommunicationReference = "";
            // Each instance gets its own configuration, which starts with MaxPendingJobs at 1 and
            // both flags false.
            _Configuration = new CommConfiguration();
        }

        internal void InitializeComponents(CWBaseDTM DtmStateMachine, CWBaseBusinessObject DtmBusinessObject, CWTracer Tracer)
        {
            // The references are stored before the hook runs, so OnInitialized can already use
            // them.
            this.DTMModule = DtmStateMachine;
            this.BOModule = DtmBusinessObject;
            this.Tracer = Tracer;

            try { OnInitialized(); } // bubble up OnInitialized() to separate the communicationDTM from the FDT Framework and thus avoiding multiple OnInitialized calls
            catch(Exception e)
            {
                // An exception from the hook is only traced through the Tracer argument; it does
                // not propagate, and the references stay assigned.
                Tracer.Exception(TRACE_MODULE.GENERICBASE, e);
            }
        }

        internal virtual void ReleaseComponents()
        {
            // bubble up OnRelease() to separate the communicationDTM from the FDT Framework and thus avoiding multiple OnRelease calls
            try { OnRelease(); }
            catch (Exception e)
            {
                this.Tracer.Exception(TRACE_MODULE.GENERICBASE, e);
            }
            // The references are cleared only after OnRelease, so the hook, and the exception
            // trace above it, can still use them.
            DTMModule = null;
            BOModule = null;
            this.Tracer = null;
            // Assigning through the setter releases the current XML converter rather than just
            // dropping it.
            SetXMLConverter = null;
        }

        /// <summary>
        /// Called after the InitializeComponents. Used to initialize internal DTM variables, initialize Simulator, ...
        /// </summary>
        protected virtual void OnInitialized() { }
        /// <summary>
        /// Called right before the ReleaseComponents. Used to free internally created variables, free resources, ...
        /// </summary>
        protected virtual void OnRelease() { }

        internal bool UploadRequest(string invokeId, string parameterPath)
        {
            return HandleIDtmOnlineParameter_UploadRequest(invokeId, parameterPath);
        }

        internal void UploadRequestFailed(string invokeId, string parameterPath)
        {
            HandleIDtmOnlineParameter_UploadRequestFailed(invokeId, parameterPath);
        }

        internal bool DownloadRequest(string invokeId, string parameterPath)
        {
            return HandleIDtmOnlineParameter_DownloadRequest(invokeId, parameterPath);
        }

        internal void DownloadRequestFailed(string invokeId, string parameterPath)
        {
            HandleIDtmOnlineParameter_DownloadRequestFailed(invokeId, parameterPath);
        }

        internal bool CancelAction(string invokeId)
        {
            return HandleIDtmOnlineParameter_CancelAction(invokeId);
        }

        /// <summary>
        /// These default hooks return false, so no upload, download or cancel is accepted unless a
        /// subclass overrides them.
        /// </summary>
        protected virtual bool HandleIDtmOnlineParameter_UploadRequest(string invokeId, string parameterPath)
        {
            return false;
        }

        protected virtual bool HandleIDtmOnlineParameter_DownloadRequest(string invokeId, string parameterPath)
        {
            return false;
        }

        protected virtual void HandleIDtmOnlineParameter_UploadRequestFailed(string invokeId, string parameterPath)
        {
            // Default failure reporting goes through DTMModule.Events, so it needs an initialized
            // instance.
            DTMModule.Events.OnErrorMessage("START UPLOAD FAILED");
        }

        protected virtual void HandleIDtmOnlineParameter_DownloadRequestFailed(string invokeId, string parameterPath)
        {
            DTMModule.Events.OnErrorMessage("START DOWNDLOAD FAILED");
        }

        protected virtual bool HandleIDtmOnlineParameter_CancelAction(string invokeId)
        {
            return false;
        }
    }
}
