/*
 * Forwards notifications from this DTM to the container's IDtmEvents interface. Each method traces
 * entry and exit, sends nothing when the sink is null, and logs any exception, which it turns into
 * a false return. Uploads and downloads follow a Started, Cancelled or Finished order keyed by
 * invokeId, kept in a shared list under lock(this). Finished hands delivery to a fire-and-forget
 * helper that later removes the id and unlocks the dataset. Progress and
 * prepared-to-release-communication are queued as jobs on the module's job manager, which calls
 * back into ExecuteCall through the stored delegate.
 */
using System;
using System.Collections;
using GenericBase.BaseClasses;
using System.Windows.Forms;
using Jigfdt.Fdt100;

namespace GenericBase.FdtStateMachine
{
	public class PacEvents
	{
		#region Delagates and Events

		/// <summary>
		/// Signature shared by SendUploadFinished and SendDownloadFinished, so
		/// ThreadUtil.FireAndForget can run them with an object[] of {invokeId, success}.
		/// </summary>
		public delegate void AsyncUpDownloadFinished(string invokeId, bool bSuccess);

		#endregion

		#region Fields

		/// <summary>
		/// Container's event sink, cleared by Release; every notification method checks it and
		/// sends nothing when it is null.
		/// </summary>
		private IDtmEvents			 _DtmEvents;
		private CWBaseDTM			 _DTMModule;
		/// <summary>
		/// invokeIds that were started and not yet completed. Uploads and downloads share this one
		/// list, so the Finished methods only check that the id is present, not which kind started
		/// it. It is read and changed only inside lock(this).
		/// </summary>
		private System.Collections.ArrayList	 _UpDownloads;
		/// <summary>
		/// Last online state sent to the container. It starts false, so a first
		/// OnOnlineStateChanged(false) is treated as a repeat and not sent.
		/// </summary>
		private bool					_LastOnlineState;
		/// <summary>
		/// Bound to ExecuteCall and passed into every queued FDT job, so the job manager's
		/// execution comes back to this object.
		/// </summary>
		private JobManagement.delAsyncJobExecute _JobExecuter;

		#endregion


		#region Constructors
		internal PacEvents(CWBaseDTM DTMModule, IFdtContainer pContainer)
		{
			// Explicit cast: a container that does not implement IDtmEvents makes the constructor
			// throw InvalidCastException.
			_DtmEvents=(IDtmEvents)pContainer;
			_DTMModule=DTMModule;
			_UpDownloads=new ArrayList();
			_JobExecuter=new JobManagement.delAsyncJobExecute(ExecuteCall);
		}

		#endregion

		#region Methods

		internal void Release()
		{
            
			// The notification methods dereference _DTMModule before any null check, so they are
			// only valid before Release; the Send*Finished helpers check for these nulls and
			// return.
			_DtmEvents=null;
            _DTMModule = null;
			_UpDownloads.Clear();
            _UpDownloads = null;
            _JobExecuter = null;
		}
		/// <summary>
		/// Returns true only when the container call completed without throwing. It returns false
		/// when there is no sink or the call threw, and the other notify methods return the same
		/// way.
		/// </summary>
		internal bool OnApplicationClosed(string invokeId)
		{
			bool bSuccess=false;

			_DTMModule.Tracer.TraceIn();

			if(_DtmEvents!=null)
			{
				// The message string is built only when tracing is enabled.
				if(_DTMModule.Tracer.IsEnabled==true)
					_DTMModule.Tracer.Trace(Tracer.TRACE_MODULE.FDT,Tracer.TRACE_LEVEL.ALWAYS,"Sending OnApplicationClosed [InvokeId:"+invokeId+"]");
				
				try
				{
					_DtmEvents.OnApplicationClosed(invokeId);								
					bSuccess=true;
				}
				catch(Exception Ex)
				{
					_DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.FDT,Ex);
				}
			}
			
			_DTMModule.Tracer.TraceOut();
			
			return bSuccess;

		}
		internal bool OnFunctionChanged()
		{
			bool bSuccess=false;

			_DTMModule.Tracer.TraceIn();
			if(_DtmEvents!=null)
			{
				if(_DTMModule.Tracer.IsEnabled==true)
					_DTMModule.Tracer.Trace(Tracer.TRACE_MODULE.FDT,Tracer.TRACE_LEVEL.ALWAYS,"Sending OnFunctionChanged");

				try
				{
					// Identifies this DTM to the container by its SystemTag.
					_DtmEvents.OnFunctionChanged(_DTMModule.SystemTag);								
					bSuccess=true;
				}
				catch(Exception Ex)
				{
					_DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.FDT,Ex);
				}
			}
			
			_DTMModule.Tracer.TraceOut();
			
			return bSuccess;
		}
				
		internal bool OnParameterChanged(string strParameter)
		{
			bool bSuccess=false;

			_DTMModule.Tracer.TraceIn();
			if(_DtmEvents!=null)
			{
				if(_DTMModule.Tracer.IsEnabled==true)
					_DTMModule.Tracer.Trace(Tracer.TRACE_MODULE.FDT,Tracer.TRACE_LEVEL.ALWAYS,"Sending OnParameterChanged [Parameter:"+strParameter+"]");
				
				try
				{ 
					_DtmEvents.OnParameterChanged(_DTMModule.SystemTag,strParameter);								
					bSuccess=true;
				}
				catch(Exception Ex)
				{
					_DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.FDT,Ex);
				}
			}
			
			_DTMModule.Tracer.TraceOut();
			
			return bSuccess;
		}

		internal void OnDownloadStarted(string invokeId)
		{
			lock(this)
			{
				// A duplicate id is not added again; it is only logged as an error, and the
				// existing entry stays.
				if(!_UpDownloads.Contains(invokeId))
					_UpDownloads.Add(invokeId);			
				else
					_DTMModule.Tracer.Error(Tracer.TRACE_MODULE.FDT,Tracer.TRACE_LEVEL.ALWAYS,"OnDownloadStarted called with existing invokeId: "+invokeId);				
			}
		}

		internal void OnDownloadCancelled(string invokeId)
		{
			lock(this)
			{
				// Once removed, a later Finished for this id is rejected as invalid.
				if(_UpDownloads.Contains(invokeId)==true)
					_UpDownloads.Remove(invokeId);			
				else
					_DTMModule.Tracer.Error(Tracer.TRACE_MODULE.FDT,Tracer.TRACE_LEVEL.ALWAYS,"OnDownloadCancelled called with not existing invokeId: "+invokeId);				
			}
		}

		/// <summary>
		/// Returns true once delivery has been dispatched, not when the container has received it.
		/// An id that was never started, or was cancelled, gives false and an error trace.
		/// </summary>
		public bool OnDownloadFinished(string invokeId, bool bSuccess)
		{
			bool bRetValue=false;

			_DTMModule.Tracer.TraceIn();

			if(_DtmEvents!=null)
			{
				lock(this)
				{
					if(_UpDownloads.Contains(invokeId))
					{
						if(_DTMModule.Tracer.IsEnabled==true)
							_DTMModule.Tracer.Trace(Tracer.TRACE_MODULE.FDT,Tracer.TRACE_LEVEL.ALWAYS,"Sending OnDownloadFinished [InvokeId:"+invokeId+"] [Result:"+bSuccess.ToString()+"]");
					
						try
						{ 
							// Delivery runs on another thread in SendDownloadFinished, which takes
							// the same lock and so waits until this block is left. The id stays in
							// the list until that helper removes it.
							ThreadUtil.FireAndForget(new AsyncUpDownloadFinished(SendDownloadFinished), new object[]{invokeId,bSuccess});
							// Only a successful download marks the dataset fully loaded; a failed
							// one leaves the state as it was.
							if(bSuccess==true)
								_DTMModule.Parameter.SetDataSetState=DATASET_STATE.ALL_DATA_LOADED;
							bRetValue=true;
						}
						catch(Exception Ex)
						{
							_DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.FDT,Ex);
						}
					}
					else
						_DTMModule.Tracer.Error(Tracer.TRACE_MODULE.FDT,Tracer.TRACE_LEVEL.ALWAYS,"OnDownloadFinished called for invalid invokeId [InvokeId:"+invokeId+"]");
				}
			}
			
			_DTMModule.Tracer.TraceOut();
			
			return bRetValue;
		}

		/// <summary>
		/// Delivered synchronously and without any invokeId bookkeeping, unlike upload and download
		/// completion.
		/// </summary>
		public bool OnInvokedFunctionFinished(string invokeId, bool bSuccessful)
		{
			bool bRetValue=false;

			_DTMModule.Tracer.TraceIn();

			if(_DtmEvents!=null)
			{
				if(_DTMModule.Tracer.IsEnabled==true)
					_DTMModule.Tracer.Trace(Tracer.TRACE_MODULE.FDT,Tracer.TRACE_LEVEL.ALWAYS,"Sending OnInvokedFunctionFinished [InvokeId:"+invokeId+"] [Result:"+bSuccessful.ToString()+"]");
				
				try
				{ 
                    _DtmEvents.OnInvokedFunctionFinished(invokeId,bSuccessful);

					bRetValue=true;
				}
				catch(Exception Ex)
				{
					_DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.FDT,Ex);
				}
			}
			
			_DTMModule.Tracer.TraceOut();
			
			return bRetValue;
		}

		/// <summary>
		/// Same bookkeeping as OnDownloadStarted, in the list shared with downloads.
		/// </summary>
		internal void OnUploadStarted(string invokeId)
		{
			lock(this)
			{
				if(!_UpDownloads.Contains(invokeId))
					_UpDownloads.Add(invokeId);			
				else
					_DTMModule.Tracer.Error(Tracer.TRACE_MODULE.FDT,Tracer.TRACE_LEVEL.ALWAYS,"OnUploadStarted called with existing invokeId: "+invokeId);				
			}
		}

		internal void OnUploadCancelled(string invokeId)
		{
			lock(this)
			{
				if(_UpDownloads.Contains(invokeId)==true)
					_UpDownloads.Remove(invokeId);			
				else
					_DTMModule.Tracer.Error(Tracer.TRACE_MODULE.FDT,Tracer.TRACE_LEVEL.ALWAYS,"OnUploadCancelled called with not existing invokeId: "+invokeId);				
			}
		}

		public bool OnUploadFinished(string invokeId, bool bSuccess)
		{
			bool bRetValue=false;

			_DTMModule.Tracer.TraceIn();

			if(_DtmEvents!=null)
			{
				lock(this)
				{
					if(_UpDownloads.Contains(invokeId))
					{
						if(_DTMModule.Tracer.IsEnabled==true)
							_DTMModule.Tracer.Trace(Tracer.TRACE_MODULE.FDT,Tracer.TRACE_LEVEL.ALWAYS,"Sending OnUploadFinished [InvokeId:"+invokeId+"] [Result:"+bSuccess.ToString()+"]");
					
						try
						{ 
							// Same hand-off as OnDownloadFinished, through SendUploadFinished.
							ThreadUtil.FireAndForget(new AsyncUpDownloadFinished(SendUploadFinished), new object[]{invokeId,bSuccess});
							if(bSuccess==true)
								_DTMModule.Parameter.SetDataSetState=DATASET_STATE.ALL_DATA_LOADED;
							bRetValue=true;
						}
						catch(Exception Ex)
						{
							_DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.FDT,Ex);
						}
					}
					else
						_DTMModule.Tracer.Error(Tracer.TRACE_MODULE.FDT,Tracer.TRACE_LEVEL.ALWAYS,"OnUploadFinished called for invalid invokeId [InvokeId:"+invokeId+"]");
				}
			}
			
			_DTMModule.Tracer.TraceOut();
			
			return bRetValue;
		}

		/// <summary>
		/// Sends only in the states listed below, and only when the value differs from the last one
		/// sent. For example, calls with true, true, false send true then false, and the second
		/// true is traced as prevented.
		/// </summary>
		internal bool OnOnlineStateChanged(bool bChange)
		{
			bool bSuccess=false;

			_DTMModule.Tracer.TraceIn();

			// [F18]
			switch(_DTMModule.CurrentState)
			{
				case FDT_STATE.CONFIGURED:
				case FDT_STATE.COMMUNICATIONSET:
				case FDT_STATE.GOINGOFFLINE:
				case FDT_STATE.GOINGONLINE:
				case FDT_STATE.ONLINE_VALIDATING:
				case FDT_STATE.ONLINE:

					if(_DtmEvents!=null)
					{
						if(_LastOnlineState!=bChange)
						{
							// Stored before the container call, so a value whose call threw still
							// counts as sent, and repeating it is suppressed.
							_LastOnlineState=bChange;
							if(_DTMModule.Tracer.IsEnabled==true)
								_DTMModule.Tracer.Trace(Tracer.TRACE_MODULE.FDT,Tracer.TRACE_LEVEL.ALWAYS,"Sending OnOnlineState("+bChange.ToString()+")");
		
							try
							{ 
								_DtmEvents.OnOnlineStateChanged(_DTMModule.SystemTag,bChange);								
								bSuccess=true;
							}
							catch(Exception Ex)
							{
								_DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.FDT,Ex);
							}
						}
						else
						{
							if(_DTMModule.Tracer.IsEnabled==true)
								_DTMModule.Tracer.Trace(Tracer.TRACE_MODULE.FDT,Tracer.TRACE_LEVEL.ALWAYS,"Prevented to send OnOnlineState("+bChange.ToString()+") twice");
						}
					}

					break;

			}
			
			_DTMModule.Tracer.TraceOut();
			
			return bSuccess;
		}

		/// <summary>
		/// In any state other than NEWENABLED, CONFIGURED or DESTROYED nothing is sent and false is
		/// returned.
		/// </summary>
		internal bool OnPreparedToRelease()
		{
			bool bSuccess=false;

			_DTMModule.Tracer.TraceIn();

			// [F18]
			try
			{
				// The outer try also catches an exception raised while reading CurrentState.
				switch(_DTMModule.CurrentState)
				{
					case FDT_STATE.NEWENABLED:
					case FDT_STATE.CONFIGURED:
					case FDT_STATE.DESTROYED:

						if(_DtmEvents!=null)
						{
							if(_DTMModule.Tracer.IsEnabled==true)
								_DTMModule.Tracer.Trace(Tracer.TRACE_MODULE.FDT,Tracer.TRACE_LEVEL.ALWAYS,"Sending OnPreparedToRelease");

							try
							{ 
								_DtmEvents.OnPreparedToRelease(_DTMModule.SystemTag);								
								bSuccess=true;
							}
							catch(Exception Ex)
							{
								_DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.FDT,Ex);
							}
						}
					
						break;
				}
			}
			catch(Exception Ex)
			{
				if(null != _DTMModule)
					_DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.FDT, Ex);
			}

			_DTMModule.Tracer.TraceOut();
			
			return bSuccess;
		}
				
		/// <summary>
		/// Acts only in COMMUNICATIONSET. A true result means the job was queued; the container
		/// call itself happens later in ExecuteCall.
		/// </summary>
		internal bool OnPreparedToReleaseCommunication()
		{
			bool bSuccess=false;

			_DTMModule.Tracer.TraceIn();
			// [F18]
			if(_DTMModule.CurrentState==FDT_STATE.COMMUNICATIONSET)
			{
				if(_DtmEvents!=null)
				{
					if(_DTMModule.Tracer.IsEnabled==true)
						_DTMModule.Tracer.Trace(Tracer.TRACE_MODULE.FDT,Tracer.TRACE_LEVEL.ALWAYS,"Sending OnPreparedToReleaseCommunication");
				
					try
					{ 
						((JobManagement.InvokeManager)_DTMModule.JobManager).QueueJob(
							new FDTJob.clsFDTJobOnPreparedToReleaseCommunication(_JobExecuter));
						bSuccess=true;
						
					}
					catch(Exception Ex)
					{
						_DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.FDT,Ex);
					}
				}
			}
			
			_DTMModule.Tracer.TraceOut();
			
			return bSuccess;
		}

		/// <summary>
		/// Returns nothing, so a failed send is visible only in the trace.
		/// </summary>
		internal virtual void OnScanResponse(string strActiveScan, string strDocument)
		{
			_DTMModule.Tracer.TraceIn();
			if(_DtmEvents!=null)
			{
				if(_DTMModule.Tracer.IsEnabled==true)
					_DTMModule.Tracer.Trace(Tracer.TRACE_MODULE.FDT,Tracer.TRACE_LEVEL.ALWAYS,"Sending OnScanResponse [Scan:"+strActiveScan+"] [Document:"+strDocument+"]");
				
				try
				{
					_DtmEvents.OnScanResponse(strActiveScan,strDocument);
				}
				catch(Exception Ex)
				{
					_DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.FDT,Ex);
				}
			}
			
			_DTMModule.Tracer.TraceOut();
		}

		public bool OnErrorMessage(string strMessage)
		{
			bool bSuccess=false;

			_DTMModule.Tracer.TraceIn();
			if(_DtmEvents!=null)
			{
				if(_DTMModule.Tracer.IsEnabled==true)
					_DTMModule.Tracer.Trace(Tracer.TRACE_MODULE.FDT,Tracer.TRACE_LEVEL.ALWAYS,"Sending OnErrorMessage [ErrorMessage:"+strMessage+"]");
				
				try
				{
					_DtmEvents.OnErrorMessage(_DTMModule.SystemTag,strMessage);
					bSuccess=true;
				}
				catch(Exception Ex)
				{
					_DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.FDT,Ex);
				}
			}
			
			_DTMModule.Tracer.TraceOut();
			
			return bSuccess;
		}

		public bool OnProgress(string strLabel, short iPercent, bool bShow)
		{
			bool bSuccess=false;

			_DTMModule.Tracer.TraceIn();
			// A percent outside 0 to 100, for example -1 or 150, returns false without tracing or
			// queueing anything.
			if(iPercent>=0 && iPercent<=100)
			{
				if(_DtmEvents!=null)
				{
					if(_DTMModule.Tracer.IsEnabled==true)
						_DTMModule.Tracer.Trace(Tracer.TRACE_MODULE.FDT,Tracer.TRACE_LEVEL.ALWAYS,"Sending OnProgress [Label:"+strLabel+"] [Percentage:"+iPercent.ToString()+"] [Show:"+bShow.ToString()+"]");

					// The label, percent and show flag travel inside the job and are read back in
					// ExecuteCall.
					try
					{
						((JobManagement.InvokeManager)_DTMModule.JobManager).QueueJob(
							new FDTJob.clsFDTJobOnProgress(_JobExecuter, strLabel, iPercent, bShow));
						bSuccess=true;
					}
					catch(Exception Ex)
					{
						_DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.FDT,Ex);
					}
				}
			}
			
			_DTMModule.Tracer.TraceOut();
			
			return bSuccess;
		}

		#endregion

        #region Helper methods

        /// <summary>
        /// Runs on the fire-and-forget thread. It returns quietly when Release has already cleared
        /// the fields; otherwise the finally block removes the id and unlocks the dataset whether
        /// or not the container call threw.
        /// </summary>
        private void SendUploadFinished(string strInvokeId, bool bSuccess)
        {
            lock (this)
            {
                if (_DtmEvents == null || _DTMModule == null)
                    return;
                try
                {
                    _DtmEvents.OnUploadFinished(strInvokeId, bSuccess);
                }
                catch (Exception Ex)
                {
                    _DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.FDT, Ex);
                }
                finally
                {
                    _UpDownloads.Remove(strInvokeId);
                    _DTMModule.UnlockDataset();
                }
            }
        }

        /// <summary>
        /// Download counterpart of SendUploadFinished, with the same lock, null guard and finally
        /// cleanup.
        /// </summary>
        private void SendDownloadFinished(string strInvokeId, bool bSuccess)
        {
            lock (this)
            {
                if (_DtmEvents == null || _DTMModule == null)
                    return;
                try
                {
                    _DtmEvents.OnDownloadFinished(strInvokeId, bSuccess);
                }
                catch (Exception Ex)
                {
                    _DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.FDT, Ex);
                }
                finally
                {
                    _UpDownloads.Remove(strInvokeId);
                    _DTMModule.UnlockDataset();
                }
            }
        }

        /// <summary>
        /// Called by the job manager for jobs created with _JobExecuter; returns true when the
        /// container was notified. The bSynchronous flag is not read.
        /// </summary>
        private bool ExecuteCall(JobManagement.AsyncJob Job, bool bSynchronous)
        {
            bool bRetValue = false;

            if (Job is FDTJob.clsFDTJobOnPreparedToReleaseCommunication)
            {
                // [F18]
                if (null != _DtmEvents && null != _DTMModule && _DTMModule.CurrentState == FDT_STATE.COMMUNICATIONSET)
                {
                    try
                    {
                        _DtmEvents.OnPreparedToReleaseCommunication(_DTMModule.SystemTag);
                        bRetValue = true;
                    }
                    catch (Exception Ex)
                    {
                        _DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.FDT, Ex);
                    }
                }

            }
            else
            {
                // Every other job type lands here, and anything that is not clsFDTJobOnProgress
                // returns false. Exceptions from the container's OnProgress are not caught in this
                // method and pass to the job manager.
                FDTJob.clsFDTJobOnProgress OnProgress = Job as FDTJob.clsFDTJobOnProgress;

                if (null != OnProgress && null != _DtmEvents && null != _DTMModule)
                {
                    _DtmEvents.OnProgress(_DTMModule.SystemTag, OnProgress.Label, OnProgress.Percent, OnProgress.Show);
                    bRetValue = true;
                }

            }

            return bRetValue;
        }

        #endregion

	}
}
