/*
 * Implements the common channel side of an FDT DTM. It answers the host's sub-topology, scan,
 * ActiveX information, function-block and communication calls by checking the DTM's FDT state,
 * tracing, and passing the work to protected virtual Handle… methods that derived channels
 * override. The installed XML converter turns connect requests into BaseConnectInfo objects. These
 * are answered at once when ONLINE, or parked in PendingConnectRequests until ConnectionResult
 * answers them all together. Accepted connections are kept as comm links keyed by CommRef, and
 * disconnect, abort and AbortAllCommLinks later remove them. Two separate slots hold the invoke id
 * of the one outstanding sub-topology scan and the one outstanding IFdtChannelScan request, and a
 * new request first answers any old one.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.Collections;		// Hashtable
using System.Xml;

using Jigfdt.Fdt100;

using GenericBase.Communication;
using GenericBase.BaseClasses;
using GenericBase.BaseClasses.Xml;
using GenericBase.BusinessObject;
using GenericBase.FdtStateMachine;

#endregion

namespace GenericBase.Channel
{
    /// <summary>
    /// This is the base class for channel implementations.
    /// It provides basic functionality to set and get information of generic channel objects.
    /// (e.g. The generic channel implements methods of IFdtChannel and IFdtChannelSubTopology).
    /// </summary>
    public abstract class CWChannel : CWBaseChannel, IFdtChannelSubTopology,
        IFdtChannelActiveXInformation, IFdtFunctionBlockData, IFdtCommunication, ITransactionCallback
    {
        #region XML-Functions
        /// <summary>
        /// Opening FDT element of the supported-protocols document.
        /// HandleIFdtCommunication_GetSupportedProtocols appends the bus categories and the closing
        /// &lt;/FDT&gt; after it, so this text is not well-formed on its own.
        /// </summary>
        protected const string _strXMLDTMProtocolsSchema = "<FDT xmlns=\"x-schema:DTMProtocolsSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">";
        #endregion

        #region Members
        /// <summary>
        /// ScanRequest(string) accepts a scan in CONFIGURED state only when the invoke id equals
        /// this exact string. In the other accepted states any invoke id works.
        /// </summary>
        private const string c_HARTScanInvokeId = "C382775E-FA1C-4f40-95B1-980491531FFF";

        // Business Object cast to CWCustomBusinessObject
        private GenericBase.BusinessObject.CWCustomBusinessObject _CustomBO;
        /// <summary>
        /// Lazily casts BOModule to the custom business-object type on first read. If the cast
        /// throws, the exception is swallowed and null is returned. Because the cached field stays
        /// null, the cast is tried again on every later read until it succeeds.
        /// </summary>
        public GenericBase.BusinessObject.CWCustomBusinessObject CustomBO
        {
            get
            {
                if (null == _CustomBO)
                {
                    try
                    {
                        _CustomBO = (GenericBase.BusinessObject.CWCustomBusinessObject)BOModule;
                    }
                    catch
                    {
                    }
                }
                return _CustomBO;
            }
        }
        #endregion

        // if only one connect request is allowed at a time use these members
        private System.IAsyncResult m_AsyncResult = null;
        /// <summary>
        /// The Asynchronizer exists only when the channel was built with bAsyncMode true. Dispose
        /// and TransactionRequest check m_bAsyncMode before touching it, and any new code using it
        /// must do the same. m_AsyncResult above keeps the handle of the latest BeginInvoke.
        /// </summary>
        private Asynchronizer m_Asynchronizer = null;

        /// <summary>
        /// Both delegates are created only in async mode. The transaction delegate is the one
        /// TransactionRequest hands to the Asynchronizer, bound to PerformTransactionRequest.
        /// </summary>
        private readonly DelegateTransactionRequest m_AsyncTransactionDelegate = null;
        private readonly DelegateAsyncConnectRequest m_AsyncConnectRequestDelegate = null;

        /// <summary>
        /// Fixed at construction. It chooses between the queued and the direct transaction path and
        /// decides whether there is an Asynchronizer to dispose.
        /// </summary>
        private readonly bool m_bAsyncMode;

        #region Properties
        /// <summary>
        /// Invoke id of the outstanding sub-topology scan; an empty string means none is pending.
        /// ScanRequest(string) sets it, and OnScanResponse or a refusing scan handler clears it.
        /// </summary>
        protected string ActiveScan { get; private set; } = "";

        /// <summary>
        /// Invoke id of the outstanding IFdtChannelScan request, with the same empty-means-none
        /// rule as ActiveScan. It is a separate slot, so both kinds of scan can be pending at once.
        /// Every swap of this value happens under m_IFdtChannelScanInvokeIdLock.
        /// </summary>
        protected string IFdtChannelScanInvokeId { get; private set; } = "";

        private readonly object m_IFdtChannelScanInvokeIdLock = new object();

        /// <summary>
        /// Open comm links: CommRef mapped to the BaseConnectInfo of each accepted connection.
        /// Handle_OnConnectResponse fills it on success, and disconnect, abort and
        /// AbortAllCommLinks empty it.
        /// </summary>
        private readonly Hashtable _ChildDTMs = null;

        /// <summary>
        /// Information about connect requests from the HOST, waiting for
        /// the end of the Going Online procedure.
        /// </summary>
        public Hashtable PendingConnectRequests { get; private set; }

        /// <summary>
        /// Protocol ids given to the constructor. A call with no trailing arguments gives an empty
        /// array, which makes SupportsProtocol and ValidateAddChild return false for every input.
        /// All comparisons against it are case-insensitive.
        /// </summary>
        private readonly string[] _SupportedProtocols;

        /// <summary>
        /// Converts fieldbus frames into connect info and builds response frames. It stays null
        /// until a derived class assigns SetXMLConverter, and the default connect, disconnect,
        /// abort and response handlers call into it.
        /// </summary>
        public GenericBase.Communication.CWBaseXMLConverter XMLConverter
        {
            get;
            private set;
        }

        /// <summary>
        /// Write-only way to swap converters. The old converter is released before the new one is
        /// stored and initialized with this channel, so two converters are never initialized on
        /// this channel at the same time. Assigning null only releases; assigning the current
        /// instance releases it and then initializes it again.
        /// </summary>
        protected CWBaseXMLConverter SetXMLConverter
        {
            set
            {
                if (XMLConverter != null)
                    XMLConverter.ReleaseComponents();

                XMLConverter = value;

                if (XMLConverter != null)
                    XMLConverter.InitializeComponents(null, this);
            }
        }
        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Marked obsolete with the error flag set, so any parameterless construction fails to
        /// compile and every channel must go through the full constructor.
        /// </summary>
        [Obsolete("Constructor without arguments is not allowed.", true)]
        public CWChannel()
        {
        }

        /// <summary>
        /// Stores the async flag and protocol list and creates empty tables for links and pending
        /// connect requests. The Asynchronizer and both delegates are created only when bAsyncMode
        /// is true, so the other members guard on m_bAsyncMode before using them.
        /// </summary>
        public CWChannel(string ChannelName, CWBaseDTM DTMModule, CWBaseComm CommModule, CWBaseBusinessObject BOModule, bool bAsyncMode, params string[] SupportedProtocols)
            : base(ChannelName, DTMModule, CommModule, BOModule)
        {
            /**
             * if only one connect request is allowed at a time, then bAsyncMode needs to be set to true
             * this avoids starting multiple asynchronous requests in parallel internally in the framework
             * but it must be handled at the transaction initialization level in the DTM (PerformTransactionRequest)
             * the setting m_Asynchronizer.SinglethreadModeEnabled = true must be done exceptionally
             * in the communication state machine
             **/

            m_bAsyncMode = bAsyncMode;

            m_AsyncResult = null;

            _ChildDTMs = new Hashtable();

            PendingConnectRequests = new Hashtable();

            if (m_bAsyncMode)
            {
                m_Asynchronizer = new Asynchronizer();
                m_AsyncConnectRequestDelegate = new DelegateAsyncConnectRequest(PerformAsyncConnectRequest);
                m_AsyncTransactionDelegate = new DelegateTransactionRequest(PerformTransactionRequest);
            }

            _SupportedProtocols = SupportedProtocols;
        }

        /// <summary>
        /// The Disposed check makes a second call do nothing. Disposing the Asynchronizer and
        /// clearing pending requests happen only when Disposing is true. The references are nulled
        /// and the converter released in both cases, and base.Dispose runs after the channel's own
        /// state is released.
        /// </summary>
        protected override void Dispose(bool Disposing)
        {
            if (!Disposed)
            {
                if (Disposing)
                {
                    if (m_bAsyncMode)
                    {
                        m_Asynchronizer.Dispose();
                    }

                    PendingConnectRequests.Clear();
                }

                m_Asynchronizer = null;

                PendingConnectRequests = null;

                SetXMLConverter = null;

                base.Dispose(Disposing);
            }
        }

        /// <summary>
        /// Exists only so that overriding it fails to compile; cleanup belongs in an override of
        /// Dispose(bool).
        /// </summary>
        [Obsolete("That function is not supported any longer. Override Dispose function instead.", true)]
        protected virtual void OnRelease()
        {
        }
        #endregion

        #region Interface IFdtChannelSubTopology
        /// <summary>
        /// Starts a sub-topology scan. It is accepted in COMMUNICATIONSET, GOINGONLINE,
        /// ONLINE_VALIDATING and ONLINE, and in CONFIGURED only when invokeId equals
        /// c_HARTScanInvokeId. At most one scan is outstanding, so one still held in ActiveScan is
        /// first answered with an empty TopologyScan document. Returns the handler's answer, or
        /// false for a wrong state or a throwing handler.
        /// </summary>
        public bool ScanRequest(string invokeId)
        {
            bool bToReturn = false;

            // handlers must be registered when in COMMUNICATIONSET state
            if (DTMModule.CurrentState == FDT_STATE.COMMUNICATIONSET || DTMModule.CurrentState == FDT_STATE.GOINGONLINE || DTMModule.CurrentState == FDT_STATE.ONLINE_VALIDATING || DTMModule.CurrentState == FDT_STATE.ONLINE
                || (DTMModule.CurrentState == FDT_STATE.CONFIGURED && invokeId == c_HARTScanInvokeId))
            {
                // OnScanResponse reports under the current ActiveScan and then empties it. It
                // therefore has to run before the new id is stored, or the old requester would
                // never be answered.
                if (ActiveScan != "")
                {
                    if (Tracer.IsEnabled)
                    {
                        Tracer.Error(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "ScanRequest by Frame, while old request was not responded!");
                        Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "Old ScanRequest discarded!");
                    }

                    //make observer respond!
                    OnScanResponse("<?xml version=\"1.0\" ?><TopologyScan xmlns=\"x-schema:DTMTopologyScanSchema.xml\" xmlns:fdthart=\"x-schema:FDTHARTCommunicationSchema.xml\" xmlns:dtminfo=\"x-schema:DTMInformationSchema.xml\" xmlns:fdthartdevice=\"x-schema:DTMHARTDeviceSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"/>");
                }

                // The id is stored before the handler runs, so a handler that answers
                // synchronously through OnScanResponse already reports under the new id.
                ActiveScan = invokeId;

                try
                {
                    bToReturn = HandleIFdtChannelSubTopology_ScanRequest(invokeId);
                }
                catch (Exception e)
                {
                    Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, e);
                }

                // A refusing or throwing handler will never answer, so the slot is freed and
                // IsScanning goes back to false.
                if (!bToReturn)
                {
                    ActiveScan = "";
                }
            }
            else if (Tracer.IsEnabled)
            {
                Tracer.Error(GenericBase.Tracer.TRACE_MODULE.CHANNEL, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "ScanRequest rejected due to wrong FDT state");
            }

            return bToReturn;
        }

        /// <summary>
        /// Notifies the derived channel of a new child in RUNNING, CONFIGURED, COMMUNICATIONSET,
        /// GOINGONLINE, ONLINE_VALIDATING, ONLINE or GOINGOFFLINE. The handler's boolean result is
        /// ignored, and its exceptions are only traced.
        /// </summary>
        public void OnAddChild(string childsystemTag)
        {
            if (DTMModule.CurrentState == FDT_STATE.RUNNING || DTMModule.CurrentState == FDT_STATE.CONFIGURED
                || DTMModule.CurrentState == FDT_STATE.COMMUNICATIONSET || DTMModule.CurrentState == FDT_STATE.GOINGONLINE
                || DTMModule.CurrentState == FDT_STATE.ONLINE_VALIDATING || DTMModule.CurrentState == FDT_STATE.ONLINE
                || DTMModule.CurrentState == FDT_STATE.GOINGOFFLINE)
            {
                try
                {
                    HandleIFdtChannelSubTopology_OnAddChild(childsystemTag);
                }
                catch (Exception e)
                {
                    Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, e);
                }
            }
            else if (Tracer.IsEnabled)
            {
                Tracer.Error(GenericBase.Tracer.TRACE_MODULE.CHANNEL, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "OnAddChild ignored due to wrong FDT state");
            }
        }

        /// <summary>
        /// Same state gate and error handling as OnAddChild, passing the removal to its own
        /// handler.
        /// </summary>
        public void OnRemoveChild(string childsystemTag)
        {
            if (DTMModule.CurrentState == FDT_STATE.RUNNING || DTMModule.CurrentState == FDT_STATE.CONFIGURED
                || DTMModule.CurrentState == FDT_STATE.COMMUNICATIONSET || DTMModule.CurrentState == FDT_STATE.GOINGONLINE
                || DTMModule.CurrentState == FDT_STATE.ONLINE_VALIDATING || DTMModule.CurrentState == FDT_STATE.ONLINE
                || DTMModule.CurrentState == FDT_STATE.GOINGOFFLINE)
            {
                try
                {
                    HandleIFdtChannelSubTopology_OnRemoveChild(childsystemTag);
                }
                catch (Exception e)
                {
                    Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, e);
                }
            }
            else if (Tracer.IsEnabled)
            {
                Tracer.Error(GenericBase.Tracer.TRACE_MODULE.CHANNEL, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "OnRemoveChild ignored due to wrong FDT state");
            }
        }

        /// <summary>
        /// Approves a child only when three checks pass in order: the topology resolves a DTM for
        /// the system tag, that DTM supports one of this channel's protocols, and the handler
        /// agrees. With protocols {P1, P2} and a child supporting only P2, the loop stops at P2 and
        /// the handler decides. A child supporting neither gets false without the handler being
        /// asked.
        /// </summary>
        public bool ValidateAddChild(string childsystemTag)
        {
            bool bToReturn = false;

            if (DTMModule.CurrentState == FDT_STATE.RUNNING || DTMModule.CurrentState == FDT_STATE.CONFIGURED
                || DTMModule.CurrentState == FDT_STATE.COMMUNICATIONSET || DTMModule.CurrentState == FDT_STATE.GOINGONLINE
                || DTMModule.CurrentState == FDT_STATE.ONLINE_VALIDATING || DTMModule.CurrentState == FDT_STATE.ONLINE
                || DTMModule.CurrentState == FDT_STATE.GOINGOFFLINE)
            {
                // ValidateAddChild accepts the child only if the addressed DTM is
                // an instance of a valid DTM type.
                // Accepting it means only, that you are able to handle the serviceobject
                // correctly.
                IFdtDTM ChildDTM = DTMModule.Topology.GetDtmForSystemTag(childsystemTag);
                // The DTM reference serves only as an existence check, so it is released at once
                // and the later checks work through the system tag.
                if (ChildDTM != null)
                {
                    DTMModule.Topology.ReleaseDtmForSystemTag(childsystemTag);

                    // Stops at the first supported protocol; an empty protocol list leaves the
                    // result false.
                    foreach (string _protocol in _SupportedProtocols)
                    {
                        if (DTMModule.Topology.DTMSupportsProtocol(childsystemTag, _protocol, false))
                        {
                            bToReturn = true;
                            break;
                        }
                    }

                    if (bToReturn)
                    {
                        // An exception from the handler counts as a refusal.
                        try
                        {
                            // Ask handlers for "true/false", but set "false" by default
                            bToReturn = HandleIFdtChannelSubTopology_ValidateAddChild(childsystemTag);
                        }
                        catch (Exception e)
                        {
                            Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, e);
                            bToReturn = false;
                        }
                    }
                }
            }
            else if (Tracer.IsEnabled)
            {
                Tracer.Error(GenericBase.Tracer.TRACE_MODULE.CHANNEL, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "ValidateAddChild rejected due to wrong FDT state");
            }

            return bToReturn;
        }

        /// <summary>
        /// Approves removal when the topology knows a DTM for the tag and the handler agrees.
        /// Unlike ValidateAddChild, no protocol check is made. An unknown tag returns false without
        /// asking the handler.
        /// </summary>
        public bool ValidateRemoveChild(string childsystemTag)
        {
            bool bToReturn = false;

            if (DTMModule.CurrentState == FDT_STATE.RUNNING || DTMModule.CurrentState == FDT_STATE.CONFIGURED
                || DTMModule.CurrentState == FDT_STATE.COMMUNICATIONSET || DTMModule.CurrentState == FDT_STATE.GOINGONLINE
                || DTMModule.CurrentState == FDT_STATE.ONLINE_VALIDATING || DTMModule.CurrentState == FDT_STATE.ONLINE
                || DTMModule.CurrentState == FDT_STATE.GOINGOFFLINE)
            {
                IFdtDTM ChildDTM = DTMModule.Topology.GetDtmForSystemTag(childsystemTag);
                if (ChildDTM != null)
                {
                    DTMModule.Topology.ReleaseDtmForSystemTag(childsystemTag);
                    try
                    {
                        // Ask handlers for "true/false", but set "false" by default
                        bToReturn = HandleIFdtChannelSubTopology_ValidateRemoveChild(childsystemTag);
                    }
                    catch (Exception e)
                    {
                        Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, e);
                        bToReturn = false;
                    }
                }
            }
            else if (Tracer.IsEnabled)
            {
                Tracer.Error(GenericBase.Tracer.TRACE_MODULE.CHANNEL, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "ValidateRemoveChild rejected due to wrong FDT state");
            }

            return bToReturn;
        }
        #endregion

        #region Interface IFdtChannelActiveXInformation
        /// <summary>
        /// Returns the handler's channel-function document. A false result is replaced by an empty
        /// FDT document. If the handler throws, the method returns whatever the handler had already
        /// written into the ref string, which starts empty.
        /// </summary>
        public string GetChannelFunctions(string operationState)
        {
            string XMLDocument = "";

            try
            {
                if (!HandleIFdtChannelActiveXInformation_GetChannelFunctions(operationState, ref XMLDocument))
                {
                    // Supply empty XML document at error
                    XMLDocument = "<?xml version=\"1.0\" ?><FDT></FDT>";
                }
            }
            catch (Exception e)
            {
                Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, e);
            }

            return XMLDocument;
        }

        /// <summary>
        /// Reads functionId from the call frame and asks the handler for the ActiveX GUID,
        /// returning an empty string if the handler sets nothing. The functionId is read before the
        /// try, so a frame without that attribute or with a non-numeric value throws to the caller
        /// instead of returning empty.
        /// </summary>
        public string GetChannelActiveXGuid(string functionCall)
        {
            string ActiveXGuid = "";

            XmlSeeker XmlSkr = new XmlSeeker(functionCall);

            // Get value of function call attribute "functionId"
            int FunctionId = System.Convert.ToInt32(XmlSkr.SelectSingleNode("//x:FDT/x:FDTFunctionCall/@func:functionId").Value);

            try
            {
                HandleIFdtChannelActiveXInformation_GetChannelActiveXGuid(functionCall, FunctionId, ref ActiveXGuid);
            }
            catch (Exception e)
            {
                Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, e);
            }

            return ActiveXGuid;
        }

        /// <summary>
        /// Same flow as GetChannelActiveXGuid, but asks for the ProgId; the default handler leaves
        /// it empty.
        /// </summary>
        public string GetChannelActiveXProgId(string functionCall)
        {
            string ActiveXProgId = "";

            XmlSeeker XmlSkr = new XmlSeeker(functionCall);

            // Get value of function call attribute "functionId"
            int FunctionId = System.Convert.ToInt32(XmlSkr.SelectSingleNode("//x:FDT/x:FDTFunctionCall/@func:functionId").Value);

            try
            {
                HandleIFdtChannelActiveXInformation_GetChannelActiveXProgId(functionCall, FunctionId, ref ActiveXProgId);
            }
            catch (Exception e)
            {
                Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, e);
            }

            return ActiveXProgId;
        }
        #endregion

        #region Interface IFdtFunctionBlockData
        /// <summary>
        /// Returns the handler's instance data for the system tag. The handler's boolean is
        /// ignored, and the default handler leaves the string empty.
        /// </summary>
        public string GetFBInstanceData(string systemTag)
        {
            string InstanceData = "";

            try
            {
                HandleIFdtFunctionBlockData_GetFBInstanceData(systemTag, ref InstanceData);
            }
            catch (Exception e)
            {
                Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, e);
            }

            return InstanceData;
        }

        /// <summary>
        /// Returns the handler's answer, or false if it throws; the default handler accepts every
        /// tag.
        /// </summary>
        public bool SelectFBInstance(string systemTag)
        {
            bool bToReturn = false;

            try
            {
                bToReturn = HandleIFdtFunctionBlockData_SelectFBInstance(systemTag);
            }
            catch (Exception e)
            {
                Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, e);
            }

            return bToReturn;
        }
        #endregion

        #region Interface IFdtCommunication
        /// <summary>
        /// Traces the frame, delegates to the sequence handler and returns its answer; an exception
        /// is traced and yields false. The default handler returns false, so sequences are refused
        /// unless a derived class overrides it. SequenceStart and SequenceEnd below follow the same
        /// pattern.
        /// </summary>
        public bool SequenceBegin(string fieldbusFrame)
        {
            Tracer.TraceIn();
            if ( Tracer.IsEnabled )
            {
                Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.CHANNEL, GenericBase.Tracer.TRACE_LEVEL.FREQUENTLY, "SequnceBegin [XmlDocument:" + fieldbusFrame + "]");
            }
            bool Return = false;

			// Invoke handler, handlers must be registered and channel in CFG/Comm/OL state
			try { Return = HandleIFdtCommunication_SequenceBegin(fieldbusFrame); }
            catch ( Exception ex ) { Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex); }
            if ( Tracer.IsEnabled )
            {
                Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.CHANNEL, GenericBase.Tracer.TRACE_LEVEL.AVERAGED, "SequenceBegin [Return: " + Return.ToString() + "]");
            }

            Tracer.TraceOut();
            return Return;
        }

        public bool SequenceStart(string fieldbusFrame)
        {
            Tracer.TraceIn();
            if ( Tracer.IsEnabled )
            {
                Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.CHANNEL, GenericBase.Tracer.TRACE_LEVEL.FREQUENTLY, "SequenceStart [XmlDocument:" + fieldbusFrame + "]");
            }
            bool Return = false;

			// Invoke handler, handlers must be registered and channel in CFG/Comm/OL state
			try { Return = HandleIFdtCommunication_SequenceStart(fieldbusFrame); }
            catch ( Exception ex ) { Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex); }
            if ( Tracer.IsEnabled )
            {
                Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.CHANNEL, GenericBase.Tracer.TRACE_LEVEL.AVERAGED, "SequenceStart [Return: " + Return.ToString() + "]");
            }

            Tracer.TraceOut();
            return Return;
        }

        public bool SequenceEnd(string fieldbusFrame)
        {
            Tracer.TraceIn();
            if ( Tracer.IsEnabled )
            {
                Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.CHANNEL, GenericBase.Tracer.TRACE_LEVEL.FREQUENTLY, "SequenceEnd [XmlDocument:" + fieldbusFrame + "]");
            }
            bool Return = false;

			// Invoke handler, handlers must be registered and channel in CFG/Comm/OL state
			try { Return = HandleIFdtCommunication_SequenceEnd(fieldbusFrame); }
            catch ( Exception ex ) { Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex); }
            if ( Tracer.IsEnabled )
            {
                Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.CHANNEL, GenericBase.Tracer.TRACE_LEVEL.AVERAGED, "SequenceEnd [Return: " + Return.ToString() + "]");
            }

            Tracer.TraceOut();
            return Return;
        }

        /// <summary>
        /// Entry check for connect requests: a null callback or an unsupported protocol id is
        /// refused without calling the handler. The protocol check ignores case. It passes when no
        /// converter is installed, when the id equals the converter's own ProtocolId, or when the
        /// converter reports it as supported. For example, converter id "P1" and request "p1"
        /// compare as "P1" == "P1". The handler's result is returned; an exception from it is
        /// traced and gives false.
        /// </summary>
        public bool ConnectRequest(Jigfdt.Fdt100.IFdtCommunicationEvents callBack,
                                string invokeId, string protocolId, string fieldbusFrame)
        {
            Tracer.TraceIn();
            bool Return = false;

            if (callBack != null)
            {
                // Check protocol identifier
                if ((null == XMLConverter) || XMLConverter.ProtocolId().ToUpper() == protocolId.ToUpper() ||
                    XMLConverter.SupportsProtocolId(protocolId.ToUpper()))
                {
                    if (Tracer.IsEnabled)
                    {
                        Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.CHANNEL, GenericBase.Tracer.TRACE_LEVEL.AVERAGED, "ConnectRequest [Callback:" + callBack.ToString() + "] [InvokeId: " + invokeId + "][ProtocolId: " + protocolId + "]");
                        Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.CHANNEL, GenericBase.Tracer.TRACE_LEVEL.FREQUENTLY, "ConnectRequest [XmlDocument:" + fieldbusFrame + "]");
                    }

                    // Invoke handler
                    try { Return = HandleIFdtCommunication_ConnectRequest(callBack, invokeId, protocolId, fieldbusFrame); }
                    catch (Exception ex) { Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex); }
                }
                else
                {
                    if (Tracer.IsEnabled)
                    {
                        Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.CHANNEL, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "ConnectRequest: Wrong ProtocolId [Expected:" + XMLConverter.ProtocolId() + "  Found:" + protocolId + "]");
                    }
                }
            }
            else
            {
                if (Tracer.IsEnabled)
                {
                    Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.CHANNEL, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "ConnectRequest: Callback reference is NULL");
                }
            }

            if (Tracer.IsEnabled)
            {
                Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.CHANNEL, GenericBase.Tracer.TRACE_LEVEL.AVERAGED, "ConnectRequest [Return: " + Return.ToString() + "]");
            }

            Tracer.TraceOut();
            return Return;
        }

        /// <summary>
        /// Traces both arguments and returns the disconnect handler's answer, or false if it
        /// throws.
        /// </summary>
        public bool DisconnectRequest(string invokeId, string fieldbusFrame)
        {
            Tracer.TraceIn();
            if ( Tracer.IsEnabled )
            {
                Tracer.Params(GenericBase.Tracer.TRACE_MODULE.CHANNEL, GenericBase.Tracer.TRACE_LEVEL.AVERAGED,
                    new object[] {invokeId, fieldbusFrame});
            }
            bool Return = false;

			// Invoke handler
			try { Return = HandleIFdtCommunication_DisconnectRequest(invokeId, fieldbusFrame); }
			catch ( Exception ex ) { Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex); }
            if ( Tracer.IsEnabled )
            {
                Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.CHANNEL, GenericBase.Tracer.TRACE_LEVEL.AVERAGED, "DisconnectRequest [Return: " + Return.ToString() + "]");
            }

			Tracer.TraceOut();
			return Return;
        }

		/// <summary>
		/// The abort handler's exceptions are traced and swallowed, so the host never sees a
		/// failure from an abort.
		/// </summary>
		public void Abort(string fieldbusFrame)
		{
			if ( Tracer.IsEnabled ) { Tracer.TraceIn(); }

			// Invoke handler
			try { HandleIFdtCommunication_Abort(fieldbusFrame); }
			catch ( Exception ex ) { Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex); }
            if ( Tracer.IsEnabled ) { Tracer.TraceOut(); }
		}

        /// <summary>
        /// Returns the protocols document from the handler. If the handler throws, whatever it had
        /// written so far (initially empty) is returned.
        /// </summary>
        public string GetSupportedProtocols()
        {
            if ( Tracer.IsEnabled ) { Tracer.TraceIn(); }

            string SupportedProtocols = "";

			// Invoke handler
			try { HandleIFdtCommunication_GetSupportedProtocols(ref SupportedProtocols); }
            catch (Exception ex) { Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex); }
            
            if ( Tracer.IsEnabled ) { Tracer.TraceOut(); }

            return SupportedProtocols;
        }

        /// <summary>
        /// In async mode, HandleNewIFdtCommunication_TransactionRequest decides synchronously
        /// whether the request is accepted. Only then is the real handler queued on the
        /// Asynchronizer, so the return value reports acceptance, not the outcome of the queued
        /// work. In sync mode the handler runs on the calling thread and its answer is returned
        /// directly.
        /// </summary>
        public bool TransactionRequest(string invokeId, string fieldbusFrame)
        {
            if ( Tracer.IsEnabled ) { Tracer.TraceIn(); }

            bool toReturn = false;

            // Invoke handler
            try
            {
                if ( m_bAsyncMode )
                {
                    toReturn = HandleNewIFdtCommunication_TransactionRequest(invokeId, fieldbusFrame);
                    if ( toReturn )
                    {						
						// The order matches the delegate's parameters: invokeId first, then
						// fieldbusFrame.
						object [] parameters = { invokeId, fieldbusFrame };
                        // Each dispatch replaces m_AsyncResult, so only the handle of the most
                        // recent queued transaction is kept.
                        m_AsyncResult = m_Asynchronizer.BeginInvoke(m_AsyncTransactionDelegate, parameters);
                    }
                }
				else
				{
					toReturn = HandleIFdtCommunication_TransactionRequest(invokeId, fieldbusFrame);
				}
            }
            catch ( Exception ex ) { Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, ex); }

            if ( Tracer.IsEnabled ) { Tracer.TraceOut(); }

            return toReturn;
        }
        #endregion

        #region Handler Default Implementation
        // Must be overridden
        protected override void HandleIFdtChannel_GetChannelParameters(
            string strParameterPath, string strProtocolId, ref string strParams)
        {
            // Builds the basic channel-parameter document: an FDT root in the basic-channel
            // schema, an FDTChannelType holding VersionInformation, and an FDTBasicChannel
            // carrying the channel tag and name. The path and protocol arguments are not
            // consulted.
            if ( Tracer.IsEnabled ) { Tracer.TraceIn(); }
            XmlDeclaration Declaration = null;		// xml declaration
            XmlElement Element = null;				// xml element
            XmlElement RootElement = null;			// xml element (root of document aka. #document)
            XmlDocument CFDXmlDoc = new System.Xml.XmlDocument();

            // create XML declaration
            Declaration = CFDXmlDoc.CreateXmlDeclaration("1.0", "", "");
            // append XML declaration to document
            CFDXmlDoc.AppendChild(Declaration);

            // create element #document/FDT
            RootElement = CFDXmlDoc.CreateElement("FDT");
            RootElement.SetAttribute("xmlns", "x-schema:FDTBasicChannelParameterSchema.xml");
            RootElement.SetAttribute("xmlns:fdt", "x-schema:FDTDataTypesSchema.xml");
            RootElement = (XmlElement)CFDXmlDoc.AppendChild(RootElement);

            // create element #document/FDT/FDTChannelType
            Element = CFDXmlDoc.CreateElement("FDTChannelType");
            XmlElement FDTChannelType = (XmlElement)RootElement.AppendChild(Element);

            // create element #document/FDT/FDTChannelType/fdt:VersionInformation
            // this element contains version information. It is part of any XML
            // document passed between a DTM and the host and contians information
            // about the port.
            Element = CFDXmlDoc.CreateElement("fdt", "VersionInformation", "x-schema:FDTDataTypesSchema.xml");
            Element.SetAttribute("name", ChannelName);
            Element.SetAttribute("vendor", DTMModule.Parameter.Vendor);
            Element.SetAttribute("version", DTMModule.AssemblyVersion.ToString(3));
            Element.SetAttribute("date", DTMModule.Parameter.Date.ToString("yyyy-MM-dd"));
            FDTChannelType.AppendChild(Element);

            // create element #document/FDT/FDTBasicChannel
            Element = CFDXmlDoc.CreateElement("FDTBasicChannel");
            // tag and id are created in the data-types namespace that the root declares with the
            // fdt prefix. These are the fdt:tag and fdt:id attributes that SetChannelParameters
            // reads back.
            Element.SetAttribute("tag", "x-schema:FDTDataTypesSchema.xml", ChannelTag);
            Element.SetAttribute("id", "x-schema:FDTDataTypesSchema.xml", ChannelName);
            RootElement.AppendChild(Element);

            // InnerXml includes the XML declaration, so the caller receives the complete document
            // text.
            strParams = CFDXmlDoc.InnerXml;
            if ( Tracer.IsEnabled ) { Tracer.TraceOut(); }
        }

        // Must be overridden
        protected override bool HandleIFdtChannel_SetChannelParameters(
            string strParameterPath, string strProtocolId, string xmlDocument)
        {
            // Accepts new parameters only for a supported protocol, and only when the document's
            // FDTBasicChannel id equals this channel's name. The document's tag then becomes
            // ChannelTag and the DTM parameters are marked modified. For example, id "Ch1" on a
            // channel named "Ch1" with tag "T7" sets ChannelTag to "T7" and returns true, while id
            // "Ch2" changes nothing and returns false. An exception while reading the nodes also
            // gives false.
            if ( Tracer.IsEnabled ) { Tracer.TraceIn(); }
            bool bToReturn = false;

            if (SupportsProtocol(strProtocolId))
            {
                XmlSeeker XmlSkr = new XmlSeeker(xmlDocument);
                try
                {
                    XmlNode Node = XmlSkr.SelectSingleNode("//x:FDT/x:FDTBasicChannel");
                    if (Node != null)
                    {
                        Node = XmlSkr.SelectSingleNode("//x:FDT/x:FDTBasicChannel/@fdt:id");
                        if (Node != null && Node.InnerText == ChannelName)
                        {
                            Node = XmlSkr.SelectSingleNode("//x:FDT/x:FDTBasicChannel/@fdt:tag");
                            if (Node != null)
                            {
                                ChannelTag = Node.InnerText;
                                DTMModule.Parameter.SetTransientValidModified();
                                bToReturn = true;
                            }
                        }
                    }
                }
                catch
                {
                    bToReturn = false;
                }
            }

            if ( Tracer.IsEnabled ) { Tracer.TraceOut(); }
            return bToReturn;
        }

        // Can be overridden
        protected virtual bool HandleIFdtChannelScan_ScanRequest(string invokeId, string request)
        {
            // The default refuses, so ScanRequest(string, string) empties the IFdtChannelScan slot
            // again and reports false.
            return false;
        }
		
        // Can be overridden
        protected virtual bool HandleIFdtChannelScan_CancelAction(string invokeId)
        {
            // The default refuses every cancellation.
            return false;
        }

        // Can be overridden
        protected virtual bool HandleIFdtChannelSubTopology_ScanRequest(string invokeId)
        {
            // The default refuses, so ScanRequest(string) clears ActiveScan and reports false.
            return false;
        }

        // Can be overridden
        protected virtual bool HandleIFdtChannelSubTopology_OnAddChild(string childsystemTag)
        {
            // The default does nothing. OnAddChild and OnRemoveChild ignore the returned value.
            return true;
        }

        // Can be overridden
        protected virtual bool HandleIFdtChannelSubTopology_OnRemoveChild(string childsystemTag)
        {
            return true;
        }

        // Can be overridden
        protected virtual bool HandleIFdtChannelSubTopology_ValidateAddChild(string childsystemTag)
        {
            // The default approves, but ValidateAddChild only calls this after an existing child
            // DTM and a shared protocol have been found.
            return true;
        }

        // Can be overridden
        protected virtual bool HandleIFdtChannelSubTopology_ValidateRemoveChild(string childsystemTag)
        {
            return true;
        }

        // Can be overridden
        protected virtual bool HandleIFdtChannelActiveXInformation_GetChannelFunctions(string operationState, ref string Functions)
        {
            // The default offers one empty Functions group labelled DefaultChannelFunctions and
            // reports success. GetChannelFunctions therefore falls back to the bare FDT document
            // only when an override returns false.
            Functions = "<?xml version=\"1.0\" ?><FDT xmlns=\"x-schema:DTMChannelFunctionsSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\" xmlns:appId=\"x-schema:FDTApplicationIdSchema.xml\" ><Functions label=\"DefaultChannelFunctions\" fdt:name=\"\" help=\"\"/></FDT>";
            return true;
        }

        // Can be overridden
        protected virtual bool HandleIFdtChannelActiveXInformation_GetChannelActiveXGuid(string functionCall, int functionId, ref string Guid)
        {
            // The default leaves the GUID empty; GetChannelActiveXProgId's default below does the
            // same for the ProgId.
            return false;
        }

        // Can be overridden
        protected virtual bool HandleIFdtChannelActiveXInformation_GetChannelActiveXProgId(string functionCall, int functionId, ref string ProgId)
        {
            return false;
        }

        // Can be overridden
        protected virtual bool HandleIFdtFunctionBlockData_GetFBInstanceData(string systemTag, ref string InstanceData)
        {
            // The defaults accept and leave the instance data empty.
            return true;
        }

        // Can be overridden
        protected virtual bool HandleIFdtFunctionBlockData_SelectFBInstance(string systemTag)
        {
            return true;
        }

        // Can be overridden
        protected virtual bool HandleIFdtCommunication_SequenceStart(string fieldbusFrame)
        {
            // The defaults for SequenceStart, SequenceEnd and SequenceBegin all refuse.
            if ( Tracer.IsEnabled ) { Tracer.TraceIn(); }
            if ( Tracer.IsEnabled ) { Tracer.TraceOut(); }

            return false;
        }

        // Can be overridden
        protected virtual bool HandleIFdtCommunication_SequenceEnd(string fieldbusFrame)
        {
            if ( Tracer.IsEnabled ) { Tracer.TraceIn(); }
            if ( Tracer.IsEnabled ) { Tracer.TraceOut(); }

            return false;
        }

        // Can be overridden
        protected virtual bool HandleIFdtCommunication_ConnectRequest(
            IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame)
        {
            // Converts the frame into connect info, then branches on the DTM state. ONLINE answers
            // at once through Handle_OnConnectResponse. COMMUNICATIONSET stores the request and
            // asks CommModule to start connecting. Every other state only stores it. A null
            // conversion result leaves the request refused. ConnectionResult later answers all
            // stored requests.
            if ( Tracer.IsEnabled ) { Tracer.TraceIn(); }
            bool bRetVal = false;

            // Convert fieldbus frame to CommInfo object
            // Accept valid frame in any FDT state
            BaseConnectInfo CInfo = XMLConverter.ConvertConnectRequest(callBack, invokeId, protocolId, fieldbusFrame);
            if ( CInfo != null )
            {
                // Object command is referenced at CInfo
                if (DTMModule.CurrentState == FDT_STATE.ONLINE) // Handled directly if we are in ONLINE state
                {

                    // bRetVal becomes true only if the response went out without an exception; a
                    // throwing response leaves the request refused.
                    try
                    {
                        // Direct response to dtm
                        Handle_OnConnectResponse(true, CInfo);
                        bRetVal = true; // accepted (handled)
                    }
                    catch (Exception ex)
                    {
                        Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, ex);
                    }
                    if (bRetVal)
                    {
                        if (Tracer.IsEnabled)
                        {
                            Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,"HandleIFdtCommunication_ConnectRequest: Handled and Accepted.");
                        }
                    }
                    else
                    {
                        if (Tracer.IsEnabled) { Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "HandleIFdtCommunication_ConnectRequest: Rejecting"); }
                    }
                }
                else if (DTMModule.CurrentState == FDT_STATE.COMMUNICATIONSET)
                {
                    // all "Going Online" activities must not block the GUI thread!
                    // Therefore start the going online trigger asynchonously and somewhere handle the error back if necessary
                    // Do what is needed to establish connection and make OnConnectResponse in higher layer,
                    // if connection was established successfully, else make OnConnectResponse with error
                    PendingConnectRequests.Add(invokeId, CInfo);
                    // The request is stored before CommModule.ConnectRequest, so ConnectionResult
                    // can find it when the result arrives. A refused start removes it again so no
                    // stale request is answered later. Hashtable.Add throws for an invoke id that
                    // is already pending, and ConnectRequest traces that and reports false.
                    bRetVal = CommModule.ConnectRequest();
                    if ( !bRetVal )
                    {
                        PendingConnectRequests.Remove(invokeId);
                        if ( Tracer.IsEnabled ) { Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "HandleIFdtCommunication_ConnectRequest: Rejecting (ConnectRequest in CommModule failed)"); }
                    }
                    else
                    {
                        if (Tracer.IsEnabled) { Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "HandleIFdtCommunication_ConnectRequest: Stored and Accepted. Triggering GoingOnline."); }
                    }
                }
                else
                {
                    if (Tracer.IsEnabled) { Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "HandleIFdtCommunication_ConnectRequest Stored and Accepted. Waiting for online state."); }

                    // store connect request in hashtable and handle later at state transition (GoingOnline function)
                    PendingConnectRequests.Add(invokeId, CInfo);

                    // Requests in states other than ONLINE and COMMUNICATIONSET are accepted and
                    // parked; they are answered only when ConnectionResult runs.
                    bRetVal = true;	// accepted (do not handle now, but store)
                }
            }

            if ( Tracer.IsEnabled ) { Tracer.TraceOut(); }
            return bRetVal;
        }

        // Can be overridden
        protected virtual bool HandleIFdtCommunication_SequenceBegin(string fieldbusFrame)
        {
            if ( Tracer.IsEnabled ) { Tracer.TraceIn(); }
            if ( Tracer.IsEnabled ) { Tracer.TraceOut(); }

            return false;
        }

        // Can be overridden
        protected virtual bool HandleIFdtCommunication_DisconnectRequest(string invokeId, string fieldbusFrame)
        {
            // Handled only while ONLINE. The CommRef named in the frame must be a registered link;
            // otherwise false is returned and no response is sent.
            if ( Tracer.IsEnabled ) { Tracer.TraceIn(); }

            bool bToReturn = false;

            if ( DTMModule.CurrentState == FDT_STATE.ONLINE )
            {
                // Find CommRef there
                string CommRef = XMLConverter.GetCommRefInDisconnect(fieldbusFrame);
                BaseConnectInfo CInfo = GetCommInfo(CommRef);
                
                // Overwriting OriginInvokeId in the stored link info makes the disconnect response
                // carry the disconnect's invoke id instead of the one from the original connect.
                if ( CInfo != null )
                {
                    // We've got to remember the invokeId
                    CInfo.OriginInvokeId = invokeId;
                    try
                    {
                        bToReturn = Handle_OnDisconnectResponse(true, CInfo);
                    }
                    catch (Exception ex)
                    {
                        Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.CHANNEL, ex);
                    }
                }
                else
                {
                    // No such CommRef registered
                    if ( Tracer.IsEnabled ) { Tracer.Error(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "HandleIFdtCommunication_DisconnectRequest: CommRef " + CommRef + " not found"); }
                }
            }
            else
            {
                if ( Tracer.IsEnabled ) { Tracer.Error(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "HandleIFdtCommunication_DisconnectRequest can't be handled because the DTM is not online"); }
            }

            if ( Tracer.IsEnabled )
            {
                Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.CHANNEL, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "HandleIFdtCommunication_DisconnectRequest returns " + bToReturn.ToString());
                Tracer.TraceOut();
            }
            return bToReturn;
        }

        // Can be overridden
        protected virtual void HandleIFdtCommunication_Abort(string fieldbusFrame)
        {
            // While ONLINE, drops the link named by the frame's CommRef without sending any
            // response to its callback. In other states, or for an unknown CommRef, it only
            // traces.
            if (Tracer.IsEnabled) { Tracer.TraceIn(); }

            if (DTMModule.CurrentState == FDT_STATE.ONLINE)
            {
                // Find CommRef there
                string CommRef = XMLConverter.GetCommRefInAbort(fieldbusFrame);
                BaseConnectInfo CInfo = GetCommInfo(CommRef);
                
                // Device DTM has got to destroy it
                if (CInfo != null)
                {
                    RemoveCommLink(CInfo.CommRef);
                    if (Tracer.IsEnabled) { Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "HandleIFdtCommunication_Abort: CommRef " + CommRef + " removed"); }
                }
                else
                {
                    if (Tracer.IsEnabled) { Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "HandleIFdtCommunication_Abort: CommRef " + CommRef + " not found"); }
                }
            }
            else
            {
                if (Tracer.IsEnabled) { Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "HandleIFdtCommunication_Abort can't be handled, because the DTM is not online"); }
            }

            if (Tracer.IsEnabled) { Tracer.TraceOut(); }
        }

        // Can be overridden
        // Return error if you dont support any protocols
        protected virtual bool HandleIFdtCommunication_GetSupportedProtocols(ref string Protocols)
        {
            // Builds one BusCategory with a "supported" CommunicationTypeEntry per configured
            // protocol. With protocols {P1, P2} the body holds two BusCategory elements,
            // busCategory="P1" and then busCategory="P2". With no protocols it is an empty
            // BusCategories element. It reports true in every case.
            string strFDT = "<?xml version=\"1.0\"?>";
            strFDT += _strXMLDTMProtocolsSchema;
            strFDT += "<fdt:BusCategories>";
            foreach (string _protocol in _SupportedProtocols)
            {
                strFDT += "<fdt:BusCategory busCategory=\"" + _protocol + "\">";
                strFDT += "<fdt:CommunicationTypeEntry communicationType=\"supported\" />";
                strFDT += "</fdt:BusCategory>";
            }
            strFDT += "</fdt:BusCategories>";
            strFDT += "</FDT>";

            Protocols = strFDT;
            return true;
        }

		// Can be overridden
		protected virtual bool HandleIFdtCommunication_TransactionRequest(string invokeId, string fieldbusFrame)
		{
			// The default accepts without doing anything. In async mode this is also what runs on
			// the worker thread.
			return true;
		}
        protected virtual bool HandleNewIFdtCommunication_TransactionRequest(string invokeId, string fieldbusFrame)
        {
            // The acceptance check used only in async mode, before queuing; the default accepts
            // every request.
            return true;
        }
        #endregion

        // Called from Comm for all pending connect requests on transition to online
        internal void ConnectionResult(bool bResult)
        {
            // Answers every parked connect request with the same result, so on success each one
            // gets its link registered. Overrides of Handle_OnConnectResponse must not add to or
            // remove from PendingConnectRequests, because the table is being enumerated here. The
            // null check covers calls that arrive after Dispose.
            if (Tracer.IsEnabled) { Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "Channel: Got connection result (" + bResult.ToString() + ")"); }

            if (PendingConnectRequests != null)
            {
                foreach (DictionaryEntry entry in PendingConnectRequests)
                {
                    BaseConnectInfo CInfo = (BaseConnectInfo)entry.Value;
                    if (Tracer.IsEnabled) { Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "Channel: Handle " + CInfo.OriginInvokeId); }
                    Handle_OnConnectResponse(bResult, CInfo);
                }
                // The table is emptied after the loop rather than entry by entry, since changing a
                // Hashtable while enumerating it throws.
                PendingConnectRequests.Clear();
            }
        }

        // Called from GoingOnline (gooffline, abort, disconnect)
        protected virtual bool Handle_OnConnectResponse(bool bResult, BaseConnectInfo CInfo)
        {
            // On success the link is registered under CInfo.CommRef before the host is answered,
            // so GetCommInfo already finds it when the callback fires. A CommRef that is already
            // registered makes Hashtable.Add throw before any response is sent. A failure is
            // answered without registering. Returns true whenever it completes.
            if (bResult)
            {
                if ( Tracer.IsEnabled ) { Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "Channel: Added CommLink " + CInfo.CommRef); }
                //Add the new link to the list of open links
                AddCommLink(CInfo.CommRef, CInfo);
            }

            // The response frame is built for failures too, so every request passed here gets an
            // OnConnectResponse.
            string strFbFrame = XMLConverter.ConvertConnectResponse(bResult, CInfo);
            if ( Tracer.IsEnabled ) 
            { 
                Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "Channel: OnConnectResponse " + CInfo.OriginInvokeId);
                Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.AVERAGED, strFbFrame);
            }
            // Return result to callback
            CInfo.Callback.OnConnectResponse(CInfo.OriginInvokeId, strFbFrame);

            return true;
        }

        // Called from GoingOnline (gooffline, abort, disconnect)
        protected virtual bool Handle_OnDisconnectResponse(bool bResult, BaseConnectInfo CInfo)
        {
            // On success the link is removed first, then the callback is answered with a frame
            // built from the result. Hashtable.Remove ignores a CommRef that is not registered.
            if (bResult)
            {
                if ( Tracer.IsEnabled ) { Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "Channel: Removed CommLink " + CInfo.CommRef); }
                RemoveCommLink(CInfo.CommRef);
            }

            if ( Tracer.IsEnabled ) { Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "Channel: OnDisconnectResponse " + CInfo.OriginInvokeId); }
            // Return result to callback
            CInfo.Callback.OnDisconnectResponse(CInfo.OriginInvokeId, XMLConverter.ConvertDisconnectResponse(bResult, CInfo));
            return true;
        }

        /// <summary>
        /// Reflects only the sub-topology scan in ActiveScan; an outstanding IFdtChannelScan
        /// request does not count.
        /// </summary>
        public bool IsScanning() { return ActiveScan != null && ActiveScan != string.Empty; }

        // executed in another thread
        private bool PerformTransactionRequest(string invokeId, string fieldbusFrame)
        {
            // Bridges the queued delegate to the regular transaction handler. Its return value is
            // not seen by TransactionRequest, which has already returned.
            return HandleIFdtCommunication_TransactionRequest(invokeId, fieldbusFrame);
        }

        // executed in another thread
        private bool PerformAsyncConnectRequest(string invokeId, string fieldbusFrame)
        {
            // Forwards to the same transaction handler as PerformTransactionRequest.
            return HandleIFdtCommunication_TransactionRequest(invokeId, fieldbusFrame);
        }        

        // internal function (not part of DTMs IDTM implementation)
        // called by dtm when a response is available (e.g. comm, hartmodem, ...)
        public virtual void OnScanResponse(string strDocument)
        {
			// The observer must respond always!
			DTMModule.Events.OnScanResponse(ActiveScan, strDocument);
            // The slot is cleared after the event, so the event carries the id of the scan being
            // answered. A call with no scan pending fires the event with an empty id.
            ActiveScan = "";
        }

        /// <summary>
        /// Answers the outstanding IFdtChannelScan request, if there is one. The id is taken and
        /// cleared in one locked step, so when two responses race only one forwards its document
        /// and returns true; the other finds an empty slot and returns false.
        /// </summary>
        public virtual bool IFdtChannelScanOnScanResponse(string strDocument)
        {
            bool retval = false;

            string tmpInvokeId = "";
            lock (m_IFdtChannelScanInvokeIdLock)
            {
                tmpInvokeId = IFdtChannelScanInvokeId;
                IFdtChannelScanInvokeId = "";
            }

            if (tmpInvokeId != "")
            {
                IFdtChannelScanOnScanResponse(tmpInvokeId, strDocument);
                retval = true;
            }

            return retval;
        }

        private void IFdtChannelScanOnScanResponse(string invokeid, string strDocument)
        {
            // Sends through the DTM's scan events, not the sub-topology events that OnScanResponse
            // uses.
            DTMModule.ScanEvents.OnScanResponse(invokeid, strDocument);
        }

        protected void AddCommLink(string CommRef, BaseConnectInfo CInfo)
        {
            // Hashtable.Add throws ArgumentException for a CommRef that is already open, so each
            // CommRef holds at most one link.
            _ChildDTMs.Add(CommRef, CInfo);
        }

        protected void RemoveCommLink(string CommRef)
        {
            // Removing a CommRef that is not open does nothing.
            _ChildDTMs.Remove(CommRef);
        }

        public int NumCommLinks()
        {
            int iCount = 0;
            if (_ChildDTMs != null)
                iCount = _ChildDTMs.Count;
            return iCount;
        }

        protected IFdtCommunicationEvents GetCommCallback(string CommRef)
        {
            // Returns null for an unknown CommRef instead of throwing. GetCommInfo below uses the
            // same lookup but returns the whole connect info.
            if (!_ChildDTMs.Contains(CommRef)) { return null; }
            return ((BaseConnectInfo)_ChildDTMs[CommRef]).Callback;
        }

        protected BaseConnectInfo GetCommInfo(string CommRef)
        {
            if (!_ChildDTMs.Contains(CommRef)) { return null; }
            return (BaseConnectInfo)_ChildDTMs[CommRef];
        }

        /// <summary>
        /// Aborts every open link. Each link gets OnAbort with its CommRef even if its handler
        /// threw, and the live table is cleared at the end. An exception from OnAbort itself is not
        /// caught, so it stops the loop before the clear.
        /// </summary>
        public void AbortAllCommLinks()
        {
            Hashtable CommCbHashClone;

            // The loop walks a clone so Handle_AbortCommLink may remove entries from _ChildDTMs
            // without breaking the enumeration. Hashtable.Clone copies only the table, so the
            // BaseConnectInfo values are shared.
            CommCbHashClone = (Hashtable)_ChildDTMs.Clone();
            foreach (DictionaryEntry entry in CommCbHashClone)
            {
                // First handle this CommInfo ...
                BaseConnectInfo CInfo = (BaseConnectInfo)entry.Value;
                try
                {
                    Handle_AbortCommLink((string)entry.Key, (BaseConnectInfo)entry.Value);
                }
                catch (Exception ex)
                {
                    Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.CHANNEL, ex);
                }
                // ... finally fire the Abort event
                CInfo.Callback.OnAbort((string)entry.Key);
            }
            CommCbHashClone.Clear();
            _ChildDTMs.Clear();
        }

        /// <summary>
        /// Per-link hook that AbortAllCommLinks calls before telling the callback; the default does
        /// nothing.
        /// </summary>
        public virtual void Handle_AbortCommLink(string strCommRef, BaseConnectInfo CInfo)
        {
        }

        // Empty implementations to make overriding optional

        public virtual bool OnConnectResponse(BaseTransactionInfo TInfo)
        {
            // These ITransactionCallback defaults report that nothing was handled; derived
            // channels override the ones they need.
            return false;
        }

        public virtual void OnTransactionResponse(BaseTransactionInfo TInfo)
        {
        }

        public virtual void OnTransactionBlockStateChange(TransactionBlock TBlock, TBLOCK_STATE blockState)
        {
        }

        public virtual bool OnDisconnectResponse(BaseTransactionInfo TInfo)
        {
            return false;
        }

        public virtual bool OnAbort(BaseTransactionInfo TInfo)
        {
            return false;
        }

        /// <summary>
        /// Case-insensitive membership test against the constructor's protocol list: with {"P1"},
        /// the argument "p1" is upper-cased to "P1" and matches. A null argument throws from
        /// ToUpper.
        /// </summary>
        public bool SupportsProtocol(string strProtocolId)
        {
            bool bSupported = false;

            strProtocolId = strProtocolId.ToUpper();
            foreach (string _protocol in _SupportedProtocols)
            {
                if (strProtocolId == _protocol.ToUpper())
                {
                    bSupported = true;
                    break;
                }
            }

            return bSupported;
        }

        /// <summary>
        /// Static helper that writes a protocols document with a single bus category and no
        /// CommunicationTypeEntry, unlike the per-protocol document of
        /// HandleIFdtCommunication_GetSupportedProtocols.
        /// </summary>
        public static void BuildDTMSupportedProtocolFrame(string strBusCategory, ref string strSupportedProtocol)
        {
            strSupportedProtocol = "<?xml version=\"1.0\"?><FDT xmlns=\"x-schema:DTMProtocolsSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><fdt:BusCategories><fdt:BusCategory busCategory=\""
                                 + strBusCategory + "\"/></fdt:BusCategories></FDT>";
        }

        /// <summary>
        /// IFdtChannelScan entry point, accepted only in COMMUNICATIONSET, GOINGONLINE,
        /// ONLINE_VALIDATING and ONLINE, without the CONFIGURED exception of the sub-topology scan.
        /// The new id replaces the old one under the lock. A replaced id is answered with an empty
        /// FDT document so its requester still gets a response.
        /// </summary>
        public bool ScanRequest(string invokeId, string request)
        {
            bool retval = false;

            // handlers must be registered when in COMMUNICATIONSET state
            if (DTMModule.CurrentState == FDT_STATE.COMMUNICATIONSET || DTMModule.CurrentState == FDT_STATE.GOINGONLINE 
                || DTMModule.CurrentState == FDT_STATE.ONLINE_VALIDATING || DTMModule.CurrentState == FDT_STATE.ONLINE)
            {
                string tmpInvokeId = "";
                lock (m_IFdtChannelScanInvokeIdLock)
                {
                    tmpInvokeId = IFdtChannelScanInvokeId;
                    IFdtChannelScanInvokeId = invokeId;
                }

                if (tmpInvokeId != "")
                {
                    if (Tracer.IsEnabled)
                    {
                        Tracer.Error(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "IFdtChannelScan->ScanRequest by Frame, while old request was not responded!");
                        Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "Old ScanRequest discarded!");
                    }

                    // Sending empty response here...
                    IFdtChannelScanOnScanResponse(tmpInvokeId, "<?xml version=\"1.0\" ?><FDT></FDT>");
                }

                try
                {
                    retval = HandleIFdtChannelScan_ScanRequest(invokeId, request);
                }
                catch (Exception e)
                {
                    Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, e);
                }

                // If the handler refuses or throws, the slot is emptied again. This clears
                // whatever id is stored at that moment, without comparing it to invokeId.
                if (!retval)
                {
                    lock (m_IFdtChannelScanInvokeIdLock)
                    {
                        IFdtChannelScanInvokeId = "";
                    }
                }
            }
            else if (Tracer.IsEnabled)
            {
                Tracer.Error(GenericBase.Tracer.TRACE_MODULE.CHANNEL, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "ScanRequest rejected due to wrong FDT state");
            }

            return retval;
        }

        /// <summary>
        /// Forwards cancellation only for the currently outstanding IFdtChannelScan id; an empty or
        /// different id returns false without calling the handler. The id is read here without
        /// taking the lock, and the slot is not cleared, so a later scan response still goes
        /// through IFdtChannelScanOnScanResponse.
        /// </summary>
        public bool CancelAction(string invokeId)
        {
            bool retVal = false;

            if (invokeId != "" && invokeId == IFdtChannelScanInvokeId)
            {
                retVal = HandleIFdtChannelScan_CancelAction(invokeId);
            }
            return retVal;
        }
    }
}
