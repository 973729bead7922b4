/*
 * Gateway DTM without online parameter handling: it keeps a non-null communication channel, which
 * allows going online. It forwards connect, transaction, disconnect and abort notifications to
 * CommModule as CWBaseCommFDTCommEvents.
 */
#region INCLUDES

using Jigfdt.Fdt100;

using GenericBase.BaseClasses;
using GenericBase.Communication;
using GenericBase.Tracer;
#endregion

// Namespace
namespace GenericBase.FdtStateMachine
{
    public abstract class CWGatewayWithoutOnlineDataDTM : CWCommDTM, IFdtCommunicationEvents
    {
        public CWGatewayWithoutOnlineDataDTM()
        {
        }

        /// <summary>
        ///  IDtm::SetCommunication
        /// </summary>
        protected override bool HandleIDtm_SetCommunication(IFdtCommunication communication)
        {
            bool bGoOnline = false;
            // A null channel returns false and keeps the stored FdtCommunication.
            if (communication != null)
            {
                FdtCommunication = communication;
                bGoOnline = true;
            }
            return bGoOnline;
        }

        #region IFdtCommunicationEvents Members

        /// <summary>
        /// Throws InvalidCastException if CommModule is not a CWBaseCommFDTCommEvents.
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
    }
}
