using System.Diagnostics;

using Jigfdt.Fdt100;
using GenericBase.BaseClasses;

namespace GenericBase.Communication
{
    /// <summary>
    /// Base class for Base communication component modules
    /// 
    /// </summary>
    public abstract class CWBaseCommunicationComm : CWBaseComm
    {
        #region CONSTRUCTOR

        public CWBaseCommunicationComm(bool bAsyncMode)
        {
        }

        #endregion

        #region METHODS

        internal sealed override void SetCommunication(IFdtCommunication fdtCommunication)
        {
        }

        /// <summary>
        /// Change the current FDTState if it is allowed; otherwise do nothing
        /// Central method in charge of managing the FDT STATE MACHINE
        /// </summary>
        /// <param name="eNewRequestedState">the new state requested by the caller</param>
        /// <returns>true if the state has been changed as result of the call</returns>
        protected bool FDTStateChangeRequest(FDT_STATE eNewRequestedState)
        {
            // To know if new state is different from current state
            bool bStateChangeRequested = false;
            bool bReleasedComm = false;

            // Any state not listed below refuses every request, so the method returns false and
            // nothing is notified.
            switch (DTMModule.CurrentState)
            {
                // GOINGONLINE is refused while a release is signalled or in progress, so a new
                // connect cannot start over a pending release.
                case FDT_STATE.COMMUNICATIONSET:
                    {
                        // Only allowed to change to GOINGONLINE state
                        bStateChangeRequested = (eNewRequestedState == FDT_STATE.GOINGONLINE &&
                                                 !DTMModule.ReleaseCommSignaled &&
                                                 !DTMModule.ReleasingComm);
                        break;
                    }
                // OnlineValidationState picks the online target: ONLINE_VALIDATING when true,
                // ONLINE when false. Falling back to COMMUNICATIONSET is allowed either way.
                case FDT_STATE.GOINGONLINE:
                    {
                        // Only allowed to come back to "COMMUNICATION_SET" state
                        // or to change to ON-LINE STATE or ONLINE_VALIDATING STATE depending on the OnlineValidation value in the Channel
                        bStateChangeRequested = (DTMModule.Configuration.OnlineValidationState) ?
                                                 (eNewRequestedState == FDT_STATE.ONLINE_VALIDATING || eNewRequestedState == FDT_STATE.COMMUNICATIONSET) :
                                                 (eNewRequestedState == FDT_STATE.ONLINE || eNewRequestedState == FDT_STATE.COMMUNICATIONSET);
                        // Flagged before SetState runs, so the release notification below fires
                        // even if SetState then refuses the change.
                        if (eNewRequestedState == FDT_STATE.COMMUNICATIONSET)
                        {
                            // We are going to release the communication from the DTM
                            bReleasedComm = true;
                        }
                        break;
                    }
                // ONLINE_VALIDATING has no direct route to COMMUNICATIONSET; it must pass through
                // GOINGOFFLINE first.
                case FDT_STATE.ONLINE_VALIDATING:
                    {
                        // Only allowed to come back to ON-LINE state
                        // or to change to GOINGOFFLINE state
                        bStateChangeRequested = (eNewRequestedState == FDT_STATE.ONLINE ||
                                                 eNewRequestedState == FDT_STATE.GOINGOFFLINE);
                        break;
                    }
                // A request for the current state is refused here, so asking for ONLINE while
                // ONLINE returns false.
                case FDT_STATE.ONLINE:
                    {
                        // Only allowed to change to GOINGOFFLINE state
                        bStateChangeRequested = (eNewRequestedState == FDT_STATE.GOINGOFFLINE);
                        break;
                    }
                case FDT_STATE.GOINGOFFLINE:
                    {
                        // Only allowed to come back to ON-LINE state
                        // or to change to COMMUNICATION_SET state
                        bStateChangeRequested = (eNewRequestedState == FDT_STATE.COMMUNICATIONSET ||
                                                 eNewRequestedState == FDT_STATE.ONLINE);
                        // As from GOINGONLINE, a move back to COMMUNICATIONSET also triggers the
                        // release notification.
                        if (eNewRequestedState == FDT_STATE.COMMUNICATIONSET)
                        {
                            // We are going to release the communication from the DTM
                            bReleasedComm = true;
                        }
                        break;
                    }
            }

            // The switch only filters requests. DTMModule.SetState has the final say, and its
            // result becomes the return value.
            if (bStateChangeRequested)
            {
                // The bool returned value could be false if the state was categorically invalid
                bStateChangeRequested = DTMModule.SetState(eNewRequestedState);
            }

            // Runs after SetState, so an accepted state is already current when the container is
            // notified. Whether it runs depends on the requested target, not on SetState's result.
            if (bReleasedComm)
            {
                // Notify the container so the DeviceBlock it can transfer the DDCache to the DDB
                DTMModule.OnPreparedToReleaseCommunication();
            }

            // It is extremely important not to raise a Tracing event while inside this method,
            // because for UWEB reasons the GUI has to assume that a state change never occur inside
            // an object of the UI (DD Editor) result of a Tracing event. Then if there is a Trace
            // event generated inside this method the UI is going to freeze, because the methods will
            // dont return control there is multi-thread.

            return bStateChangeRequested;
        }

        #endregion

        #region IFdtCommunication Methods

        /// <summary>
        /// Override and Final. Don't allow to override.
        /// Use ConnectRequest( CApplicationInfo CInfo )
        /// </summary>
        /// <param name="TransInfo"></param>
        /// <returns></returns>
        public sealed override bool ConnectRequest(BaseTransactionInfo TransInfo)
        {
            // This and every sealed request overload below always return false. Sealing stops
            // subclasses from routing requests through them, so callers must use the overloads
            // named in each summary.
            return false;
        }

        /// <summary>
        /// Override and Final. Don't allow to override.
        /// Use DisconnectRequest(CApplicationInfo, TransactionBlock)
        /// </summary>
        /// <param name="TransInfo"></param>
        /// <returns></returns>
        public sealed override bool DisconnectRequest(BaseTransactionInfo TransInfo)
        {
            return false;
        }

        /// <summary>
        /// Override and Final. Don't allow to override.
        /// Use TransactionRequest( CApplicationInfo CInfo, CTransactionInfo TInfo)
        /// </summary>
        /// <param name="TransInfo"></param>
        /// <returns></returns>
        public sealed override bool TransactionRequest(BaseTransactionInfo TransInfo)
        {
            return false;
        }

        /// <summary>
        /// Override and Final. Don't allow to override.
        /// Use TransactionRequest( CApplicationInfo CInfo, CTransactionInfo TInfo, TRANSACTION_PRIORITY nPriority)
        /// </summary>
        /// <param name="TransInfo"></param>
        /// <param name="nPriority"></param>
        /// <returns></returns>
        public sealed override bool TransactionRequest(BaseTransactionInfo TransInfo, TRANSACTION_PRIORITY nPriority)
        {
            return false;
        }

        /// <summary>
        /// Override and Final. Don't allow to override.
        /// Use TransactionRequest(CApplicationInfo CInfo, CTransactionInfo TInfo, ITransactionCallback TCallback)
        /// </summary>
        /// <param name="TransInfo"></param>
        /// <param name="TCallback"></param>
        /// <returns></returns>
        public sealed override bool TransactionRequest(BaseTransactionInfo TransInfo, ITransactionCallback TCallback)
        {
            return false;
        }

        /// <summary>
        /// Override and Final. Don't allow to override.
        /// Use TransactionRequest(CApplicationInfo CInfo, CTransactionInfo TInfo, ITransactionCallback TCallback, TRANSACTION_PRIORITY nPriority)
        /// </summary>
        /// <param name="TransInfo"></param>
        /// <param name="TCallback"></param>
        /// <param name="nPriority"></param>
        /// <returns></returns>
        public sealed override bool TransactionRequest(BaseTransactionInfo TransInfo, ITransactionCallback TCallback, TRANSACTION_PRIORITY nPriority)
        {
            return false;
        }

        /// <summary>
        /// Override and Final. Don't allow to override.
        /// </summary>
        /// <param name="TInfos"></param>
        /// <param name="type"></param>
        /// <param name="invokeId"></param>
        /// <param name="strProgressBar"></param>
        /// <returns></returns>
        public sealed override bool TransactionRequest(TransactionQueue TInfos, TRANSACTION_TYPE type, string invokeId, string strProgressBar)
        {
            return false;
        }

        /// <summary>
        /// Override and Final. Don't allow to override.
        /// </summary>
        /// <param name="TInfos"></param>
        /// <param name="TCallback"></param>
        /// <param name="nPriority"></param>
        /// <param name="type"></param>
        /// <param name="invokeId"></param>
        /// <param name="strProgressBar"></param>
        /// <returns></returns>
        public sealed override bool TransactionRequest(TransactionQueue TInfos, ITransactionCallback TCallback, TRANSACTION_PRIORITY nPriority, TRANSACTION_TYPE type, string invokeId, string strProgressBar)
        {
            return false;
        }

        /// <summary>
        ///  Override and final. Don't allow to override.
        ///  Reserved for future use
        /// </summary>
        /// <param name="TBlock"></param>
        /// <returns></returns>
        public sealed override bool TransactionRequest(TransactionBlock TBlock)
        {
            return false;
        }

        /// <summary>
        /// Reserved for future use
        /// </summary>
        /// <param name="invokeId"></param>
        /// <returns></returns>
        public override bool TransactionBlockCancel(string invokeId)
        {
            // Not sealed, unlike the overloads above, so subclasses may supply cancellation. This
            // default always returns false.
            return false;
        }

        #endregion
    }

}
