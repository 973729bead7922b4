/*
 * Base for asynchronous jobs that take the tracer, the communication module and the main module
 * from the DtmMain they are given. It also enforces the disposal chain. Dispose runs at most once
 * through an interlocked flag. If an override of Dispose(bool) fails to call the base, the flag it
 * sets stays false and a DisposingException is thrown.
 */
using System;
using FdtBase.Job;
using GenericBase.Tracer;
using HartMaster.Client;
using JobManagement;

namespace CommDTM.TransactionManager.Jobs
{
    abstract class AsyncJobBase : AsyncJob, IDisposable
    {
        private int _Disposed;
        private bool _DisposingComplete;

        public bool IsDisposed
        {
            get { return _Disposed != 0; }
        }

        protected readonly CWTracer Tracer;
        protected readonly DtmComm CommModule;
        protected readonly DtmMain MainModule;

        protected AsyncJobBase(int newJobTypeID, string newJobTypeDescription, delAsyncJobExecute delAsyncJobExecute, DtmMain dtm) : 
            base(newJobTypeID, newJobTypeDescription, delAsyncJobExecute)
        {
            MainModule = dtm;
            // An explicit cast, so it throws InvalidCastException if the main module holds a
            // communication module of another type.
            CommModule = (DtmComm) dtm.CommModule;
            Tracer = dtm.Tracer;
            _Disposed = 0;
            _DisposingComplete = false;
        }

        /// <summary>
        /// The finalizer path does not touch _Disposed, so overrides must free managed objects only
        /// when disposing is true.
        /// </summary>
        ~AsyncJobBase()
        {
            // destructor base calls dispose
            Dispose(false);
        }

        /// <summary>
        /// Converts the enum to its int value for the base SetError and returns that call's result.
        /// </summary>
        protected bool SetError(AsyncJobErrorState error, string errorDescription)
        {
            return base.SetError((int) error, errorDescription);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Every override must end by calling this, because Dispose() checks the flag right
            // after Dispose(true) returns.
            _DisposingComplete = true;
        }

        public void Dispose()
        {
            // see MSDN model to implement Idisposable
            if (System.Threading.Interlocked.Exchange(ref _Disposed, 1) == 0)
            {
                // Only the first caller sees 0 from Exchange and reaches this line; repeated or
                // concurrent calls do nothing.
                Dispose(true);
                if (!_DisposingComplete)
                {
                    throw new DisposingException("Inheritance chain is not continous on dispose.");
                }
                // Finalization is suppressed only after a complete chain; if the exception above
                // is thrown, the finalizer can still run later.
                GC.SuppressFinalize(this);
            }

        }

    }
}
