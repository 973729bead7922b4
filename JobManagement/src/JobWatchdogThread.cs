/*
 * Owns one named background thread that parks on a manual-reset event between runs. Create starts
 * the thread and blocks until it reports that it is alive. SignalRun sets the event and SignalStop
 * resets it, and IsRunning mirrors that state. While the event stays set, the thread's loop passes
 * WaitOne without blocking. Release raises the exit flag, sets the event so the wait returns, and
 * polls until the thread has stopped.
 */
using System.Threading;


namespace JobManagement
{
    internal class JobWatchdogThread
    {
        private Thread _thread;
        private readonly string _cstrWatchdogThreadName = "JobWatchdog";
        private ManualResetEvent _eventStartThread;
        private ManualResetEvent _eventRunThread;
        private bool _bExitThread;
        private readonly int _ciThreadWaitToTerminateSleepInMilliseconds = 100;

        internal JobWatchdogThread()
        {
        }
        ~JobWatchdogThread() {
        }

        internal void Create()
        {
            if (_thread == null)
            {
                _eventStartThread = new ManualResetEvent(false);
                _eventRunThread = new ManualResetEvent(false);
                _thread = new Thread(WatchdogThread)
                {
                    Name = _cstrWatchdogThreadName,
                    Priority = ThreadPriority.Normal
                };
                _thread.Start();
                // Blocks the caller until WatchdogThread has called SignalStart, so the thread is
                // running by the time Create returns.
                _eventStartThread.WaitOne();
            }
        }
        internal void Release()
        {
            try {
                if(_thread != null)
                {
                    _bExitThread = true;
                    _eventRunThread.Set();
                    // Polls every 100 ms rather than joining the thread; the empty catch swallows
                    // any exception during shutdown.
                    while (_thread.ThreadState != ThreadState.Stopped)
                    {
                        Thread.Sleep(_ciThreadWaitToTerminateSleepInMilliseconds);
                    }
                    _thread = null;
                    _eventStartThread = null;
                    _eventRunThread = null;
                }
            } catch {
            }
        }
        internal bool IsRunning { get; private set; }
        internal bool SignalRun()
        {
            bool bReturn = false;
            if (_eventRunThread.Set())
            {
                IsRunning = true;
                bReturn = true;
            }
            return bReturn;
        }

        internal bool SignalStop()
        {
            bool bReturn = false;
            if (_eventRunThread.Reset())
            {
                IsRunning = false;
                bReturn = true;
            }
            return bReturn;
        }
        private void WatchdogThread()
        {
            SignalStart();
            while (DoWork())
            {
            }
        }
        private bool SignalStart()
        {
            return _eventStartThread.Set();
        }
        private bool DoWork()
        {
            _eventRunThread.WaitOne();
            // Returning false ends the loop once Release has set the exit flag and woken the
            // thread.
            return !_bExitThread; 
        }
    }
}
