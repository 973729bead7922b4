/*
 * Defines two asynchronous job types built on AsyncJob. Each carries a handle and a payload so the
 * work can be queued and run later by a job manager, and each passes its fixed description string
 * and a caller-supplied executor delegate to the base. CJobUpdateLabelModule carries a label text:
 * CSDKLabelModuleCBWrapper.Update queues it, and its JobExecuter unpacks it. CJobUpdateSDK carries
 * an arbitrary new value.
 */
using JobManagement;

namespace GenericSDK.ControlBase
{
     internal class CJobUpdateLabelModule : AsyncJob
     {
          #region Private Constants
          private const string _cstrJobDesc = "CJobUpdateLabelModule";
          #endregion

          #region Constructor
          internal CJobUpdateLabelModule(int hHandle, string strCurrentLabel, delAsyncJobExecute delExecutor)
               : base(0, _cstrJobDesc, delExecutor)
          {
               this.hHandle = hHandle;
               this.CurrentLabel = strCurrentLabel;
          }
          #endregion

          #region Public Properties
          internal int hHandle { get; }
          internal string CurrentLabel { get; }
          #endregion
     }

     public class CJobUpdateSDK : AsyncJob
      {
          #region Private Constants
          private const string _cstrJobDesc = "CJobUpdateSDK";
          #endregion

          #region Constructor
          public CJobUpdateSDK(int hHandle, object objNewValue, delAsyncJobExecute delExecutor)
               : base(0, _cstrJobDesc, delExecutor) 
          {
               this.hHandle  = hHandle;
               this.NewValue = objNewValue;
          }
          #endregion

          #region Public Properties
          internal int hHandle { get; }
          internal object NewValue { get; }
          #endregion
     }
}
