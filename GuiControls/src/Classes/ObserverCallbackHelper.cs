/*
 * Adapts two SDK observer callback interfaces to .NET delegates. When the SDK calls either
 * OnUpdate method, the helper forwards the variable, the observer kind and the new value to the
 * delegate passed to its constructor. Both interfaces are implemented explicitly, so the methods
 * can only be reached through an interface reference. Dispose or the finalizer clears both
 * delegates, and later updates are then dropped without error.
 */
using GenericSDK.ControlBase;
using SDKTYPELIBLib;
using System;
using System.Runtime.InteropServices;

namespace GuiControls.Classes
{
    public delegate void OnObserverUpdateDelegate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue);
    public delegate void OnLabelObserverUpdateDelegate(int iVariable, enumLabelModuleObserverType enObserver, object newValue);

    [ComVisible(false)]
    public class ObserverCallbackHelper : IDisposable, IXPObserverCallback, IXPLabelModuleObserverCallback
    {
        // Fields

        private OnObserverUpdateDelegate m_OnObserverUpdate = null;
        /// <summary>
        /// Stays null when the one-argument constructor is used, so label module updates are then
        /// ignored.
        /// </summary>
        private OnLabelObserverUpdateDelegate m_OnLabelObserverUpdate = null;

        // Constructors

        public ObserverCallbackHelper(OnObserverUpdateDelegate onobserverupdate)
        {
            m_OnObserverUpdate = onobserverupdate;
        }

        public ObserverCallbackHelper(OnObserverUpdateDelegate onobserverupdate, OnLabelObserverUpdateDelegate onlabelobserverupdate)
        {
            m_OnObserverUpdate = onobserverupdate;
            m_OnLabelObserverUpdate = onlabelobserverupdate;
        }

        ~ObserverCallbackHelper()
        {
            Dispose(false);
        }

        // IXPObserverCallback

        void IXPObserverCallback.OnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
        {
            // This null check covers both a delegate that was never set and one cleared by
            // Dispose.
            if (m_OnObserverUpdate != null)
                m_OnObserverUpdate(iVariable, enObserver, newValue);
        }

        // IXPLabelModuleObserverCallback

        void IXPLabelModuleObserverCallback.OnUpdate(int iVariable, enumLabelModuleObserverType enObserver, object newValue)
        {
            if (m_OnLabelObserverUpdate != null)
                m_OnLabelObserverUpdate(iVariable, enObserver, newValue);
        }

        // IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose and the finalizer both run the same clearing; no other resources are released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            m_OnObserverUpdate = null;
            m_OnLabelObserverUpdate = null;
        }
    }
}
