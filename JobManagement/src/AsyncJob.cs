/*
 * Models one unit of work with a guarded status state machine, a priority, a job type and error
 * details, and runs it through an executor delegate supplied by the caller. Every status change
 * goes through internalChangeState. It checks the transition table under lockObject, then
 * notifies, in order, the subclass hook, the optional wait handle and the OnAsyncJobStatusChange
 * event. Execute moves a job from Running to Done, DoneSynchronous or Canceled according to the
 * executor's result. SetError keeps error details only when the move to Error is accepted, and the
 * InvokeManager attached by SetInvokeManager is dropped once the job finishes.
 */
using System.Threading;

namespace JobManagement
{
    public class AsyncJob
    {
		#region nested types

		/// <summary>
		/// Values are chained from min = -1: Error -1, Initialized 0, Queued 1, Running 2,
		/// Suspended 3, BreakByCaller 4, Canceled 5, Done 6, DoneSynchronous 7. The Is...Status
		/// helpers compare ranges, so reordering members changes which states count as pending,
		/// executing or finished.
		/// </summary>
		public enum enumStatus
		{
			min = -1,
			Error = min,
			Initialized = min + 1,
			Queued = Initialized + 1,
			Running = Queued + 1,
			Suspended = Running + 1,
			BreakByCaller = Suspended + 1,
			Canceled = BreakByCaller + 1,
			Done = Canceled + 1,
			DoneSynchronous = Done + 1,
			max = DoneSynchronous
		}

		/// <summary>
		/// Ordered from Low 0 to Immediate 5. The queue's Add compares these values numerically to
		/// place a job ahead of lower-priority queued jobs, and it starts Immediate jobs at once.
		/// </summary>
		public enum enumPriority
		{
			min = 0,
			Low = min,
			BelowNormal = Low + 1,
			Normal = BelowNormal + 1,
			AboveNormal = Normal + 1,
			High = AboveNormal + 1,
			Immediate = High + 1,
			max = Immediate
		}

		#endregion nested types

		#region public constants

		public const int CJobTypeUnknown = 0;
		public const int CJobTypeIncommingFDT = 1;
		public const int CJobTypeOutgoingFDT = 2;
		public const int CJobTypeCommunication = 3;
		public const int CJobTypeIncommingComm = 4;
		public const int CJobTypeOutgoingComm = 5;
		public const int CJobTypeSDK = 6;
		public const int CJobTypeGenericBase = 7;
		public const int CJobTypeSpecific = 100;

		#endregion public constants

		#region private members

		protected const string m_cstrEmpty = "";
		protected const string m_cstrColon = ":";
		protected const string m_cstrResult = " Result: ";
		protected const string m_cstrInvokeId = " InvokeId: ";
		protected const string m_cstrResponse = " Response: ";
		/// <summary>
		/// Holds the error pair only while the move to Error succeeded; SetError restores the
		/// previous pair otherwise.
		/// </summary>
		private string m_sErrorDescription = m_cstrEmpty;
		private int m_iErrorID;
		/// <summary>
		/// Guards status transitions, the error pair and lazy creation of the wait handle; because
		/// all use one monitor, SetError can re-enter it through ChangeStatus on the same thread.
		/// </summary>
		private readonly object lockObject = new object();
		/// <summary>
		/// Created only on the first read of StateChangeWaitHandle; until then, state changes
		/// signal nothing.
		/// </summary>
		private ManualResetEvent m_WaitHandle;
		private readonly delAsyncJobExecute m_Executor;
		private readonly string m_strJobInvokeId;

		private InvokeManager m_uInvokeManager;

        #endregion

		#region public definitions

		public event delOnAsyncJobStateChange OnAsyncJobStatusChange;

		#endregion OnAsyncJobStatusChange
	
		#region constructor

		/// <summary>
		/// Status is never assigned here, so it starts at the enum default 0, which is Initialized;
		/// OnlineRequired stays false unless an overload taking bOnlineRequired is used.
		/// </summary>
		public AsyncJob(enumPriority newPriority, int newJobTypeID, string newJobTypeDescription, delAsyncJobExecute Executor)
		{
			Priority = newPriority;
			JobTypeID = newJobTypeID;
			JobTypeDescription = newJobTypeDescription;
			m_Executor = Executor;
			// Each instance gets a new GUID in lowercase text form.
			m_strJobInvokeId = System.Guid.NewGuid().ToString().ToLower();
		}

		public AsyncJob(enumPriority newPriority, int newJobTypeID, string newJobTypeDescription, delAsyncJobExecute Executor, bool bOnlineRequired)
			: this(newPriority, newJobTypeID, newJobTypeDescription, Executor)
		{
			OnlineRequired = bOnlineRequired;
		}

        public AsyncJob(int newJobTypeID, string newJobTypeDescription, delAsyncJobExecute Executor)
			: this(enumPriority.Normal, newJobTypeID, newJobTypeDescription, Executor)
		{
		}

        public AsyncJob(int newJobTypeID, string newJobTypeDescription, delAsyncJobExecute Executor, bool bOnlineRequired)
			: this(enumPriority.Normal, newJobTypeID, newJobTypeDescription, Executor)
		{
			OnlineRequired = bOnlineRequired;
		}
	
		#endregion constructor

		#region private methods

		/// <summary>
		/// Accepts only moves listed for the current status: Initialized to Error, Queued, Running
		/// or DoneSynchronous; Queued to Error, Running, BreakByCaller or Canceled; Running to
		/// Error, Suspended, BreakByCaller, Canceled, Done or DoneSynchronous; Suspended to the
		/// same set but with Running instead of Suspended; BreakByCaller to itself, Error,
		/// Canceled, Done or DoneSynchronous. Error, Canceled, Done and DoneSynchronous have no
		/// case, so a job in any of them never changes again and false is returned.
		/// </summary>
		private bool internalChangeState(enumStatus newStatus)
		{
			var bChanged = false;

			lock (lockObject)
			{
				//Check if status change is valid
				switch (Status)
				{
					#region case enumStatus.Initialized:

					case enumStatus.Initialized:
						if (newStatus == enumStatus.Error
							|| newStatus == enumStatus.Queued
							|| newStatus == enumStatus.Running
							|| newStatus == enumStatus.DoneSynchronous)
							bChanged = true;
						break;

					#endregion case enumStatus.Initialized:

					#region case enumStatus.Queued:

					case enumStatus.Queued:
						switch (newStatus)
						{
							case enumStatus.Error:
							case enumStatus.Running:
							case enumStatus.BreakByCaller:
							case enumStatus.Canceled:
								bChanged = true;
								break;
						}
						break;

					#endregion case enumStatus.Queued:

					#region case enumStatus.Running:

					case enumStatus.Running:
						if (newStatus == enumStatus.Error
							|| newStatus == enumStatus.Suspended
							|| newStatus == enumStatus.BreakByCaller
							|| newStatus == enumStatus.Canceled
							|| newStatus == enumStatus.Done
							|| newStatus == enumStatus.DoneSynchronous)
							bChanged = true;
						break;

					#endregion case enumStatus.Running:

					#region case enumStatus.Suspended:

					case enumStatus.Suspended:
						switch (newStatus)
						{
							case enumStatus.Error:
							case enumStatus.Running:
							case enumStatus.BreakByCaller:
							case enumStatus.Canceled:
							case enumStatus.Done:
							case enumStatus.DoneSynchronous:
								bChanged = true;
								break;
						}
						break;

					#endregion case enumStatus.Suspended:

					#region case enumStatus.BreakByCaller:

					case enumStatus.BreakByCaller:
						if (newStatus == enumStatus.Error
							|| newStatus == enumStatus.BreakByCaller
							|| newStatus == enumStatus.Canceled
							|| newStatus == enumStatus.Done
							|| newStatus == enumStatus.DoneSynchronous)
							bChanged = true;
						break;

					#endregion case enumStatus.BreakByCaller:
				} // switch (Status)

				if (bChanged)
				{
					//Status changes
					var oldStatus = Status;
					// Status is updated before any notification, so the subclass hook and event
					// handlers already read the new value; all of them run while lockObject is
					// held.
					Status = newStatus;

					//Inform sub-classes
					jobStateChange(oldStatus, newStatus);

					// Trigger Waite-Handle
					if (m_WaitHandle != null)
						m_WaitHandle.Set();

					if (OnAsyncJobStatusChange != null)
						OnAsyncJobStatusChange(this, oldStatus, newStatus);

					// Set followed by Reset pulses the handle so waiters wake once per change; for
					// a finished status the Reset is skipped and the handle stays signaled, so
					// later waits return at once.
					if ((m_WaitHandle != null) && (!IsFinishedStatus(Status)))
						m_WaitHandle.Reset();

					// Once finished, the job releases its InvokeManager reference.
					if (IsFinished())
						m_uInvokeManager = null;
				}
			}

			return bChanged;
		}

		private void finishedDebugTrace()
		{
        }

		/// <summary>
		/// The only route to BreakByCaller, since ChangeStatus refuses that target; calling it
		/// again while in BreakByCaller succeeds because that self-transition is allowed.
		/// </summary>
		protected bool breakeByCaller()
		{
			return internalChangeState(enumStatus.BreakByCaller);
		}

		/// <summary>
		/// Runs while lockObject is held, so other threads changing this job's status wait until an
		/// override returns.
		/// </summary>
		protected virtual void jobStateChange(enumStatus oldState, enumStatus newState) 
		{
		}

		#endregion private functions

		#region protected methods

		protected virtual string GetAdditionalFinishedDebugTrace()
		{
			return m_cstrEmpty;
		}

		#endregion protected functions

		#region internal members & methods

		/// <summary>
		/// The queue calls this after a job has been accepted as Queued, before the job can run.
		/// </summary>
		internal void SetInvokeManager(InvokeManager uInvokeManager)
		{
			m_uInvokeManager = uInvokeManager;
		}

		#endregion

		#region public properties

		public enumPriority Priority { get; private set; }

		public int JobTypeID { get; }

		public string JobTypeDescription { get; }

		public enumStatus Status { get; private set; }

		/// <summary>
		/// Creates an unsignaled ManualResetEvent under the lock, so concurrent first reads get the
		/// same instance.
		/// </summary>
		public WaitHandle StateChangeWaitHandle
		{
			get
			{
				lock (lockObject)
				{
					if (m_WaitHandle == null)
					    m_WaitHandle = new ManualResetEvent(false);
				}
				return m_WaitHandle;
			}
		}

		internal InvokeManager InvokeManager
		{
			get { return m_uInvokeManager; }
		}

		public bool OnlineRequired { get; }

		#endregion

		#region public methods

		/// <summary>
		/// Stores the new pair first so handlers of the Error change can read it through
		/// GetErrorInformation on the same thread; if the move is refused, for example because the
		/// job is already Done, the earlier pair is restored and false is returned.
		/// </summary>
		public bool SetError(int ErrorID, string ErrorDesc)
		{
			var bSucceeded = false;
			lock (lockObject)
			{
				var iOldError = m_iErrorID;
				var strOldDesc = m_sErrorDescription;
				m_iErrorID = ErrorID;
				m_sErrorDescription = ErrorDesc;

				bSucceeded = ChangeStatus(enumStatus.Error);
				if (!bSucceeded)
				{
					m_iErrorID = iOldError;
					m_sErrorDescription = strOldDesc;
				}
			}
			return bSucceeded;
		}

		/// <summary>
		/// Changes the value without locking or status checks and always reports success; the queue
		/// reads priority only when a job is added, so a later change does not reorder jobs already
		/// queued.
		/// </summary>
		public virtual bool ChangePriority(enumPriority newPrio) 
		{
			Priority = newPrio;
			return true; 
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public bool ChangeStatus(enumStatus newStatus)
		{
			// Do not allow mass setting of Status to BreakByCaller (should never set it this way).
			if (newStatus == enumStatus.BreakByCaller)
			{
				return false;
			}
			// Every other target, including Error, is checked against the transition table.
			return internalChangeState(newStatus);
		}

		public static bool IsDoneStatus(enumStatus Status)
		{
			return (Status == enumStatus.Done || Status == enumStatus.DoneSynchronous);
		}

		public bool IsDone()
		{
			return IsDoneStatus(Status);
		}

		/// <summary>
		/// Error (-1) lies below Canceled, so it needs its own test; Canceled 5, Done 6 and
		/// DoneSynchronous 7 pass the range check.
		/// </summary>
		public static bool IsFinishedStatus(enumStatus Status)
		{
			// All done whether done, error, or cancelled
			return ((Status >= enumStatus.Canceled) || Status == enumStatus.Error);
		}

		public bool IsFinished()
		{
			return IsFinishedStatus(Status);
		}

		/// <summary>
		/// Covers Queued 1 through BreakByCaller 4, so a running or suspended job still counts as
		/// pending and the queue does not discard it.
		/// </summary>
		public static bool IsPendingStatus(enumStatus Status)
		{
			return ((Status >= enumStatus.Queued) && (Status <= enumStatus.BreakByCaller));
		}

		public bool IsPending()
		{
			return IsPendingStatus(Status);
		}

		/// <summary>
		/// Covers Running 2 through BreakByCaller 4, so a suspended job also counts as executing.
		/// </summary>
		public static bool IsExecutingStatus(enumStatus Status)
		{
			return ((Status >= enumStatus.Running) && (Status <= enumStatus.BreakByCaller));
		}

		public bool IsExecuting()
		{
			return IsExecutingStatus(Status);
		}

		public static bool IsSuspendedStatus(enumStatus Status)
		{
			return (Status == enumStatus.Suspended);
		}

		public bool IsSuspended()
		{
			return IsSuspendedStatus(Status);
		}

		/// <summary>
		/// The stored pair is returned even when Status is not Error; the return value tells
		/// whether it describes the current state.
		/// </summary>
		public bool GetErrorInformation(out int ErrID, out string ErrDesc)
		{
			var bErrorIsSet = false;
			lock (lockObject)
			{
				ErrID = m_iErrorID;
				ErrDesc = m_sErrorDescription;
				bErrorIsSet = (Status == enumStatus.Error);
			}
			return bErrorIsSet;
		}

		/// <summary>
		/// ChangeStatus(Running) fails unless the job is Initialized, Queued or Suspended, and then
		/// nothing runs and false is returned. A false executor result cancels the job. A true
		/// result marks it Done, or DoneSynchronous when bSynchronous, only if the executor left it
		/// Running, so an executor that suspended or finished the job keeps that status. Exceptions
		/// set Error with their message and are rethrown.
		/// </summary>
		public bool Execute(bool bSynchronous)
		{
			var bSucceeded = ChangeStatus(enumStatus.Running);

			//Execute it 
			if (bSucceeded)
			{
				try
				{
					if (m_Executor != null)
					{
                        bSucceeded = m_Executor(this, bSynchronous);
						if (!bSucceeded)
							ChangeStatus(enumStatus.Canceled);
						else if (Status == enumStatus.Running)
						{
							ChangeStatus(bSynchronous ? enumStatus.DoneSynchronous : enumStatus.Done);
						}
					}
					else
					{
						SetError(-1, "Cannot execute job. Job executor doesn't assigned");
						bSucceeded = false;
					}
				}
				catch (System.Exception e)
				{
					SetError(-1, e.Message);
					throw;
				}
			}

			return bSucceeded;
		}

		public void Awake()
		{
			m_uInvokeManager.SignalAwakeTrigger(this, 0);
		}

		/// <summary>
		/// Forwards to the InvokeManager set by SetInvokeManager, passing the condition unchanged;
		/// the overload without a condition passes 0.
		/// </summary>
		public void Awake(int iAwakeCondition)
		{
			m_uInvokeManager.SignalAwakeTrigger(this, iAwakeCondition);
		}

		/// <summary>
		/// Prints the hash code as eight hex digits, then type ID, status, priority, description
		/// and error pair, e.g. 0001A2B3(ID3,S=Running,P=Normal):desc[E0:].
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0:X8}(ID{1},S={2},P={3}):{4}[E{5}:{6}]"
								 , GetHashCode()
								 , JobTypeID
								 , Status
								 , Priority
								 , JobTypeDescription
								 , m_iErrorID
								 , m_sErrorDescription);
		}

		#endregion public methods
	}
}
