using System;
using System.Collections;
using Jigfdt.Fdt100;
using JobManagement;
using GenericBase;
using GenericBase.BaseClasses;

namespace GenericBase.Communication
{
	/// <summary>
	/// Summary description for CWBaseCommFDTCommEvents.
	/// </summary>
	public abstract class CWBaseCommFDTCommEvents : CWBaseComm, Jigfdt.Fdt100.IFdtCommunicationEvents, ITransactionCallback
	{
		//// FDTCommunication component from container
		private IFdtCommunication _FdtCommunication;
		
		//// Transactions and Connects that were sent to IFdtCommunication and are waiting for an answer
		private readonly Hashtable _PendingTransactions;

		/// <summary>
		/// Every block that is queued but not yet current, keyed by invoke id. Cancelling a waiting
		/// block removes it only here.
		/// </summary>
		private readonly Hashtable _htWaitingTransactionBlocks;
		/// <summary>
		/// Per priority, invoke ids only; ids of cancelled blocks remain until they are dequeued.
		/// </summary>
		private readonly Queue[] _queueWaitingTransactionBlocks;
		private readonly uint[] _PriorityQueueLimit;
		private readonly uint[] _PriorityCounter;

		/// <summary>
		/// At most one block runs; PerformNextJob takes the next one only after this is null.
		/// </summary>
		private TransactionBlock _CurrentTransactionBlock;

		private readonly Hashtable _PendingConnectRequests;
		private readonly Hashtable _PendingDisconnectRequests;
		private readonly object _DisconnectRequestLock = new Object();
		private readonly bool _bAsyncMode;
		/// <summary>
		/// True from sending the DTM's own ConnectRequest until GOINGONLINE has been set by
		/// ConnectRequest or by PerformOnConnectResponse, whichever comes first.
		/// </summary>
		private bool _bCheckDirectResponse;
		private Asynchronizer _Asynchronizer;

		// The delegate to send a DisconnectRequest asynchronously
		private delegate bool DelegateDisconnectRequest();
		private readonly DelegateDisconnectRequest _AsyncDisconnectRequest;
		private delegate bool DelegatePerformNextJob(int nRecursionLevel);
		private DelegatePerformNextJob _AsyncPerformNextJob;

		// The recursion counter for PerformNextJob
		private int _PerformNextJobRecursionLevel;
		private readonly JobManagement.delAsyncJobExecute _CommJobExecuter;

		#region Abstract Functions which will be implemented in the DTMModule
		/// <summary>
		/// Returns a pointer to the next transactions that you need for the device validation 
		/// and a pointer to your callback (the one that will be called when asynchronous 
		/// transactions are finished, normally the DTM).
		/// <param name="TValidation">Pointer to the transactions that need to be executed</param>
		/// <param name="TCallback">Pointer to your callback</param>
		/// <returns>If there are any validation transactions</returns>
		/// </summary>
        protected abstract bool GetValidationTransactions(ref TransactionQueue TValidation, ref ITransactionCallback TCallback);

		/// <summary>
		/// Returns a pointer to the next transactions that you need for uploading the parameters 
		/// from the device and a pointer to your callback 
		/// (the one that will be called when asynchronous transactions are finished normally the DTM).
		/// <param name="TUpload">Pointer to the transactions that need to be executed</param>
		/// <param name="TCallback">Pointer to your callback</param>
		/// </summary>
        protected abstract void GetUploadTransactions(ref TransactionQueue TUpload, ref ITransactionCallback TCallback);

		/// <summary>
		/// Returns a pointer to the next transactions that you need for downloading the parameters 
		/// to the device and a pointer to your callback 
		/// (the one that will be called when asynchronous transactions are finished normally the DTM).
		/// <param name="TDownload">Pointer to the transactions that need to be executed</param>
		/// <param name="TCallback">Pointer to your callback</param>
		/// </summary>
        protected abstract void GetDownloadTransactions(ref TransactionQueue TDownload, ref ITransactionCallback TCallback);	
		#endregion

		#region CWBaseCommFDTCommEvents constructor
		/// <summary>
		/// CWBaseCommFDTCommEvents
		/// </summary>
		/// <param name="bAsyncMode">Execute the job queue asynchronously</param> 
		public  CWBaseCommFDTCommEvents(bool bAsyncMode)
		{
			_FdtCommunication		= null;
			_PendingTransactions	= new Hashtable();
			_PendingConnectRequests = new Hashtable();
			_PendingDisconnectRequests = new Hashtable();

			_CommJobExecuter		= new JobManagement.delAsyncJobExecute(ExecuteCall);

			// One queue per priority index. Each priority may be served 3 times in a row by
			// default (see GetNextTransactionBlock).
			_queueWaitingTransactionBlocks = new Queue[5]; 
			_PriorityQueueLimit = new uint[5];
			_PriorityCounter = new uint[5];
			for (int i=0; i<5; i++)
			{
				_queueWaitingTransactionBlocks[i] = new Queue();
				_PriorityQueueLimit[i] = 3;
				_PriorityCounter[i] = 0;
			}

			_htWaitingTransactionBlocks = new Hashtable();
			_CurrentTransactionBlock = null;
			_bAsyncMode = bAsyncMode;
			// In sync mode no Asynchronizer exists and TriggerNextJob calls PerformNextJob
			// directly.
			if (_bAsyncMode)
			{
				_Asynchronizer = new Asynchronizer();
				_AsyncPerformNextJob = new DelegatePerformNextJob(PerformNextJob);
			}
			_AsyncDisconnectRequest = new DelegateDisconnectRequest(DisconnectRequest);

			// set the recursion level to 0
			_PerformNextJobRecursionLevel = 0;
		}
		#endregion

		#region internal functions
		/// <summary>
		/// Provides the communication reference to the Subdev
		/// </summary>
		/// <param name="fdtCommunication">the communcation service of a parent dtm</param>
		internal sealed override void SetCommunication(IFdtCommunication fdtCommunication)
		{
			_FdtCommunication = fdtCommunication;
		}


		/// <summary>
		/// The release the client automation objects
		/// </summary>
		internal sealed override void ReleaseComponents()
		{
			base.ReleaseComponents();

			// TriggerNextJob in async mode uses both, so no job may be triggered after this.
			if (_Asynchronizer != null)
			{
				_Asynchronizer.Dispose();
				_Asynchronizer = null;
				_AsyncPerformNextJob = null;
			}
		}
		#endregion

		#region IFdtCommunicationEvents implementation
		/// <summary>
		/// Called by the parent DTM to indicate the outcome of the previous ConnectRequest()
		/// </summary>
		/// <param name="invokeId">The invokeId of the ConnectRequest</param>
		/// <param name="response">The response from the network on the ConnectRequest</param>
		/// 
		public void OnConnectResponse(string invokeId, string response)
		{
			if (Tracer.IsEnabled)
			{
				Tracer.TraceIn();
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.AVERAGED, response);
			}
			// Invoke ids are lower-cased on every path because Hashtable keys compare
			// case-sensitively. invokeId must not be null here.
			invokeId = invokeId.ToLower();

			// Handling is deferred to the job manager; ExecuteCall passes the job on to
			// PerformOnConnectResponse.
			JobManagement.AsyncJob job =
				new GenericBase.FdtStateMachine.FDTJob.clsFDTJobOnConnectResponse(_CommJobExecuter, invokeId, response);
			((JobManagement.InvokeManager)DTMModule.JobManager).QueueJob(job);
			Tracer.TraceOut();
		}

		
		/// <summary>
		/// Called by the parent DTM to indicate the outcome of the previous DisconnectRequest()
		/// </summary>
		/// <param name="invokeId">The invokeId of the DisconnectRequest</param>
		/// <param name="response">The response from the network on the DisconnectRequest</param>
		public void OnDisconnectResponse(string invokeId, string response)
		{
			if (Tracer.IsEnabled)
			{
				Tracer.TraceIn();
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, response);
			}
			if (invokeId != null)
				invokeId = invokeId.ToLower();

			JobManagement.AsyncJob job =
				new GenericBase.FdtStateMachine.FDTJob.clsFDTJobOnDisconnectResponse(_CommJobExecuter, invokeId, response);
			((JobManagement.InvokeManager)DTMModule.JobManager).QueueJob(job);
			Tracer.TraceOut();
		}

		
		/// <summary>
		/// Called by the parent DTM to indicate the outcome of the previous TransactionRequest()
		/// </summary>
		/// <param name="invokeId">The invokeId of the TransactionRequest</param>
		/// <param name="response">The response from the device on the TransactionRequest</param>
		public virtual void OnTransactionResponse(string invokeId, string response)
		{
			if (Tracer.IsEnabled)
			{
				Tracer.TraceIn();
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "TransactionResponse: " + invokeId);
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.AVERAGED, response);
			}
			invokeId = invokeId.ToLower();

			BaseTransactionInfo TInfo = null;
			// Removed under the lock, so a duplicate or late response for the same id finds
			// nothing and only triggers the next job.
			lock (_PendingTransactions.SyncRoot)
			{
				if (_PendingTransactions.Contains(invokeId))
				{
					TInfo = (BaseTransactionInfo)_PendingTransactions[invokeId];
					_PendingTransactions.Remove(invokeId);
				}
			}

			// Simple error handling.  Throw away transaction if invokeId is unknown 
			// Should never happen
			if (TInfo != null)
			{
				TInfo.FieldbusFrameResponse = response;
				// Convert response buffer 
				XMLConverter.ConvertIFdtCommunicationEvent_OnTransactionResponse(TInfo);

				// If there no more pending and no more awaiting transactions, 
				// the current TransactionBlock is finished.  Must trigger next job
				TInfo.TBlock.SetPendingTransactions--;
				// Each response moves one transaction from pending to finished. The callback below
				// sees the block before it is marked FINISHED.
				TInfo.TBlock.SetFinishedTransactions++;

				// Send response to callback. Always the callback of the transaction block
				TInfo.TBlock.Callback.OnTransactionResponse(TInfo);

				if (TInfo.TBlock.FinishedTransactions == TInfo.TBlock.NumberOfTransactions)
				{
					TInfo.TBlock.SetCurrentState = TBLOCK_STATE.FINISHED;
					if (Tracer.IsEnabled)
					{
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.JOB, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, 
                            "Setting BlockState [Id:" + TInfo.TBlock.InvokeId + "] [NewState:" + TInfo.TBlock.CurrentState.ToString());
					}
					// all Transactions in this block finished
				}

				// Begin recursion to start executing the next job
				TriggerNextJob();
			}
			else
			{
				if (Tracer.IsEnabled)
				{
					Tracer.Error(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "TransactionInfo lost in CWBaseComm");
				}

				// An unknown id still triggers the next job so the queues do not stall.
				TriggerNextJob();
			}

			Tracer.TraceOut();
		}

		/// <summary>
		/// Called by the parent DTM to indicate on the channel
		/// </summary>
		/// <param name="communicationReference"></param>
		public void OnAbort(string communicationReference)
		{
			Tracer.TraceIn();

			try
			{
				// This is only allowed if we are in a certain state
				if (DTMModule.CurrentState == FDT_STATE.ONLINE || 
					DTMModule.CurrentState == FDT_STATE.ONLINE_VALIDATING || 
					DTMModule.CurrentState == FDT_STATE.GOINGONLINE || 
					DTMModule.CurrentState == FDT_STATE.GOINGOFFLINE || 
					DTMModule.CurrentState == FDT_STATE.COMMUNICATIONSET)
				{
					if (Tracer.IsEnabled)
					{
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, 
							"Abort received for CommRef: " + communicationReference);
					}

					// This conversion must be done only once so that every pending object will receive the same error
					HandleIFdtCommunicationEvent_OnAbort(communicationReference);

					// Cancel up and download
					CancelUpDownload();

					// set states to COMMUNICATIONSET and clean up all jobs
					DTMModule.SetState(FDT_STATE.COMMUNICATIONSET);
					DTMModule.Events.OnOnlineStateChanged(false);

					// Release the communication (for the next connect request)
					SetCommunicationReference = "";

					// Every sent, running and waiting transaction is failed with ABORT after the
					// state is already COMMUNICATIONSET and the reference is cleared.
					ClearAllJobs(COMMUNICATION_ERROR.ABORT);
				}
				else
				{
					Tracer.Error(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, 
						"Got abort in wrong state " + DTMModule.CurrentState.ToString());
				}
			}
			catch (Exception e)
			{
				// Exceptions are traced and not passed back to the parent.
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, e);
			}
			Tracer.TraceOut();
		}

		/// <summary>
		/// OnAbort ignores the return value.
		/// </summary>
		protected virtual bool HandleIFdtCommunicationEvent_OnAbort(string response)
		{
			return true;
		}

		/// <summary>
		/// Returning false makes PerformOnConnectResponse treat the connect as failed.
		/// </summary>
		protected virtual bool HandleIFdtCommunicationEvent_OnConnectResponse(BaseTransactionInfo TInfo)
		{
			return true;
		}

		/// <summary>
		/// Returning false keeps the DTM ONLINE.
		/// </summary>
		protected virtual bool HandleIFdtCommunicationEvent_OnDisconnectResponse(bool bSuccess, string response)
		{
			return true;
		}
		#endregion

		#region Connect & Disconnect request / response
		/// <summary>
		/// This is called by an IFdtChannel to the parent DTM to sign on for network communication.
		/// If this DTM is the bus master, then this method should result in the generation of a 
		/// login reply packet (e.g. HART) to the newly-connected device.
		/// Return false if the operation failed, for example if already connected.
		/// (In fact, HART or CiA require that while connected, we shouldn't even accept another connect request)
		/// </summary>
		/// <returns>true if call is accepted</returns>
		public sealed override bool ConnectRequest()
		{
			return ConnectRequest(XMLConverter.ConnectRequest());
		}

		/// <summary>
		/// This is called by the IFdtChannel or the DTM intself to the parent DTM to 
		/// sign off for network communication.
		/// Return false if the operation failed, for example if already disconnected, or 
		/// if already connection is still being validated by drive-specific software.
		/// </summary>
		/// <returns>true if call is accepted</returns>
		public sealed override bool DisconnectRequest()
		{
			bool bReturn = true;

			Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "DisconnectRequest called");

			// With PerformTransactionsOnDisconnect the disconnect is sent here only when
			// TriggerNextJob returns false. That also happens when TriggerNextJob has just sent
			// the disconnect itself; this second call then finds GOINGOFFLINE and sends nothing.
			if (Configuration.PerformTransactionsOnDisconnect == false)
			{
				bReturn = DisconnectRequest(XMLConverter.DisconnectRequest());
			}
			else if (TriggerNextJob() == false) // It's true if all transactions are finished and a disconnect request follows
			{
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "TriggerNext returned false. Disconnecting...");
				bReturn = DisconnectRequest(XMLConverter.DisconnectRequest());
			}
			else
			{
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "TriggerNext returned true, Must wait...");
			}
			return bReturn;
		}

		/// <summary>
		/// This is called by the IFdtChannel or the DTM intself to the parent DTM to 
		/// sign off for network communication.
		/// Return false if the operation failed, for example if already disconnected, or 
		/// if already connection is still being validated by drive-specific software.
		/// </summary>
		/// <returns>true if call is accepted</returns>
		public sealed override bool DisconnectRequest(BaseTransactionInfo TInfo)
		{
			bool bSuccess = false;

			lock (this)
			{
				if (TInfo.Channel != null)
				{
					// Registered so PerformOnDisconnectResponse routes the response back to the
					// channel. Hashtable.Add throws on an id that is already pending. Without a
					// channel nothing is sent and false is returned.
					_PendingDisconnectRequests.Add(TInfo.InvokeID.ToLower(), TInfo);
					try
					{
						bSuccess = _FdtCommunication.DisconnectRequest(TInfo.InvokeID.ToLower(), TInfo.FieldbusFrameRequest);
					}
					catch (Exception e)
					{
						Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, "Exception in DisconnectRequest call to parent DTM", e);
						bSuccess = false;
					}
				}
			}
			return bSuccess;
		}

		internal new virtual bool ConnectRequest(string FieldbusFrame)
		{
			Tracer.TraceIn();

			bool bSuccess = false;

			//Only send a command when the DTM has a Communication Reference,
			//i.e. a DTM that does not support DirectConnect must not try to send.
			if ((DTMModule != null) && (DTMModule.CurrentState == FDT_STATE.COMMUNICATIONSET) && (!DTMModule.ReleaseCommSignaled && !DTMModule.ReleasingComm))
			{
				// Set before sending so that a response handled on the job manager thread during
				// the call can see it.
				_bCheckDirectResponse = true;
				string strInvokeId;
				strInvokeId = System.Guid.NewGuid().ToString();
				strInvokeId = strInvokeId.ToLower();


				// Registered before sending so the response can find it; it is removed again if
				// the parent rejects the request.
				_PendingConnectRequests.Add(strInvokeId, new BaseTransactionInfo(strInvokeId, FieldbusFrame));

				if (Tracer.IsEnabled)
				{
					Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT |GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, 
						GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "Sending ConnectRequest: " + strInvokeId);
					Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT |GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, 
						GenericBase.Tracer.TRACE_LEVEL.AVERAGED, FieldbusFrame);
				}
				try
				{
					bSuccess = _FdtCommunication.ConnectRequest(
						(Jigfdt.Fdt100.IFdtCommunicationEvents)DTMModule, 
						strInvokeId, 
						XMLConverter.ProtocolId(), 
						FieldbusFrame);
				}
				catch (Exception e)
				{
					Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, "Exception in ConnectRequest call to parent DTM", e);
					bSuccess = false;
				}

				if (bSuccess == false)
				{
					if (Tracer.IsEnabled)
					{
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT|GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, 
							GenericBase.Tracer.TRACE_LEVEL.AVERAGED, "ConnectRequest rejected" + strInvokeId);
					}

					_PendingConnectRequests.Remove(strInvokeId);
				}

				// The parent may deliver the connect response before ConnectRequest returns.
				// PerformOnConnectResponse then sets GOINGONLINE itself and clears the flag.
				// Checking the flag keeps this line from pulling a state that has already moved to
				// ONLINE or ONLINE_VALIDATING back to GOINGONLINE.
				if (bSuccess && _bCheckDirectResponse)
				{
					_bCheckDirectResponse = false;
					DTMModule.SetState(FDT_STATE.GOINGONLINE);
				}
			}

			Tracer.TraceOut();

			return bSuccess;
		}
	
		public override bool ConnectRequest(BaseTransactionInfo TInfo)
		{
			bool bSuccess = false;
			if (DTMModule != null)
			{
				// A child channel's connect is passed on regardless of this DTM's state, and its
				// response goes back to that channel.
				if (TInfo.Channel != null && !DTMModule.ReleaseCommSignaled && !DTMModule.ReleasingComm)
				{
					_PendingConnectRequests.Add(TInfo.InvokeID.ToLower(), TInfo);

					if (Tracer.IsEnabled)
					{
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT|GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, 
							GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "Sending ConnectRequest: " + TInfo.InvokeID.ToLower());
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT|GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, 
							GenericBase.Tracer.TRACE_LEVEL.AVERAGED, TInfo.FieldbusFrameRequest);
					}
					try
					{
						bSuccess = _FdtCommunication.ConnectRequest((Jigfdt.Fdt100.IFdtCommunicationEvents)DTMModule, 
																							TInfo.InvokeID.ToLower(), 
																							XMLConverter.ProtocolId(), 
																							TInfo.FieldbusFrameRequest);
					}
					catch (Exception e)
					{
						Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, "Exception in ConnectRequest call to parent DTM", e);
						bSuccess = false;
					}
				}
				else if(DTMModule.CurrentState == FDT_STATE.COMMUNICATIONSET && !DTMModule.ReleaseCommSignaled && !DTMModule.ReleasingComm)
				{
					_bCheckDirectResponse = true;
					_PendingConnectRequests.Add(TInfo.InvokeID.ToLower(), TInfo);

					if (Tracer.IsEnabled)
					{
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT|GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, 
							GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "Sending ConnectRequest: " + TInfo.InvokeID.ToLower());
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT|GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, 
							GenericBase.Tracer.TRACE_LEVEL.AVERAGED, TInfo.FieldbusFrameRequest);
					}
					try
					{
						bSuccess = _FdtCommunication.ConnectRequest((Jigfdt.Fdt100.IFdtCommunicationEvents)DTMModule, 
																							TInfo.InvokeID.ToLower(), 
																							XMLConverter.ProtocolId(), 
																							TInfo.FieldbusFrameRequest);
					}
					catch (Exception e)
					{
						Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, "Exception in ConnectRequest call to parent DTM", e);
						bSuccess = false;
					}

					if (bSuccess == false)
					{
						if (Tracer.IsEnabled)
						{
							Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT|GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, 
								GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "ConnectRequest rejected" + TInfo.InvokeID.ToLower());
						}

						_PendingConnectRequests.Remove(TInfo.InvokeID.ToLower());
					}

					if (bSuccess && _bCheckDirectResponse)
					{
						_bCheckDirectResponse = false;
						DTMModule.SetState(FDT_STATE.GOINGONLINE);
					}
				}
			}
			return bSuccess;
		}

		internal bool DisconnectRequest(string FieldbusFrame)
		{
			bool bSuccess = false;

			lock (_DisconnectRequestLock)
			{
				// Only ONLINE or ONLINE_VALIDATING can disconnect. GOINGOFFLINE is set under the
				// lock before sending, so a second concurrent call sends nothing. On rejection the
				// state returns to ONLINE, also when it was ONLINE_VALIDATING before.
				if (DTMModule.CurrentState == FDT_STATE.ONLINE || 
					DTMModule.CurrentState == FDT_STATE.ONLINE_VALIDATING)
				{
					if (DTMModule.CurrentState == FDT_STATE.ONLINE || 
						DTMModule.CurrentState == FDT_STATE.ONLINE_VALIDATING)
					{
						DTMModule.SetState(FDT_STATE.GOINGOFFLINE);
					}

					// This id is not kept in _PendingDisconnectRequests, so its response is
					// handled as the DTM's own disconnect in PerformOnDisconnectResponse.
					string strInvokeId;
					strInvokeId = System.Guid.NewGuid().ToString();
					strInvokeId = strInvokeId.ToLower();

					if (Tracer.IsEnabled)
					{
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT|GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, 
							GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "Sending DisconnectRequest: " + strInvokeId);
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT|GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, 
							GenericBase.Tracer.TRACE_LEVEL.AVERAGED, FieldbusFrame);
					}
					try
					{
						//Note: The interface is called for both authentication disconnect and normal disconnect.
						bSuccess = _FdtCommunication.DisconnectRequest(strInvokeId, FieldbusFrame);
					}
					catch (Exception e)
					{
						Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, "Exception in DisconnectRequest call to parent DTM", e);
						bSuccess = false;
					}

					if (bSuccess == false)
					{
						if (Tracer.IsEnabled)
						{
							Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT|GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, 
								GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "ConnectRequest rejected" + strInvokeId);
						}

						if (DTMModule.CurrentState == FDT_STATE.GOINGOFFLINE)
						{
							DTMModule.SetState(FDT_STATE.ONLINE);
						}
					}
				}
			}
			return bSuccess;
		}
		#endregion

		#region Transaction Request private functions
		/// <summary>
		/// Build a validation block with the validation transactions.
		/// Normally called by PerformOnConnectResponse
		/// </summary>
		private TransactionBlock PerformValidation()
		{
			Tracer.TraceIn();

			ITransactionCallback TCallback = (ITransactionCallback)this;
			TransactionQueue TValidation = new TransactionQueue();

			TransactionBlock TBlock = null;

			// Returns null when the subclass has no validation transactions, and
			// TransactionRequest rejects null. The subclass may replace the default callback
			// through the ref argument.
			if (GetValidationTransactions(ref TValidation, ref TCallback))
			{
				TBlock = new TransactionBlock(TValidation, 
											  TCallback, 
											  TRANSACTION_TYPE.VALIDATE, 
											  TRANSACTION_PRIORITY.HIGH, 
											  TBLOCK_ATTRIBUTES.NOTHING, 
											  Guid.NewGuid().ToString(), 
											  "");
			}
			Tracer.TraceOut();
			return TBlock;
		}

		protected override bool HandleIDtmOnlineParameter_DownloadRequest(string invokeId, string parameterPath)
		{
			bool bSuccess = true;

			switch (DTMModule.CurrentState)
			{
				// Not connected: the id is stored and a connect sent. The id is consumed when a
				// validation block finishes with TRUE.
				case FDT_STATE.COMMUNICATIONSET:
					DownloadRequestInvokeId = invokeId;
					bSuccess = ConnectRequest();
					// A failed connect is reported through DownloadRequestFailed and
					// OnDownloadFinished, so the request itself still counts as accepted.
					if (!bSuccess)
					{
						DownloadRequestInvokeId = "";
						
						DownloadRequestFailed(invokeId, parameterPath);
						DTMModule.Events.OnDownloadFinished(invokeId, false);

						bSuccess = true;
					}
					break;
				// Connect or validation is running, so only the id is stored; a later request
				// replaces it.
				case FDT_STATE.GOINGONLINE:
				case FDT_STATE.ONLINE_VALIDATING:
					DownloadRequestInvokeId = invokeId;
					break;
				case FDT_STATE.ONLINE:
					TransactionRequest(PerformDownload(invokeId));
					break;
				// Any other state rejects the request.
				default:
					bSuccess = false;
					break;
			}
			return bSuccess;
		}

		private TransactionBlock PerformDownload(string invokeId)
		{
			Tracer.TraceIn();

			ITransactionCallback TCallback = (ITransactionCallback)this;
			TransactionQueue TDownload = new TransactionQueue();

			// The block is built even when the subclass adds no transactions.
			GetDownloadTransactions(ref TDownload, ref TCallback);

			TransactionBlock TBlock = new TransactionBlock(TDownload, 
														   TCallback, 
														   TRANSACTION_TYPE.DOWNLOAD, 
														   TRANSACTION_PRIORITY.HIGHEST, 
														   TBLOCK_ATTRIBUTES.NOTHING, 
														   invokeId, "Download");
			Tracer.TraceOut();
			return TBlock;
		}
	

		protected override bool HandleIDtmOnlineParameter_UploadRequest(string invokeId, string parameterPath)
		{
			bool bSuccess = true;

			switch (DTMModule.CurrentState)
			{
				// Same handling as HandleIDtmOnlineParameter_DownloadRequest, with the upload id.
				case FDT_STATE.COMMUNICATIONSET:
					UploadRequestInvokeId = invokeId;
					bSuccess = ConnectRequest();
					if (!bSuccess)
					{
						UploadRequestInvokeId = "";

						UploadRequestFailed(invokeId, parameterPath);
						DTMModule.Events.OnUploadFinished(invokeId, false);

						bSuccess = true;
					}

					break;
				case FDT_STATE.GOINGONLINE:
				case FDT_STATE.ONLINE_VALIDATING:
					UploadRequestInvokeId = invokeId;
					break;
				case FDT_STATE.ONLINE:
					TransactionRequest(PerformUpload(invokeId));
					break;
				default:
					bSuccess = false;
					break;
			}
			return bSuccess;
		}

		private TransactionBlock PerformUpload(string invokeId)
		{
			Tracer.TraceIn();

			ITransactionCallback TCallback = (ITransactionCallback)this;
			TransactionQueue TUpload = new TransactionQueue();

			GetUploadTransactions(ref TUpload, ref TCallback);

			TransactionBlock TBlock = new TransactionBlock(TUpload, 
														   TCallback, 
														   TRANSACTION_TYPE.UPLOAD, 
														   TRANSACTION_PRIORITY.HIGHEST, 
														   TBLOCK_ATTRIBUTES.NOTHING, 
														   invokeId, "Upload");
			Tracer.TraceOut();
			return TBlock;
		}

		protected override bool HandleIDtmOnlineParameter_CancelAction(string invokeId)
		{
			bool bSucceeded = false;

			Tracer.TraceIn();

			lock (_PendingTransactions.SyncRoot)
			{
				// Already sent transactions of the running block stay pending, and their responses
				// are still counted. The cleared queue lets PerformNextJob end the block with
				// result FALSE.
				if (_CurrentTransactionBlock != null && _CurrentTransactionBlock.InvokeId == invokeId)
				{
					_CurrentTransactionBlock.BlockResult = BLOCK_RESULT.FALSE;
					_CurrentTransactionBlock.SetCurrentState = TBLOCK_STATE.CANCELLED;
					_CurrentTransactionBlock.Transactions.Clear();
					bSucceeded = true;
				}
				else
				{
					// A waiting block only leaves the hashtable; its id stays in the priority
					// queue and GetNextTransactionBlock skips it.
					if (_htWaitingTransactionBlocks.Contains(invokeId))
					{
						// Get TransactionBlock to be cancelled
						TransactionBlock TBlock = (TransactionBlock)_htWaitingTransactionBlocks[invokeId];

						TBlock.BlockResult = BLOCK_RESULT.FALSE;
						TBlock.SetCurrentState = TBLOCK_STATE.CANCELLED;

						// Pending transactions are not cleared. We wait until response comes then we clear 
						// anythiing else. Altering the iterator kills the system.

						// Remove entry from dictionaries so that it won't get in line anymore
						_htWaitingTransactionBlocks.Remove(invokeId);

						bSucceeded = true;
					}
				}
			}

			if (Tracer.IsEnabled)
			{
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.DTM1, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, 
                    "HandleIDtmOnlineParameter_CancelAction return: " + bSucceeded.ToString());
			}
			Tracer.TraceOut();
			return bSucceeded;
		}
		#endregion

		#region ITransactionRequest implementation
		/// <summary>
		/// Add a transaction to the internal queue
		/// </summary>
		/// <param name="TransInfo">Transaction that should be enqueued</param>
		public override bool TransactionRequest(BaseTransactionInfo TransInfo)
		{
			// Defaults: NORMAL priority, STANDARD type, a new GUID as invoke id, this as callback.
			return TransactionRequest(new TransactionQueue(TransInfo), this, 
									  TRANSACTION_PRIORITY.NORMAL, 
									  TRANSACTION_TYPE.STANDARD, 
									  System.Guid.NewGuid().ToString(), null);
		}

		public override bool TransactionRequest(BaseTransactionInfo TransInfo, ITransactionCallback pCallback)
		{
			return TransactionRequest(new TransactionQueue(TransInfo), pCallback, 
									  TRANSACTION_PRIORITY.NORMAL, 
									  TRANSACTION_TYPE.STANDARD, 
									  System.Guid.NewGuid().ToString(), null);
		}

		public override bool TransactionRequest(BaseTransactionInfo TransInfo, ITransactionCallback pCallback, 
												TRANSACTION_PRIORITY nPriority)
		{
			return TransactionRequest(new TransactionQueue(TransInfo), pCallback, nPriority, 
									  TRANSACTION_TYPE.STANDARD, 
									  System.Guid.NewGuid().ToString(), null);
		}

		public override bool TransactionRequest(BaseTransactionInfo TInfo, TRANSACTION_PRIORITY nPriority)
		{
			return TransactionRequest(new TransactionQueue(TInfo), this, nPriority, 
									  TRANSACTION_TYPE.STANDARD, 
									  System.Guid.NewGuid().ToString(), null);
		}

		public override bool TransactionRequest(TransactionQueue TInfos, 
												TRANSACTION_TYPE type, 
												string invokeId, 
												string strProgressLabel)
		{
			return TransactionRequest(TInfos, this, 
									  TRANSACTION_PRIORITY.NORMAL, 
									  type, 
									  invokeId, strProgressLabel);
		}

		public override bool TransactionRequest(TransactionQueue TInfos, 
												ITransactionCallback pCallback, 
												TRANSACTION_PRIORITY nPriority, 
												TRANSACTION_TYPE type, 
												string invokeId, 
												string strProgressLabel)
		{
			return TransactionRequest(new TransactionBlock(TInfos, 
														   pCallback, 
														   type, 
														   nPriority, TBLOCK_ATTRIBUTES.NOTHING, 
														   invokeId, 
														   strProgressLabel));
		}

		public override bool TransactionRequest(TransactionBlock TBlock)
		{
			// Rejected when TBlock is null or TransactionRequestAllowed fails; nothing is queued
			// then.
			bool bSuccess = TBlock != null && TransactionRequestAllowed();

			if (bSuccess)
			{
				lock (_PendingTransactions.SyncRoot)
				{
					if (Tracer.IsEnabled)
					{
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.JOB, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
							"Adding new TBlock [Id:" + TBlock.InvokeId + "]");
					}
					// Throw into any case in the waiting Hashtable to be able to cancel it with InvokeID
					_htWaitingTransactionBlocks.Add(TBlock.InvokeId, TBlock);

					TBlock.SetCurrentState = 
                        (TBlock.Transactions.Count > 0) ? TBLOCK_STATE.WAITING : TBLOCK_STATE.ZOMBIE;
					if (Tracer.IsEnabled)
					{
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.JOB, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
							"Setting BlockState [Id:" + TBlock.InvokeId + "] [NewState:" + TBlock.CurrentState.ToString());
					}
					// send connect request if DTM is not connected
					if (DTMModule.CurrentState == FDT_STATE.COMMUNICATIONSET)
					{
						// In COMMUNICATIONSET the block waits for the connect. If the parent
						// rejects the connect, the block is removed again and false returned.
						bSuccess = ConnectRequest();
					}

					// Throw the new block upon any other jobs. ConnectRequest gets rejected if Disconnect is pending
					if (bSuccess)
					{
						// Do not queue transactions for validation (they are directly
						// executed in case of ONLINE_VALIDATING).
						if (DTMModule.CurrentState == FDT_STATE.ONLINE_VALIDATING && 
							TBlock.Type == TRANSACTION_TYPE.VALIDATE)
						{
							// Only one validation block allowed at once (only one _TransactionBlock)
							_CurrentTransactionBlock = TBlock;
							_htWaitingTransactionBlocks.Remove(TBlock.InvokeId);
						}
						else
						{
							// The priority value is the queue index, and index 0 is searched
							// first.
							_queueWaitingTransactionBlocks[(int)TBlock.Priority].Enqueue(TBlock.InvokeId);
						}
					}
					else
					{
						_htWaitingTransactionBlocks.Remove(TBlock.InvokeId);
					}
				}

				TriggerNextJob();
			}
			return bSuccess;
		}

		public override bool TransactionBlockCancel(string invokeId)
		{
			bool bSucceeded = false;

			lock (_PendingTransactions.SyncRoot)
			{
				if (_htWaitingTransactionBlocks.Contains(invokeId))
				{
					// Get TransactionBlock to cancel
					TransactionBlock TBlock = (TransactionBlock)_htWaitingTransactionBlocks[invokeId];

					// Set state to cancelled
					TBlock.SetCurrentState = TBLOCK_STATE.CANCELLED;
					if (Tracer.IsEnabled)
					{
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.JOB, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
							"Setting BlockState [Id:" + TBlock.InvokeId + "] [NewState:" + TBlock.CurrentState.ToString());
					}

					// Remove entry from dictionaries so that it won't get in line anymore
					_htWaitingTransactionBlocks.Remove(invokeId);

					// It won't be deleted from _PendingTransactions. We do this when response comes
					// All transaction entries will be removed with response from communication api 

					bSucceeded = true;
				}

				// Unlike HandleIDtmOnlineParameter_CancelAction, this keeps the running block's
				// state, so ClearAllJobs can still report it as a failed upload or download.
				if (_CurrentTransactionBlock != null && _CurrentTransactionBlock.InvokeId == invokeId)
				{
					// Delete all pending transactions and cancel all others
					_CurrentTransactionBlock.BlockResult = BLOCK_RESULT.FALSE;
					_CurrentTransactionBlock.Transactions.Clear();

					bSucceeded = true;
				}
			}
			return bSucceeded;
		}

		public void SetPriorityQueueLimit(params uint[] iPriorityQueueMaximum)
		{
			int nIndex = 0;
			// Values map to priority indexes 0 to 4. Extra values are ignored, and priorities
			// without a value keep their current limit.
			foreach (uint nValue in iPriorityQueueMaximum)
			{
				if (nIndex == 5)
					break;
				
				_PriorityQueueLimit[nIndex] = nValue;
				nIndex++;
			}
		}
		#endregion

		/// <summary>
		/// Returns true in async mode whenever PerformNextJob was scheduled, and in sync mode only
		/// when a transaction was sent. Returns false when it disconnected instead.
		/// </summary>
		private bool TriggerNextJob()
		{
			bool bSucceeded = false;

			Tracer.TraceIn();

			// Once release of the communication is signaled and nothing is waiting or pending, the
			// disconnect takes the place of the next job.
			if (DTMModule.ReleaseCommSignaled && 
				_htWaitingTransactionBlocks.Count == 0 && 
				_PendingTransactions.Count == 0)
			{
				DisconnectRequest(XMLConverter.DisconnectRequest());
			}
			else
			{
				// Call PerformNextJob() through an asynchronous delegate - this is very important!
				if (_bAsyncMode)
				{
					object []args = { 0 };
					// Async delegate, never calls EndInvoke() so CLR will complain about never ending threads
					_Asynchronizer.BeginInvoke(_AsyncPerformNextJob, args);
					bSucceeded = true;
				}
				else
				{
					bSucceeded = PerformNextJob(0);
				}
			}

			Tracer.TraceOut();
			return bSucceeded;
		}

		private bool TransactionRequestAllowed()
		{
			bool bAllowed = false;

			if (DTMModule != null && !DTMModule.ReleaseCommSignaled)
			{
				// In COMMUNICATIONSET a request is accepted only without DirectConnect and while
				// no release is in progress; TransactionRequest then connects first.
				if (DTMModule.CurrentState == FDT_STATE.ONLINE || 
					DTMModule.CurrentState == FDT_STATE.ONLINE_VALIDATING || 
					DTMModule.CurrentState == FDT_STATE.GOINGONLINE || 
					(!Configuration.DirectConnect && 
					 !DTMModule.ReleasingComm && 
					 DTMModule.CurrentState == FDT_STATE.COMMUNICATIONSET))
				{
					bAllowed = true;
				}
			}
			return bAllowed;
		}

		// Returns the next block, starting with the wished priority
		private TransactionBlock GetNextTransactionBlock(uint nPriority)
		{
			Tracer.TraceIn();

			TransactionBlock TNextBlock = null;
			bool bSkippedQueue = false;

			// An index past 4 ends the descent with null.
			if (nPriority < 5)
			{
				// After _PriorityQueueLimit blocks in a row from this priority, the counter resets
				// and lower priorities get the next pick first. With the default limit of 3, four
				// waiting priority-0 blocks and one priority-1 block run as 0, 0, 0, 1, 0. A limit
				// of 0 makes this priority always offer the pick to lower priorities first. If
				// they have nothing, the block still comes from this queue.
				if (_PriorityQueueLimit[nPriority] >= 0 && _PriorityCounter[nPriority] >= _PriorityQueueLimit[nPriority])
				{
					_PriorityCounter[nPriority] = 0;
					TNextBlock = GetNextTransactionBlock(nPriority + 1);
					bSkippedQueue = true;
				}

				if (TNextBlock == null)
				{
					// Ids of cancelled blocks stay in the queue but are gone from the hashtable,
					// so they are dropped here. The picked block also leaves the hashtable, so
					// cancelling it later goes through the _CurrentTransactionBlock path.
					while (_queueWaitingTransactionBlocks[nPriority].Count > 0)
					{
						string invokeId = (string)_queueWaitingTransactionBlocks[nPriority].Dequeue();
						if (_htWaitingTransactionBlocks.Contains(invokeId))
						{
							TNextBlock = (TransactionBlock)_htWaitingTransactionBlocks[invokeId];
							_htWaitingTransactionBlocks.Remove(invokeId);	// this will loose it on exit !!!!
							_PriorityCounter[nPriority]++;
							break;
						}
					}
				}

				// bSkippedQueue stops a second descent into the lower priorities that were already
				// searched above.
				if (TNextBlock == null && bSkippedQueue == false)
				{
					TNextBlock = GetNextTransactionBlock(nPriority + 1);
				}
			}

			Tracer.TraceOut();
			return TNextBlock;
		}

		private bool PerformNextJob(int nLevel)
		{
			Tracer.TraceIn();
			if (Tracer.IsEnabled)
			{
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.JOB, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, 
					"Entering PerformNextJob [Level:" + nLevel + "]");
			}

			// Limit the amount of jobs that can simultaneously be sent
			bool bMaxPendingJobs = true;

			// is there another job left to work on in the current block
			bool bJobFound = false;

			// indicated that the last TransactionBlock finished and for hitting the recursion again
			bool bReEntry = false;

			// indicates to change state after leaving the lock
			bool bValidationFinished = false;

			// To Start a transaction, we lock the instance as well as the pending queue to make sure that no one 
			// else is pending.  From now on, there must be a response
			lock (this)
			{
				// Other threads wait on lock(this), which the current thread can re-enter. A call
				// that starts at level 0 while this thread is already inside, for example from a
				// callback that calls TriggerNextJob during a send, finds the counter above 0 and
				// does nothing. Only the explicit nLevel + 1 calls below get through.
				if (_PerformNextJobRecursionLevel <= nLevel)
				{
					_PerformNextJobRecursionLevel++;

					lock (_PendingTransactions.SyncRoot)
					{
						// When MaxPendingJobs transactions are outstanding nothing is sent; the
						// next response calls TriggerNextJob again.
						bMaxPendingJobs = _PendingTransactions.Count >= Configuration.MaxPendingJobs;
					}

					if (!bMaxPendingJobs)
					{
						// Transactions are only sent while ONLINE or ONLINE_VALIDATING; blocks
						// queued in any other state stay queued.
						BaseTransactionInfo TInfo = null;

						// Only deliver a job if online otherwise keep it in queue
						if (DTMModule.CurrentState == FDT_STATE.ONLINE || 
							DTMModule.CurrentState == FDT_STATE.ONLINE_VALIDATING)
						{
							lock (_PendingTransactions.SyncRoot)
							{
								if (_CurrentTransactionBlock == null)
								{
									if (Tracer.IsEnabled)
									{
										Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.JOB, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, 
											"CurrentBlock is NULL -> Searching for new TBlock");
									}
									// Grab next TransactionBlock
									_CurrentTransactionBlock = GetNextTransactionBlock(0);
									if (_CurrentTransactionBlock != null)
									{
										if (Tracer.IsEnabled)
										{
											Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.JOB, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, 
												"Found new TBlock [Id:" + _CurrentTransactionBlock.InvokeId + "]");
										}
										_CurrentTransactionBlock.SetCurrentState = TBLOCK_STATE.RUNNING;
										if (Tracer.IsEnabled)
										{
											Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.JOB, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, 
												"Setting BlockState [Id:" + _CurrentTransactionBlock.InvokeId + "] [NewState:" + _CurrentTransactionBlock.CurrentState.ToString());
										}
									}
								}

								// Only if there is a job
								if (_CurrentTransactionBlock != null)
								{
									// if there are more transactions in this queue
									if (_CurrentTransactionBlock.Transactions.Count > 0)
									{
										if (Tracer.IsEnabled)
										{
											Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.JOB, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, 
												"JobQueue of TBlock is NOT empty [BlockId:" + _CurrentTransactionBlock.InvokeId + "]");
											Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.JOB, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, 
												"Dequeuing next job [BlockId:" + _CurrentTransactionBlock.InvokeId + "]");
										}
										TInfo = (BaseTransactionInfo)_CurrentTransactionBlock.Transactions.Dequeue();

										// Show progress
										if (_CurrentTransactionBlock.ShowProgress)
										{
											// Counts dequeued transactions including this one. For
											// 4 transactions the first dequeue leaves 3 and
											// reports 1 * 100 / 4 = 25 percent, and the last
											// reports 100.
											int nVisibleFinished = _CurrentTransactionBlock.NumberOfTransactions - _CurrentTransactionBlock.Transactions.Count;
											DTMModule.Events.OnProgress(
												_CurrentTransactionBlock.ProgressLabel, 
												(Int16)(nVisibleFinished * 100 / _CurrentTransactionBlock.NumberOfTransactions), true);
										}

										bJobFound = TInfo != null;
									}
									else
									{
										// Without WAIT_UNTIL_FINISHED a block completes as soon as
										// its queue is empty, even while responses are still
										// pending. With it, the block waits until
										// OnTransactionResponse has marked it FINISHED.
										if (_CurrentTransactionBlock.Attributes != TBLOCK_ATTRIBUTES.WAIT_UNTIL_FINISHED || 
											_CurrentTransactionBlock.CurrentState == TBLOCK_STATE.FINISHED)
										{
											if (Tracer.IsEnabled)
											{
												Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.JOB, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, 
													"JobQueue of TBlock is empty [BlockId:" + _CurrentTransactionBlock.InvokeId + "] [Type:" + _CurrentTransactionBlock.Type.ToString() + "]");
											}
											// all transactions in this queue are performed
											_CurrentTransactionBlock.SetCurrentState = TBLOCK_STATE.ZOMBIE;
											if (Tracer.IsEnabled)
											{
												Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.JOB, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, 
													"Setting BlockState [Id:" + _CurrentTransactionBlock.InvokeId + "] [NewState:" + _CurrentTransactionBlock.CurrentState.ToString());
											}
											if (_CurrentTransactionBlock.ShowProgress)
											{
												DTMModule.Events.OnProgress(_CurrentTransactionBlock.ProgressLabel, 100, false);
											}

											// It must be checked if this a validation block or not and which block should be changed
											switch (_CurrentTransactionBlock.Type)
											{
												case TRANSACTION_TYPE.DOWNLOAD:
													switch (_CurrentTransactionBlock.BlockResult)
													{
														case BLOCK_RESULT.TRUE:
															DTMModule.Events.OnDownloadFinished(_CurrentTransactionBlock.InvokeId, true);
															break;
														case BLOCK_RESULT.FALSE:
															DownloadRequestFailed(_CurrentTransactionBlock.InvokeId, "FDT");
															DTMModule.Events.OnDownloadFinished(_CurrentTransactionBlock.InvokeId, false);
															break;
													}
													_CurrentTransactionBlock = null;
													break;
												case TRANSACTION_TYPE.UPLOAD:
													switch (_CurrentTransactionBlock.BlockResult)
													{
														case BLOCK_RESULT.TRUE:
															DTMModule.Events.OnUploadFinished(_CurrentTransactionBlock.InvokeId, true);
															break;
														case BLOCK_RESULT.FALSE:
															UploadRequestFailed(_CurrentTransactionBlock.InvokeId, "FDT");
															DTMModule.Events.OnUploadFinished(_CurrentTransactionBlock.InvokeId, false);
															break;
													}
													_CurrentTransactionBlock = null;
													break;
												case TRANSACTION_TYPE.VALIDATE:
													switch (_CurrentTransactionBlock.BlockResult)
													{
														// The validation block stays current, so no other
														// block is picked until its callback sets a result.
														case BLOCK_RESULT.UNKNOWN:
															// Nothing to do, validation transaction needs to be performed
															break;
														case BLOCK_RESULT.TRUE:
															bValidationFinished = true;
															if (UploadRequestInvokeId != "")
															{

																// The stored upload or download block replaces the
																// validation block directly, bypassing the priority
																// queues and the waiting hashtable. Upload is
																// checked first.
																_CurrentTransactionBlock = PerformUpload(UploadRequestInvokeId);
																UploadRequestInvokeId = "";
															}
															else if (DownloadRequestInvokeId != "")
															{
																_CurrentTransactionBlock = PerformDownload(DownloadRequestInvokeId);
																DownloadRequestInvokeId = "";
															}
															else
															{
																_CurrentTransactionBlock = null;
															}
															break;
														// A failed validation fails the stored upload or
														// download and disconnects. The disconnect goes
														// through FireAndForget and is not called here,
														// where lock(this) and the pending lock are held.
														case BLOCK_RESULT.FALSE:
															_CurrentTransactionBlock = null;
															if (UploadRequestInvokeId != "")
															{
																UploadRequestFailed(UploadRequestInvokeId, "FDT");
																DTMModule.Events.OnUploadFinished(UploadRequestInvokeId, false);
																UploadRequestInvokeId = "";
															}
															else if (DownloadRequestInvokeId != "")
															{
																DownloadRequestFailed(DownloadRequestInvokeId, "FDT");
																DTMModule.Events.OnDownloadFinished(DownloadRequestInvokeId, false);
																DownloadRequestInvokeId = "";
															}

															// Start disconnect request asynchronously
															GenericBase.BaseClasses.ThreadUtil.FireAndForget(_AsyncDisconnectRequest, null);
															break;
													}
													break;
												default:
													_CurrentTransactionBlock = null;
													break;
											}
											bReEntry = true;
										}
										else if (_CurrentTransactionBlock.CurrentState == TBLOCK_STATE.ZOMBIE)
										{
											if (Tracer.IsEnabled)
											{
												Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.JOB, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
													"No new Job: CurrentBlock is ZombieBlock [BlockId:" + _CurrentTransactionBlock.InvokeId + "]");
											}
										}
										else
										{
											if (Tracer.IsEnabled)
											{
												Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.JOB, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
													"No new Job: JobQueue of TBlock is empty but unfinished [BlockId:" + _CurrentTransactionBlock.InvokeId + "]");
											}
										}
									}
								}
							}

							// These functions must be run outside of the lock statement to prevent a deadlock
							if (bValidationFinished)
							{
								DTMModule.SetState(FDT_STATE.ONLINE);
							}

							if (bReEntry)
							{
								// The finished block has left _CurrentTransactionBlock or been
								// replaced, so going one level deeper starts the next block at
								// once instead of waiting for another response.
								bReEntry = PerformNextJob(nLevel + 1);
							}
						}
						else
						{
							if (Tracer.IsEnabled)
							{
								Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.JOB, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, 
									"No new Job: Not in state Online or OnlineValidating");
							}
						}

						if (bJobFound)
						{
							lock (_PendingTransactions.SyncRoot)
							{
								DTMModule.ActiveX.TriggerCommunicationIcon();
								// The pending entry and the pending count are set before the
								// transaction goes out, so a response that arrives during the call
								// already finds them.
								_PendingTransactions.Add(TInfo.InvokeID.ToLower(), TInfo);
								TInfo.TBlock.SetPendingTransactions++;

								XMLConverter.ConvertTransactionRequest(TInfo);
							}

							if (Tracer.IsEnabled)
							{
								Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT|GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "Sending TransactionRequest: " + TInfo.InvokeID.ToLower());
								Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT|GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.AVERAGED, TInfo.FieldbusFrameRequest);
							}
							bool bSent = false;
							try
							{
								bSent = _FdtCommunication.TransactionRequest(TInfo.InvokeID.ToLower(), TInfo.FieldbusFrameRequest);
							}
							catch (Exception e)
							{
								Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, "Exception in TransactionRequest call to parent DTM", e);
								bSent = false;
							}

							if (bSent == false)
							{
								if (Tracer.IsEnabled)
								{
									Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.FDT|GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, 
										"Transaction request rejected " + TInfo.InvokeID.ToLower());
								}

								// A rejected send is counted as a finished transaction with
								// NO_CONNECTION. The block's counters then still add up to
								// NumberOfTransactions, the block can reach FINISHED, and the
								// deeper call moves on.
								lock (_PendingTransactions.SyncRoot)
								{
									// Keep TInfo.TBlock.SetPendingTransactions equal to the actual count of pending transactions.
									TInfo.TBlock.SetPendingTransactions--;
									TInfo.TBlock.SetFinishedTransactions++;

									_CurrentTransactionBlock.BlockResult = BLOCK_RESULT.FALSE;

									// Fake COMM_ERROR because _CurrentTransactionBlock will be 
									// dequeued on next PerformNextJob
									TInfo.CommError = COMMUNICATION_ERROR.NO_CONNECTION;

									// Send response to callback. Always the callback of the transaction block
									TInfo.TBlock.Callback.OnTransactionResponse(TInfo);

									if (TInfo.TBlock.FinishedTransactions == TInfo.TBlock.NumberOfTransactions)
									{
										TInfo.TBlock.SetCurrentState = TBLOCK_STATE.FINISHED;
										if (Tracer.IsEnabled)
										{
											Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.JOB, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
												"Setting BlockState [Id:" + TInfo.TBlock.InvokeId + "] [NewState:" + TInfo.TBlock.CurrentState.ToString());
										}
									}

									_PendingTransactions.Remove(TInfo.InvokeID.ToLower());
								}

								bJobFound = false;

								PerformNextJob(nLevel + 1);
							}
						}
					}
					else
					{
						if (Tracer.IsEnabled)
						{
							Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.JOB, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, 
								"No new Job: Max pending jobs reached");
						}
					}
					Tracer.TraceOut();
					_PerformNextJobRecursionLevel--;
				}
				else
				{
					if (Tracer.IsEnabled)
					{
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.JOB, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, 
							"No new Job: Max recursion depth");
					}
				}
			}

			// True only when this level sent a transaction; results of the deeper calls are not
			// passed up.
			return bJobFound;
		}
		
		private void ClearAllJobs(COMMUNICATION_ERROR commError)
		{
			Tracer.TraceIn();

			lock (_PendingTransactions.SyncRoot)
			{
				// Failure order: transactions already sent, then the unsent rest of the running
				// block, then the waiting blocks. Each gets a failed response with commError.
				foreach (DictionaryEntry kvp in _PendingTransactions)
				{
					BaseTransactionInfo TInfo = (BaseTransactionInfo)kvp.Value;

					XMLConverter.ConvertFailedTransactionResponse(TInfo, commError);
					TInfo.CommError = commError;

					// A throwing callback is only traced, so the remaining transactions still get
					// their failure.
					try
					{
						// Pass through BaseTransactionInfo's callback pointer. If there is none, use DTM's callback
						if (TInfo.TBlock.Callback != null)
						{
							TInfo.TBlock.Callback.OnTransactionResponse(TInfo);
						}
						else if (TInfo.Channel == null)
						{
							OnTransactionResponse(TInfo);
						}
						else
						{
							TInfo.Channel.OnTransactionResponse(TInfo);
						}
					}
					catch (Exception e)
					{
						Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, 
							"Exception while calling callback for transaction in ClearAllJobs", e);
					}
				}
				_PendingTransactions.Clear();

				if (_CurrentTransactionBlock != null)
				{
					while (_CurrentTransactionBlock.Transactions.Count > 0)
					{
						BaseTransactionInfo TInfo = (BaseTransactionInfo)_CurrentTransactionBlock.Transactions.Dequeue();

						XMLConverter.ConvertFailedTransactionResponse(TInfo, commError);
						TInfo.CommError = commError;

						try
						{
							// Pass through BaseTransactionInfo's callback pointer. If there is none, use DTM's callback
							if (_CurrentTransactionBlock.Callback != null)
							{
								_CurrentTransactionBlock.Callback.OnTransactionResponse(TInfo);
							}
							else if (TInfo.Channel == null)
							{
								OnTransactionResponse(TInfo);
							}
							else
							{
								TInfo.Channel.OnTransactionResponse(TInfo);
							}
						}
						catch (Exception e)
						{
							Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, 
								"Exception while calling callback for transaction in ClearAllJobs", e);
						}
					}
					_CurrentTransactionBlock.Transactions.Clear();
					_CurrentTransactionBlock.BlockResult = BLOCK_RESULT.FALSE;
					// Cancelled blocks get no finished event.
					if (_CurrentTransactionBlock.CurrentState != TBLOCK_STATE.CANCELLED)					
					{
						switch (_CurrentTransactionBlock.Type)
						{
							case TRANSACTION_TYPE.DOWNLOAD:
								DTMModule.Events.OnDownloadFinished(_CurrentTransactionBlock.InvokeId, false);
								break;
							case TRANSACTION_TYPE.UPLOAD:
								DTMModule.Events.OnUploadFinished(_CurrentTransactionBlock.InvokeId, false);
								break;
						}
					}
					if (_CurrentTransactionBlock.ShowProgress)
					{
						DTMModule.Events.OnProgress("", 100, false);
					}
					_CurrentTransactionBlock.SetCurrentState = TBLOCK_STATE.ABORTED;
					if (Tracer.IsEnabled)
					{
						Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.JOB, GenericBase.Tracer.TRACE_LEVEL.ALWAYS,
							"Setting BlockState [Id:" + _CurrentTransactionBlock.InvokeId + "] [NewState:" + _CurrentTransactionBlock.CurrentState.ToString());
					}
					_CurrentTransactionBlock = null;
				}

				// The priority queues are cleared together with the hashtable so no stale ids
				// remain.
				for (int nPriority = 0; nPriority < 5; nPriority++)
				{
					_queueWaitingTransactionBlocks[nPriority].Clear();
				}

				foreach (DictionaryEntry kvp in _htWaitingTransactionBlocks)
				{
					TransactionBlock TBlock = (TransactionBlock)kvp.Value;

					while (TBlock.Transactions.Count > 0)
					{
						BaseTransactionInfo TInfo = (BaseTransactionInfo)TBlock.Transactions.Dequeue();

						XMLConverter.ConvertFailedTransactionResponse(TInfo, commError);
						TInfo.CommError = commError;

						try
						{
							// Pass through BaseTransactionInfo's callback pointer. If there is none, use DTM's callback
							if (TBlock.Callback != null)
							{
								TBlock.Callback.OnTransactionResponse(TInfo);
							}
							else if (TInfo.Channel == null)
							{
								OnTransactionResponse(TInfo);
							}
							else
							{
								TInfo.Channel.OnTransactionResponse(TInfo);
							}
						}
						catch (Exception e)
						{
							Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, 
								"Exception while calling callback for transaction in ClearAllJobs", e);
						}
					}
					if (TBlock.CurrentState != TBLOCK_STATE.CANCELLED)
					{
						switch (TBlock.Type)
						{
							case TRANSACTION_TYPE.DOWNLOAD:
								DTMModule.Events.OnDownloadFinished(TBlock.InvokeId, false);
								break;
							case TRANSACTION_TYPE.UPLOAD:
								DTMModule.Events.OnUploadFinished(TBlock.InvokeId, false);
								break;
						}
					}

					if (TBlock.ShowProgress)
					{
						DTMModule.Events.OnProgress("", 100, false);
					}

				}
				_htWaitingTransactionBlocks.Clear();
			}
			Tracer.TraceOut();
		}

		private void CancelUpDownload()
		{
			// Only one of the two is reported per call, and upload is checked first.
			if (UploadRequestInvokeId != "")
			{
				DTMModule.Events.OnUploadFinished(UploadRequestInvokeId, false);
				UploadRequestInvokeId = "";
			}
			else if (DownloadRequestInvokeId != "")
			{
				DTMModule.Events.OnDownloadFinished(DownloadRequestInvokeId, false);
				DownloadRequestInvokeId = "";
			}
		}

		/// <summary>
		/// Called on transaction end.
		/// </summary>
		public virtual void OnTransactionResponse(BaseTransactionInfo TInfo)
		{
		}

		public virtual void OnTransactionBlockStateChange(TransactionBlock TBlock, TBLOCK_STATE blockState)
		{
		}

		#region Jobhandling & Response Handling
		/// <summary>
		/// This will be called by the JobManager to have the asynchronous object execute.
		/// </summary>
		/// <param name="Job">The job needing execution.</param>
		/// <param name="bSynchronous">is the execution synchronous or will it be handled by an async thread</param>
		/// <returns>true if the execution was executed successfully</returns>
		private bool ExecuteCall(JobManagement.AsyncJob Job, bool bSynchronous)
		{
			// Other job types are ignored, and the job always counts as executed.
			if (Job is GenericBase.FdtStateMachine.FDTJob.clsFDTJobOnConnectResponse)
			{
				GenericBase.FdtStateMachine.FDTJob.clsFDTJobOnConnectResponse connectResponse = 
                    Job as GenericBase.FdtStateMachine.FDTJob.clsFDTJobOnConnectResponse;
				this.PerformOnConnectResponse(connectResponse.InvokeId, 
					connectResponse.Response);
			}
			else if (Job is GenericBase.FdtStateMachine.FDTJob.clsFDTJobOnDisconnectResponse)
			{
				GenericBase.FdtStateMachine.FDTJob.clsFDTJobOnDisconnectResponse disconnectResponse = 
                    Job as GenericBase.FdtStateMachine.FDTJob.clsFDTJobOnDisconnectResponse;
				this.PerformOnDisconnectResponse(disconnectResponse.InvokeId, 
					disconnectResponse.Response);
			}
			
			return true;
		}

		/// <summary>
		/// This method is to be called by the external thread called by JobManager thread
		/// </summary>
		/// <param name="invokeId"></param>
		/// <param name="response"></param>
		private void PerformOnConnectResponse(string invokeId, string response)
		{
			if (Tracer.IsEnabled)
			{
				Tracer.TraceIn();
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.AVERAGED, response);
			}
			invokeId = invokeId.ToLower();

			try
			{
				// Responses with unknown ids are dropped.
				if (_PendingConnectRequests.Contains(invokeId))
				{
					BaseTransactionInfo TInfo = (BaseTransactionInfo)_PendingConnectRequests[invokeId];
					_PendingConnectRequests.Remove(invokeId);

					TInfo.FieldbusFrameResponse = response;
					// No channel means the DTM's own connect. Otherwise it is a child channel's
					// connect and is forwarded to that channel.
					if (TInfo.Channel == null)
					{
						// The response was handled before ConnectRequest returned, so GOINGONLINE
						// is set here instead (see ConnectRequest).
						if (_bCheckDirectResponse)
						{
							DTMModule.SetState(FDT_STATE.GOINGONLINE);
							_bCheckDirectResponse = false;
						}

						if (DTMModule.CurrentState != FDT_STATE.GOINGONLINE && Tracer.IsEnabled)
						{
							Tracer.Error(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, 
								"Got connect response in state " + DTMModule.CurrentState.ToString());
						}

						string newCommRef = "";
						// Success needs both the converter and the subclass hook. The new
						// communication reference is stored before any transaction runs.
						if (XMLConverter.ConvertIFdtCommunicationEvent_OnConnectResponse(response, ref newCommRef) &&
							HandleIFdtCommunicationEvent_OnConnectResponse(TInfo))
						{
							SetCommunicationReference = newCommRef;

							// The state is switched on validating so that the DTM is busy and forbids all but transaction requests
							if (DTMModule.Configuration.OnlineValidationState)
							{
								DTMModule.SetState(FDT_STATE.ONLINE_VALIDATING);

								// When release is already signaled, no validation runs and the DTM
								// disconnects straight away.
								if (!DTMModule.ReleaseCommSignaled)
								{
									TransactionRequest(PerformValidation());
								}
								else
								{
									DisconnectRequest();
								}
							}
							else
							{
								DTMModule.SetState(FDT_STATE.ONLINE);
								if (DTMModule.ReleaseCommSignaled)
								{
									DisconnectRequest();
								}
							}

							// Starts the blocks that were queued while connecting.
							TriggerNextJob();
						}
						else
						{
							// A failed connect fails the stored upload or download and every
							// queued block with NO_CONNECTION.
							DTMModule.SetState(FDT_STATE.COMMUNICATIONSET);

							// Reset down and up
							CancelUpDownload();

							if (DTMModule.ReleaseCommSignaled)
							{
								DTMModule.OnPreparedToReleaseCommunication();
							}

							ClearAllJobs(COMMUNICATION_ERROR.NO_CONNECTION);
						}
					}
					else
					{
						TInfo.Channel.OnConnectResponse(TInfo);
					}
				}
			}
			catch (Exception e)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, e);
			}
			Tracer.TraceOut();
		}

		private void PerformOnDisconnectResponse(string invokeId, string response)
		{
			if (Tracer.IsEnabled)
			{
				Tracer.TraceIn();
				Tracer.Trace(GenericBase.Tracer.TRACE_MODULE.COMMUNICATION, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, response);
			}
			
			if (invokeId != null)
				invokeId = invokeId.ToLower();

			try
			{
				// Authentication disconnect request
				BaseTransactionInfo TInfo = null;
				// Only channel disconnects are registered here; any other id is the DTM's own
				// disconnect.
				if (_PendingDisconnectRequests.Contains(invokeId))
				{
					TInfo = (BaseTransactionInfo)_PendingDisconnectRequests[invokeId];
					_PendingDisconnectRequests.Remove(invokeId);

					TInfo.FieldbusFrameResponse = response;
				}

				// Normal disconnect request
				if (TInfo == null)
				{
					try
					{
						if (DTMModule.CurrentState != FDT_STATE.GOINGOFFLINE)
						{
							Tracer.Error(GenericBase.Tracer.TRACE_MODULE.FDT, GenericBase.Tracer.TRACE_LEVEL.ALWAYS, 
								"Got connect response in state " + DTMModule.CurrentState.ToString());
						}

						// Convert response
						bool bSuccess = XMLConverter.ConvertIFdtCommunicationEvent_OnDisconnectResponse(response);
						
						// When the hook returns false the DTM stays connected and goes back to
						// ONLINE.
						if (HandleIFdtCommunicationEvent_OnDisconnectResponse(bSuccess, response))
						{
							CancelUpDownload();

							// clear all jobs before switching to COMMUNICATIONSET so that validating jobs are cleared up first,
							// otherwise validation block and block will be confused
							ClearAllJobs(COMMUNICATION_ERROR.NO_CONNECTION);

							SetCommunicationReference = "";
							DTMModule.SetState(FDT_STATE.COMMUNICATIONSET);

							if (DTMModule.ReleaseCommSignaled)
							{
								DTMModule.OnPreparedToReleaseCommunication();
							}
						}
						else
						{
							DTMModule.SetState(FDT_STATE.ONLINE);
						}
					}
					catch (Exception e)
					{
						Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, e);
					}
				}
				else	// Answer to authentication disconnect request
				{
					if (TInfo.Channel != null)
					{
						TInfo.Channel.OnDisconnectResponse(TInfo);
					}
				}
			}
			catch (Exception e)
			{
				Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.FDT, e);
			}
			Tracer.TraceOut();
		}
		#endregion
	}
}
