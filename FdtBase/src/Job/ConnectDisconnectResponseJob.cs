/*
 * Queued job that, when run, calls a connect or disconnect response delegate with the stored
 * success flag and connection info. The job result is left null.
 */
using GenericBase.Communication;

namespace FdtBase.Job
{
    public class ConnectDisconnectResponseJob : BaseJob
    {
        public ConnectDisconnectResponseJob(BaseConnectInfo info, bool result,
                                            OnConnectDisconnectResponseDelegate responsedelegate)
        {
            m_ConnectInfo = info;
            m_Result = result;
            m_ResponseDelegate = responsedelegate;
        }
        
        protected override object OnExecute(BaseJob job)
        {
            m_ResponseDelegate(m_Result, m_ConnectInfo);
            return null;
        }

        /// <summary>
        /// Captured at construction and read once when the job executes.
        /// </summary>
        private readonly OnConnectDisconnectResponseDelegate m_ResponseDelegate;
        private readonly BaseConnectInfo m_ConnectInfo;
        private readonly bool m_Result;
    }
}
