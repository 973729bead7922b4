/*
 * Runs a HART device scan, or a polling-address change, over a DtmChannel as a chain of
 * asynchronous connect, transaction and disconnect requests sent one at a time. A thread-pool
 * worker sends each request and then blocks until the matching IFdtCommunicationEvents callback
 * sets StepFinished, or an abort sets AbortRequested. The callbacks store the communication
 * reference or parse the HART reply into the cmd fields, and the worker reads those fields once it
 * wakes. Progress is reported to the module as a percentage of completed steps. At the end, the
 * result is delivered from a job queued on the module's job manager; the worker waits for that job
 * and then disposes the object, so each instance serves a single operation.
 */
using GenericBase.Communication;
using GenericBase.BaseClasses;
using CommDTM.TransactionManager.HART;
using Jigfdt.Fdt100;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using CommDTM.Xml;
using CommDTM.Xml.FDTTopologyScanRequestSchema;
using System.Xml;
using JobManagement;
using CommDTM.TransactionManager.Jobs;
using CommDTM.Helpers;
using CommDTM.TransactionManager.Infrastructure;

namespace CommDTM
{
    internal sealed class InternalChild : IFdtCommunicationEvents, IDisposable
    {
        /// <summary>
        /// Format for the progress text; the placeholder receives ScanProgress.
        /// </summary>
        private static readonly string scanProgressText = "Scanning {0}%";

        /// <summary>
        /// Channel that every connect, transaction and disconnect request goes through; it also
        /// supplies the XML converter and the module used for progress and jobs.
        /// </summary>
        private readonly DtmChannel Channel;

        /// <summary>
        /// Chooses the response document format in FinalizeScanRequest, and is set by
        /// InitializeScanRequest.
        /// </summary>
        private FdtVersions FdtVersion;

        /// <summary>
        /// Request whose address ranges ExecuteScan walks; it is either deserialized from the
        /// frame's XML or built from the dataset.
        /// </summary>
        private Fdt ScanRequest;

        /// <summary>
        /// Set by each connect response; OnAbort compares against it, and later frames in the same
        /// device sequence are built with it.
        /// </summary>
        private string CommunicationReference;

        /// <summary>
        /// Denominator of ScanProgress: the number of addresses times sequenceSteps for a scan, or
        /// 3 for a polling-address change.
        /// </summary>
        private int maxActionSteps = 0;

        private int sequenceSteps = 0;

        private int currentActionStep = 0;

        /// <summary>
        /// Auto-reset, so each Set from a callback releases exactly one waiting step and then
        /// re-arms for the next request.
        /// </summary>
        private readonly AutoResetEvent StepFinished = new AutoResetEvent(false);

        /// <summary>
        /// Second handle in every WaitAny, so an abort wakes the worker even when no response will
        /// arrive.
        /// </summary>
        private readonly AutoResetEvent AbortRequested = new AutoResetEvent(false);

        private bool aborted = false;

        /// <summary>
        /// Abort method possibility for communication without using the Abort channel method
        /// </summary>
        public bool Aborted 
        { 
            get 
            { 
                return this.aborted;
            }
            // Setting true also signals AbortRequested to release any step blocked in WaitAny;
            // after Dispose has closed the event, Set throws ObjectDisposedException, which is
            // swallowed.
            set
            {
                this.aborted = value;

                if (value)
                {
                    try
                    {
                        this.AbortRequested.Set();
                    }
                    catch (ObjectDisposedException) { }
                }
            }

        }

        public bool Disposed { get; private set; }

        /// <summary>
        /// Transaction currently awaiting a response; OnTransactionResponse fills in its reply
        /// frame and reads its command number.
        /// </summary>
        private HARTTransactionInfo currentTransaction;
        /// <summary>
        /// Last parsed responses, read by the worker after each wait; cmd6 is created by
        /// SetDeviceAddress before its request is sent, while the other four are re-created by
        /// OnTransactionResponse on each reply.
        /// </summary>
        private HartCmd0 cmd0 = null;
        private HartCmd6 cmd6 = null;
        private HartCmd13 cmd13 = null;
        private HartCmd12 cmd12 = null;
        private HartCmd20 cmd20 = null;

        /// <summary>
        /// Devices that answered the full sequence; FinalizeScanRequest reports it, and Dispose
        /// clears it.
        /// </summary>
        private List<HARTScanResponseItem> listScanResponse = new List<HARTScanResponseItem>();

        public InternalChild(DtmChannel channel)
        {
            this.Channel = channel;
        }

        /// <summary>
        /// OnAbort method called by the FDT Frame.
        /// <para>Implements the IFdtCommunicationEvents.OnAbort interface</para>
        /// </summary>
        /// <param name="communicationReference"></param>
        void IFdtCommunicationEvents.OnAbort(string communicationReference)
        {
            // Aborts from the frame that name a different communication reference are ignored.
            if (communicationReference == this.CommunicationReference)
            {
                this.Aborted = true;
            }
        }

        /// <summary>
        /// Method called by the FDT interface with the async call response
        /// <para>Implements the IFdtCommunicationEvents.OnConnectResponse interface</para>
        /// </summary>
        /// <param name="invokeId"></param>
        /// <param name="response"></param>
        void IFdtCommunicationEvents.OnConnectResponse(string invokeId, string response)
        {
            // Stored before signalling, so the waiting step can tell a failed connect by a null or
            // empty reference.
            this.CommunicationReference = HartXMLConverter.GetCommunicationReference(response);
            try
            {
                // If aborted, the callback will dispose the object
                // before the call to Set is complete, ending up in an exception.
                if (!Aborted)
                {
                    this.StepFinished.Set();
                }
            }
            catch (ObjectDisposedException) { }
        }

        /// <summary>
        /// Method called by the FDT interface with the async call response
        /// <para>Implements the IFdtCommunicationEvents.OnDisconnectResponse interface</para>
        /// </summary>
        /// <param name="invokeId"></param>
        /// <param name="response"></param>
        void IFdtCommunicationEvents.OnDisconnectResponse(string invokeId, string response)
        {
            try
            {
                // If aborted, the callback will dispose the object
                // before the call to Set is complete, ending up in an exception.
                if (!Aborted)
                {
                    this.StepFinished.Set();
                }
            }
            catch (ObjectDisposedException) { }
        }

        void IFdtCommunicationEvents.OnTransactionResponse(string invokeId, string response)
        {
            // The converter decodes the reply frame and fills in the transaction's CommError and
            // data; only a true result with no error leads to parsing.
            this.currentTransaction.FieldbusFrameResponse = response;

            if (Channel.XMLConverter.ConvertIFdtCommunicationEvent_OnTransactionResponse(this.currentTransaction))
            {
                if (this.currentTransaction.CommError == COMMUNICATION_ERROR.NONE) // the hart infrastructure will report the error codes
                {
                    HARTCommand cmd = (HARTCommand)this.currentTransaction.Command;
                    switch (cmd)
                    {
                        case HARTCommand.Cmd0:
                            this.cmd0 = new HartCmd0();
                            this.cmd0.ParseResponse(this.currentTransaction);
                            break;
                        case HARTCommand.Cmd6:
                            // Unlike the other commands, the existing cmd6 instance is reused
                            // because it carries the request data SetDeviceAddress built.
                            this.cmd6.ParseResponse(this.currentTransaction);
                            break;
                        case HARTCommand.Cmd12:
                            this.cmd12 = new HartCmd12();
                            this.cmd12.ParseResponse(this.currentTransaction);
                            break;
                        case HARTCommand.Cmd13:
                            this.cmd13 = new HartCmd13();
                            this.cmd13.ParseResponse(this.currentTransaction);
                            break;
                        case HARTCommand.Cmd20:
                            this.cmd20 = new HartCmd20();
                            this.cmd20.ParseResponse(this.currentTransaction);
                            break;
                    }

                    try
                    {
                        // If aborted, the callback will dispose the object
                        // before the call to Set is complete, ending up in an exception.
                        if (!Aborted)
                        {
                            this.StepFinished.Set();
                        }
                    }
                    catch (ObjectDisposedException) { }
                }
                else
                {
                    // A communication error goes through the abort path, so the waiting step
                    // returns through AbortRequested rather than StepFinished.
                    this.Aborted = true;
                }
            }
        }

        /// <summary>
        /// Integer percentage, truncated; for example, step 7 of 20 gives 700 / 20 = 35.
        /// </summary>
        private short ScanProgress => (short)((this.currentActionStep * 100) / this.maxActionSteps);

        private void UpdateScanProgress(bool visible = true)
        {
            // Formatted with the invariant culture so the text does not depend on the frame's
            // locale; visible is false only for the final update.
            this.Channel.DTMModule.Events.OnProgress(string.Format(CultureInfo.InvariantCulture, scanProgressText, this.ScanProgress), this.ScanProgress, visible);
        }

        private void InitializeScanRequest(string request = null)
        {
            // Dataset from which the scan start and stop addresses are read.
            DtmDataset scanDataset = new DtmDataset(this.Channel.BOModule);

            if (request != null) //1.2.1, XML supplied by FDT Frame
            {
                this.FdtVersion = FdtVersions.Fdt121;
                // A request that uses ScanMode is rewritten into a single BusAddressRange from the
                // dataset's start and stop addresses, keeping its bus category. ScanMode is then
                // cleared, so BusCategory and ExecuteScan see only the range.
                this.ScanRequest = Fdt.Deserialize(request);
                if (this.ScanRequest.ScanMode != null)
                {
                    this.ScanRequest.BusAddressRanges = new Xml.FDTTopologyScanRequestSchema.BusAddressRanges()
                    {
                        BusCategorySerialized = this.ScanRequest.ScanMode.BusCategorySerialized,
                        BusAddressRange = new BusAddressRange[]
                        {
                             new BusAddressRange(){ BusAddressBegin = Convert.ToByte(scanDataset.GetUIntValue(OBJID.VarScanStartAddress)), BusAddressEnd = Convert.ToByte(scanDataset.GetUIntValue(OBJID.VarScanStopAddress))},
                        }.ToArray()
                    };
                    this.ScanRequest.ScanMode = null;
                }
            }
            else //1.2, no XML supplied
            {
                this.FdtVersion = FdtVersions.Fdt12;
                // With no request XML, the same single range from the dataset is built under a
                // fixed bus category, the same one used for connect requests.
                this.ScanRequest = new Fdt()
                {
                    BusAddressRanges = new BusAddressRanges()
                    {
                        BusCategorySerialized = "036D1498-387B-11D4-86E1-00E0987270B9",
                        BusAddressRange = new BusAddressRange[]
                        {
                             new BusAddressRange(){ BusAddressBegin = Convert.ToByte(scanDataset.GetUIntValue(OBJID.VarScanStartAddress)), BusAddressEnd = Convert.ToByte(scanDataset.GetUIntValue(OBJID.VarScanStopAddress))},
                        }.ToArray()
                    }
                };
            }

            this.sequenceSteps = 5; //cmd 0,13,20 and x2 for connect and disconnect
            // For example, a range from 0 to 15 gives 16 addresses times 5, or 80 steps.
            this.maxActionSteps = this.ScanRequest.AddressCount * sequenceSteps;
            this.currentActionStep = 0;

            // Flag raised for the scan's duration; the job queued by FinalizeScanRequest lowers
            // it.
            this.Channel.BOModule.WriteValue(DATASET.OFFLINE, (int)OBJID.VarDeviceScanActive, 1);

            UpdateScanProgress();
        }

        private void FinalizeScanRequest(Action<List<HARTScanResponseItem>> callback = null)
        {
            // Forces the bar to 100% and hides it, even when the scan stopped early.
            this.currentActionStep = this.maxActionSteps;

            UpdateScanProgress(false);

            this.Channel.DTMModule.JobManager.QueueJob(new AsyncJob(4, JobType.Scan.ToString(), (Job, synchronous) =>
            {
                // Cleared in the job, whatever the delivery path, so the flag drops even when the
                // callback or response throws nothing useful.
                this.Channel.BOModule.WriteValue(DATASET.OFFLINE, (int)OBJID.VarDeviceScanActive, 0); //this should happen regardless of the BO

                if (this.Aborted)
                {
                    // An aborted scan reports an empty result rather than the devices found so
                    // far.
                    this.listScanResponse.Clear();
                }

                if (callback != null) //not XML involved
                {
                    // A copy is passed because Dispose clears the list and sets it to null right
                    // after this job signals.
                    callback(new List<HARTScanResponseItem>(this.listScanResponse));
                }
                else if (this.FdtVersion == FdtVersions.Fdt121)
                {
                    // The FDT 1.2.1 response echoes the request's bus category and is marked
                    // final.
                    string response = DtmChannelScan121Document.GetScanResponse(this.listScanResponse, this.ScanRequest.BusCategory, isFinal: true);
                    this.Channel.IFdtChannelScanOnScanResponse(response);
                }
                else //Fdt 1.2
                {
                    string response = DtmChannelScan12Document.GetScanResponse(this.listScanResponse);
                    this.Channel.OnScanResponse(response);
                }

                try
                {
                    // Releases the worker blocked below; Dispose runs only after the result has
                    // been delivered.
                    this.StepFinished.Set();
                }
                catch (ObjectDisposedException) { }

                return true;
            }));

            this.StepFinished.WaitOne();
            Dispose();
        }

        private void ScanDevice(byte address)
        {
            // The connect frame addresses the device by its polling address, written as an
            // invariant-culture decimal string.
            string connectFrameRequest = HartXMLConverter.BuildHARTConnectRequestFrame(address.ToString(CultureInfo.InvariantCulture));

            Channel.ConnectRequest(this, Guid.NewGuid().ToString(), "036D1498-387B-11D4-86E1-00E0987270B9", connectFrameRequest);

            // WaitAny returns the index into this array, which matches the WaitResults values.
            var waitIndex = WaitHandle.WaitAny(new WaitHandle[] { StepFinished, AbortRequested });

            if (waitIndex == (int)WaitResults.AbortRequested) return;

            // A null or empty reference after the connect response means the device did not
            // connect, so no later step is attempted.
            if (string.IsNullOrEmpty(CommunicationReference)) return;

            this.currentActionStep++;
            this.UpdateScanProgress();

            currentTransaction = new HARTTransactionInfo(this.Channel, Guid.NewGuid().ToString(), (long)HARTCommand.Cmd0, ((HartXMLConverter)this.Channel.XMLConverter).BuildHARTTransactionFrame((long)HARTCommand.Cmd0, null, CommunicationReference));
            Channel.TransactionRequest(this.currentTransaction.InvokeID, this.currentTransaction.FieldbusFrameRequest);

            waitIndex = WaitHandle.WaitAny(new WaitHandle[] { StepFinished, AbortRequested });

            if (waitIndex == (int)WaitResults.AbortRequested) return;

            // Any invalid reply ends this address without adding a result, so only devices that
            // answer every command are listed.
            if (!this.cmd0.ValidResponse) return;

            this.currentActionStep++;
            this.UpdateScanProgress();

            currentTransaction = new HARTTransactionInfo(this.Channel, Guid.NewGuid().ToString(), (long)HARTCommand.Cmd13, ((HartXMLConverter)this.Channel.XMLConverter).BuildHARTTransactionFrame((long)HARTCommand.Cmd13, null, CommunicationReference));
            Channel.TransactionRequest(this.currentTransaction.InvokeID, this.currentTransaction.FieldbusFrameRequest);

            waitIndex = WaitHandle.WaitAny(new WaitHandle[] { StepFinished, AbortRequested });

            if (waitIndex == (int)WaitResults.AbortRequested) return;

            if (!cmd13.ValidResponse) return;

            this.currentActionStep++;
            this.UpdateScanProgress();

            // Devices whose major protocol revision is above 5 are read with Cmd20 and the rest
            // with Cmd12; for example, revision 7 uses Cmd20 and revision 5 uses Cmd12.
            int cmd = this.cmd0.HartProtocolMajorRevisionNumber > 5 ? (int)HARTCommand.Cmd20 : (int)HARTCommand.Cmd12;
            currentTransaction = new HARTTransactionInfo(this.Channel, Guid.NewGuid().ToString(), (long)cmd, ((HartXMLConverter)this.Channel.XMLConverter).BuildHARTTransactionFrame((long)cmd, null, CommunicationReference));
            Channel.TransactionRequest(this.currentTransaction.InvokeID, this.currentTransaction.FieldbusFrameRequest);
            
            waitIndex = WaitHandle.WaitAny(new WaitHandle[] { StepFinished, AbortRequested });

            if (waitIndex == (int)WaitResults.AbortRequested) return;

            if ((cmd == (int)(HARTCommand.Cmd20) && !cmd20.ValidResponse) ||
                (cmd == (int)(HARTCommand.Cmd12) && !cmd12.ValidResponse)) 
                return;

            this.currentActionStep++;
            this.UpdateScanProgress();

            string disconnectFrameRequest = HartXMLConverter.BuildHARTDisconnectRequestFrame(CommunicationReference);
            Channel.DisconnectRequest(Guid.NewGuid().ToString(), disconnectFrameRequest);

            // The result of the disconnect wait is not checked; once the three commands answered
            // validly, the device is recorded.
            waitIndex = WaitHandle.WaitAny(new WaitHandle[] { StepFinished, AbortRequested });

            // The item receives all four parsed commands; the tag command that was not sent keeps
            // whatever that field already held.
            HARTScanResponseItem hartScanResponse = new HARTScanResponseItem(address, this.cmd0, this.cmd13, this.cmd12, this.cmd20);
            listScanResponse.Add(hartScanResponse);

            this.currentActionStep++;
            this.UpdateScanProgress();
        }

        public void ExecuteScan(string invokeId, string request = null, Action<List<HARTScanResponseItem>> callback = null)
        {
            // Runs on the caller's thread so progress and the scan-active flag are set before the
            // call returns; the scan itself runs on the thread pool.
            InitializeScanRequest(request);

            ThreadPool.QueueUserWorkItem(_ =>
            {
                foreach (var range in ((Fdt)ScanRequest).BusAddressRanges.BusAddressRange)
                {
                    // A missing end address defaults to 63, matching AddressCount.
                    byte end = (byte)(range.BusAddressEnd ?? 63);
                    // The Aborted check stops the scan at the next address; the device in progress
                    // leaves ScanDevice through AbortRequested.
                    for (byte i = (byte)range.BusAddressBegin; i <= end && !Aborted; i++)
                    {
                        ScanDevice(i);
                        // Resynchronizes progress to whole devices whatever step ScanDevice
                        // reached; for example, with begin 2 and i = 4 this gives (4 - 2 + 1) * 5
                        // = 15.
                        this.currentActionStep = ((i - range.BusAddressBegin) + 1) * sequenceSteps;
                        this.UpdateScanProgress();
                    }
                }

                FinalizeScanRequest(callback);
            });
        }

        public void ExecuteSetPollingAddress(string invokeId, byte currentPollingAddress, byte newPollingAddress, Action<COMMUNICATION_ERROR, byte> callback = null)
        {
            // No InitializeScanRequest here, so the scan-active flag is not touched.
            this.maxActionSteps = 3; //connect (wait from callback), cmd6 (wait from callback), disconnect (wait from callback)
            this.currentActionStep = 0;

            UpdateScanProgress();

            ThreadPool.QueueUserWorkItem(_ =>
            {
                COMMUNICATION_ERROR result = SetDeviceAddress(currentPollingAddress, newPollingAddress);

                // Passes the cmd6 field, which stays null if the connect failed or was aborted
                // before Cmd6 was built.
                FinalizeSetPollingAddress(result, cmd6, callback);
            });
        }

        private void FinalizeSetPollingAddress(COMMUNICATION_ERROR error, HartCmd6 cmd6, Action<COMMUNICATION_ERROR, byte> callback = null) //1.2.1, no XML is used for set MA
        {
            this.currentActionStep = this.maxActionSteps;

            UpdateScanProgress(false);

            //being executed from a driver callback, the result has to be queued 
            Channel.DTMModule.JobManager.QueueJob(new AsyncJob(2, JobType.Disconnect.ToString(), (Job,synchronous) =>
            {
                if (callback != null)
                {
                    // The device's Cmd6 response code goes to the caller, or 0 when no Cmd6 was
                    // created.
                    callback.Invoke(error, cmd6 != null ? cmd6.ResponseCode : (byte)0x00);
                }

                try
                {
                    this.StepFinished.Set();
                }
                catch (ObjectDisposedException) { }

                return true;
            }));

            // Blocks the worker until the queued job has run the callback; the object is then
            // disposed.
            this.StepFinished.WaitOne();
            Dispose();
        }

        private COMMUNICATION_ERROR SetDeviceAddress(byte currentPollingAddress, byte newPollingAddress)
        {
            string connectFrameRequest = HartXMLConverter.BuildHARTConnectRequestFrame(currentPollingAddress.ToString(CultureInfo.InvariantCulture));

            Channel.ConnectRequest(this, Guid.NewGuid().ToString(), "036D1498-387B-11D4-86E1-00E0987270B9", connectFrameRequest);

            var waitIndex = WaitHandle.WaitAny(new WaitHandle[] { StepFinished, AbortRequested });

            // An abort or failed connect reports NO_CONNECTION.
            if (waitIndex == (int)WaitResults.AbortRequested) return COMMUNICATION_ERROR.NO_CONNECTION;

            if (string.IsNullOrEmpty(CommunicationReference)) return COMMUNICATION_ERROR.NO_CONNECTION;

            this.currentActionStep++;
            this.UpdateScanProgress();

            // Built with the new address so its RequestData can go into the transaction frame, and
            // kept in the field so the response parser updates this same instance.
            cmd6 = new HartCmd6(newPollingAddress);

            currentTransaction = new HARTTransactionInfo(this.Channel, Guid.NewGuid().ToString(), (long)cmd6.Cmd, ((HartXMLConverter)this.Channel.XMLConverter).BuildHARTTransactionFrame((long)cmd6.Cmd, cmd6.RequestData, CommunicationReference));
            Channel.TransactionRequest(this.currentTransaction.InvokeID, this.currentTransaction.FieldbusFrameRequest);

            waitIndex = WaitHandle.WaitAny(new WaitHandle[] { StepFinished, AbortRequested });

            // An abort during Cmd6 reports DTM_SPECIFIC.
            if (waitIndex == (int)WaitResults.AbortRequested) return COMMUNICATION_ERROR.DTM_SPECIFIC;

            // An invalid Cmd6 reply still returns NONE. The device's response code
            // reaches the caller separately through cmd6.ResponseCode.
            if (!this.cmd6.ValidResponse) return COMMUNICATION_ERROR.NONE;

            this.currentActionStep++;
            this.UpdateScanProgress();

            string disconnectFrameRequest = HartXMLConverter.BuildHARTDisconnectRequestFrame(CommunicationReference);
            Channel.DisconnectRequest(Guid.NewGuid().ToString(), disconnectFrameRequest);

            // The disconnect outcome does not change the result; NONE is returned either way.
            waitIndex = WaitHandle.WaitAny(new WaitHandle[] { StepFinished, AbortRequested });

            this.currentActionStep++;
            this.UpdateScanProgress();

            return COMMUNICATION_ERROR.NONE;
        }

        private void Dispose(bool disposing)
        {
            // The Disposed guard makes repeated calls harmless; closing the events is why every
            // later Set is wrapped in a catch for ObjectDisposedException.
            if (!Disposed)
            {
                if (disposing)
                {
                    this.StepFinished?.Close();
                    this.AbortRequested?.Close();
                    this.listScanResponse?.Clear();
                }

                this.listScanResponse = null;

                this.Disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Values are the positions of StepFinished and AbortRequested in the arrays passed to
        /// WaitAny.
        /// </summary>
        private enum WaitResults : int
        {
            CommunicationFinished = 0,
            AbortRequested = 1,
        }

        private enum FdtVersions : int
        {
            Fdt12 = 0,
            Fdt121 = 1,
        }
    }
}
