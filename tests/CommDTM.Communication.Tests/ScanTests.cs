/*
 * Runs three scans through the frame's channel interfaces. The sub-topology scan is bounded by the
 * configured stop address. The ranged scan takes an FDT topology-scan request. A third ranged scan
 * is cancelled right after it starts. Answers are read with XPath on local-name(), so the
 * documents' schema namespaces need no binding. The last test adds and removes a child through the
 * frame, and reads the DTM's serialized children list after each call.
 */
using System.Linq;
using CommDTM.Helpers;
using GenericBase.BaseClasses;
using HartMaster.Client;
using Jigfdt.Fdt100;
using Xunit;
using static CommDTM.Communication.Tests.FrameSession;

namespace CommDTM.Communication.Tests
{
    /// <summary>
    /// Topology scans over the stand-in modem's three simulated devices (polling addresses 0, 1, 2) and the channel's
    /// child list.
    /// </summary>
    public class ScanTests
    {
        /// <summary>
        /// Format string whose {0} and {1} are the first and last bus address. The bus category is
        /// the frame's HART protocol id.
        /// </summary>
        private const string ScanRequest = "<FDT xmlns=\"x-schema:FDTTopologyScanRequestSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><BusAddressRanges fdt:busCategory=\""
            + FdtFrame.Frame.HartProtocolId + "\"><BusAddressRange busAddressBegin=\"{0}\" busAddressEnd=\"{1}\"/></BusAddressRanges></FDT>";

        /// <summary>
        /// Sends the ranged scan on the IFdtChannelScan interface. Returns the OnScanResponse
        /// document for its invoke id, or null if none came within Request's default 60000 ms.
        /// </summary>
        private static string Scan121(FdtFrame.Frame frame, int first, int last)
        {
            return Request(frame, "ScanRequest", id => frame.Channel<IFdtChannelScan>().ScanRequest(id, string.Format(ScanRequest, first, last)), "IDtmScanEvents.OnScanResponse(");
        }

        [Fact]
        public void Scan12OverTheConfiguredRangeListsEachDeviceAndSkipsTheEmptyAddress()
        {
            Run(frame =>
            {
                // Writing stop address 3 to the offline dataset makes the scan cover addresses 0
                // through 3, one past the three devices. The log check below confirms that 3 was
                // polled.
                Assert.True(Dtm(frame).BOModule.WriteValue(DATASET.OFFLINE, (int)OBJID.VarScanStopAddress, 3));
                var response = Request(frame, "ScanRequest", id => frame.Channel<IFdtChannelSubTopology>().ScanRequest(id), "OnScanResponse(");
                // Devices come back in address order. Tags, addresses, manufacturers and type ids
                // are compared position by position across four separate XPath queries.
                Assert.Equal(new[] { "PT-100", "TT-200", "FT-300" }, Values(response, "//*[local-name()='HARTDevice']/@*[local-name()='tag']"));
                Assert.Equal(new[] { "0", "1", "2" }, Values(response, "//*[local-name()='HARTDevice']/@*[local-name()='shortAddress']"));
                Assert.Equal(new[] { "38", "38", "225" }, Values(response, "//*[local-name()='HARTDevice']/@*[local-name()='manufacturerId']"));
                Assert.Equal(new[] { "6", "7", "51" }, Values(response, "//*[local-name()='HARTDevice']/@*[local-name()='deviceTypeId']"));
                // The last transaction of the scan is the one command 0 to the empty address 3.
                var log = LastLog(frame);
                // The silent address is logged as PolledDeviceOffline, yet the scan still answers
                // with the three devices found before it.
                Assert.Equal(new byte[] { 0x02, 0x03, 0x00, 0x00, 0x01 }, log.HartFrameRequestData);
                Assert.Equal(ErrorCode.PolledDeviceOffline, log.Error);
            });
        }

        [Fact]
        public void Scan121WithARangeIdentifiesTheDevicesInIt()
        {
            Run(frame =>
            {
                // The range 1 to 2 leaves out address 0, so PT-100 is absent from this answer.
                var response = Scan121(frame, 1, 2);
                Assert.Equal(new[] { "final" }, Values(response, "//*[local-name()='ScanIdentifications']/@resultState"));
                Assert.Equal(new[] { "1", "2" }, Values(response, "//*[local-name()='IdAddress']/@*[local-name()='shortAddress']"));
                Assert.Equal(new[] { "TT-200", "FT-300" }, Values(response, "//*[local-name()='IdTag']/@*"));
                Assert.Equal(new[] { "6", "7" }, Values(response, "//*[local-name()='IdBusProtocolVersion']/@*"));
                // Serial numbers are compared as the decimal strings the DTM writes.
                Assert.Equal(new[] { "263430", "460809" }, Values(response, "//*[local-name()='IdSerialNumber']/@*"));
                Assert.Equal(new[] { "38", "225" }, Values(response, "//*[local-name()='IdManufacturer']/@*"));
                Assert.Equal(new[] { "7", "51" }, Values(response, "//*[local-name()='IdTypeID']/@*"));
            });
        }

        [Fact]
        public void CancelDuringAScanEndsItWithAnEmptyList()
        {
            Run(frame =>
            {
                // The mark is taken before the request, so Call and WaitFor look only at callbacks
                // that follow it.
                var mark = frame.Mark();
                var invokeId = frame.NewInvokeId();
                // Both calls go through frame.Ui, so they run in order on the frame's thread. The
                // cancel for the same invoke id is issued as soon as the scan of 0 to 63 has been
                // accepted.
                Assert.True(frame.Ui(() => frame.Channel<IFdtChannelScan>().ScanRequest(invokeId, string.Format(ScanRequest, 0, 63))));
                Assert.True(frame.Ui(() => frame.Channel<IFdtChannelScan>().CancelAction(invokeId)));
                // Waits up to 20 s. A cancelled scan still produces an OnScanResponse for its
                // invoke id, and that response is marked final.
                Assert.True(frame.WaitFor(mark, "IDtmScanEvents.OnScanResponse(" + invokeId, 20000));
                var response = Call(frame, mark, "IDtmScanEvents.OnScanResponse(" + invokeId);
                Assert.Equal(new[] { "final" }, Values(response, "//*[local-name()='ScanIdentifications']/@resultState"));
                // The cancelled response carries no ScanIdentification elements at all.
                Assert.Empty(Values(response, "//*[local-name()='ScanIdentification']"));
            });
        }

        [Fact]
        public void AddedChildIsListedWithTagAndAddressUntilRemoved()
        {
            Run(frame =>
            {
                // The object is fetched once. Its Value is read after each change and shows the
                // current children each time.
                var list = Dtm(frame).BOModule.GetObject(DATASET.OFFLINE, (int)OBJID.VarChildrenList);
                Assert.True(frame.Ui(() => frame.AddChild("T1", "3")));
                var child = DtmSerialization.Deserialize<System.Collections.Generic.List<ChildDeviceInfo>>((string)list.Value).Single();
                // Given only a tag and an address, the child's SystemTag and Tag both come out as
                // T1.
                Assert.Equal(new[] { "T1", "T1", "3" }, new[] { child.SystemTag, child.Tag, child.Address });
                Assert.True(frame.Ui(() => frame.RemoveChild("T1")));
                // After RemoveChild the value is an empty serialized list, not null; Assert.Empty
                // would fail on null.
                Assert.Empty(DtmSerialization.Deserialize<System.Collections.Generic.List<ChildDeviceInfo>>((string)list.Value));
            });
        }
    }
}
