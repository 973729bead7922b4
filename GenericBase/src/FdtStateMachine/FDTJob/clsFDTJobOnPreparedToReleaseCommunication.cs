/*
 * Queues the OnPreparedToReleaseCommunication notification as a job with type id 5 and no payload.
 * The short constructor uses an empty description.
 */
using JobManagement;

namespace GenericBase.FdtStateMachine.FDTJob
{
    class clsFDTJobOnPreparedToReleaseCommunication : clsFDTJob
    {
        #region Constructors
        internal clsFDTJobOnPreparedToReleaseCommunication(string strJobTypeDescription, delAsyncJobExecute delExecutor) :
            base(5, strJobTypeDescription, delExecutor, enumJob.FDTJobOnPreparedToReleaseCommunication)
        {
        }
        internal clsFDTJobOnPreparedToReleaseCommunication(delAsyncJobExecute delExecutor) : this("", delExecutor)
        {
        }
        #endregion Constructors        
    }
}
