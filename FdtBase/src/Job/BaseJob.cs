/*
 * Base for queued jobs that also expose their state through the SDK async status interface. Every
 * job is built with the same static executor. It marks the job in progress, calls the subclass's
 * OnExecute, stores the returned value as the result and sets a final status. Status starts as
 * queued, and the other status fields only store values for the job manager and callers.
 */
using JobManagement;
using SDKTYPELIBLib;
using System;

namespace FdtBase.Job
{
    /// <summary>
    /// base class for global used async job class
    /// this class implements also directly the SDK Element ISDKAsyncStatus
    /// provides the generic job result structure which is mostly used by all jobs in both DTMs
    /// </summary>
    /// 
    [System.Runtime.InteropServices.ComVisible(false)]

    public abstract class BaseJob : AsyncJob, ISDKAsyncStatus
    {
        protected BaseJob(int id = 0, string name = "BaseJob") : base(id, name, new delAsyncJobExecute(JobExecutor))
        {
        }

        private static bool JobExecutor(AsyncJob job, bool bSynchronous)
        {
            // Status becomes Done for a synchronous run and Pending otherwise. An exception sets
            // Failed and leaves the result and error text as they were. True is returned in every
            // case, so a failure shows only in Status.
            ISDKAsyncStatus status = job as ISDKAsyncStatus;
            status.Status = enumSDKAsyncStatus.enumSDKAsyncStatus_JobInProgress;
            try
            {
                status.Result = ((BaseJob) job).OnExecute((BaseJob) job);
                status.Status = bSynchronous
                    ? enumSDKAsyncStatus.enumSDKAsyncStatus_JobOk_Done
                    : enumSDKAsyncStatus.enumSDKAsyncStatus_JobOk_Pending;
            }
            catch (Exception)
            {
                status.Status = enumSDKAsyncStatus.enumSDKAsyncStatus_JobFailed;
            }
            return true;
        }

        /// <summary>
        /// The returned object becomes the job's Result.
        /// </summary>
        protected abstract object OnExecute(BaseJob job);

        private object m_WorkerData;

        object ISDKAsyncStatus.WorkerData
        {
            get { return m_WorkerData; }
            set { m_WorkerData = value; }
        }

        private object m_Result;

        object ISDKAsyncStatus.Result
        {
            get { return m_Result; }
            set { m_Result = value; }
        }

        private object m_OwnerData;

        object ISDKAsyncStatus.OwnerData
        {
            get { return m_OwnerData; }
            set { m_OwnerData = value; }
        }

        private string m_ErrorInformation = "";

        string ISDKAsyncStatus.ErrorInformation
        {
            get { return m_ErrorInformation; }
            set { m_ErrorInformation = value; }
        }

        private enumSDKAsyncStatus m_Status = enumSDKAsyncStatus.enumSDKAsyncStatus_JobQueued;

        enumSDKAsyncStatus ISDKAsyncStatus.Status
        {
            get { return m_Status; }
            set { m_Status = value; }
        }
    }
}
