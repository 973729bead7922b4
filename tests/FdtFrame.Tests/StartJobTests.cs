using System.Threading;
using System.Windows.Forms;
using FdtFrame;
using GenericBase.BaseClasses;
using GenericBase.FdtStateMachine;
using Microsoft.Win32;
using Xunit;

namespace FdtFrame.Tests
{
    public class StartJobTests
    {
        /// <summary>
        /// The start job as the frame runs it: DtmMain created by its ProgId on an STA thread with a message loop, then
        /// InitNew, Environment, GetInformation, InitNew with a device type, Config and SetCommunication.
        /// </summary>
        [Fact]
        public void DtmMainReachesItsRunningStateAndAnswersGetFunctions()
        {
            // The stand-in modem plugged at COM1, so that SetCommunication finds a valid port.
            using (var map = Registry.LocalMachine.CreateSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM"))
            {
                map.SetValue(@"\Device\HartModem0", "COM1");
            }
            Frame frame = null;
            using (var created = new ManualResetEvent(false))
            {
                var thread = new Thread(() =>
                {
                    frame = new Frame();
                    created.Set();
                    Application.Run();
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                created.WaitOne();
            }
            try
            {
                Assert.True(frame.Ui(() => frame.Start(null)));
                Assert.Equal(FDT_STATE.COMMUNICATIONSET, ((CWBaseDTM)frame.Dtm).CurrentState);
                Assert.Contains("functionId=\"100\"", frame.Ui(() => frame.Dtm.GetFunctions("")));
            }
            finally
            {
                frame.Release();
                frame.Ui(() =>
                {
                    Application.ExitThread();
                    return true;
                });
            }
        }
    }
}
