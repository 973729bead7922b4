/*
 * Wraps an AsyncJobQueue so callers can queue jobs, insert jobs, iterate over them, or run one job
 * and block until it finishes. The constructor builds the queue, and Initialize hands it a logger.
 * StopExecution stops, closes and drops the queue. After that, every member returns a neutral
 * value (false, 0, an empty string, Color.Blue or the base ToString) instead of touching the
 * queue. RunJob chooses how to wait based on the calling thread: another thread blocks on the
 * job's wait handle, while the queue's own thread uses WaitWindow.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using static JobManagement.AsyncJobStarter;

namespace JobManagement {
    public class InvokeManager {
        /// <summary>
        /// Separator that BuildTracerText places between the caller's text and the counter value.
        /// </summary>
        const string m_cstrTracerTicks = " Ticks: ";
        /// <summary>
        /// Ways RunJob can wait for a job. RunJob resolves Automatic on each call and turns
        /// DirectExecution into HiddenModalDialog.
        /// </summary>
        public enum enumSyncWaitMethod {
            Automatic,
            WaitOne,
            DoEvents,
            HiddenModalDialog,
            DirectExecution
        }

        protected AsyncJobQueue JobQueue { get; private set; }
        public string AssemblyName { get; }
        public int QueueSize { get { return JobQueue != null ? JobQueue.QueueSize : 0; } }
        public bool ExecutionStopped { get { return JobQueue == null || JobQueue.ExecutionStopped; } }
        public int  ExecutingThreadID { get { return JobQueue != null ? JobQueue.ExecutingThreadID : 0; }}

        public InvokeManager(bool bUseWorkerThread, int CyclicalTriggerTimeMS, Type DTMType, string strAssemblyName) {
            JobQueue = new AsyncJobQueue(bUseWorkerThread, CyclicalTriggerTimeMS, DTMType);
            AssemblyName = strAssemblyName;
        }
        public void Initialize(ILogger logger) {
            JobQueue.Initialize(logger);
        }
        public bool QueueJob(AsyncJob uJob) {
            if( JobQueue == null) return false;
            return JobQueue.Add(uJob, this);
        }
        
        public bool RunJob(AsyncJob uJob, enumSyncWaitMethod WaitMethod) {
            bool bReturn = false;
            int iCallingThread = Thread.CurrentThread.ManagedThreadId;
            enumSyncWaitMethod waitMethod = WaitMethod;
            if (JobQueue == null) return false;
            // Covers three cases: no executing thread is reported (0), the caller already is that
            // thread, or direct execution is requested. In each case the job jumps to Immediate
            // priority and the caller waits on the hidden dialog, whose message loop keeps this
            // thread responsive.
            if (ExecutingThreadID == 0 || ExecutingThreadID == iCallingThread || WaitMethod == enumSyncWaitMethod.DirectExecution) {
                uJob.ChangePriority(AsyncJob.enumPriority.Immediate);
                waitMethod = enumSyncWaitMethod.HiddenModalDialog;
            }
            if (JobQueue.Add(uJob, this)) {
                // Under Automatic, a different thread (say caller 7 while the executing thread is
                // 5) blocks on WaitOne, and the executing thread itself gets the dialog.
                if (waitMethod == enumSyncWaitMethod.Automatic) waitMethod = ExecutingThreadID != iCallingThread ? enumSyncWaitMethod.WaitOne : enumSyncWaitMethod.HiddenModalDialog;
                bReturn = true;
                // A wait can return on any state change, not only the final one, so the check
                // repeats until IsFinished. A failed Add skips the loop and returns false.
                while (bReturn && !uJob.IsFinished()) {
                    switch (waitMethod) {
                        case enumSyncWaitMethod.WaitOne:
                            uJob.StateChangeWaitHandle.WaitOne();
                            break;
                        case enumSyncWaitMethod.DoEvents:
                            Application.DoEvents();
                            break;
                        case enumSyncWaitMethod.HiddenModalDialog:
                            WaitWindow.WaitForJobFinished(uJob);
                            break;
                        // Any value not handled above ends the loop and makes RunJob return false.
                        default:
                            bReturn = false;
                            break;
                    }
                }
            }
            return bReturn;
        }
        public bool InsertJobBefore(AsyncJob uJob, AsyncJob uInsertJob)
        {
            bool bResult = false;
            if (JobQueue != null) {
                bResult = JobQueue.InsertBefore(uJob, uInsertJob);
            }
            return bResult;
        }
        public void ForAllJobs(delJobQueueIterator Iterator)
        {
            if (JobQueue == null)
            {
                return;
            }
            JobQueue.ForAllJobs(Iterator);
        }

        public void StopExecution() {
            if (JobQueue == null) return;
            JobQueue.StopExecution();
            JobQueue.Close();
            // Dropping the reference makes every other member take its null branch from here on.
            JobQueue = null;
        }
        public override string ToString()
        {
            return(JobQueue != null ? JobQueue.ToString() : base.ToString());
        }

        public void AddDateTimeStampDelegate(delDateTimeStamp OnDateTimeStamp)
        {
            if (JobQueue != null)
            {
                JobQueue._OnDateTimeStamp += OnDateTimeStamp;
            }
        }

        public void RemoveDateTimeStampDelegate(delDateTimeStamp OnDateTimeStamp)
        {
            if (JobQueue != null)
            {
                JobQueue._OnDateTimeStamp -= OnDateTimeStamp;
            }
        }

        /// <summary>
        /// For example, "Start" becomes "Start Ticks: 123456", using the current raw performance
        /// counter.
        /// </summary>
        protected string BuildTracerText(string strTracerText)
        {
            return (strTracerText + m_cstrTracerTicks + PerfTimeInfo.GetPerformanceTimerTicks().ToString());
        }

        // JobQueue GUI
        public bool ShowDebugWindow { get { return JobQueue != null ? JobQueue.ShowDebugWindow : false; } set { if (JobQueue != null) JobQueue.ShowDebugWindow = value; } }
        public string SystemTag { get { return JobQueue == null ? "" : JobQueue.SystemTag; } set { if (JobQueue != null) JobQueue.SystemTag = value;}}
        public Color BackColor { get { return JobQueue != null ? JobQueue.BackColor : Color.Blue; }}
        
        /// <summary>
        /// The queue identifies the job by its hash code, not by the object itself.
        /// </summary>
        internal void SignalAwakeTrigger(AsyncJob uJob, int iAwakeCondition) {
            if (JobQueue != null) JobQueue.SignalAwakeTrigger(uJob.GetHashCode(), iAwakeCondition);
        }
        public bool AnyOnlineRequiredJobs() {
            bool ReturnValue = false;
            if (JobQueue != null) ReturnValue = JobQueue.AnyOnlineRequiredJobs();
            return ReturnValue;
        }
    }
}
