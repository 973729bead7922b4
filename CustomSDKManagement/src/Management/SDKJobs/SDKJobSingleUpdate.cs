/*
 * Job object that carries a module description and a data payload to the executor delegate handed
 * to AsyncJob; both values are fixed at construction.
 */
using JobManagement;

namespace CustomSDKManagement.Management.SDKJobs
{
	/// <summary>
	/// Zusammenfassung für SDKJobSingleUpdate.
	/// </summary>
	internal class SDKJobSingleUpdate : AsyncJob
	{
	
		public SDKObserver.ModuleInfoType ModuleData
		{
			get;
		}

		public object Data
		{
			get;
		}

		public SDKJobSingleUpdate(SDKObserver.ModuleInfoType ModuleData, object Data,
			int newJobTypeID, string newJobTypeDescription, delAsyncJobExecute Executor)
			: base(newJobTypeID, newJobTypeDescription, Executor)
		{
			this.ModuleData = ModuleData;
			this.Data = Data;
		}
		/// <summary>
		/// Shorter form that uses job type 0 and the description SingleUpdate.
		/// </summary>
		public SDKJobSingleUpdate(SDKObserver.ModuleInfoType ModuleData, object Data, 
			delAsyncJobExecute Executor)
			: this(ModuleData, Data, 0, "SingleUpdate", Executor)
		{
		}

	}
}
