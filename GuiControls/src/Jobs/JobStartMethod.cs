/*
 * A job that executes a menu element through the SDK manager's DDProcessing.
 * StartMethodJobExecuter passes the job itself as the ISDKAsyncStatus argument, whose members are
 * plain auto-properties the callee can read and set.
 */
using System.Runtime.InteropServices;
using GenericSDK.ControlBase;
using JobManagement;
using SDKTYPELIBLib;

namespace GuiControls.Jobs
{
	[ComVisible(false)]
    public class JobStartMethod : AsyncJob, ISDKAsyncStatus
    {
		internal ISDKManager SDKManager { get; private set; }
		internal ISDKDDObjectID Menu { get; private set; }
		internal ISDKDDObjectID Element { get; private set; }

        /// <summary>
        /// Returns false only when the job is not a JobStartMethod; true means ExecuteMenuObject
        /// was called with a null third argument and this job as its status object.
        /// </summary>
        public static bool StartMethodJobExecuter(AsyncJob job, bool bSynchronous)
        {
            bool bRes = false;
			if (job is JobStartMethod)
			{
				bRes = true;
				JobStartMethod myjob = job as JobStartMethod;
				myjob.SDKManager.DDProcessing.ExecuteMenuObject(myjob.Menu, myjob.Element, null, myjob);
			}
			return (bRes);
        }

        public JobStartMethod(ISDKManager SDKManager, ISDKDDObjectID menu, ISDKDDObjectID element, delAsyncJobExecute delExecutor)
            : base(0, "CJobDestroyModule", delExecutor)
		{
			this.SDKManager = SDKManager;
			Menu = menu;
			Element = element;
		}

		#region Implementation of ISDKAsyncStatus

		object ISDKAsyncStatus.WorkerData { get; set; }
		object ISDKAsyncStatus.Result { get; set; }
		object ISDKAsyncStatus.OwnerData { get; set; }
		string ISDKAsyncStatus.ErrorInformation { get; set; }
		SDKTYPELIBLib.enumSDKAsyncStatus ISDKAsyncStatus.Status { get; set; }

		#endregion
    }
}
