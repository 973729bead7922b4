/*
 * Forwards label-module callbacks from the SDK to an inner ISDKLabelModuleCB, so exceptions thrown
 * by the inner callback do not propagate back to the caller. Dispose drops both held references,
 * and so does the finalizer if Dispose did not finish. After that, calls arrive at a null inner
 * callback and fail inside the catch blocks, so they have no effect.
 */
using System;
using System.Threading;
using System.Diagnostics;
using SDKTYPELIBLib;

namespace GenericSDK.ModuleBase
{
    public class CSDKLabelModuleCBWrapper : ISDKLabelModuleCB
    {
        private object _ControlToInvoke = null;
        private ISDKLabelModuleCB _MainLabelModuleCB = null;
        private int _iExecutedDispose = 0;

        private delegate void delReleaseLabelModule();
        private delegate void delUpdate(int hHandle, string strCurrentLabel);




        public CSDKLabelModuleCBWrapper(object ControlToInvoke, ISDKLabelModuleCB pLabelModuleCB)
        {
            _ControlToInvoke = ControlToInvoke;
            _MainLabelModuleCB = pLabelModuleCB;
        }

        public void Dispose()
        {
            // The exchange lets only the first Dispose call reach Release, even when several
            // threads race; later calls do nothing.
            if (Interlocked.CompareExchange(ref this._iExecutedDispose, 1, 0) == 0)
            {
                if (Release(true))
                {
                    // Finalization is skipped only when Release reported success.
                    GC.SuppressFinalize(this);
                }
            }
        }


        ~CSDKLabelModuleCBWrapper()
        {
            Release(false);
        }


        protected virtual bool Release(bool bCalledFromDispose)
        {
            try
            {
                _MainLabelModuleCB = null;
                _ControlToInvoke = null;
                return true;
            }
            catch
            {
                return false;
            }
        }

        #region "ISDKLabelModuleCB"
        void ISDKLabelModuleCB.Update(int hHandle, string strCurrentLabel)
        {
            try
            {
                // Exceptions here are discarded without tracing, unlike in ReleaseLabelModule;
                // this includes the NullReferenceException that occurs after Release.
                _MainLabelModuleCB.Update(hHandle, strCurrentLabel);

            }
            catch (Exception)
            {
            }

        }

        void ISDKLabelModuleCB.ReleaseLabelModule()
        {
            try
            {
                _MainLabelModuleCB.ReleaseLabelModule();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }

        }
        #endregion


    }
}
