using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CommDTM.UI.User;
using Jigfdt.Fdt100;
using Xunit;

namespace CommDTM.Windows.Tests
{
    /// <summary>
    /// The address assignment windows: child addresses (200) and the HART devices' polling addresses (210), edited in the
    /// New Address cell as the list's in-place editor does it.
    /// </summary>
    public class AddressWindowTests
    {
        private static void TypeNewAddress(WindowSession session, Control window, int addressColumn, string currentAddress, string newAddress)
        {
            session.Frame.Ui(() =>
            {
                var list = WindowSession.Find<ListViewEx>(window, "lsvDevices");
                var row = list.Items.Cast<ListViewItem>().Single(item => item.SubItems[addressColumn].Text == currentAddress);
                var editor = WindowSession.Find<TextBox>(window, "txbNewPath");
                list.StartEditing(editor, row, 3);
                editor.Text = newAddress;
                list.EndEditing(true);
                return true;
            });
        }

        private static string Cell(WindowSession session, Control window, int row, int column)
        {
            return session.Frame.Ui(() =>
            {
                var items = WindowSession.Find<ListViewEx>(window, "lsvDevices").Items;
                return row < items.Count ? items[row].SubItems[column].Text : null;
            });
        }

        /// <summary>
        /// 200: the list shows each child's name, tag and address; a new address typed for one reaches that child's
        /// parameter document, and the window asks to be closed.
        /// </summary>
        [Fact]
        public void ChildsNewAddressReachesItsParameterDocument()
        {
            using (var session = new WindowSession())
            {
                session.Run("addchild T1 3");
                session.Run("addchild T2 4");
                var window = session.Open("200");
                Assert.True(session.Until(() => WindowSession.Find<ListViewEx>(window, "lsvDevices").Items.Count == 2));
                Assert.Equal(new[] { "HART device (stand-in)", "T2", "4" }, Enumerable.Range(0, 3).Select(column => Cell(session, window, 0, column)));

                var mark = session.Frame.Mark();
                TypeNewAddress(session, window, 2, "3", "7");

                Assert.True(session.Frame.WaitFor(mark, "T1.SetParameters(., <FDT", 10000));
                Assert.True(session.Frame.WaitFor(mark, "OnApplicationClosed(window-200", 10000));
                Assert.Contains("slaveAddress=\"7\"", session.Frame.Ui(() => ((IDtmParameter)((IFdtTopology)session.Frame).GetDtmForSystemTag("T1")).GetParameters("FDT")));
            }
        }

        /// <summary>The frame's DTMDeviceList document (IFdtChannelSubTopology2.SetChildrenAdresses) updates the children the same way.</summary>
        [Fact]
        public void DeviceListFromTheFrameUpdatesTheChildren()
        {
            using (var session = new WindowSession())
            {
                session.Run("addchild T1 3");
                var list = "<FDT xmlns=\"x-schema:DTMDeviceListSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><DeviceList><Device fdt:systemTag=\"T1\">"
                    + "<BusAddressList><BusAddress fdt:busAddress=\"9\"/></BusAddressList></Device></DeviceList></FDT>";
                Assert.Equal(list, session.Frame.Ui(() => session.Frame.Channel<IFdtChannelSubTopology2>().SetChildrenAdresses(list)));
                Assert.Contains("slaveAddress=\"9\"", session.Frame.Ui(() => ((IDtmParameter)((IFdtTopology)session.Frame).GetDtmForSystemTag("T1")).GetParameters("FDT")));
            }
        }

        /// <summary>Runs a test on the 210 window, online with private dialogs on, and puts the simulated devices back afterwards.</summary>
        private static void WithDeviceList(int lastAddress, Action<WindowSession, Control> test)
        {
            var devices = Path.Combine(Path.GetDirectoryName(typeof(AddressWindowTests).Assembly.Location), "HartDevices.xml");
            var original = File.ReadAllText(devices);
            try
            {
                using (var session = new WindowSession())
                {
                    session.Bo.GetObject(GenericBase.BaseClasses.DATASET.OFFLINE, (int)OBJID.VarScanStopAddress).Value = lastAddress;
                    session.Run("private on");
                    session.Run("connect 0");
                    var window = session.Open("210");
                    Refresh(session, window, 3);
                    test(session, window);
                }
            }
            finally
            {
                File.WriteAllText(devices, original);
            }
        }

        /// <summary>Presses Refresh (the default button) and waits for the scan's list.</summary>
        private static void Refresh(WindowSession session, Control window, int devices)
        {
            var list = WindowSession.Find<ListViewEx>(window, "lsvDevices");
            session.Frame.Ui(() => { list.Items.Clear(); return true; });
            var refresh = WindowSession.Find<Button>(window, "btDefault");
            Assert.True(session.Until(() => refresh.Enabled));
            session.Frame.Ui(() => { refresh.PerformClick(); return true; });
            Assert.True(session.Until(() => list.Items.Count == devices && list.Enabled, 60000), "scan: " + session.Value(OBJID.VarDeviceAddressAssignmentState) + " " + session.Frame.Ui(() => list.Items.Count));
        }

        /// <summary>
        /// 210: Refresh scans the bus and lists each device's polling address, vendor and tag; a new polling address
        /// goes to the device with HART command 6, and the list and the next scan carry it.
        /// </summary>
        [Fact]
        public void DevicesPollingAddressChangesThroughCommand6()
        {
            WithDeviceList(3, (session, window) =>
            {
                Assert.Equal(new[] { "1", "<26>", "TT-200" }, Enumerable.Range(0, 3).Select(column => Cell(session, window, 1, column)));

                TypeNewAddress(session, window, 0, "1", "3");
                Assert.True(session.Until(() => Cell(session, window, 1, 0) == "3", 30000));

                Refresh(session, window, 3);
                Assert.Equal(new[] { "0", "2", "3" }, Enumerable.Range(0, 3).Select(row => Cell(session, window, row, 0)));
            });
        }

        /// <summary>
        /// 210: an address another device has, or text that is no address, is refused without a write; a device's error
        /// response is shown with its code.
        /// </summary>
        [Fact]
        public void DuplicateAddressAndDeviceErrorAreRefused()
        {
            WithDeviceList(2, (session, window) =>
            {
                var mark = session.Frame.Mark();
                TypeNewAddress(session, window, 0, "1", "0");
                Assert.True(session.Frame.WaitFor(mark, "OnErrorMessage(CommDTM1, Duplicated address.", 10000));
                TypeNewAddress(session, window, 0, "1", "x");

                // The HART 5 device at 0 takes polling addresses up to 15 only: response code 2.
                TypeNewAddress(session, window, 0, "0", "20");
                Assert.True(session.Frame.WaitFor(mark, "OnErrorMessage(CommDTM1, Cannot set device address, Communication error 0x02", 30000));
                Assert.True(session.Until(() => WindowSession.Find<ListViewEx>(window, "lsvDevices").Enabled, 10000));
                Assert.Equal(new[] { "0", "1", "2" }, Enumerable.Range(0, 3).Select(row => Cell(session, window, row, 0)));
            });
        }
    }
}
