/*
 * Carries an OnDisconnectResponse invoke id and response string through the job queue with job
 * type id 4. The two generic string slots of the base class are exposed under those names, and
 * both values are added to the finished-job debug trace.
 */
using JobManagement;

namespace GenericBase.FdtStateMachine.FDTJob
{
    class clsFDTJobOnDisconnectResponse : clsFDTJobTwoStringParameter
    {
        #region Constructors
        internal clsFDTJobOnDisconnectResponse(string strJobTypeDescription, delAsyncJobExecute delExecutor, string strInvokeId, string strResponse) :
            base(4, strJobTypeDescription, delExecutor, enumJob.FDTJobOnDisconnectResponse, strInvokeId, strResponse)
        {
        }
        /// <summary>
        /// Passes an empty description, so the base description is just
        /// "FDTJobOnDisconnectResponse:".
        /// </summary>
        internal clsFDTJobOnDisconnectResponse(delAsyncJobExecute delExecutor, string strInvokeId, string strResponse) : this("", delExecutor, strInvokeId, strResponse)
        {
        }
        #endregion Constructors

        #region Properties ************************************************************************
        internal string InvokeId
        {
            get
            {
                return m_strParameterOne;
            }
        }
        internal string Response
        {
            get
            {
                return m_strParameterTwo;
            }
        }
        #endregion Properties *********************************************************************

        /// <summary>
        /// Leading spaces let the text follow the base trace output directly.
        /// </summary>
        protected override string GetAdditionalFinishedDebugTrace()
        {
            return (" InvokeId: " + InvokeId + " Response: " + Response);
        }
    }
}
