/*
 * Wraps an ISDKModule and forwards each ISDKModule call to it, catching any exception the inner
 * module throws and writing its message to Trace. When a call fails, methods that return a value
 * fall back to a fixed default: false for the bool methods, null for the object getters, and a
 * method-specific result for each of the two disconnect queries. Once Dispose or the finalizer has
 * cleared MainSDKModule, each forwarded call throws NullReferenceException internally. That
 * exception is traced and answered with the same defaults.
 */
using System;
using System.Threading;
using System.Diagnostics;
using SDKTYPELIBLib;

namespace GenericSDK.ModuleBase
{
    public class CSDKModuleWrapper : ISDKModule
    {
        /// <summary>
        /// Stays 0 until the first Dispose call atomically sets it to 1; later Dispose calls see 1
        /// and return at once.
        /// </summary>
        protected int _iExecutedDispose = 0;

        private delegate void delOnConnectionStatusChange(string BusID, enumSDKConnectionState iStatus);
        private delegate void delUnlockGUI();
        private delegate enumSDKQueryDisconnectResult delQueryDestroyModule(string moduleID);
        private delegate void delDisconnect();
        private delegate void delSetPersistentData(object varData);
        private delegate enumSDKQueryDisconnectResult delQueryDisconnect();
        private delegate bool delOnIdle(int lCount);
        private delegate bool delOnPrint(ref object /*SDKPrintData*/ PrintData, int lType);
        private delegate object delGetModuleKey();
        private delegate void delInitialize(string moduleID, int lFunctionId, string bstrInitialization,
                                            ISDKManager pSDKManager);
        private delegate object delGetPersistentData();
        private delegate void delOnLanguageIDChange(string bstrNewLanguageID);
        private delegate bool delOnFdtPrint(ref string /*BSTR*/ xmlDocument);    
        private delegate void delLockGUI();

        /// <summary>
        /// The inner module that receives all forwarded calls; only this class can replace it, and
        /// Release sets it to null.
        /// </summary>
        protected ISDKModule MainSDKModule
        {
            get;
            private set;
        }

        public CSDKModuleWrapper(object ControlToInvoke, ISDKModule pMainSDKModule)
        {
            this.MainSDKModule = pMainSDKModule;
        }

        public void Dispose()
        {
            // make sure that exactly one thread executes dispose
            if (Interlocked.CompareExchange(ref this._iExecutedDispose, 1, 0) == 0)
            {
                if (Release(true))
                {
                    // Because finalization is suppressed only when Release succeeds, a failed
                    // Release gets a second try from the finalizer.
                    GC.SuppressFinalize(this);
                }
            }
        }

        /// <summary>
        /// Runs only when Dispose did not complete successfully, and clears the reference without
        /// going through the Dispose guard.
        /// </summary>
        ~CSDKModuleWrapper()
        {
            Release(false);
        }


        /// <summary>
        /// Returns true once the reference is cleared and false if anything in the try block
        /// throws. The base version ignores bCalledFromDispose, which tells overrides whether
        /// Dispose or the finalizer is calling.
        /// </summary>
        protected virtual bool Release(bool bCalledFromDispose)
        {
            try
            {
                MainSDKModule = null;
                return true;

            }
            catch
            {
                return false;
            }
        }

        #region ISDKModule Members

        void ISDKModule.OnConnectionStatusChange(string strBusID, enumSDKConnectionState enStatus)
        {
            try
            {
                MainSDKModule.OnConnectionStatusChange(strBusID, enStatus);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }

        }

        void ISDKModule.UnlockGUI()
        {
            try
            {
                MainSDKModule.UnlockGUI();

            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }


        }

        enumSDKQueryDisconnectResult ISDKModule.QueryDestroyModule(string strModuleID)
        {
            // A failed query reports sdkQueryDiscNOK, so an error in the inner module, or a
            // released wrapper, answers the destroy query with the NOK result.
            enumSDKQueryDisconnectResult ret = enumSDKQueryDisconnectResult.sdkQueryDiscNOK;
            try
            {
                ret = MainSDKModule.QueryDestroyModule(strModuleID);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }

            return ret;

        }

        void ISDKModule.Disconnect()
        {
            try
            {
                MainSDKModule.Disconnect();

            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }

        }

        void ISDKModule.SetPersistentData(object objData)
        {
            try
            {

                MainSDKModule.SetPersistentData(objData);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }

        }

        enumSDKQueryDisconnectResult ISDKModule.QueryDisconnect()
        {
            // Unlike QueryDestroyModule, a failed call here falls back to sdkQueryDiscOk, so
            // errors and a released wrapper answer the disconnect query with OK.
            enumSDKQueryDisconnectResult ret = enumSDKQueryDisconnectResult.sdkQueryDiscOk;
            try
            {
                ret = MainSDKModule.QueryDisconnect();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }

            return ret;
        }

        bool ISDKModule.OnIdle(int lCount)
        {
            // false is returned when the inner OnIdle throws or the wrapper has been released.
            bool ret = false;
            try
            {
                ret = MainSDKModule.OnIdle(lCount);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }

            return ret;
        }

        bool ISDKModule.OnPrint(ref object  /*SDKPrintData*/ objPrintData, int lType)
        {
            bool ret = false; ;
            try
            {
                // objPrintData is passed by ref straight through, so changes the inner module
                // makes reach the caller; the result stays false on failure.
                ret = MainSDKModule.OnPrint(ref objPrintData, lType);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }

            return ret;
        }

        object ISDKModule.GetModuleKey()
        {
            // Stays null when the inner call fails.
            object objKey = null;
            try
            {
                objKey = MainSDKModule.GetModuleKey();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }

            return objKey;
        }

        void ISDKModule.Initialize(string strModuleID, int lFunctionId, string strInitialization, ISDKManager pSDKManager)
        {
            try
            {
                // pSDKManager is handed on unchanged; if the inner Initialize throws, the message
                // is traced and the caller sees a normal return.
                MainSDKModule.Initialize(strModuleID, lFunctionId, strInitialization, pSDKManager);

            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }


        }

        object ISDKModule.GetPersistentData()
        {
            // null is returned when the inner call fails, so callers cannot tell a failure from a
            // null result.
            object varPersistentData = null;

            try
            {
                varPersistentData = MainSDKModule.GetPersistentData();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }

            return varPersistentData;
        }

        void ISDKModule.OnLanguageIDChange(string strNewLanguageID)
        {
            try
            {
                MainSDKModule.OnLanguageIDChange(strNewLanguageID);

            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }


        }

        bool ISDKModule.OnFdtPrint(ref string/*BSTR*/ strXmlDocument)
        {
            bool ret = false;
            try
            {
                // strXmlDocument is forwarded by ref, so edits made by the inner module reach the
                // caller; the result is false on failure.
                ret = MainSDKModule.OnFdtPrint(ref strXmlDocument);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }

            return ret;
        }

        void ISDKModule.LockGUI()
        {
            try
            {
                MainSDKModule.LockGUI();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }
        }
        #endregion
    }
}
