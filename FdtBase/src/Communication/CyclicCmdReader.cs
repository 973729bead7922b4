/*
 * Polls one device command on a periodic thread-pool timer while the DTM is online and either a
 * user interface is open or abort-on-timeout is set, and it pauses while a download runs. DTM
 * state changes, user interface open/close notifications and Download update shared flags under a
 * lock and then call UpdateCyclicTimer, which creates or disposes the timer to match. Each tick
 * sends a read only when no earlier read is outstanding. That read stays outstanding until its
 * response arrives or the connection goes offline. The user interface subscription is added on the
 * first RUNNING state that follows a creation state, and it is removed on dispose.
 */
using System;
using System.Threading;
using GenericBase.FdtStateMachine;
using GenericBase.Tracer;
using GenericBase.BaseClasses;
using GenericBase.Communication;
using FdtBase.BusinessObject;
using FdtBase.Cmds;
using FdtBase.General;
using System.Runtime.InteropServices;

namespace FdtBase.Communication
{
    [ComVisible(false)]
    public class CyclicCmdReader : FdtBase.General.BaseClass
    {
        private CWBaseDTM m_Dtm;
        private BaseCmd m_Cmd;
        private Timer m_Timer;
        private bool m_Online;
        /// <summary>
        /// Set when a tick sends a read and cleared by OnCmdReadResponse, by going offline, or by a
        /// failed send; it keeps ticks from overlapping requests.
        /// </summary>
        private bool m_CmdActive;
        /// <summary>
        /// Number of open user interfaces counted by OnActiveXChange; it is clamped at zero when
        /// one closes.
        /// </summary>
        private int m_GuiCount;
        /// <summary>
        /// Set by Download; while true, UpdateCyclicTimer keeps no timer, and the flag is reset
        /// whenever an update runs while offline.
        /// </summary>
        private bool m_DownloadActive;

        private readonly int m_TimerIntervall;
        /// <summary>
        /// When true, polling continues while online even with no user interface open.
        /// </summary>
        private readonly bool m_AbortConnectionOnTimeout;

        /// <summary>
        /// timerintervall is in milliseconds and serves as both the initial delay and the period.
        /// No timer is started here; it starts only when the ONLINE state arrives. Exceptions
        /// are traced rather than rethrown.
        /// </summary>
        public CyclicCmdReader(CWBaseDTM dtm, BaseCmd cmd, int timerintervall, bool abortconnectionontimeout)
            : base(dtm.Tracer)
        {
            try
            {
                this.Tracer.TraceIn();

                this.m_Dtm = dtm;
                this.m_Cmd = cmd;
                // This subscription is what clears m_CmdActive after each read; without it, only
                // going offline would allow a new read.
                this.m_Cmd.OnCmdReadResponse += new DelegateOnCmdReadResponse(OnCmdReadResponse);
                this.m_Dtm.Delegates.DelegateStateChanged += new DelegateStateChanged(OnStateChange);
                this.m_TimerIntervall = timerintervall;
                this.m_AbortConnectionOnTimeout = abortconnectionontimeout;

                this.Tracer.TraceOut();
            }
            catch (Exception e)
            {
                this.Tracer.Exception(TRACE_MODULE.DTM1, e);
            }
        }

        /// <summary>
        /// Unsubscribes from the command response, DTM state and user interface notifications so
        /// none of them calls back into the reader. The fields are nulled in both modes, and a tick
        /// that copies m_Dtm afterwards finds null and sends nothing.
        /// </summary>
        protected override bool Dispose(bool disposing)
        {
            bool retValue = false;
            try
            {
                this.Tracer.TraceIn();
                if (disposing)
                {
                    if (this.m_Timer != null)
                    {
                        this.m_Timer.Dispose();
                    }
                    if (this.m_Cmd != null)
                    {
                        this.m_Cmd.OnCmdReadResponse -= new DelegateOnCmdReadResponse(OnCmdReadResponse);
                    }
                    if (this.m_Dtm != null)
                    {
                        this.m_Dtm.Delegates.DelegateStateChanged -= new DelegateStateChanged(OnStateChange);
                        this.m_Dtm.ActiveX.RemoveDelegate(new DelegateActiveXChange(OnActiveXChange));
                    }
                }
                this.m_Timer = null;
                this.m_Dtm = null;
                this.m_Cmd = null;
                retValue = true;
                this.Tracer.TraceOut();
            }
            catch (Exception e)
            {
                this.Tracer.Exception(TRACE_MODULE.DTM1, e);
            }
            return retValue;
        }

        /// <summary>
        /// Decides under the lock whether a timer should exist and creates or disposes it after
        /// leaving the lock. A timer is wanted when the reader is online, GuiCount &gt; 0 or
        /// abort-on-timeout is set, and no download is active. Example: online, 0 user interfaces,
        /// abort flag false, and a timer present gives a clear; opening one user interface then
        /// gives a set. The m_Timer rechecks make calls that change nothing do nothing.
        /// </summary>
        private void UpdateCyclicTimer()
        {
            bool bsetTimer = false;
            bool bclearTimer = false;
            lock (this)
            {
                // clear this variable before checking
                if (!this.m_Online)
                {
                    this.m_DownloadActive = false;
                }

                // True if the timer is not null 
                bool bTimerExists = this.m_Timer != null;
                // No timer  
                if (!bTimerExists)
                {
                    // if Online and Ui is open 
                    if (this.m_Online && (this.m_GuiCount > 0 | m_AbortConnectionOnTimeout))
                    {
                        if (!this.m_DownloadActive)
                        {
                            bsetTimer = true;
                        }
                    }
                }
                // if the timer exists 
                else
                {
                    // if offline or Ui are not open 
                    if (!this.m_Online || ((this.m_GuiCount <= 0) && !m_AbortConnectionOnTimeout) || this.m_DownloadActive) 
                    {
                        // delete timer 
                        bclearTimer = true;
                    }
                }
            }
            if (bsetTimer && this.m_Timer == null)
            {
                // The interval serves as both the first delay and the period, so the first read
                // comes one interval after the timer is created.
                this.m_Timer = new Timer(this.TimerEventProcessor, null, this.m_TimerIntervall, this.m_TimerIntervall);
            }
            if (bclearTimer && this.m_Timer != null)
            {
                this.m_Timer.Dispose();
                this.m_Timer = null;
            }
        }  

        /// <summary>
        /// Runs on a thread-pool thread each period. It claims m_CmdActive under the lock and then
        /// sends the read outside the lock. If the DTM, its CommModule or a BaseBo business object
        /// is missing, or TransactionRequest returns false, the claim is released so the next tick
        /// can retry. On success, the BaseBo is the transaction callback, and m_CmdActive stays set
        /// for OnCmdReadResponse to clear.
        /// </summary>
        private void TimerEventProcessor(Object myObject)
        {
            try
            {
                bool bStartCmd = false;
                lock (this)
                {
                    if (!this.IsDisposed && 
                         this.m_Online && 
                         (this.m_GuiCount > 0 || m_AbortConnectionOnTimeout))
                    {
                        if (!this.m_CmdActive)
                        {
                            bStartCmd = true;
                            this.m_CmdActive = true;
                        }
                    }
                }
                if (bStartCmd)
                {
                    // A local copy, so a concurrent Dispose that nulls m_Dtm cannot change it
                    // between the null check and its use.
                    CWBaseDTM tmpdtm = this.m_Dtm;
                    if (tmpdtm != null)
                    {
                        CWBaseComm tmpcomm = tmpdtm.CommModule;
                        if (tmpcomm != null)
                        {
                            BaseBo tmpbobase = tmpdtm.BOModule as BaseBo;
                            if (tmpbobase != null)
                            {
                                if (!tmpcomm.TransactionRequest(this.m_Cmd.GetReadTransaction(tmpcomm.CommunicationReference),
                                                                tmpbobase))
                                {
                                    bStartCmd = false;
                                }
                            }
                            else
                            {
                                bStartCmd = false;
                            }
                        }
                        else
                        {
                            bStartCmd = false;
                        }
                    }
                    else
                    {
                        bStartCmd = false;
                    }
                    lock (this)
                    {
                        if (!bStartCmd)
                        {
                            this.m_CmdActive = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.Tracer.Exception(TRACE_MODULE.DTM1, e);
            }
        }
        /// <summary>
        /// Any response, successful or not, frees the reader for the next tick's read.
        /// </summary>
        private void OnCmdReadResponse(object source, bool success)
        {
            lock (this)
            {
                m_CmdActive = false;
            }
        }
        /// <summary>
        /// RUNNING reached from one of the three creation states hooks user interface
        /// notifications. ONLINE enables polling. GOINGOFFLINE or COMMUNICATIONSET disables polling
        /// and drops any pending read.
        /// </summary>
        private void OnStateChange(FDT_STATE oldState, FDT_STATE newState)
        {
            try
            {
                this.Tracer.TraceIn();
                switch (newState)
                {
                    case FDT_STATE.RUNNING:
                        {
                            switch (oldState)
                            {
                                case FDT_STATE.NEWCREATED:
                                case FDT_STATE.NEWENABLED:
                                case FDT_STATE.EXISTINGCREATED:
                                    {
                                        this.m_Dtm.ActiveX.AddDelegate(new DelegateActiveXChange(OnActiveXChange));
                                        break;
                                    }
                            }
                            break;
                        }
                    case FDT_STATE.ONLINE:
                        {
                            lock (this)
                            {
                                this.m_Online = true;
                            }
                            UpdateCyclicTimer();
                            break;
                        }
                    case FDT_STATE.GOINGOFFLINE:
                    case FDT_STATE.COMMUNICATIONSET:
                        {
                            lock (this)
                            {
                                // Clearing here lets the first tick after reconnecting send a read
                                // even if the last response never arrived.
                                this.m_CmdActive = false;
                                this.m_Online = false;
                            }
                            UpdateCyclicTimer();
                            break;
                        }
                }
                this.Tracer.TraceOut();
            }
            catch (Exception e)
            {
                this.Tracer.Exception(TRACE_MODULE.DTM1, e);
            }
        }

        /// <summary>
        /// Only a change from zero to one open interface, or down to zero after a close, can change
        /// the timer decision, so other counts skip the update. Example: two panels open, then one
        /// closes, leaving a count of 1 and no update.
        /// </summary>
        public void OnActiveXChange(bool bOpened, int functionId, string instanceId, int nInstances)
        {
            try
            {
                this.Tracer.TraceIn();
                if (!bOpened)
                {
                    this.m_GuiCount--;
                    if (this.m_GuiCount <= 0)
                    {
                        this.m_GuiCount = 0;
                        this.UpdateCyclicTimer();
                    }
                }
                else
                {
                    this.m_GuiCount++;
                    if (this.m_GuiCount == 1)
                    {
                        this.UpdateCyclicTimer();
                    }
                }
                this.Tracer.TraceOut();
            }
            catch (Exception e)
            {
                this.Tracer.Exception(TRACE_MODULE.DTM1, e);
            }
        }

        /// <summary>
        /// True pauses polling by removing the timer; false lets UpdateCyclicTimer restart it if
        /// the reader is still online and polling is wanted.
        /// </summary>
        internal void Download(bool downloadflag)
        {
            lock (this)
            {
                this.m_DownloadActive = downloadflag;
            }
            this.UpdateCyclicTimer();
        }
    }
}
