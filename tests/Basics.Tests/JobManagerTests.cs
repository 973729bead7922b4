/*
 * Tests of JobManager and AsyncJob. A job is built from a type, a name and a delegate that gets
 * the job and a sync flag and returns whether it took the work. Two tests run jobs through RunJob
 * on a manager without a worker thread. One test queues a job on a manager that has a worker
 * thread and polls until the job finishes. Together they check the state a job ends in: Done after
 * success, Canceled when the delegate returns false, and an error id and text when the delegate
 * sets an error, after which further status changes are refused.
 */
using System.Threading;
using JobManagement;
using Xunit;

namespace Basics.Tests
{
    public class JobManagerTests
    {
        // The DTM's own job manager: no worker thread, triggers posted to the window's thread.
        private static JobManager NewManager() => new JobManager(false, -1, typeof(JobManagerTests), "Basics.Tests");

        [Fact]
        public void RunJobExecutesTheJobAndReportsItsResult()
        {
            var manager = NewManager();
            try
            {
                int ran = 0;
                // The counter shows that RunJob called the delegate once before it returned.
                var job = new AsyncJob(AsyncJob.CJobTypeSpecific, "work", (j, sync) => { ran++; return true; });
                Assert.True(manager.RunJob(job, InvokeManager.enumSyncWaitMethod.Automatic));
                Assert.Equal(1, ran);
                Assert.True(job.IsDone());
                // GetErrorInformation returns false when no error was set; the out values are
                // discarded.
                Assert.False(job.GetErrorInformation(out _, out _));
            }
            finally { manager.StopExecution(); }
        }

        [Fact]
        public void QueuedJobOnAWorkerThreadRuns()
        {
            // The true first argument gives this manager a worker thread, so the job runs away
            // from the test's thread.
            var manager = new JobManager(true, -1, typeof(JobManagerTests), "Basics.Tests");
            try
            {
                var job = new AsyncJob(AsyncJob.CJobTypeSpecific, "work", (j, sync) => true);
                Assert.True(manager.QueueJob(job));
                // Polls IsFinished for up to 5000 ms, since the job completes on the worker
                // thread.
                Assert.True(SpinWait.SpinUntil(job.IsFinished, 5000));
                Assert.Equal(AsyncJob.enumStatus.Done, job.Status);
            }
            finally { manager.StopExecution(); }
        }

        [Fact]
        public void FailingOrRefusedJobEndsWithItsErrorState()
        {
            var manager = NewManager();
            try
            {
                var refused = new AsyncJob(AsyncJob.CJobTypeSpecific, "refused", (j, sync) => false);
                manager.RunJob(refused, InvokeManager.enumSyncWaitMethod.Automatic);
                // A delegate that returns false counts as a refusal: the job ends Canceled, not
                // Done.
                Assert.Equal(AsyncJob.enumStatus.Canceled, refused.Status);

                // The delegate's result is whatever SetError returns. Either way, the job keeps
                // error 42 and its text for GetErrorInformation.
                var failing = new AsyncJob(AsyncJob.CJobTypeSpecific, "failing", (j, sync) => j.SetError(42, "device gone"));
                manager.RunJob(failing, InvokeManager.enumSyncWaitMethod.Automatic);
                Assert.True(failing.GetErrorInformation(out int id, out string text));
                Assert.Equal(42, id);
                Assert.Equal("device gone", text);
                // A finished job never changes again.
                Assert.False(failing.ChangeStatus(AsyncJob.enumStatus.Done));
            }
            finally { manager.StopExecution(); }
        }
    }
}
