/*
 * Device DTM counterpart of the communication base. The release request only queues a job, and the
 * base class release work runs when the job manager executes that job. Language lookups try the
 * business object's localization before the base class.
 */
using System;
using FdtBase.BusinessObject;
using GenericBase.FdtStateMachine;
using JobManagement;

namespace FdtBase.Dtm
{
    /// <summary>
    /// base class for device dtms
    /// release preparation is done asynchronously through the job manager
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public abstract class DeviceDTM : CWDeviceDTM
    {
        /// <summary>
        /// The return value reflects queuing alone. The real preparation result is produced later
        /// inside the queued job.
        /// </summary>
        protected override bool HandleIDtm_PrepareToRelease()
        {
            return ((InvokeManager)JobManager).QueueJob(new AsyncJob(0, "PrepareToReleaseJob",
                new delAsyncJobExecute(JobManager_PrepareToRelease)));
        }

        /// <summary>
        /// Runs on the job manager. An exception thrown by the base release handler becomes false
        /// instead of leaving the job.
        /// </summary>
        private bool JobManager_PrepareToRelease(AsyncJob job, bool bSynchronous)
        {
            bool retval = false;
            try
            {
                retval = base.HandleIDtm_PrepareToRelease();
            }
            catch (Exception)
            {
            }
            return retval;
        }

        public override string GetLangStringFromLangId(int langId)
        {
            // An empty string from the business object, or no BaseBo at all, hands the lookup to
            // the base class.
            string retval = "";
            BaseBo bo = BOModule as BaseBo;
            if (bo != null)
            {
                retval = bo.DianavLoc.GetLangStringFromLangId(langId);
            }
            if (retval == "")
            {
                retval = base.GetLangStringFromLangId(langId);
            }
            return retval;
        }
    }
}
