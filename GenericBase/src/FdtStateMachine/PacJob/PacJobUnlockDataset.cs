/*
 * Queues a dataset-unlock job with job type id 0 and a fixed name, carrying no payload.
 */
using JobManagement;

namespace GenericBase.FdtStateMachine.PacJob
{
    public class PacJobUnlockDataset : AsyncJob
    {
        private static readonly string _JobName = "PacJobUnlockDataset";

        public PacJobUnlockDataset(delAsyncJobExecute delExecutor)
            : base(0, _JobName, delExecutor)
        {
        }
    }
}
