/*
 * Queues a release-communication preparation job with type id 5 and no payload, tagged in
 * JobIdentifier as FDTJobTriggerShutDown. The short constructor passes an empty description.
 */
using JobManagement;

namespace GenericBase.FdtStateMachine.FDTJob
{
    public class clsFDTJobPrepareToReleaseCommunication : clsFDTJob
    {
        internal clsFDTJobPrepareToReleaseCommunication(string strJobTypeDescription, delAsyncJobExecute delExecutor) :
            base(5, strJobTypeDescription, delExecutor, enumJob.FDTJobTriggerShutDown)
        {
        }
        internal clsFDTJobPrepareToReleaseCommunication(delAsyncJobExecute delExecutor) : this("", delExecutor)
        {
        }
    }
}
