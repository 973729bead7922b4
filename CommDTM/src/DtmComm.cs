/*
 * Drives the HART master process through IHartMasterClient so the DTM can go online and offline
 * and run transactions. ConnectRequest walks the FDT states COMMUNICATIONSET, GOINGONLINE,
 * ONLINE_VALIDATING and ONLINE in turn: it creates the client, asks it to open the port, and waits
 * for the reply. Transactions are queued as TransactionJob objects on the DTM's job manager, and
 * StopCommunication cancels or aborts them. DisconnectRequest and the process-exit handler tear
 * down in the same order: close the port, go to GOINGOFFLINE, dispose the client, then go to
 * COMMUNICATIONSET. MasterClient is the shared state here; it is null between a teardown and the
 * next connect.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Threading;
using CommDTM.Extensions;
using CommDTM.TransactionManager.HART;
using CommDTM.TransactionManager.Jobs;
using FdtBase.Job;
using GenericBase;
using GenericBase.BaseClasses;
using GenericBase.Communication;
using GenericBase.Tracer;
using HartMaster.Client;
using JobManagement;
using Microsoft.Win32;

namespace CommDTM
{
    /// <summary>
    /// Summary description for Comm.
    /// </summary>
    public class DtmComm : CWBaseCommunicationComm
    {
        /// <summary>
        /// In milliseconds. It serves both as the client's pipe connect timeout and as how long
        /// GoingOnline waits for the OpenPort reply.
        /// </summary>
        private const int PortOpenTimeout = 5000;

        #region properties

        /// <summary>
        /// Created by InitializeHartMaster during ConnectRequest. It is set back to null after a
        /// failed port open and after going offline, which is why the teardown paths use
        /// null-conditional access.
        /// </summary>
        public IHartMasterClient MasterClient { get; private set; }

        #endregion properties


        public DtmComm() : base(false)
        {
        }

        /// <summary>
        /// Logging depends on an optional "Logging" string value in the registry. "Window" shows
        /// the master window, and "LogFile" writes to a file in the temp folder, both at verbosity
        /// 15. A missing key, an empty value or any other text leaves logging off.
        /// </summary>
        private void InitializeHartMaster()
        {
            // determine HartMaster logging mode from the registry
            var windowLog = false;
            var logFilepath = string.Empty;
            var logLevel = 0;
            try
            {
                // HartMaster logging mode is kept in the registry as a separate key in the com class keys
                // this is to preserve backwards compatibility, as we don't want to break the command line
                // API of the master process.

                // it is only made available to testing purposes and is not exposed in any way in the 
                // user interface of the DTM.

                var subkey = @"CLSID\{DCF7B102-9155-41B6-9D4B-AAFEA71F06D4}";
                using (var key = Registry.ClassesRoot.OpenSubKey(subkey))
                {
                    if (key != null)
                    {
                        var loggingMode = key.GetValue("Logging") as string;
                        if (!string.IsNullOrEmpty(loggingMode))
                        {
                            if (string.Equals(loggingMode, "Window", StringComparison.OrdinalIgnoreCase))
                            {
                                windowLog = true;
                                logLevel = 15;
                            }
                            else if (string.Equals(loggingMode, "LogFile", StringComparison.OrdinalIgnoreCase))
                            {
                                // The file name starts with the local time in yyyyMMdd_HHmmss
                                // form, so separate connects normally write to separate files.
                                logFilepath = Path.Combine(Path.GetTempPath(), string.Format(CultureInfo.InvariantCulture, "{0:yyyyMMdd_HHmmss}_HartMaster.log", DateTime.Now));
                                logLevel = 15;
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any registry failure resets all three settings to their no-logging defaults, so
                // connecting still goes ahead.
                windowLog = false;
                logFilepath = string.Empty;
                logLevel = 0;
            }

            // GetDirectoryName drops the last path segment of DtmDataPath. The executable and the
            // working directory are therefore in the folder that contains it.
            var clientOptions = new HartMasterClientOptions
            {
                ExecutablePath = Path.Combine(Path.GetDirectoryName(DTMModule.DtmDataPath), "HartMaster.exe"),
                WorkingDirectory = Path.GetDirectoryName(DTMModule.DtmDataPath),
                PipeConnectTimeoutMilliseconds = PortOpenTimeout,
                ShowWindow = windowLog,
                LogFilePath = logFilepath,
                Verbosity = logLevel
            };

            MasterClient = new HartMasterClient(clientOptions);
        }

        /// <summary>
        /// Set the device to operational state
        /// </summary>
        /// <returns></returns>
        public override bool ConnectRequest()
        {
            var result = true;
            try
            {
                Tracer.TraceIn();

                // The checks run one after another on the current state, so a call resumes
                // wherever the state machine stands. From COMMUNICATIONSET all three steps run.
                // From GOINGONLINE the first step is skipped. In any other state, including
                // ONLINE, nothing happens and true is returned.
                if (result && DTMModule.CurrentState == FDT_STATE.COMMUNICATIONSET)
                {
                    InitializeHartMaster();
                    result = FDTStateChangeRequest(FDT_STATE.GOINGONLINE);
                }

                if (result && DTMModule.CurrentState == FDT_STATE.GOINGONLINE)
                {
                    result = GoingOnline();
                }

                if (result && DTMModule.CurrentState == FDT_STATE.ONLINE_VALIDATING)
                {
                    result = FDTStateChangeRequest(FDT_STATE.ONLINE);
                }

                Tracer.TraceOut();
            }
            catch (Exception ex)
            {
                Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, ex);
                // An exception from any step, including a state change, reports failure to the
                // caller.
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Returns the Success flag of the master's OpenPort reply. It returns false on timeout or
        /// on any exception.
        /// </summary>
        private bool GoingOnline()
        {
            var result = false;
            var portSettings = BOModule.ToHartPortSettings();
            var PortOpenPending = new AutoResetEvent(initialState: false);

            // Only the OpenPort reply sets the result and releases the wait; all other messages
            // are ignored.
            EventHandler<HartMasterMessageEventArgs> onMessageReceived = (s, e) =>
            {
                if (e.Command == PipeCommand.OpenPort)
                {
                    result = e.Success;
                    if (!e.Success)
                    {
                        DTMModule.Events.OnErrorMessage(string.Format("Failed to set up communication: ComPort \"COM{0}\" cannot be opened.", portSettings.ComPortNumber));
                    }
                    PortOpenPending.Set();
                }
            };

            // The handler is subscribed before OpenPort is sent, so a reply that arrives quickly
            // is not missed.
            MasterClient.MessageReceived += onMessageReceived;

            try
            {
                MasterClient.OpenPort(portSettings);
                // wait for HartMaster.exe to answer
                if (!PortOpenPending.WaitOne(PortOpenTimeout))
                {
                    // port did not respond, throw a timeout exception
                    throw new TimeoutException("Timeout waiting for port to open.");
                }
            }
            catch (Exception exception)
            {
                // Both the timeout thrown above and any failure from OpenPort end here, which
                // forces the result to false and reports the message.
                result = false;
                DTMModule.Events.OnErrorMessage("Failed to set up communication: " + exception.Message);
            }
            finally
            {
                // This runs on every path, so the handler and the wait event from this attempt do
                // not outlive it.
                MasterClient.MessageReceived -= onMessageReceived;
                PortOpenPending.Close();
            }

            if (result)
            {
                // register for unexpected master 
                MasterClient.ProcessExited += (s, e) =>
                {
                    // Pending transactions are aborted rather than cancelled, because the master
                    // process is gone. The rest of the teardown is queued as a Disconnect job
                    // instead of running inside the event handler.
                    StopCommunication(abort: true);
                    DTMModule.JobManager.QueueJob(new AsyncJob((int)JobType.Disconnect, "Disconnect", (asyncJob, sync) =>
                        {
                            // The channel is found by the name held on DtmMain, so DTMModule must
                            // be a DtmMain here.
                            var channel = (DtmChannel)DTMModule.Channel(((DtmMain) DTMModule).ChannelName);
                            try
                            {
                                // Errors here are swallowed so that the error message and the
                                // state changes below still happen.
                                channel.AbortAllCommLinks();
                            }
                            catch
                            {
                            }

                            DTMModule.Events.OnErrorMessage(string.Format("HartMaster exited unexpectedly with code {0}", e.ExitCode));

                            // Same order as DisconnectRequest: close the port, go to
                            // GOINGOFFLINE, dispose the client, then go to COMMUNICATIONSET.
                            MasterClient.ClosePort();

                            FDTStateChangeRequest(FDT_STATE.GOINGOFFLINE);
                            MasterClient.Dispose();
                            MasterClient = null;
                            FDTStateChangeRequest(FDT_STATE.COMMUNICATIONSET);

                            return true;
                        }));
                };

                // finish going online
                result = FDTStateChangeRequest(FDT_STATE.ONLINE_VALIDATING);
            }
            else
            {
                // On failure the client is discarded and the state returns to COMMUNICATIONSET, so
                // the next ConnectRequest starts again from initialization.
                MasterClient.Dispose();
                MasterClient = null;
                FDTStateChangeRequest(FDT_STATE.COMMUNICATIONSET);
            }

            return result;
        }

        /// <summary>
        /// Execute by off-line
        /// </summary>
        /// <returns></returns>
        public override bool DisconnectRequest()
        {
            try
            {
                Tracer.TraceIn();
                // The method only acts when the state is ONLINE. It returns true in every case,
                // even after an exception.
                if (DTMModule.CurrentState == FDT_STATE.ONLINE)
                {
                    StopCommunication();

                    MasterClient?.ClosePort();

                    FDTStateChangeRequest(FDT_STATE.GOINGOFFLINE);
                    MasterClient?.Dispose();
                    MasterClient = null;
                    FDTStateChangeRequest(FDT_STATE.COMMUNICATIONSET);
                }
                Tracer.TraceOut();
            }
            catch (Exception ex)
            {
                Tracer.Exception(TRACE_MODULE.COMMUNICATION, ex);
            }
            return true;
        }


        /// <summary>
        /// The return value is the result of QueueJob, so true means the job was queued, not that
        /// it completed. The response arrives later through responsedelegate.
        /// </summary>
        public bool TransactionRequest(HARTTransactionInfo transinfo, OnTransactionResponseDelegate responsedelegate)
        {
            var TJob = new TransactionJob(transinfo, responsedelegate, DTMModule as DtmMain);
            return DTMModule.JobManager.QueueJob(TJob);
        }

        public void StopCommunication(bool abort = false)
        {
            // Only TransactionJob entries are touched; other queued jobs are left as they are. The
            // process-exit handler passes abort: true, while DisconnectRequest cancels.
            DTMModule.JobManager.ForAllJobs(asyncJob =>
            {
                var transactionJob = asyncJob as TransactionJob;
                if (transactionJob != null)
                {
                    if (abort)
                    {
                        transactionJob.Abort();
                    }
                    else
                    {
                        transactionJob.Cancel();
                    }
                }
            });

            // The client may already be null, for example after a failed connect.
            MasterClient?.ClosePort();
        }
    }
}
