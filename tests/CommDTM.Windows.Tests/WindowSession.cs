using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FdtFrame;
using GenericBase.BaseClasses;
using GenericBase.BusinessObject;
using GenericBase.FdtStateMachine;
using Xunit;

namespace CommDTM.Windows.Tests
{
    /// <summary>
    /// The frame stand-in with the DTM started, on its own STA thread with a message loop; windows are opened as the
    /// frame's open command does, and the frame's other commands run through its own Program.Run.
    /// </summary>
    internal sealed class WindowSession : IDisposable
    {
        internal readonly Frame Frame;

        internal WindowSession()
        {
            Frame = FrameThread.Start();
            Assert.True(Frame.Ui(() => Frame.Start(null)));
        }

        internal CWCustomBusinessObject Bo
        {
            get { return (CWCustomBusinessObject)((CWBaseDTM)Frame.Dtm).BOModule; }
        }

        internal object Value(OBJID id)
        {
            return Bo.GetObject(DATASET.OFFLINE, (int)id).Value;
        }

        /// <summary>Runs a command of the frame stand-in, e.g. "connect 0".</summary>
        internal void Run(string command)
        {
            Program.Run(Frame, command.Split(' '));
        }

        /// <summary>Opens the window of a function and returns its control (the container).</summary>
        internal Control Open(string functionId)
        {
            var invokeId = "window-" + functionId;
            Assert.True(Frame.Ui(() => Frame.OpenWindow(invokeId, Frame.FunctionCall(functionId))));
            return Frame.Ui(() => Frame.windows[invokeId].Controls[0]);
        }

        internal static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>Waits until a condition read on the frame's thread holds (observer updates arrive through its message loop).</summary>
        internal bool Until(Func<bool> condition, int timeout = 10000)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeout);
            while (!Frame.Ui(condition))
            {
                if (DateTime.UtcNow > deadline)
                {
                    return false;
                }
                Thread.Sleep(50);
            }
            return true;
        }

        public void Dispose()
        {
            FrameThread.Stop(Frame);
        }
    }
}
