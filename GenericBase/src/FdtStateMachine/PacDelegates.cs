/*
 * Passes FDT state and language changes on to subscribers held in four public delegate fields.
 * OnStateChange calls the general state delegate with both states, then derives two boolean
 * signals from the same transition: communication set or cleared, and online entered or left. Each
 * group of state callbacks has its own try/catch that writes to the DTM tracer, so an exception
 * from one group does not stop the later groups. Release clears the DTM reference and every
 * delegate.
 */
using System;

#region Namespace
namespace GenericBase.FdtStateMachine
{
    #region Imports
    using Tracer = GenericBase.Tracer;
    #endregion Imports

    #region Documentation
    /// <summary>
    /// This COM-Object provides the methods, which are invoked by the
    /// business logic of the PAC in GenericBase-DTM, when an property
    /// of the FDT state machine has changed. The user interface module,
    /// eg CWUIBaseUI has a reference to this class.
    /// </summary>
    #endregion Documentation
    public class PacDelegates
    {

        #region Private Data-Members
        
        /// <summary>
        /// Used only to reach the Tracer when a state subscriber throws; set by the constructor and
        /// cleared by Release.
        /// </summary>
        private CWBaseDTM _DTMModule = null;
        
        #endregion Private Data-Members

        #region Events

        public DelegateLanguageChanged DelegateLanguageChanged;
        public DelegateOnlineStateChanged DelegateOnlineStateChanged;
        public DelegateCommunicationStateChanged DelegateCommunicationStateChanged;
        public DelegateStateChanged DelegateStateChanged;

        #endregion Events

        #region Initialization and Releasing

        internal PacDelegates(CWBaseDTM DTMModule)
        {
            _DTMModule = DTMModule;
        }
        
        /// <summary>
        /// After this, all four delegate fields are null, so later change notifications reach no
        /// subscriber.
        /// </summary>
        internal void Release()
        {
            _DTMModule = null;
            DelegateLanguageChanged = null;
            DelegateStateChanged = null;
            DelegateOnlineStateChanged = null;
            DelegateCommunicationStateChanged = null;
        }

        #endregion Initialization and Releasing

        #region Delegate invokation

        #region OnXXXChanged
        internal void OnLanguageIdChange(int iLanguage)
        {
            // Unlike the state delegates, an exception thrown by a language subscriber is not
            // caught here and reaches the caller.
            DelegateLanguageChanged?.Invoke(iLanguage);
        }
        #endregion OnXXXChanged

        #region OnStateChange
        internal void OnStateChange(BaseClasses.FDT_STATE oldState, BaseClasses.FDT_STATE newState)
        {
            if(DelegateStateChanged != null)
            {
                try
                {
                    // If one subscriber in the invocation list throws, the subscribers after it
                    // are skipped, but the catch still lets the communication and online checks
                    // run.
                    DelegateStateChanged(oldState, newState);
                }
                catch(Exception exc)
                {
                    _DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.GENERICBASE, "Exception within calls of StateChange delegates", exc);
                }
            }

            if(DelegateCommunicationStateChanged != null)
            {
                try
                {
                    // Only the direct CONFIGURED to COMMUNICATIONSET step reports true, and only
                    // its exact reverse reports false; other transitions, e.g. CONFIGURED to
                    // ONLINE, raise nothing.
                    if(oldState == BaseClasses.FDT_STATE.CONFIGURED && newState == BaseClasses.FDT_STATE.COMMUNICATIONSET)
                    {
                        DelegateCommunicationStateChanged(true);
                    }
                    else if(oldState == BaseClasses.FDT_STATE.COMMUNICATIONSET && newState == BaseClasses.FDT_STATE.CONFIGURED)
                    {
                        DelegateCommunicationStateChanged(false);
                    }
                }
                catch(Exception exc)
                {
                    _DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.GENERICBASE, "Exception within calls of OnlineStateChange delegates", exc);
                }
            }

            if(DelegateOnlineStateChanged != null)
            {
                try
                {
                    // The newState test comes first, so ONLINE to ONLINE reports true; leaving
                    // ONLINE for any other state reports false.
                    if(newState == BaseClasses.FDT_STATE.ONLINE)
                    {
                        DelegateOnlineStateChanged(true);
                    }
                    else if(oldState == BaseClasses.FDT_STATE.ONLINE)
                    {
                        DelegateOnlineStateChanged(false);
                    }
                }
                catch(Exception exc)
                {
                    _DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.GENERICBASE, "Exception within calls of ConnectionStateChange delegates", exc);
                }
            }
        }
        #endregion OnStateChange
        #endregion Delegate invokation

    }
}
#endregion Namespace
