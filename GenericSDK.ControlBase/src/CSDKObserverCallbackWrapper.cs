/*
 * Wraps an ISDKObserverCallback and passes each Update on by one of three routes. Once a job
 * manager is assigned, every update is queued as a CJobUpdateSDK job whose executor calls the
 * wrapped callback. Before that, updates are posted with BeginInvoke when the target is a Control
 * with a handle and the caller is on another thread, and otherwise run directly. Exceptions are
 * swallowed without tracing. Dispose clears both references once, as in the module wrapper.
 */
namespace GenericSDK.ControlBase
{
    using System;
    using System.Threading;
    using System.Windows.Forms;
    using SDKTYPELIBLib;

    public class CSDKObserverCallbackWrapper : ISDKObserverCallback
    {
        /// <summary>
        /// ControlToInvoke is typed object and is used only when it is a Control; anything else
        /// leads to direct calls.
        /// </summary>
        public CSDKObserverCallbackWrapper(object ControlToInvoke, ISDKObserverCallback pMainSDKObserverCallback)
        {
            _ControlToInvoke = ControlToInvoke;
            _MainSDKObserverCallback = pMainSDKObserverCallback;
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (Interlocked.CompareExchange(ref _iExecutedDispose, 1, 0) == 0)
                if (Release(true))
                    GC.SuppressFinalize(this);
        }

        ~CSDKObserverCallbackWrapper()
        {
            Release(false);
        }

        protected virtual bool Release(bool bCalledFromDispose)
        {
            try
            {
                _MainSDKObserverCallback = null;
                _ControlToInvoke = null;
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        private delegate void delUpdate(int hObserver, object objNewValue);
        void SDKTYPELIBLib.ISDKObserverCallback.Update(int hObserver, object objNewValue)
        {
            try
            {
                // Stays true only when the update was neither queued nor posted, so it runs
                // exactly once by one route.
                bool bInvoke = true;

                if (_bEnableJobManager)
                {
                    bInvoke = false;
                    // The update itself runs only when the job manager executes this job through
                    // JobExecuter.
                    _JobManager.QueueJob(new CJobUpdateSDK(hObserver, objNewValue, JobExecuter));
                }
                else
                {
                    Control Target = _ControlToInvoke as Control;
                    if (Target != null)
                    {
                        if (Target.IsHandleCreated)
                        {
                            if (Target.InvokeRequired)
                            {
                                bInvoke = false;
                                Target.BeginInvoke(new delUpdate(_MainSDKObserverCallback.Update), new object[] { hObserver, objNewValue });
                            }
                        }
                    }
                }

                if (bInvoke)
                    _MainSDKObserverCallback.Update(hObserver, objNewValue);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// There is only a setter; assigning any value switches queuing on for the rest of the
        /// object's life.
        /// </summary>
        internal JobManagement.JobManager JobManager
        {
            set
            {
                _JobManager = value;
                _bEnableJobManager = true;
            }
        }
        /// <summary>
        /// Returns true only for CJobUpdateSDK jobs, after passing the stored handle and value to
        /// the wrapped callback; any other job gives false and is not executed.
        /// </summary>
        private bool JobExecuter(JobManagement.AsyncJob job, bool bSynchronous)
        {
            bool bRetValue = false;
            if (job is CJobUpdateSDK)
            {
                bRetValue = true;
                CJobUpdateSDK Job = (CJobUpdateSDK)job;
                _MainSDKObserverCallback.Update(Job.hHandle, Job.NewValue);
            }
            return bRetValue;
        }

        private object _ControlToInvoke;
        private SDKTYPELIBLib.ISDKObserverCallback _MainSDKObserverCallback;
        protected int _iExecutedDispose;

        private bool _bEnableJobManager;
        private JobManagement.JobManager _JobManager;
    }
}
