/*
 * Gateway variant of the device DTM: it overrides CWCommDTM's SetCommunication so that only a
 * non-null channel is accepted and stored. It adds the same communication callbacks and
 * online-parameter handling. Callbacks go to CommModule as CWBaseCommFDTCommEvents. Upload and
 * download run a state check, then the dataset lock, then a started event, then the comm module
 * dialog. If the dialog does not open, they raise a cancelled event and unlock.
 */
#region INCLUDES
using System;

using JobManagement;
using Jigfdt.Fdt100;

using GenericBase.BaseClasses;
using GenericBase.Communication;
using GenericBase.Tracer;
#endregion

// Namespace
namespace GenericBase.FdtStateMachine
{
    public abstract class CWGatewayDTM : CWCommDTM, IFdtCommunicationEvents, IDtmOnlineParameter
    {
        public CWGatewayDTM()
        {
        }

        /// <summary>
        ///  IDtm::SetCommunication
        /// </summary>
        protected override bool HandleIDtm_SetCommunication(IFdtCommunication communication)
        {
            bool bGoOnline = false;
            // Returns false for null here, whereas the CWCommDTM base returns true for null; a
            // non-null channel is kept in FdtCommunication.
            if (communication != null)
            {
                FdtCommunication = communication;
                bGoOnline = true;
            }
            return bGoOnline;
        }
        #region IFdtCommunicationEvents Members

        /// <summary>
        /// Each callback throws InvalidCastException when CommModule does not derive from or
        /// implement CWBaseCommFDTCommEvents.
        /// </summary>
        public void OnConnectResponse(string invokeId, string response)
        {
            ((CWBaseCommFDTCommEvents)CommModule).OnConnectResponse(invokeId, response);
        }

        public void OnTransactionResponse(string invokeId, string response)
        {
            ((CWBaseCommFDTCommEvents)CommModule).OnTransactionResponse(invokeId, response);
        }

        public void OnDisconnectResponse(string invokeId, string response)
        {
            ((CWBaseCommFDTCommEvents)CommModule).OnDisconnectResponse(invokeId, response);
        }

        public void OnAbort(string communicationReference)
        {
            ((CWBaseCommFDTCommEvents)CommModule).OnAbort(communicationReference);
        }

        #endregion
        #region IDtmOnlineParameter Members

        public bool UploadRequest(string invokeId, string parameterPath)
        {
            Tracer.TraceIn();
            bool bDialogOpened = false;

            try
            {
                // Upload is allowed in ONLINE, ONLINE_VALIDATING, GOINGONLINE or COMMUNICATIONSET.
                // Otherwise the comm module is told it failed and false is returned.
                if ((CurrentState == FDT_STATE.ONLINE) || (CurrentState == FDT_STATE.ONLINE_VALIDATING) ||
                    (CurrentState == FDT_STATE.GOINGONLINE) || // See restriktion in paragraph 2.7.1.3 for online parameter handling
                    (CurrentState == FDT_STATE.COMMUNICATIONSET))
                {
                    // If the lock is already taken, the comm module gets UploadRequestFailed and
                    // no started event is raised.
                    if (LockDataset())
                    {
                        Events.OnUploadStarted(invokeId);
                        // A comm module exception is caught here so that the cancel event and
                        // UnlockDataset below still run.
                        try
                        {
                            bDialogOpened = CommModule.UploadRequest(invokeId, parameterPath);
                        }
                        catch (Exception commExc)
                        {
                            Tracer.Exception(TRACE_MODULE.FDT, commExc);
                        }
                        // A dialog that opened keeps the dataset locked. Otherwise the lock is
                        // given back right away.
                        if (!bDialogOpened)
                        {
                            Events.OnUploadCancelled(invokeId);
                            UnlockDataset();
                        }
                    }
                    else
                    {
                        CommModule.UploadRequestFailed(invokeId, parameterPath);
                    }
                }
                else
                {
                    CommModule.UploadRequestFailed(invokeId, parameterPath);
                }
            }
            catch (Exception exc)
            {
                Tracer.Exception(TRACE_MODULE.FDT, exc);
            }
            Tracer.TraceOut();
            return bDialogOpened;
        }

        public bool DownloadRequest(string invokeId, string parameterPath)
        {
            Tracer.TraceIn();
            bool bDialogOpened = false;

            try
            {
                if ((CurrentState == FDT_STATE.ONLINE) || (CurrentState == FDT_STATE.ONLINE_VALIDATING) ||
                    (CurrentState == FDT_STATE.GOINGONLINE) || // See restriktion in paragraph 2.7.1.3 for online parameter handling
                    (CurrentState == FDT_STATE.COMMUNICATIONSET))
                {
                    // The lock must succeed before OnDownloadStarted is raised; a refused lock
                    // only reports DownloadRequestFailed.
                    if (LockDataset())
                    {
                        Events.OnDownloadStarted(invokeId);
                        bDialogOpened = CommModule.DownloadRequest(invokeId, parameterPath);
                        // No dialog means the download is cancelled and the lock released, which
                        // mirrors the upload path.
                        if (!bDialogOpened)
                        {
                            Events.OnDownloadCancelled(invokeId);
                            UnlockDataset();
                        }
                    }
                    else
                    {
                        CommModule.DownloadRequestFailed(invokeId, parameterPath);
                    }
                }
                else
                {
                    CommModule.DownloadRequestFailed(invokeId, parameterPath);
                }
            }
            catch (Exception exc)
            {
                Tracer.Exception(TRACE_MODULE.FDT, exc);
            }
            Tracer.TraceOut();
            return bDialogOpened;
        }

        /// <summary>
        /// This function cancels an active UploadRequest/DownloadRequest call.
        /// </summary>
        /// <param name="invokeId"></param>
        /// <returns></returns>
        public bool CancelAction(string invokeId)
        {
            Tracer.TraceIn();
            bool bCanceled = false;
            try
            {
                // In any other state nothing is cancelled, and false is returned.
                if ((CurrentState == FDT_STATE.ONLINE) || (CurrentState == FDT_STATE.ONLINE_VALIDATING) ||
                    (CurrentState == FDT_STATE.GOINGONLINE) || // See restriktion in paragraph 2.7.1.3 for online parameter handling
                    (CurrentState == FDT_STATE.COMMUNICATIONSET))
                {
                    bCanceled = CommModule.CancelAction(invokeId);
                }
            }
            catch (Exception exc)
            {
                Tracer.Exception(TRACE_MODULE.FDT, exc);
            }
            Tracer.TraceOut();
            return bCanceled;
        }

        #endregion
    }
}
