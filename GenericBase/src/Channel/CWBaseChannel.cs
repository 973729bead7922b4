/*
 * Base class for one channel of a DTM, serving the IFdtChannel calls for reading and writing
 * channel parameters and for reporting the channel path. The constructor stores the channel name
 * and the DTM, communication and business-object modules, and takes its tracer from the DTM
 * module. GetChannelParameters, SetChannelParameters and GetChannelPath first check the DTM
 * module's current FDT state. The parameter calls then pass the work to abstract handlers that
 * subclasses implement, catching and tracing any exception they throw. Load and Save keep the
 * channel tag under the key name plus "_TAG". Dispose clears the module and tracer references, so
 * the interface methods cannot be used after it, because each of them reads Tracer.
 */
using System;
using System.Collections;
using System.Resources;
using System.Windows.Forms;

using Jigfdt.Fdt100;

using GenericBase.BaseClasses;
using GenericBase.FdtStateMachine;
using GenericBase.Tracer;

using GenericBase.Communication;
using GenericBase.BusinessObject;

namespace GenericBase.Channel
{
    /// <summary>
    /// Class to represent a channel instance
    /// </summary>
    public abstract class CWBaseChannel : IFdtChannel, IDisposable
    {
        /// <summary>
        /// Default tag
        /// </summary>
        private const string _cstrTagID = "TAG";

        /// <summary>
        /// empty constructor is obsolete
        /// </summary>
        [Obsolete("Usage of empty constructor. Use parameterized constructor instead.", true)]
        public CWBaseChannel()
        {
        }

        /// <summary>
        /// The one and only constructor
        /// </summary>
        /// <param name="ChannelName"></param>
        /// <param name="DTMModule"></param>
        /// <param name="CommModule"></param>
        /// <param name="BOModule"></param>
        public CWBaseChannel(string ChannelName, CWBaseDTM DTMModule, CWBaseComm CommModule, CWBaseBusinessObject BOModule)
        {
            // The tag starts out equal to the channel name. Load replaces it later with the stored
            // value.
            this.ChannelName = ChannelName;
            this.ChannelTag = this.ChannelName;

            this.DTMModule = DTMModule;
            this.CommModule = CommModule;
            this.BOModule = BOModule;

            // The tracer is shared with the DTM module. A null DTMModule makes the constructor
            // throw here.
            this.Tracer = DTMModule.Tracer;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~CWBaseChannel()
        {
            // The finalizer passes false, but Dispose(bool) does not use the flag. Both paths only
            // clear the references.
            Dispose(false);
        }

        /// <summary>
        /// Dispose method
        /// </summary>
        /// <param name="Disposing"></param>
        protected virtual void Dispose(bool Disposing)
        {
            // The Disposed flag turns any call after the first into a no-op.
            if (!Disposed)
            {
                DTMModule = null;
                CommModule = null;
                BOModule = null;
                Tracer = null;

                Disposed = true;
            }
        }

        /// <summary>
        /// Call method for the Dispose method including cleanup
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed because the references are already cleared. The finalizer
            // would have nothing left to do.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Abstract method to be implemented, handle IFdtChannel_GetChannelParameters
        /// </summary>
        /// <param name="strParameterPath"></param>
        /// <param name="strProtocolId"></param>
        /// <param name="strParams"></param>
        protected abstract void HandleIFdtChannel_GetChannelParameters(string strParameterPath, string strProtocolId, ref string strParams);

        /// <summary>
        /// Abstract method to be implemented, handle IFdtChannel_SetChannelParameters
        /// </summary>
        /// <param name="strParameterPath"></param>
        /// <param name="strProtocolId"></param>
        /// <param name="xmlDocument"></param>
        /// <returns></returns>
        protected abstract bool HandleIFdtChannel_SetChannelParameters(string strParameterPath, string strProtocolId, string xmlDocument);

        /// <summary>
        /// Get the channel name
        /// </summary>
        public string ChannelName { get; }

        /// <summary>
        /// Get/Set the new channel tag
        /// </summary>
        protected string ChannelTag { get; set; }

        /// <summary>
        /// Get the channel path
        /// </summary>
        public string ChannelPath
        {
            // Builds the path as the DTM module's SystemTag, a slash, then the channel name. For
            // example, system tag "Sys1" and channel "Ch1" give "Sys1/Ch1".
            get
            {
                // compose the path using the system tag + channel name
                return this.DTMModule.SystemTag + @"/" + this.ChannelName;
            }
        }

        /// <summary>
        /// Get the DTM Module
        /// </summary>
        public CWBaseDTM DTMModule
        {
            get;
            private set;
        }

        /// <summary>
        /// Get the communication module
        /// </summary>
        public CWBaseComm CommModule
        {
            get;
            private set;
        }

        /// <summary>
        /// Get the business object module
        /// </summary>
        public CWBaseBusinessObject BOModule
        {
            get;
            private set;
        }

        /// <summary>
        /// Get the trace helper
        /// </summary>
        protected CWTracer Tracer
        {
            get;
            private set;
        }

        /// <summary>
        /// Indicates if this object was already disposed
        /// </summary>
        protected bool Disposed
        {
            get;
            private set;
        }

        #region IFdtChannel Members

        /// <summary>
        /// Get the Channel Parameters (read)
        /// </summary>
        /// <param name="parameterPath"></param>
        /// <param name="protocolId"></param>
        /// <returns></returns>
        public virtual string GetChannelParameters(string parameterPath, string protocolId)
        {
            // The empty string is what the caller gets when the state check fails. Otherwise the
            // subclass handler fills this value through its ref parameter.
            string strStatus = String.Empty;

            if (Tracer.IsEnabled)
            {
                Tracer.TraceIn();
                Tracer.Trace(TRACE_MODULE.CHANNEL, TRACE_LEVEL.AVERAGED, "GetChannelParameters [Path:" + parameterPath + "] [ProtocolId: " + protocolId + "]");
            }

            // Only these seven states allow the read. In any other state the method traces an
            // error and returns the empty string.
            if (DTMModule.CurrentState == FDT_STATE.RUNNING ||
                DTMModule.CurrentState == FDT_STATE.CONFIGURED ||
                DTMModule.CurrentState == FDT_STATE.COMMUNICATIONSET ||
                DTMModule.CurrentState == FDT_STATE.GOINGONLINE ||
                DTMModule.CurrentState == FDT_STATE.ONLINE_VALIDATING ||
                DTMModule.CurrentState == FDT_STATE.ONLINE ||
                DTMModule.CurrentState == FDT_STATE.GOINGOFFLINE)
            {
                try
                {
                    // The parameter is passed by ref. If the handler assigns it and then throws,
                    // the assigned value is still returned.
                    HandleIFdtChannel_GetChannelParameters(parameterPath, protocolId, ref strStatus);
                }
                catch (Exception e)
                {
                    if (Tracer.IsEnabled)
                    {
                        // The exception is traced under the FDT module, not CHANNEL, and is not
                        // rethrown. The caller sees only what strStatus holds at that point.
                        Tracer.Exception(TRACE_MODULE.FDT, e);
                    }
                }
            }
            else
            {
                if (Tracer.IsEnabled)
                {
                    Tracer.Error(TRACE_MODULE.CHANNEL, TRACE_LEVEL.ALWAYS, "GetChannelParameters ignored due to wrong FDT state");
                }
            }

            if (Tracer.IsEnabled)
            {
                Tracer.Trace(TRACE_MODULE.CHANNEL, TRACE_LEVEL.AVERAGED, "GetChannelParameters [Return: " + strStatus + "]");
                Tracer.TraceOut();
            }

            // Exceptions never reach the caller. The result is always a string, possibly empty.
            return strStatus;
        }

        /// <summary>
        /// Set the Channel Parameters (write)
        /// </summary>
        /// <param name="parameterPath"></param>
        /// <param name="protocolId"></param>
        /// <param name="XmlDocument"></param>
        /// <returns></returns>
        public bool SetChannelParameters(string parameterPath, string protocolId, string XmlDocument)
        {
            // False is the result for every path that does not reach a handler returning true.
            bool blnReturn = false;

            if (Tracer.IsEnabled)
            {
                Tracer.TraceIn();
                Tracer.Params(TRACE_MODULE.CHANNEL, TRACE_LEVEL.AVERAGED, "[Path:" + parameterPath + "] [ProtocolId: " + protocolId + "]");
                Tracer.Trace(TRACE_MODULE.CHANNEL, TRACE_LEVEL.FREQUENTLY, "SetChannelParameters [XmlDocument:" + XmlDocument + "]");
            }

            // The same seven-state check as GetChannelParameters. Outside these states the write
            // is refused with false and a traced error, and no error message event is raised.
            if (DTMModule.CurrentState == FDT_STATE.RUNNING ||
                DTMModule.CurrentState == FDT_STATE.CONFIGURED ||
                DTMModule.CurrentState == FDT_STATE.COMMUNICATIONSET ||
                DTMModule.CurrentState == FDT_STATE.GOINGONLINE ||
                DTMModule.CurrentState == FDT_STATE.ONLINE_VALIDATING ||
                DTMModule.CurrentState == FDT_STATE.ONLINE ||
                DTMModule.CurrentState == FDT_STATE.GOINGOFFLINE)
            {
                // Any user level except Observer may write. A rejected write returns false
                // and is only traced, with no error message event.
                if (DTMModule.UserInfo.UserLevel != USERLEVEL.USER_LEVEL_OBSERVER) 
                {
                    try
                    {
                        // The subclass handler decides success. Its boolean is passed on unchanged
                        // unless it throws.
                        blnReturn = HandleIFdtChannel_SetChannelParameters(parameterPath, protocolId, XmlDocument);
                    }
                    catch (Exception e)
                    {
                        if (Tracer.IsEnabled)
                        {
                            Tracer.Exception(TRACE_MODULE.FDT, e);
                        }
                    }

                    // An exception leaves blnReturn false, so a handler that throws and one that
                    // returns false both raise the error event. For example, a thrown exception is
                    // traced first and then the "Set parameters in Channel ... failed" message is
                    // sent.
                    if (!blnReturn)
                    {
                        DTMModule.Events.OnErrorMessage("Set parameters in Channel " + ChannelName + " failed");
                    }

                }
                else
                {
                    if (Tracer.IsEnabled)
                    {
                        Tracer.Error(TRACE_MODULE.CHANNEL, TRACE_LEVEL.ALWAYS, "SetChannelParameters rejected due to wrong UserLevel");
                    }
                }
            }
            else
            {
                if (Tracer.IsEnabled)
                {
                    Tracer.Error(TRACE_MODULE.CHANNEL, TRACE_LEVEL.ALWAYS, "SetChannelParameters rejected due to wrong FDT state");
                }
            }

            if (Tracer.IsEnabled)
            {
                // The result appears in the trace as "True" or "False".
                Tracer.Trace(TRACE_MODULE.CHANNEL, TRACE_LEVEL.AVERAGED, "SetChannelParameters [Return: " + blnReturn.ToString() + "]");
                Tracer.TraceOut();
            }
            return blnReturn;
        }

        /// <summary>
        /// Get the channel path
        /// </summary>
        /// <returns></returns>
        public string GetChannelPath()
        {
            string strPath = String.Empty;
            if (Tracer.IsEnabled)
            {
                Tracer.TraceIn();
            }

            // The same state check as the parameter calls. In any other state the path is not
            // built and the empty string is returned.
            if (DTMModule.CurrentState == FDT_STATE.RUNNING ||
                DTMModule.CurrentState == FDT_STATE.CONFIGURED ||
                DTMModule.CurrentState == FDT_STATE.COMMUNICATIONSET ||
                DTMModule.CurrentState == FDT_STATE.GOINGONLINE ||
                DTMModule.CurrentState == FDT_STATE.ONLINE_VALIDATING ||
                DTMModule.CurrentState == FDT_STATE.ONLINE ||
                DTMModule.CurrentState == FDT_STATE.GOINGOFFLINE)
            {
                // Reads the ChannelPath property, which uses DTMModule.SystemTag at the time of
                // this call.
                strPath = ChannelPath;
            }
            else
            {
                if (Tracer.IsEnabled)
                {
                    Tracer.Error(TRACE_MODULE.CHANNEL, TRACE_LEVEL.ALWAYS, "GetChannelPath ignored due to wrong FDT state");
                }
            }

            if (Tracer.IsEnabled)
            {
                Tracer.Trace(TRACE_MODULE.CHANNEL, TRACE_LEVEL.AVERAGED, "GetChannelPath [Return: " + strPath + "]");
                Tracer.TraceOut();
            }
            return strPath;
        }

        #endregion

        /// <summary>
        /// Reads the tag stored under the channel name plus "_TAG", so channel "Ch1" uses key
        /// "Ch1_TAG". The value is cast to string, and string.Empty is passed as the third argument
        /// of GetEntry.
        /// </summary>
        internal virtual void Load(Hashtable dict)
        {
            ChannelTag = (string)DTMModule.GetEntry(dict, this.ChannelName + "_TAG", string.Empty);
        }

        internal virtual void Save(ResXResourceWriter xmlres)
        {
            // Writes the tag under the same key that Load reads, so a saved tag is restored on the
            // next Load.
            xmlres.AddResource(this.ChannelName + "_TAG", ChannelTag);
        }
    }
}
