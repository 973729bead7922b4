/*
 * Abstract disposable base that holds a tracer and routes both explicit disposal and finalization
 * to one abstract Dispose(bool) overload, recording its progress in two flags.
 */
using GenericBase.Tracer;

namespace FdtBase.General
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class BaseClass : System.IDisposable
    {
        #region Properties

        public bool IsDisposing { get; private set; }
        public bool IsDisposed { get; private set; }
        protected CWTracer Tracer { get; }

        #endregion

        #region Dispose

        /// <summary>
        /// Returns true when cleanup is complete. Only then does Dispose() suppress the finalizer,
        /// so a false result lets the finalizer call Dispose(false) later.
        /// </summary>
        protected abstract bool Dispose(bool disposing);

        #endregion

        #region Constructors, Destructors

        protected BaseClass(CWTracer tracer)
        {
            Tracer = tracer;
        }

        ~BaseClass()
        {
            Dispose(false);
        }

        #endregion

        public void Dispose()
        {
            // A repeated call returns at once. IsDisposing stays true once it has been set.
            if (IsDisposed) return;
            IsDisposing = true;
            if (Dispose(true)) System.GC.SuppressFinalize(this);
            IsDisposed = true;
        }

    }
}
