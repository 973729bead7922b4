/*
 * Queues a progress report whose label, percentage and show flag are fixed at construction. Every
 * instance uses job type id 0, and its description becomes "FDTJobOnProgress:OnProgressJob" once
 * the base prefix is added.
 */
using JobManagement;

namespace GenericBase.FdtStateMachine.FDTJob
{
    class clsFDTJobOnProgress : clsFDTJob
    {
        #region Constructors
        private const string _cstrDescription = "OnProgressJob";

        internal clsFDTJobOnProgress(delAsyncJobExecute delExecutor, string strLabel, short iPercent, bool bShow)
            : base(0, _cstrDescription, delExecutor, enumJob.FDTJobOnProgress)
        {
            Label = strLabel;
            Percent = iPercent;
            Show = bShow;
        }
        #endregion Constructors

        #region Properties ************************************************************************
        internal string Label { get; }
        internal short Percent { get; }
        internal bool Show { get; }
        #endregion Properties *********************************************************************

    }
}
