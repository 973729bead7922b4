/*
 * Queues a request to close an ActiveX control, identified by the invoke id given at construction.
 * It uses job type id 0 and a fixed description.
 */
using JobManagement;

namespace GenericBase.FdtStateMachine.PacJob
{
    class clsPacJobCloseActiveXControlRequest : AsyncJob
    {
        #region Constructor
        private const string _cstrJobDesc = "PacJobCloseActiveXControlRequest";
        internal clsPacJobCloseActiveXControlRequest(string InvokeId, delAsyncJobExecute delExecutor)
            : base(0, _cstrJobDesc, delExecutor)
        {
            this.InvokeId = InvokeId;
        }
        #endregion

        internal string InvokeId { get; private set; }
    }
}
