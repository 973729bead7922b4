/*
 * Queues an OnPrepareToRelease notification for an invoke id, using job type id 0 and a fixed
 * description. The id is assigned only in the constructor.
 */
using JobManagement;

namespace GenericBase.FdtStateMachine.PacJob
{
    class clsPacJobOnPrepareToRelease : AsyncJob
    {
        #region Constructor
        private const string _cstrJobDesc = "PacJobOnPrepareToRelease";
        internal clsPacJobOnPrepareToRelease(string InvokeId, delAsyncJobExecute delExecutor)
            : base(0, _cstrJobDesc, delExecutor)
        {
            this.InvokeId = InvokeId;
        }
        #endregion

        internal string InvokeId { get; private set; }
    }
}
