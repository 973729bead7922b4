using System.Diagnostics;
using System.IO;
using CommDTM;
using CommDTM.Extensions;
using GenericBase.BaseClasses;
using HartMaster.Client;
using Jigfdt.Fdt100;
using Xunit;

namespace CommDTM.Tests
{
    /// <summary>
    /// The serial and master settings the DTM hands to the HART master when it goes online,
    /// taken from its own dataset.
    /// </summary>
    public class PortSettingsTests
    {
        /// <summary>
        /// The DTM lists the machine's serial ports when it builds its dataset; the HART master
        /// stand-in plugs its modem the way the driver would.
        /// </summary>
        private static void PlugModem()
        {
            string exe = Path.Combine(Path.GetDirectoryName(typeof(DtmMain).Assembly.Location), "HartMaster.exe");
            using (var plug = Process.Start(new ProcessStartInfo(exe, "plug") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                plug.WaitForExit();
            }
        }

        /// <summary>The frame's side of IDtm.Environment: schema path and dataset locks.</summary>
        private sealed class Container : IFdtContainer
        {
            public string GetXmlSchemaPath() => string.Empty;
            public bool LockDataSet(string systemTag) => true;
            public bool UnlockDataSet(string systemTag) => true;
            public bool SaveRequest(string systemTag) => true;
        }

        [Fact]
        public void PortSettings_ComeFromTheDatasetCodes()
        {
            PlugModem();
            // The frame's start-up of a new instance.
            var dtm = new DtmMain();
            ((Jigfdt.COMInterop.UCOMIPersistStreamInit)dtm).InitNew();
            Assert.True(dtm.Environment("CommDTM1", new Container()));
            Assert.True(dtm.InitNew("<FDT xmlns=\"x-schema:DTMInitSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><fdt:DtmDeviceType><fdt:VersionInformation name=\"HART Communication DTM\"/></fdt:DtmDeviceType></FDT>"));
            var bo = (DtmBo)dtm.BOModule;

            // The dataset defaults: baud code 0, odd parity, secondary master, 3 retries, 2 s.
            var defaults = bo.ToHartPortSettings();
            Assert.Equal(1200u, defaults.BaudRate);
            Assert.Equal(Parity.Odd, defaults.Parity);
            Assert.Equal(MasterRole.Secondary, defaults.Role);
            Assert.Equal(3, defaults.Retries);
            Assert.Equal(2000, defaults.TimeoutMilliseconds);
            Assert.Equal(5, defaults.PreambleCount);

            void Set(OBJID id, int value) => bo.GetObject(DATASET.OFFLINE, (int)id).Value = value;
            Set(OBJID.VarSerialInterface, 3);
            Set(OBJID.VarBaudRate, 3);
            Set(OBJID.VarParity, 2);
            Set(OBJID.VarNumofStopBits, 1);
            Set(OBJID.VarRts, 3);
            Set(OBJID.VarDtr, 1);
            Set(OBJID.VarMasterType, 0);
            Set(OBJID.VarRetries, 300);
            Set(OBJID.VarCommunicationTimeout, 70);
            Set(OBJID.VarPreambleCount, 10);

            var settings = bo.ToHartPortSettings();
            Assert.Equal(3, settings.ComPortNumber);
            Assert.Equal(19200u, settings.BaudRate);
            Assert.Equal(Parity.Even, settings.Parity);
            Assert.Equal(StopBits.Two, settings.StopBits);
            Assert.Equal(RtsControl.Toggle, settings.RtsControl);
            Assert.Equal(DtrControl.Enabled, settings.DtrControl);
            Assert.Equal(MasterRole.Primary, settings.Role);
            Assert.Equal(255, settings.Retries);
            Assert.Equal(65535, settings.TimeoutMilliseconds);
            Assert.Equal(10, settings.PreambleCount);
        }
    }
}
