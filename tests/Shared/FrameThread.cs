using System;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace FdtFrame
{
    /// <summary>
    /// The frame stand-in on an STA thread of its own with a message loop, as FdtFrame.exe's Main runs it, with the
    /// stand-in modem at COM1 in the registry device map. Shared by the test projects that start the DTM.
    /// </summary>
    internal static class FrameThread
    {
        internal static Frame Start()
        {
            using (var map = Registry.LocalMachine.CreateSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM"))
            {
                map.SetValue(@"\Device\HartModem0", "COM1");
            }
            Frame frame = null;
            using (var created = new ManualResetEvent(false))
            {
                var thread = new Thread(() =>
                {
                    // BaseControl.WndProc's GetWindowDC is not in mono's user32: the message loop goes on without it.
                    Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                    Application.ThreadException += (sender, e) => Console.WriteLine("(exception on the frame's thread: " + e.Exception.Message + ")");
                    frame = new Frame();
                    created.Set();
                    Application.Run();
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                created.WaitOne();
            }
            return frame;
        }

        /// <summary>Releases the DTM and ends the frame's message loop.</summary>
        internal static void Stop(Frame frame)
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
