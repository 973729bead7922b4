/*
 * Holds a pair of strings in protected fields for jobs whose payload is two values. Subclasses
 * read the fields through properties with their own names, and all other constructor arguments
 * pass unchanged to clsFDTJob.
 */
using JobManagement;

namespace GenericBase.FdtStateMachine.FDTJob
{
    abstract class clsFDTJobTwoStringParameter : clsFDTJob
    {
        #region Constructors
        internal clsFDTJobTwoStringParameter(int iJobTypeID, string strJobTypeDescription, delAsyncJobExecute delExecutor, enumJob eJob, string strParameterOne, string strParameterTwo) :
            base(iJobTypeID, strJobTypeDescription, delExecutor, eJob)
        {
            m_strParameterOne = strParameterOne;
            m_strParameterTwo = strParameterTwo;
        }
        #endregion Constructors

        #region Variables *************************************************************************
        protected string m_strParameterOne;
        protected string m_strParameterTwo;
        #endregion Variables **********************************************************************
    }
}
