/*
 * Queued job that passes a stored transaction info to a response delegate when the job manager
 * runs it. The job result stays null, and an exception from the delegate marks the job failed.
 */
using GenericBase.Communication;

namespace FdtBase.Job
{
    public class TransactionResponseJob : BaseJob
    {
        public TransactionResponseJob(BaseTransactionInfo info, OnTransactionResponseDelegate responsedelegate)
        {
            m_TransactionInfo = info;
            m_ResponseDelegate = responsedelegate;
        }
        
        protected override object OnExecute(BaseJob job)
        {
            m_ResponseDelegate(m_TransactionInfo);
            return null;
        }

        private readonly OnTransactionResponseDelegate m_ResponseDelegate;
        private readonly BaseTransactionInfo m_TransactionInfo;
    }
}
