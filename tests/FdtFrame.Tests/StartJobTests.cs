using FdtFrame;
using GenericBase.BaseClasses;
using GenericBase.FdtStateMachine;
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
            var frame = FrameThread.Start();
            try
            {
                Assert.True(frame.Ui(() => frame.Start(null)));
                Assert.Equal(FDT_STATE.COMMUNICATIONSET, ((CWBaseDTM)frame.Dtm).CurrentState);
                Assert.Contains("functionId=\"100\"", frame.Ui(() => frame.Dtm.GetFunctions("")));
            }
            finally
            {
                FrameThread.Stop(frame);
            }
        }
    }
}
