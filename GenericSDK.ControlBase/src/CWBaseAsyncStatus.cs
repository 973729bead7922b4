using SDKTYPELIBLib;

namespace GenericSDK.ControlBase
{
	/// <summary>
	/// Status object handed to asynchronous SDK requests (e.g. ISDKManager.RequestModule). The
	/// manager sets Result first and then Status; the status decides the outcome, which is reported
	/// once through OnAsyncResult. A pending status with a result already set counts as done.
	/// </summary>
	public class CWBaseAsyncStatus : ISDKAsyncStatus
	{
		private readonly int _AsyncObjectID;
		private IXPAsyncStatusCallback _Callback;
		private enumSDKAsyncStatus _Status = enumSDKAsyncStatus.enumSDKAsyncStatus_JobQueued;
		private bool _bResultReported;

		public CWBaseAsyncStatus(int AsyncObjectID, IXPAsyncStatusCallback Callback)
		{
			_AsyncObjectID = AsyncObjectID;
			_Callback = Callback;
		}

		/// <summary>
		/// Drops the callback, so a result arriving later reaches nobody.
		/// </summary>
		public virtual void Release()
		{
			_Callback = null;
		}

		/// <summary>
		/// Passes the result to the callback given to the constructor.
		/// </summary>
		protected virtual void OnAsyncResult(int AsyncObjectID, object Value, bool bSuccess)
		{
			_Callback?.OnAsyncResult(AsyncObjectID, Value, bSuccess);
		}

		#region ISDKAsyncStatus
		public object WorkerData { get; set; }
		public object Result { get; set; }
		public object OwnerData { get; set; }
		public string ErrorInformation { get; set; }

		public enumSDKAsyncStatus Status
		{
			get { return _Status; }
			set
			{
				_Status = value;
				bool bDone = (value == enumSDKAsyncStatus.SDK_STATUS_COMPLETE)
					|| (value == enumSDKAsyncStatus.SDK_STATUS_FAILED)
					|| ((value == enumSDKAsyncStatus.SDK_STATUS_ASYNC) && (Result != null));
				if (bDone && !_bResultReported)
				{
					_bResultReported = true;
					OnAsyncResult(_AsyncObjectID, Result, value != enumSDKAsyncStatus.SDK_STATUS_FAILED);
				}
			}
		}
		#endregion
	}
}
