/*
 * Device-side communication base that builds the connect-validation, upload and download
 * transaction queues from the command lists of the DTM's BaseBo business object. The XML converter
 * and the ConnectValidator come from the subclass's GetCommunicationHelpers. That method is called
 * once, on the first RUNNING state after OnInitialized subscribes to state changes, and until then
 * GetValidationTransactions reports false. After a successful validation, every connect command is
 * read again and the subclass is told through OnConnectValidateFinished. Online upload or download
 * requests that fail raise a localized error message through the DTM events.
 */
using System;
using System.Collections;
using GenericBase.Communication;
using FdtBase.BusinessObject;
using GenericBase.BaseClasses;
using FdtBase.Cmds;
using FdtBase.General;
using System.Runtime.InteropServices;
using GenericBase.FdtStateMachine;
using GenericBase.Tracer;

namespace FdtBase.Communication
{
    [ComVisible(false)]
    public abstract class DeviceComm : CWBaseDeviceComm
    {
        /// <summary>
        /// Null before the first RUNNING state, after OnRelease, and whenever the subclass supplies
        /// no validator.
        /// </summary>
        private ConnectValidator m_ConnectValidator;
        /// <summary>
        /// Guards GetCommunicationHelpers, so later RUNNING states keep the first converter and
        /// validator.
        /// </summary>
        private bool m_RunningStateReached;

        protected DeviceComm()
            : base(false)
        { }
        protected abstract void GetCommunicationHelpers(out CWBaseXMLConverter xmlconverter, out ConnectValidator connectvalidator);
        /// <summary>
        /// Detaches and disposes the validator before the base release; the null check makes a
        /// repeated call skip this part.
        /// </summary>
        protected override void OnRelease()
        {
            try
            {
                this.Tracer.TraceIn();
                if (this.m_ConnectValidator != null)
                {
                    this.m_ConnectValidator.ValidateFinished -= new DelegateValidateFinished(ConnectValidator_ValidateFinished);
                    this.m_ConnectValidator.Dispose();
                    this.m_ConnectValidator = null;
                }
                base.OnRelease();
                this.Tracer.TraceOut();
            }
            catch (Exception e)
            {
                this.Tracer.Exception(TRACE_MODULE.DTM1, e);
            }
        }
        /// <summary>
        /// Write-only private wrapper through which the RUNNING handler assigns the base converter.
        /// </summary>
        private CWBaseXMLConverter SetXMLConverter
        {
            set
            {
                base.SetXMLConverter = value;
            }
        }
        /// <summary>
        /// Returning false with the ref arguments unchanged tells the base there is nothing to
        /// validate; otherwise the validator supplies both the queue and the callback for its
        /// responses.
        /// </summary>
        protected override bool GetValidationTransactions(ref TransactionQueue TValidation, ref ITransactionCallback TCallback)
        {
            bool retValue = false;

            try
            {
                this.Tracer.TraceIn();
                if (this.m_ConnectValidator != null)
                {
                    TValidation = this.m_ConnectValidator.GetValidationTransactions();
                    TCallback = this.m_ConnectValidator;
                    retValue = true;
                }
                this.Tracer.TraceOut();
            }
            catch (Exception e)
            {
                this.Tracer.Exception(TRACE_MODULE.DTM1, e);
            }
            return retValue;
        }
        /// <summary>
        /// The callback is the BOModule cast with as, so it is null when the business object is not
        /// a BaseBo.
        /// </summary>
        protected override void GetUploadTransactions(ref TransactionQueue TUpload, ref ITransactionCallback TCallback)
        {
            TUpload = this.GetUploadTransactions();
            TCallback = this.BOModule as BaseBo;
        }
        /// <summary>
        /// BOModule must be a BaseBo; otherwise reading the lists throws. Upload reads come first,
        /// marked UPLOAD. Connect-command reads follow and keep the type GetReadTransaction
        /// gave them. For example, 3 upload and 2 connect commands give 5 transactions, the first 3
        /// marked UPLOAD.
        /// </summary>
        public TransactionQueue GetUploadTransactions()
        {
            TransactionQueue retValue = new TransactionQueue();
            string devicecommreference = this.CommunicationReference;
            BaseBo boModule = this.BOModule as BaseBo;

            ArrayList UploadCmdList = boModule.UploadCmdList;
            ArrayList ConnectCmdList = boModule.ConnectCmdList;

            for (int i = 0; i < UploadCmdList.Count; i++)
            {
                BaseTransactionInfo readtransaction = ((BaseCmd)UploadCmdList[i]).GetReadTransaction(devicecommreference);
                readtransaction.Type = TRANSACTION_TYPE.UPLOAD;
                retValue.Enqueue(readtransaction);
            }
            for (int i = 0; i < ConnectCmdList.Count; i++)
            {
                BaseTransactionInfo readtransaction = ((BaseCmd)ConnectCmdList[i]).GetReadTransaction(devicecommreference);
                retValue.Enqueue(readtransaction);
            }
            return retValue;
        }
        /// <summary>
        /// Only commands with DownloadSupported are written, each marked DOWNLOAD.
        /// Connect-command reads always follow the writes. For example, 4 download commands with
        /// one unsupported, plus 2 connect commands, give 3 writes then 2 reads.
        /// </summary>
        protected override void GetDownloadTransactions(ref TransactionQueue TDownload, ref ITransactionCallback TCallback)
        {
            string devicecommreference = this.CommunicationReference;
            BaseBo boModule = this.BOModule as BaseBo;

            ArrayList DownloadCmdList = boModule.DownloadCmdList;
            ArrayList ConnectCmdList = boModule.ConnectCmdList;

            TDownload = new TransactionQueue();
            
            for (int i = 0; i < DownloadCmdList.Count; i++)
            {
                BaseCmd cmd = (BaseCmd)DownloadCmdList[i];
                if (cmd.DownloadSupported)
                {
                    BaseTransactionInfo writetransaction = cmd.GetWriteTransaction(devicecommreference);
                    writetransaction.Type = TRANSACTION_TYPE.DOWNLOAD;
                    TDownload.Enqueue(writetransaction);
                }
            }
            for (int i = 0; i < ConnectCmdList.Count; i++)
            {
                BaseTransactionInfo readtransaction = ((BaseCmd)ConnectCmdList[i]).GetReadTransaction(devicecommreference);
                TDownload.Enqueue(readtransaction);
            }
            // The business object receives the responses for both the writes and the follow-up
            // connect reads.
            TCallback = boModule;
        }
        /// <summary>
        /// This subscription is what later lets the first RUNNING state create the helpers; without
        /// it, no converter or validator is ever set.
        /// </summary>
        protected override void OnInitialized()
        {
            try
            {
                this.Tracer.TraceIn();
                base.OnInitialized();
                this.DTMModule.Delegates.DelegateStateChanged += new DelegateStateChanged(OnStateChange);
                this.Tracer.TraceOut();
            }
            catch (Exception e)
            {
                this.Tracer.Exception(TRACE_MODULE.DTM1, e);
            }
        }

        private void OnStateChange(GenericBase.BaseClasses.FDT_STATE oldState, GenericBase.BaseClasses.FDT_STATE newState)
        {
            try
            {
                this.Tracer.TraceIn();
                if (newState == FDT_STATE.RUNNING)
                {
                    if (!this.m_RunningStateReached)
                    {
                        // this must be called the ifrst time the device reaches the RUNNING state
                        // this cannot be done during Create method because at this time no valid reference to device DTM is available
                        this.m_RunningStateReached = true;
                        this.GetCommunicationHelpers(out CWBaseXMLConverter xmlconverter, out ConnectValidator connectvalidator);
                        this.SetXMLConverter = xmlconverter;
                        this.m_ConnectValidator = connectvalidator;
                        // The subclass may supply no validator; then no handler is attached and
                        // validation stays unavailable.
                        if (this.m_ConnectValidator != null)
                        {
                            this.m_ConnectValidator.ValidateFinished += new DelegateValidateFinished(ConnectValidator_ValidateFinished);
                        }
                    }
                }
                this.Tracer.TraceOut();
            }
            catch (Exception e)
            {
                this.Tracer.Exception(TRACE_MODULE.DTM1, e);
            }
        }
        /// <summary>
        /// The base's result is returned unchanged. Only when the base refuses the request is a
        /// GetLabel text for the MsgReadError key, with NO CONNECTION passed along, raised as an
        /// error message.
        /// </summary>
        protected override bool HandleIDtmOnlineParameter_UploadRequest(string invokeId, string parameterPath)
        {
            bool success = false;

            try
            {
                this.Tracer.TraceIn();
                success = base.HandleIDtmOnlineParameter_UploadRequest(invokeId, parameterPath);
                if (!success)
                {
                    string msg = ToolFunctions.GetLabel(this.DTMModule.Resource, "FdtBase", "MsgReadError", "",
                                            "NO CONNECTION", true);
                    this.DTMModule.Events.OnErrorMessage(msg);
                }
                this.Tracer.TraceOut();
            }
            catch (Exception e)
            {
                this.Tracer.Exception(TRACE_MODULE.DTM1, e);
            }
            return success;
        }
        /// <summary>
        /// Uses the same MsgReadError key as a refused request but passes START FAILED instead of
        /// NO CONNECTION, so the two failures give different texts.
        /// </summary>
        protected override void HandleIDtmOnlineParameter_UploadRequestFailed(string invokeId, string parameterPath)
        {
            try
            {
                this.Tracer.TraceIn();
                string msg = ToolFunctions.GetLabel(this.DTMModule.Resource, "FdtBase", "MsgReadError", "",
                                            "START FAILED", true);
                this.DTMModule.Events.OnErrorMessage(msg);
                this.Tracer.TraceOut();
            }
            catch (Exception e)
            {
                this.Tracer.Exception(TRACE_MODULE.DTM1, e);
            }
        }
        /// <summary>
        /// Write-side twin of the upload handler, using the MsgWriteError key.
        /// </summary>
        protected override bool HandleIDtmOnlineParameter_DownloadRequest(string invokeId, string parameterPath)
        {
            bool success = false;
            try
            {
                this.Tracer.TraceIn();
                success = base.HandleIDtmOnlineParameter_DownloadRequest(invokeId, parameterPath);
                if (!success)
                {
                    string msg = ToolFunctions.GetLabel(this.DTMModule.Resource, "FdtBase", "MsgWriteError", "",
                                            "NO CONNECTION", true);
                    this.DTMModule.Events.OnErrorMessage(msg);
                }
                this.Tracer.TraceOut();
            }
            catch (Exception e)
            {
                this.Tracer.Exception(TRACE_MODULE.DTM1, e);
            }
            return success;
        }
        /// <summary>
        /// Same pattern as the read-side failure handler, with MsgWriteError and START FAILED.
        /// </summary>
        protected override void HandleIDtmOnlineParameter_DownloadRequestFailed(string invokeId, string parameterPath)
        {
            try
            {
                this.Tracer.TraceIn();
                string msg = ToolFunctions.GetLabel(this.DTMModule.Resource, "FdtBase", "MsgWriteError", "",
                                            "START FAILED", true);
                this.DTMModule.Events.OnErrorMessage(msg);
                this.Tracer.TraceOut();
            }
            catch (Exception e)
            {
                this.Tracer.Exception(TRACE_MODULE.DTM1, e);
            }
        }
        /// <summary>
        /// Hook for subclasses, called after any re-read of the connect commands has been queued;
        /// it is empty by default.
        /// </summary>
        protected virtual void OnConnectValidateFinished(bool success)
        {}
        public ConnectValidator ConnectValidator
        {
            get { return this.m_ConnectValidator; }
        }

        /// <summary>
        /// On success, queues one read per connect command with the BaseBo as callback; on failure,
        /// nothing is read. The subclass hook runs in both cases.
        /// </summary>
        private void ConnectValidator_ValidateFinished(object source, bool success)
        {
            if (success)
            {
                BaseBo bo = this.BOModule as BaseBo;
                foreach (BaseCmd cmd in bo.ConnectCmdList)
                {
                    this.TransactionRequest(cmd.GetReadTransaction(this.CommunicationReference), bo);
                }
            }
            this.OnConnectValidateFinished(success);
        }
    }
}
