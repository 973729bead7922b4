/*
 * A job holding an SDK manager and a module id. DestroyModuleJobExecuter, which matches
 * delAsyncJobExecute, destroys that module through the manager.
 */
using System.Runtime.InteropServices;
using GenericSDK.ControlBase;
using JobManagement;
using SDKTYPELIBLib;

namespace GuiControls.Jobs
{
	[ComVisible(false)]
    public class JobDestroyModule : AsyncJob
	{
		internal ISDKManager SDKManager { get; private set; }
		internal string ModuleId { get; private set; }

		public JobDestroyModule(ISDKManager SDKManager, string strModuleId, delAsyncJobExecute delExecutor)
			: base(0, "JobDestroyModule", delExecutor)
		{
			this.SDKManager = SDKManager;
			ModuleId = strModuleId;
		}

		// for JobManagement
		public static bool DestroyModuleJobExecuter(AsyncJob job, bool bSynchronous)
		{
			// Returns false only for a job of another type; the outcome of DestroyModule itself is
			// not reported.
			bool bRes = false;
			JobDestroyModule thisJob = job as JobDestroyModule;
			if (thisJob != null)
			{
				bRes = true;
				thisJob.SDKManager.DestroyModule(thisJob.ModuleId);
			}
			return bRes;
		}
    }
}
