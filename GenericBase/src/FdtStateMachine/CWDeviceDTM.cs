/*
 * Base for DTMs that reach a device through a communication channel. SetCommunication stores a
 * non-null channel and reports that the DTM may go online. The four communication callbacks hand
 * each response to CommModule, cast to CWBaseCommFDTCommEvents. Upload and download requests pass
 * only in the connected states listed below and only when the dataset lock can be taken. They
 * raise a started event and leave the lock held while the comm module's dialog is open. If no
 * dialog opens, they raise a cancelled event and release the lock at once.
 */
#region INCLUDES
using System;

using CWBASEINTERFACESLib;
using JobManagement;
using Jigfdt.Fdt100;

using GenericBase.BaseClasses;
using GenericBase.Communication;
using GenericBase.Tracer;
#endregion

// Namespace
namespace GenericBase.FdtStateMachine
{
    public abstract class CWDeviceDTM : CWBaseDTM,
       IFdtCommunicationEvents, IDtmOnlineParameter
    {
        public CWDeviceDTM()
        {
        }

        /// <summary>
        ///  IDtm::SetCommunication
        /// </summary>
        protected override bool HandleIDtm_SetCommunication(IFdtCommunication communication)
        {
            // A null channel gives false and leaves FdtCommunication unchanged, unlike CWCommDTM,
            // which returns true for null.
            bool bGoOnline = false;
            if (communication != null)
            {
                FdtCommunication = communication;
                bGoOnline = true;
            }
            return bGoOnline;
        }

        #region IFdtCommunicationEvents Members

        /// <summary>
        /// The cast throws InvalidCastException if CommModule is not a CWBaseCommFDTCommEvents, so
        /// the comm module must implement that type for any of these callbacks to work.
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
                // Only ONLINE, ONLINE_VALIDATING, GOINGONLINE and COMMUNICATIONSET accept an
                // upload. Any other state reports UploadRequestFailed and returns false without
                // touching the dataset lock.
                if ((CurrentState == FDT_STATE.ONLINE) || (CurrentState == FDT_STATE.ONLINE_VALIDATING) ||
                    (CurrentState == FDT_STATE.GOINGONLINE) || // See restriktion in paragraph 2.7.1.3 for online parameter handling
                    (CurrentState == FDT_STATE.COMMUNICATIONSET))
                {
                    // A failed lock reports the failure to the comm module and skips
                    // OnUploadStarted, so started and cancelled events always come in pairs.
                    if (LockDataset())
                    {
                        Events.OnUploadStarted(invokeId);
                        // This inner catch lets a throwing comm module still fall through to the
                        // cancel event and unlock below, so the dataset is not left locked.
                        try
                        {
                            bDialogOpened = CommModule.UploadRequest(invokeId, parameterPath);
                        }
                        catch (Exception commExc)
                        {
                            Tracer.Exception(TRACE_MODULE.FDT, commExc);
                        }
                        // When a dialog did open, the lock stays held and no cancel event is
                        // raised here.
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
                // Any exception from the state checks, the lock or the fail reports is logged, and
                // the method returns whatever bDialogOpened held at that point.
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
                // Uses the same four allowed states as UploadRequest. Outside them the comm module
                // gets DownloadRequestFailed.
                if ((CurrentState == FDT_STATE.ONLINE) || (CurrentState == FDT_STATE.ONLINE_VALIDATING) ||
                    (CurrentState == FDT_STATE.GOINGONLINE) || // See restriktion in paragraph 2.7.1.3 for online parameter handling
                    (CurrentState == FDT_STATE.COMMUNICATIONSET))
                {
                    if (LockDataset())
                    {
                        Events.OnDownloadStarted(invokeId);
                        bDialogOpened = CommModule.DownloadRequest(invokeId, parameterPath);
                        // If no dialog opened, the download is announced as cancelled and the
                        // dataset lock taken above is released.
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
                // Outside the four connected states the comm module is not asked at all, and the
                // result is false.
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
