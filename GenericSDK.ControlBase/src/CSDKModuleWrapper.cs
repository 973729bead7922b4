/*
 * Wraps an ISDKModule and passes each interface call on to it, moving the calls that return
 * nothing onto the UI thread of a given control. Those calls go through BeginInvoke when the
 * control has a window handle and the caller is on another thread; otherwise they run directly.
 * The calls that return a value always run on the calling thread. Every call catches exceptions
 * and writes their message to Trace, so no failure reaches the caller and the value calls return a
 * fallback instead. Dispose or the finalizer clears both references; a forwarded call after that
 * throws inside its own try block and is only traced.
 */
namespace GenericSDK.ControlBase
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using System.Windows.Forms;
    using SDKTYPELIBLib;

    /// <summary>
    /// Holds no state of its own besides the two references and the dispose flag, so it can be
    /// handed to the SDK in place of the wrapped module.
    /// </summary>
    public class CSDKModuleWrapper : ISDKModule
    {
        #region Constructor & Destructor
        /// <summary>
        /// ControlToInvoke may be null, in which case every call runs on the caller's thread.
        /// </summary>
        public CSDKModuleWrapper(Control ControlToInvoke, ISDKModule pMainSDKModule)
        {
            this.ControlToInvoke = ControlToInvoke;
            MainSDKModule = pMainSDKModule;
        }
        #region IDisposable Members
        public
        void Dispose()
        {
            // The atomic 0-to-1 swap lets only the first Dispose, even among concurrent callers,
            // run Release. SuppressFinalize follows only a successful Release, so a failed one
            // leaves the finalizer to try again.
            if (Interlocked.CompareExchange(ref _iExecutedDispose, 1, 0) == 0)
                if (Release(true))
                    GC.SuppressFinalize(this);
        }
        ~CSDKModuleWrapper()
        {
            // The finalizer does not check _iExecutedDispose and simply clears the references once
            // more.
            Release(false);
        }

        /// <summary>
        /// Returns true when the references were cleared; an override can release more and should
        /// return false on failure so finalization stays registered.
        /// </summary>
        protected
        virtual
        bool Release(bool bCalledFromDispose)
        {
            try
            {
                MainSDKModule = null;
                ControlToInvoke = null;
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion
        /// <summary>
        /// Starts at 0 and becomes 1 on the first Dispose; it is an int because
        /// Interlocked.CompareExchange works on int here.
        /// </summary>
        protected      int _iExecutedDispose;
        #endregion

        #region Properties
        /// <summary>
        /// Set only by the constructor and reset to null by Release.
        /// </summary>
        protected Control ControlToInvoke { get; private set; }
        protected ISDKModule MainSDKModule { get; private set; }
        #endregion

        #region Members of SDKTYPELIBLib.ISDKModule
        /// <summary>
        /// Matches the module method's signature so BeginInvoke can bind
        /// MainSDKModule.OnConnectionStatusChange.
        /// </summary>
        private delegate void delOnConnectionStatusChange(string BusID, enumSDKConnectionState iStatus);
        void ISDKModule.OnConnectionStatusChange(string strBusID, enumSDKConnectionState enStatus)
        {
            try
            {
                if (ControlToInvoke != null)
                {
                    // A control whose window handle has not been created yet also leads to a
                    // direct call on the calling thread.
                    if (ControlToInvoke.IsHandleCreated)
                    {
                        // BeginInvoke posts the call to the control's thread and returns at once
                        // without waiting. An exception raised later on that thread does not reach
                        // the catch below.
                        if (ControlToInvoke.InvokeRequired)
                        {
                            // Arguments go in parameter order in the object array; the enum value
                            // is boxed.
                            ControlToInvoke.BeginInvoke(new delOnConnectionStatusChange(MainSDKModule.OnConnectionStatusChange), new object[] { strBusID, enStatus });
                            return;
                        }
                    }
                }
                // Reached when there is no control, no handle yet, or the caller is already on the
                // control's thread.
                MainSDKModule.OnConnectionStatusChange(strBusID, enStatus);
            }
            catch (Exception ex)
            {
                // Only the message is kept; the stack trace and exception type are lost.
                Trace.WriteLine(ex.Message);
            }
        }
        private delegate void delUnlockGUI();
        void ISDKModule.UnlockGUI()
        {
            try
            {
                if (ControlToInvoke != null)
                {
                    if (ControlToInvoke.IsHandleCreated)
                    {
                        if (ControlToInvoke.InvokeRequired)
                        {
                            // Posting both LockGUI and UnlockGUI through the same control keeps
                            // them in call order on the UI thread.
                            ControlToInvoke.BeginInvoke(new delUnlockGUI(MainSDKModule.UnlockGUI));
                            return;
                        }
                    }
                }
                MainSDKModule.UnlockGUI();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }
        private delegate enumSDKQueryDisconnectResult delQueryDestroyModule(string moduleID);
        enumSDKQueryDisconnectResult ISDKModule.QueryDestroyModule(string strModuleID)
        {
            // If the wrapped module throws, the answer is SDK_DS_REJECT, so a failure vetoes
            // destroying the module. The call is not marshaled, because a posted BeginInvoke could
            // not hand back the result.
            enumSDKQueryDisconnectResult retValue = enumSDKQueryDisconnectResult.SDK_DS_REJECT;
            try
            {
                retValue = MainSDKModule.QueryDestroyModule(strModuleID);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            return retValue;
        }
        private delegate void delDisconnect();
        void ISDKModule.Disconnect()
        {
            try
            {
                if (ControlToInvoke != null)
                {
                    if (ControlToInvoke.IsHandleCreated)
                    {
                        if (ControlToInvoke.InvokeRequired)
                        {
                            ControlToInvoke.BeginInvoke(new delDisconnect(MainSDKModule.Disconnect));
                            return;
                        }
                    }
                }
                MainSDKModule.Disconnect();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }
        private delegate void delSetPersistentData(object varData);
        void ISDKModule.SetPersistentData(object objData)
        {
            try
            {
                if (ControlToInvoke != null)
                {
                    if (ControlToInvoke.IsHandleCreated)
                    {
                        if (ControlToInvoke.InvokeRequired)
                        {
                            // objData is passed by reference to the posted call, so the object is
                            // read on the UI thread after this method has returned.
                            ControlToInvoke.BeginInvoke(new delSetPersistentData(MainSDKModule.SetPersistentData), new object[] { objData });
                            return;
                        }
                    }
                }
                MainSDKModule.SetPersistentData(objData);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }
        private delegate enumSDKQueryDisconnectResult delQueryDisconnect();
        enumSDKQueryDisconnectResult ISDKModule.QueryDisconnect()
        {
            // Unlike QueryDestroyModule, a failing module here yields SDK_DS_OKAY, so an exception
            // lets the disconnect go ahead.
            enumSDKQueryDisconnectResult retValue = enumSDKQueryDisconnectResult.SDK_DS_OKAY;
            try
            {
                retValue = MainSDKModule.QueryDisconnect();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            return retValue;
        }
        private delegate bool delOnIdle(int lCount);
        bool ISDKModule.OnIdle(int lCount)
        {
            bool retValue = false;
            try
            {
                // lCount is passed through unchanged; an exception gives false.
                retValue = MainSDKModule.OnIdle(lCount);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            return retValue;
        }
        private delegate bool delOnPrint(ref object PrintData, int lType);
        bool ISDKModule.OnPrint(ref object objPrintData, int lType)
        {
            bool retValue = false;
            try
            {
                // Because of ref, a new object the module assigns to objPrintData reaches the
                // caller.
                retValue = MainSDKModule.OnPrint(ref objPrintData, lType);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            return retValue;
        }
        private delegate object delGetModuleKey();
        object ISDKModule.GetModuleKey()
        {
            object retValue = null;
            try
            {
                // Returns straight from the try block; the null retValue is reached only after an
                // exception.
                return MainSDKModule.GetModuleKey();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            return retValue;
        }
        private delegate void delInitialize(string moduleID, int lFunctionId, string bstrInitialization, ISDKManager pSDKManager);
        void ISDKModule.Initialize(string strModuleID, int lFunctionId, string strInitialization, ISDKManager pSDKManager)
        {
            try
            {
                if (ControlToInvoke != null)
                {
                    if (ControlToInvoke.IsHandleCreated)
                    {
                        if (ControlToInvoke.InvokeRequired)
                        {
                            // When posted, Initialize has not necessarily run by the time this
                            // method returns. Posted calls on the same control queue behind it,
                            // but direct calls such as QueryDisconnect or OnIdle can reach the
                            // module before it is initialized.
                            ControlToInvoke.BeginInvoke(new delInitialize(MainSDKModule.Initialize), new object[] { strModuleID, lFunctionId, strInitialization, pSDKManager });
                            return;
                        }
                    }
                }
                MainSDKModule.Initialize(strModuleID, lFunctionId, strInitialization, pSDKManager);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }
        private delegate object delGetPersistentData();
        object ISDKModule.GetPersistentData()
        {
            object retValue = null;
            try
            {
                // Runs on the caller's thread; null is returned if the module throws.
                return MainSDKModule.GetPersistentData();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            return retValue;
        }
        private delegate void delOnLanguageIDChange(string bstrNewLanguageID);
        void ISDKModule.OnLanguageIDChange(string strNewLanguageID)
        {
            try
            {
                if (ControlToInvoke != null)
                {
                    if (ControlToInvoke.IsHandleCreated)
                    {
                        if (ControlToInvoke.InvokeRequired)
                        {
                            // The new language ID reaches the module on the UI thread when the
                            // caller is on another thread.
                            ControlToInvoke.BeginInvoke(new delOnLanguageIDChange(MainSDKModule.OnLanguageIDChange), new object[] { strNewLanguageID });
                            return;
                        }
                    }
                }
                MainSDKModule.OnLanguageIDChange(strNewLanguageID);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }
        private delegate bool delOnFdtPrint(ref string xmlDocument);
        bool ISDKModule.OnFdtPrint(ref string strXmlDocument)
        {
            bool retValue = false;
            try
            {
                // The XML string can be replaced by the module through ref; false is returned only
                // after an exception.
                return MainSDKModule.OnFdtPrint(ref strXmlDocument);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            return retValue;
        }
        private delegate void delLockGUI();
        void ISDKModule.LockGUI()
        {
            try
            {
                if (ControlToInvoke != null)
                {
                    if (ControlToInvoke.IsHandleCreated)
                    {
                        if (ControlToInvoke.InvokeRequired)
                        {
                            // Posted like UnlockGUI, so a LockGUI followed by an UnlockGUI from a
                            // worker thread runs in that order.
                            ControlToInvoke.BeginInvoke(new delLockGUI(MainSDKModule.LockGUI));
                            return;
                        }
                    }
                }
                MainSDKModule.LockGUI();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }
        #endregion
    }
}
