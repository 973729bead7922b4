/*
 * Passes ISDKObserverCallback updates from the SDK through to an inner observer callback and
 * silently discards any exception it throws. Dispose runs Release once, guarded by an atomic flag,
 * and the finalizer runs it if Dispose did not succeed. Both paths clear the held references,
 * after which updates are dropped.
 */
using System;
using System.Threading;
using SDKTYPELIBLib;


namespace GenericSDK.ModuleBase
{
    public class CSDKObserverCallbackWrapper : ISDKObserverCallback
    {
        private object _ControlToInvoke;
        private ISDKObserverCallback _MainSDKObserverCallback;
        protected int _iExecutedDispose;

        private delegate void delUpdate(int hObserver, object objNewValue);



        public CSDKObserverCallbackWrapper(object ControlToInvoke, ISDKObserverCallback pMainSDKObserverCallback)
        {
            this._ControlToInvoke = ControlToInvoke;
            this._MainSDKObserverCallback = pMainSDKObserverCallback;
        }

        public void Dispose()
        {
            // make sure that exactly one thread executes dispose
            if (Interlocked.CompareExchange(ref this._iExecutedDispose, 1, 0) == 0)
            {
                // Only the thread that changed the flag from 0 to 1 reaches Release.
                if (Release(true))
                {
                    GC.SuppressFinalize(this);
                }
            }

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

        #region ISDKObserverCallback Members


        void ISDKObserverCallback.Update(int hObserver, object objNewValue)
        {
            try
            {
                // After Release the inner callback is null, so updates end in a
                // NullReferenceException that the empty catch discards.
                _MainSDKObserverCallback.Update(hObserver, objNewValue);
            }
            catch (Exception)
            {
            }

        }

        #endregion




    }
}
