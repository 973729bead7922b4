using System.Threading;
using CommDTM.TransactionManager.HART;
using FdtFrame;
using GenericBase.BaseClasses;
using GenericBase.Channel;
using GenericBase.Communication;
using GenericBase.FdtStateMachine;
using HartMaster.Client;
using Jigfdt.Fdt100;
using Xunit;
using static CommDTM.Communication.Tests.FrameSession;

namespace CommDTM.Communication.Tests
{
    /// <summary>
    /// The frame's connection on the DTM's channel to the stand-in modem's simulated devices (HartDevices.xml).
    /// </summary>
    public class CommunicationTests
    {
        /// <summary>
        /// XPath to the DataExchangeResponse element in any namespace; the transaction test appends
        /// child paths to it, "//" for any depth and "/" for a direct child.
        /// </summary>
        private const string Device = "//*[local-name()='DataExchangeResponse']";

        [Fact]
        public void ConnectGoesOnlineThroughTheMasterAndAnswersTheLongAddressOfTheDevice()
        {
            Run(frame =>
            {
                // A connect request the DTM cannot set up, here without its data path, is dropped: the next connection
                // does not answer it.
                var dataPath = typeof(CWBaseDTM).GetProperty("DtmDataPath");
                // The data path is read first so that it can be put back once the refused request
                // has been checked.
                var path = dataPath.GetValue(Dtm(frame));
                dataPath.SetValue(Dtm(frame), null);
                var refused = frame.NewInvokeId();
                // Request returns false when no OnConnectResponse for this invoke id is recorded
                // within 3000 ms.
                Assert.False(frame.Request("ConnectRequest", () => frame.Channel<IFdtCommunication>().ConnectRequest(frame, refused, Frame.HartProtocolId,
                    string.Format(Hart, "<ConnectRequest fdt:tag=\"\"><ShortAddress shortAddress=\"0\"/></ConnectRequest>")), "OnConnectResponse(" + refused, 3000));
                dataPath.SetValue(Dtm(frame), path);

                // The mark limits the wait below to callbacks recorded after this point, so a late
                // answer to the refused id would still be caught.
                var mark = frame.Mark();
                var response = Connect(frame, 0);
                Assert.False(frame.WaitFor(mark, "OnConnectResponse(" + refused, 3000));
                Assert.Equal(FDT_STATE.ONLINE, Dtm(frame).CurrentState);
                Assert.False(Master(frame).HasExited);
                Assert.Equal(new[] { frame.CommunicationReference }, Values(response, "//*[local-name()='ConnectResponse']/@communicationReference"));
                Assert.Equal(new[] { "38", "6", "1", "2", "3" }, Values(response, "//*[local-name()='LongAddress']/@*"));
                // The log's last record holds the bytes of the frame sent for the connect.
                Assert.Equal(new byte[] { 0x02, 0x00, 0x00, 0x00, 0x02 }, LastLog(frame).HartFrameRequestData);
            });
        }

        [Fact]
        public void ConnectToAnAddressWithoutDeviceAnswersACommunicationError()
        {
            Run(frame =>
            {
                var response = Connect(frame, 7);
                Assert.Equal(new[] { "noConnection" }, Values(response, "//*[local-name()='CommunicationError']/@communicationError"));
                // A failed connect leaves the frame without a communication reference.
                Assert.Null(frame.CommunicationReference);
                Assert.Equal(ErrorCode.PolledDeviceOffline, LastLog(frame).Error);
            });
        }

        [Fact]
        public void TransactionsAnswerTheDevicesDataAndStatusAndEachIsLogged()
        {
            Run(frame =>
            {
                // Connect stores the reference that Transaction puts into each
                // DataExchangeRequest.
                Connect(frame, 0);
                // Command 13: tag PT-100 and descriptor PRESSURE LOOP 1 packed, 15 April 2019.
                var response = Transaction(frame, 13);
                Assert.Equal(new[] { "414B71C308204121534D548580C3CF420C600F0477" }, Values(response, Device + "//@byteArray"));
                Assert.Equal(new[] { "0" }, Values(response, Device + "//*[local-name()='CommandResponse']/@value"));
                Assert.Equal(new[] { "0" }, Values(response, Device + "/*[local-name()='Status']/@deviceStatus"));
                var log = LastLog(frame);
                Assert.Equal(13, log.Cmd);
                Assert.Equal(ErrorCode.Success, log.Error);
                Assert.Equal(new byte[] { 0x82, 0x26, 0x06, 0x01, 0x02, 0x03, 0x0D, 0x00, 0xAF }, log.HartFrameRequestData);
                // Command 1 is not implemented by the device: its response code 64 comes back.
                Assert.Equal(new[] { "64" }, Values(Transaction(frame, 1), Device + "//*[local-name()='CommandResponse']/@value"));
            });
        }

        [Fact]
        public void DisconnectEndsTheLinkAndReleasingCommunicationEndsTheMasterAndGoesOffline()
        {
            Run(frame =>
            {
                Connect(frame, 0);
                var reference = frame.CommunicationReference;
                var response = Request(frame, "DisconnectRequest", id => frame.Channel<Jigfdt.Fdt100.IFdtCommunication>().DisconnectRequest(id,
                    string.Format(Hart, "<DisconnectRequest communicationReference=\"" + reference + "\"/>")), "OnDisconnectResponse(");
                Assert.Equal(new[] { reference }, Values(response, "//*[local-name()='DisconnectResponse']/@communicationReference"));
                // The link is gone: a transaction on it is refused.
                Assert.False(frame.Ui(() => frame.Channel<Jigfdt.Fdt100.IFdtCommunication>().TransactionRequest("t", string.Format(Hart,
                    "<DataExchangeRequest commandNumber=\"0\" communicationReference=\"" + reference + "\"/>"))));
                var master = Master(frame).Id;
                var comm = Comm(frame);
                var dtm = Dtm(frame);
                frame.Release();
                // GetProcessById throws ArgumentException when no process has that id, so this
                // checks that the master has ended.
                Assert.Throws<System.ArgumentException>(() => System.Diagnostics.Process.GetProcessById(master));
                Assert.Null(comm.MasterClient);
                Assert.NotEqual(FDT_STATE.ONLINE, dtm.CurrentState);
                // Mark 0 searches every call the frame recorded in this session.
                Assert.NotNull(Call(frame, 0, "OnOnlineStateChanged(CommDTM1, False)"));
            });
        }

        [Fact]
        public void MasterExitAbortsTheLinkReportsTheErrorAndGoesOffline()
        {
            Run(frame =>
            {
                Connect(frame, 0);
                var reference = frame.CommunicationReference;
                var mark = frame.Mark();
                // Killing the process makes the master exit without the DTM asking for it.
                Master(frame).Kill();
                Assert.True(frame.WaitFor(mark, "OnOnlineStateChanged(CommDTM1, False)"));
                Assert.NotNull(Call(frame, mark, "OnAbort(" + reference + ")"));
                Assert.NotNull(Call(frame, mark, "OnErrorMessage(CommDTM1, HartMaster exited unexpectedly"));
                Assert.Equal(FDT_STATE.COMMUNICATIONSET, Dtm(frame).CurrentState);
                Assert.Null(Comm(frame).MasterClient);
            });
        }

        [Fact]
        public void TransactionWithoutMasterAnswersNoConnectionAndIsLogged()
        {
            Run(frame =>
            {
                // The transaction is built directly on the channel without a connect, so no master
                // client has been started.
                var channel = (CWChannel)Dtm(frame).Channel("Channel");
                var context = new HartConnectInfo(new BaseConnectInfo(frame, "t", HartXMLConverter.BuildHARTConnectRequestFrame("0")));
                var transaction = new HARTTransactionInfo(channel, "t", context.CommRef, 0, context);
                BaseTransactionInfo answered = null;
                // The callback may run on another thread, so the event signals it and the test
                // waits up to 10 s.
                using (var done = new ManualResetEvent(false))
                {
                    Assert.True(frame.Ui(() => Comm(frame).TransactionRequest(transaction, t =>
                    {
                        answered = t;
                        done.Set();
                    })));
                    Assert.True(done.WaitOne(10000));
                }
                Assert.Equal(COMMUNICATION_ERROR.NO_CONNECTION, answered.CommError);
                Assert.Equal(ErrorCode.CommunicationError, LastLog(frame).Error);
            });
        }
    }
}
