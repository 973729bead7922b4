using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JobManagement
{
    /// <summary>
    /// Keeps pending jobs in order in m_List and suspended jobs in m_htSuspended, keyed by their
    /// hash code. Each trigger starts at most the first pending job.
    /// </summary>
    public class AsyncJobQueue : AsyncJobStarter
    {
		#region private members

		private readonly ArrayList m_List = new ArrayList();
		private readonly Hashtable m_htSuspended = new Hashtable();
		private readonly object lockObject = new object();
		private readonly delOnAsyncJobStateChange m_OnJobStatusChange;
		private bool m_bStopChangePropagation;
		private bool m_bChangeDetected;

		#endregion

		#region constructor

		public AsyncJobQueue(bool bUseWorkerThread, int CyclicalTriggerTimeMS, Type DTMType) 
			: base(bUseWorkerThread, CyclicalTriggerTimeMS, DTMType)
		{
			m_OnJobStatusChange = onAsyncJobStatusChange;
		}	

		#endregion

		#region private methods

		/// <summary>
		/// Jobs that are not Queued or Suspended are skipped and count as success. A job whose
		/// start fails is dropped from the list.
		/// </summary>
		private bool startJob(AsyncJob job)
		{
			var bOK = true;

			//Only execute if still pending
			if ((job.Status == AsyncJob.enumStatus.Queued) || (job.Status == AsyncJob.enumStatus.Suspended))
			{
				// Execute one asynchronous job at a time.
				bOK = job.Execute(false);

				// Remove if start failed.
				if (!bOK)
					remove(job);

				// Display queue state.
				if (Visible)
					DebugStateText = ToString();
			}

			return bOK;
		}

		/// <summary>
		/// Drops finished jobs from the head until a pending one is found. A Running head job is
		/// pending too, so it blocks the jobs behind it; startJob then leaves it alone. The start
		/// happens after the lock is released.
		/// </summary>
		private void checkForNextAction()
		{
			AsyncJob oLastJob = null;
			if (ExecutionStopped)
				return;

			// Lock access to member sensitive to changes in other threads.
			lock (lockObject)
			{
				// Update debug window if in use.
				if (Visible)
					DebugStateText = ToString();

				// Use while loop with bool and explicit remove, not foreach loop with remove
				// Do NOT allow collection to change while the list is iterated with foreach.
				var bSetLastJob = false;
				while ((m_List.Count > 0) && (!bSetLastJob))
				{
					// Find the next new job to execute otherwise do nothing.
					var job = m_List[0] as AsyncJob;
					if (!job.IsPending())
					{
						// Discard if the job is done or in error but not removed from the queue..
						remove(job);
					}
					else
					{
						oLastJob = job;
						bSetLastJob = true;
					}
				} // while ((m_List.Count > 0) && (!bSetLastJob))
			} // lock

			// Start the job only if it is a new job (suspended jobs are not automonitored).
			if (oLastJob != null)
				startJob(oLastJob);
		}

		/// <summary>
		/// While ForAllJobs runs, only the flag is set. One trigger follows when it ends.
		/// </summary>
		private void onQueueChanged()
		{
			m_bChangeDetected = true;
			// Do NOT stop propagation, allow it to trigger checkForNextAction and DebugStateText when ForAllJobs completes.
			if (!m_bStopChangePropagation)
				SignalNextTrigger();
		}

		/// <summary>
		/// Suspended jobs leave m_List. Finished jobs are removed from m_List only.
		/// </summary>
		private void onAsyncJobStatusChange(AsyncJob Obj, AsyncJob.enumStatus OldState, AsyncJob.enumStatus NewState)
		{
			//Put or keep suspended jobs into separate hashtable
			if (Obj.IsSuspended())
				moveToSuspended(Obj);

			//If a job is done remove it from either the queue or the suspended hashtable
			if (Obj.IsFinished())
				remove(Obj);
		}	

		/// <summary>
		/// Unsubscribes before removing. A trigger is sent only if jobs remain.
		/// </summary>
		private void remove(AsyncJob job)
		{
			lock (lockObject)
			{
				if (m_List.Contains(job))
				{
					job.OnAsyncJobStatusChange -= m_OnJobStatusChange;
					m_List.Remove(job);
					if ((m_List.Count != 0))
						onQueueChanged();
				}
			}
		}

		private void moveToSuspended(AsyncJob uJob)
		{
			lock (lockObject)
			{
				if (m_List.Contains(uJob))
				{
					m_List.Remove(uJob);
					// The hash code is the identifier the awake trigger must carry. Hashtable.Add
					// throws if another suspended job has the same code.
					m_htSuspended.Add(uJob.GetHashCode(), uJob);
					onQueueChanged();
				}
			}
		}

		private void moveToQueue(int iHashcode, int iAwakeCondition)
		{
			lock (lockObject)
			{
				// Move a job back to the working queue.
				if (m_htSuspended.ContainsKey(iHashcode))
				{
					// Condition 0 puts the resumed job at the head so it runs next. Any other
					// value appends it.
					if (iAwakeCondition == 0)
						m_List.Insert(0, m_htSuspended[iHashcode]);
					else
						m_List.Add(m_htSuspended[iHashcode]);

					m_htSuspended.Remove(iHashcode);
					onQueueChanged();
				}
			}
		}

		#endregion

		#region protected methods

        protected override void OnTrigger()
        {
	        checkForNextAction();
        }

        protected override void OnAwakeTrigger(int iIdentifier, int iAwakeCondition)
        {
	        moveToQueue(iIdentifier, iAwakeCondition);
        }

        #endregion
	
        #region public methods

		/// <summary>
		/// Refused after StopExecution, and for jobs that cannot move to Queued (only Initialized
		/// ones can). Equal priorities keep arrival order. Example: queued [High, Normal, Low] plus
		/// AboveNormal gives index 1. Non-queued jobs such as a Running head are skipped.
		/// </summary>
		public bool Add(AsyncJob value, InvokeManager uInvokeManager)
		{
			var iPosInsert = -1;
			var bRet = false;
			if (ExecutionStopped) 
				return false;

			lock (lockObject)
			{
				if (value.ChangeStatus(AsyncJob.enumStatus.Queued))
				{
					value.SetInvokeManager(uInvokeManager);
					for (var i = 0; ((iPosInsert < 0) && (i < m_List.Count)); i++)
					{
						var job = m_List[i] as AsyncJob;
						if ((job != null) && (job.Status == AsyncJob.enumStatus.Queued) && (job.Priority < value.Priority))
							iPosInsert = i;
					}
					value.OnAsyncJobStatusChange += m_OnJobStatusChange;

					if (iPosInsert < 0)
						m_List.Add(value);
					else
						m_List.Insert(iPosInsert, value);
					
					// Triggers only when the list was empty before. Otherwise later queue changes,
					// such as the head job finishing, raise the next trigger.
					if (m_List.Count < 2)
						onQueueChanged();

					bRet = true;
				}
			}

			// Immediate jobs start here directly, without waiting for a trigger and regardless of
			// the running head job.
			if (bRet && (value.Priority == AsyncJob.enumPriority.Immediate))
			{
				bRet = startJob(value);
			}

			return bRet;
		}
		/// <summary>
		/// Unlike Add, the inserted job gets no status change, no invoke manager and no status
		/// subscription.
		/// </summary>
		public bool InsertBefore(AsyncJob uJob, AsyncJob uInsertJob)
		{
		    var bSucceeded = false;
		    lock (lockObject)
		    {
		        if (uInsertJob != null)
		        {
		            var iPos = m_List.IndexOf(uJob);
		            if (iPos >= 0)
		            {
		                m_List.Insert(iPos, uInsertJob);
		                bSucceeded = true;
		                onQueueChanged();
		            }
		        }
		    }
		    return bSucceeded;
		}

		public bool AnyOnlineRequiredJobs()
		{
			var bRet = false;

			lock (lockObject)
			{
				for (var i = 0; ((!bRet) && (i < m_List.Count)); i++)
				{
					bRet = ((AsyncJob)m_List[i]).OnlineRequired;
				}

				foreach (AsyncJob uJob in m_htSuspended.Values)
				{
					bRet = bRet || uJob.OnlineRequired;
				}
			}

			return bRet;
		}

		/// <summary>
		/// The iterator runs on a copy without the lock, so it may change or remove jobs. Queue
		/// triggers are held back and sent once afterwards, also when the iterator throws.
		/// </summary>
		public void ForAllJobs(delJobQueueIterator Iterator)
		{
			ArrayList listClone = null;

			//*** --- First create a "Snapshot" of the job queue

			lock (lockObject)
			{
				listClone = new ArrayList((ArrayList)m_List);
			}

			m_bChangeDetected = false;
			m_bStopChangePropagation = true;

			//*** --- Now do it on the clone (it does not change, but originally is may)
			try
			{
			    if (listClone.Count > 0)
			    {
                    foreach (object obj in listClone)
                    {
                        if (obj is AsyncJob job)
                            Iterator(job);
                    }
                }
			}
			catch
			{
				m_bStopChangePropagation = false;
				if (m_bChangeDetected)
					onQueueChanged();
				throw;
			}

			m_bStopChangePropagation = false;
			if (m_bChangeDetected)
				onQueueChanged();
		}

		/// <summary>
		/// ExecutionStopped is set first so Add and checkForNextAction stop. Each cancellation runs
		/// onAsyncJobStatusChange outside the lock, before the list is cleared.
		/// </summary>
		public override sealed void StopExecution()
		{
			ArrayList jobArray = null;
			ArrayList suspendedArray = null;
			if (!ExecutionStopped)
			{
				lock (lockObject)
				{
					base.StopExecution();	// handles stopping timer or worker thread.
					jobArray = new ArrayList(m_List);
					suspendedArray = new ArrayList(m_htSuspended.Values);
					m_htSuspended.Clear();
					jobArray.AddRange(suspendedArray);
				}

				if (jobArray.Count > 0)
				{
					foreach (var obj in jobArray)
					{
			            ((AsyncJob)obj).ChangeStatus(AsyncJob.enumStatus.Canceled);
					}
				}

				foreach (var obj in suspendedArray)
				{
					((AsyncJob)obj).OnAsyncJobStatusChange -= m_OnJobStatusChange;
				}

				// Clear the queue
				// Done outside of stopping block to ensure change of status Canceled sent via onAsyncJobStatusChange.
				lock (lockObject)
				{
					m_List.Clear();
				}
			}
		}

		#endregion

		#region public properties

		public int QueueSize
		{
			get { return m_List.Count; }
		}

		public override string ToString()
		{
			lock (lockObject)
			{
				var sDescriptionFormat = string.Format("{0:X8}(Jobs:{1})", GetHashCode(), m_List.Count);
				return new StringBuilder()
					.Append(sDescriptionFormat)
					.Append(
						m_List.Count > 0
							? m_List.Cast<AsyncJob>()
								.Select(o => string.Format("{0} - {1}", Environment.NewLine, o)).ToArray()
								.Aggregate((s1, s2) => s1 + s2)
							: "Queue Empty")
					.ToString();
			}
		}

		#endregion

		
    }
}
