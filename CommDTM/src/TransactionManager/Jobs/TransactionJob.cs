/*
 * Runs one HART pass-through transaction as an asynchronous job. It builds the request frame,
 * subscribes to the master client's MessageReceived, sends the frame, and waits on a response
 * event, an abort event and a cancel event, with a timeout taken from the port options. The
 * handler stores the response in the transaction info, and HandleWaitResult turns whichever event
 * ended the wait into the return value. Every outcome is serialized into a TransactionLog and
 * written to offline dataset item 45. The caller's response callback then receives the same
 * transaction info whether or not the transaction succeeded.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CommDTM.Extensions;
using CommDTM.Helpers;
using CommDTM.TransactionManager.HART;
using GenericBase.BaseClasses;
using GenericBase.Communication;
using HartMaster.Client;

namespace CommDTM.TransactionManager.Jobs
{
    sealed class TransactionJob :AsyncJobBase
    {
        private HARTTransactionInfo TransactionInfo { get; }

        private readonly IHartMasterClient MasterClient;
        
        /// <summary>
        /// Auto-reset events, which stay signalled until a wait consumes them, so an Abort or
        /// Cancel that comes before the wait starts still ends that wait at once.
        /// </summary>
        private readonly AutoResetEvent abortAutoResetEvent = new AutoResetEvent(false);
        
        private readonly AutoResetEvent cancelAutoResetEvent = new AutoResetEvent(false);
        
        /// <summary>
        /// These three values must match the order of the handle array passed to WaitAny in
        /// ExecuteHartCommand.
        /// </summary>
        private const int TRANSACTION_RESPONSE = 0;
        
        private const int ABORT_TRANSACTION = 1;
        
        private const int CANCEL_TRANSACTION = 2;

        private FdtBase.Job.OnTransactionResponseDelegate OnTransactionResponse { get; }

        public TransactionJob(HARTTransactionInfo transInfo, FdtBase.Job.OnTransactionResponseDelegate onTransactionResponse, DtmMain dtmMain) :
            base(3,
            "TransactionJob",
            (asyncJob, sync) => (asyncJob as TransactionJob)?.ExecuteTransaction() == true, dtmMain)
        {
            MasterClient = CommModule.MasterClient;
            TransactionInfo = transInfo;
            OnTransactionResponse = onTransactionResponse;
        }

        private bool ExecuteTransaction()
        {
            bool ret = ExecuteHartCommand(TransactionInfo);
            // Called on every outcome, after CommError and the response data have been set, so the
            // callback can tell success from failure.
            OnTransactionResponse(TransactionInfo);
            return ret;
           
        }

        public void Abort()
        {
            breakeByCaller();
            abortAutoResetEvent.Set();
        }

        public void Cancel()
        {
            cancelAutoResetEvent.Set();
        }

        /// <summary>
        /// Executes a HART-Pass through command.
        /// </summary>
        /// <returns>True when command succeeded otherwise false.</returns>
        private bool ExecuteHartCommand(HARTTransactionInfo transactionInfo)
        {
            List<byte> hartFrame;
            try
            {
                 hartFrame = transactionInfo.BuildHartRequestPdu();
            }
            catch (Exception e)
            {
                // The frame could not be built, so the log entry carries a null request frame,
                // which CreateBaseTransactionLog accepts.
                SetError(AsyncJobErrorState.TransactionFailed, e.Message);
                var errorTrx = CreateBaseTransactionLog(transactionInfo, null);
                errorTrx.Error = ErrorCode.CommunicationError;
                errorTrx.Description = e.Message;
                AddLogItem(errorTrx);
                return false;
            }

            bool success = false;
            // A fresh event per call that the handler signals once a USER response has been
            // processed.
            var communicationFinished = new AutoResetEvent(false);
            
            EventHandler<HartMasterMessageEventArgs> messageReceivedHandler = (s, e) =>
            {
                // Messages for other pipe commands neither count as the response nor end the wait.
                if (e.Command != PipeCommand.USER)
                {
                    return;
                }

                // Written on the event thread and read after WaitAny returns; on timeout, abort or
                // cancel it keeps its false starting value.
                success = e.Success;
                var trx = CreateBaseTransactionLog(transactionInfo, hartFrame);

                if (success)
                {
                    transactionInfo.SetResponseData(e.Payload);
                    transactionInfo.CommError = COMMUNICATION_ERROR.NONE;
                    trx.HartFrameResponseData = e.Payload;
                    trx.ResponseData = transactionInfo.DataResponse;
                    trx.State = new byte[] { (byte)transactionInfo.CommandResponse, transactionInfo.DeviceStatus };
                    trx.Error = ErrorCode.Success;
                    trx.Description = "success";
                }
                else
                {
                    SetError(AsyncJobErrorState.TransactionFailed, $"Transaction failed: {e.Status}");

                    // A response-code error maps to DTM_SPECIFIC; an offline device and every
                    // other status map to NO_CONNECTION.
                    switch (e.Status)
                    {
                        case ErrorCode.ResponseCodeError:
                            transactionInfo.CommError = COMMUNICATION_ERROR.DTM_SPECIFIC;
                            break;
                        case ErrorCode.PolledDeviceOffline:
                            transactionInfo.CommError = COMMUNICATION_ERROR.NO_CONNECTION;
                            break;
                        default:
                            transactionInfo.CommError = COMMUNICATION_ERROR.NO_CONNECTION;
                            break;
                    }

                    trx.Error = e.Status;
                    trx.Description = $"Transaction failed: {e.Status}";
                }

                AddLogItem(trx);

                try
                {
                    // A late response may arrive after a timeout, abort or cancel, when the
                    // finally block has already closed this event; that case is ignored.
                    communicationFinished.Set();
                }
                catch (ObjectDisposedException)
                {
                }
            };
            int waitResult;
            try
            {
                // Subscribing before sending keeps a fast response from arriving before anyone
                // listens.
                MasterClient.MessageReceived += messageReceivedHandler;

                // Example: TimeoutMilliseconds 1000 and Retries 3 give 1000 * (3 + 2) = 5000 ms.
                int millisecondsTimeout = MasterClient.PortOptions.TimeoutMilliseconds * (MasterClient.PortOptions.Retries + 2);
                MasterClient.SendHartFrame(hartFrame.ToArray());
                // Returns the index of the first signalled handle, or WaitHandle.WaitTimeout on
                // timeout, which HandleWaitResult sends to its default case.
                waitResult = WaitHandle.WaitAny(new WaitHandle[] {communicationFinished, abortAutoResetEvent,cancelAutoResetEvent}, millisecondsTimeout);
            }
            catch (Exception e)
            {
                SetError(AsyncJobErrorState.TransactionFailed, e.Message);
                // Subscribing or sending failed, so the device counts as unreachable; the finally
                // block still unsubscribes and closes the event.
                transactionInfo.CommError = COMMUNICATION_ERROR.NO_CONNECTION;
                var trx = CreateBaseTransactionLog(transactionInfo, hartFrame);
                trx.Error = ErrorCode.CommunicationError;
                trx.Description = e.Message;
                AddLogItem(trx);
                return false;
            }
            finally
            {
                // The handler is unsubscribed on every path so that later USER messages are not
                // logged against this transaction. With no master client, nothing was subscribed.
                if (MasterClient != null)
                {
                    MasterClient.MessageReceived -= messageReceivedHandler;
                }
                communicationFinished.Close();
            }

            return HandleWaitResult(waitResult, transactionInfo, hartFrame, success);
        }

        private bool HandleWaitResult(int waitResult, HARTTransactionInfo transactionInfo, List<byte> hartFrame, bool success)
        {
            switch (waitResult)
            {
                case TRANSACTION_RESPONSE:
                    return success;
                case ABORT_TRANSACTION:
                    return HandleAbortOrCancel(transactionInfo, hartFrame, true);
                case CANCEL_TRANSACTION:
                    return HandleAbortOrCancel(transactionInfo, hartFrame, false);
                default:
                    // Reached on timeout, because WaitTimeout matches none of the three indexes.
                    string error = "Unknown";
                    SetError(AsyncJobErrorState.Unknown, error);
                    transactionInfo.CommError = COMMUNICATION_ERROR.NO_CONNECTION;
                    return false;
            }
        }

        private bool HandleAbortOrCancel(HARTTransactionInfo transactionInfo, List<byte> hartFrame, bool isAbort)
        {
            string error = isAbort ? "Job aborted by user" : "Job canceled";
            SetError(isAbort ? AsyncJobErrorState.JobAbortedByUser : AsyncJobErrorState.JobCanceled, error);
            // An abort reports UNKNOWN_ERROR and a cancel reports DTM_SPECIFIC, while both log
            // CommunicationError.
            transactionInfo.CommError = isAbort ? COMMUNICATION_ERROR.UNKNOWN_ERROR : COMMUNICATION_ERROR.DTM_SPECIFIC;

            var trx = CreateBaseTransactionLog(transactionInfo, hartFrame);
            trx.Error = ErrorCode.CommunicationError;
            trx.Description = error;
            AddLogItem(trx);
            return false;
        }

        private TransactionLog CreateBaseTransactionLog(HARTTransactionInfo transactionInfo, List<byte> hartFrame)
        {
            // HartAddress is the long address when the context is a HartConnectInfo that has one;
            // otherwise it is a single byte with the short address, or 0 for another context type.
            var baseTrx = new TransactionLog
            {
                InvokeID = transactionInfo.ContextInfo.OriginInvokeId,
                HartAddress = (transactionInfo.ContextInfo as HartConnectInfo)?.LongAddress ?? new byte[] { (transactionInfo.ContextInfo as HartConnectInfo)?.ShortAddress ?? 0 },
                Cmd = (byte)transactionInfo.Command,
                HartFrameRequestData = hartFrame?.ToArray(),
                RequestData = transactionInfo.DataRequest,
                IsPrimaryMaster = MasterClient?.PortOptions.Role == MasterRole.Primary
            };

            return baseTrx;
        }

        private void AddLogItem(TransactionLog commItem)
        {
            string serializedMessage = DtmSerialization.Serialize(commItem);
            // The log is stored as a serialized string in item 45 of the OFFLINE dataset.
            CommModule.BOModule.WriteValue(DATASET.OFFLINE, 45, serializedMessage);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The events are closed only on explicit disposal; the finalizer path leaves them
                // alone.
                abortAutoResetEvent?.Close();
                cancelAutoResetEvent?.Close();
            }

            base.Dispose(disposing);
        }
    }
}
