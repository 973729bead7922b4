/*
 * Job kinds, and the outcome codes of an asynchronous job: Success is 0, failures run from 1 to 3,
 * and Unknown is 255.
 */
namespace CommDTM.TransactionManager.Jobs
{
    public enum JobType
    {
        Connect = 1,
        Disconnect = 2,
        Transaction = 3,
        Scan = 4,
        DirectTransaction = 5
    }

    /// <summary>
    /// Enumerated various error status flags.
    /// </summary>
    enum AsyncJobErrorState
    {
        Success = 0,
        JobCanceled = 1,
        JobAbortedByUser = 2,
        TransactionFailed = 3,
        Unknown = 255
    }
}
