/*
 * Tracks the GUI controls a frame container opens for one DTM and keeps them in step with the DTM
 * state. OpenActiveXRequest sends an FDT function-call XML and parks a pending entry under a fresh
 * GUID instance id. ActiveXStarted moves it into the open table keyed by invoke id, counts it per
 * function and locks the dataset when the first control opens. ActiveXStopped undoes that and
 * queues an unlock job when the last one closes. Close requests go through the DTM job queue and
 * run on a worker thread, with _strId marking the single close in progress. SetGUIContainer
 * subscribes to state changes and pushes status text and lock state, and OnStateChange updates
 * them afterwards.
 */
#region INCLUDES
using System;
using System.Collections;
using System.Drawing;
using System.Threading;

using CWBASEINTERFACESLib;
using Jigfdt.Fdt100; // 'SoftInterface for FDT V1.0'-Classes

using JobManagement;

using GenericBase.BaseClasses;
using GenericBase.Tracer;
#endregion

// Namespace
namespace GenericBase.FdtStateMachine
{
    public class PacActiveX
    {
        /// <summary>
        /// Stays null when the container does not implement IFdtActiveX. Opening then returns
        /// false, and closing does nothing.
        /// </summary>
        IFdtActiveX _FdtActiveX = null;
        CWBaseDTM _DTMModule = null;
        /// <summary>
        /// Requests sent but not yet started, keyed by the GUID instance id created in
        /// OpenActiveXRequest.
        /// </summary>
        Hashtable _WaitingRequests;
        /// <summary>
        /// Running controls keyed by invoke id, mostly read and written under lock(this).
        /// </summary>
        Hashtable _OpenActiveXControls;
        /// <summary>
        /// Maps a function id to the number of its controls now open. This count is passed to the
        /// _ActiveXInformation callbacks.
        /// </summary>
        Hashtable _FunctionCounter;

        /// <summary>
        /// Guards against subscribing OnStateChange to the DTM's state delegate more than once.
        /// </summary>
        bool _bStateChangeInitialized = false;

        /// <summary>
        /// Cycles through 1, 2, 3, 0 to animate the traffic icon in TriggerCommunicationIcon.
        /// </summary>
        int _iCommunicationTurn = 0;
        string _strLockImagePath = "";
        bool _bLockImageTransparent = false;
        byte _colLockBgRed = 0;
        byte _colLockBgGreen = 0;
        byte _colLockBgBlue = 0;

        /// <summary>
        /// Goes up and down for entries whose DataSet is not DATASET.OFFLINE.
        /// </summary>
        int _iOpenOnlineDialogs = 0;
        /// <summary>
        /// Invoke id of the close currently running on the worker thread; empty means no close is
        /// in progress.
        /// </summary>
        string _strId = string.Empty;

        DelegateActiveXChange _ActiveXInformation;
        /// <summary>
        /// Set by CloseAllActiveXControls. When the last control stops, ActiveXStopped clears it
        /// and calls OnPreparedToRelease.
        /// </summary>
        bool _CallOnPreparedToRelease;

        internal PacActiveX(CWBaseDTM DTMModule, IFdtContainer pContainer)
        {
            // The as-cast keeps construction from throwing when the container lacks IFdtActiveX.
            if ((pContainer as IFdtActiveX) != null)
            {
                _FdtActiveX = (IFdtActiveX)pContainer;
            }

            _DTMModule = DTMModule;
            _WaitingRequests = new Hashtable();
            _OpenActiveXControls = new Hashtable();
            _FunctionCounter = new Hashtable();
            _ActiveXInformation = null;

            // The default lock background is the system AppWorkspace colour, stored as separate
            // bytes for SetCustomLock.
            Color colDefaultLockBackGround = SystemColors.AppWorkspace;
            _colLockBgRed = colDefaultLockBackGround.R;
            _colLockBgGreen = colDefaultLockBackGround.G;
            _colLockBgBlue = colDefaultLockBackGround.B;

            // A file OnlineDialog.bmp in the DTM data folder becomes the lock image; otherwise the
            // path stays empty.
            if (System.IO.File.Exists(DTMModule.DtmDataPath + @"\OnlineDialog.bmp"))
            {
                _strLockImagePath = DTMModule.DtmDataPath + @"\OnlineDialog.bmp";
            }
            else
            {
                /* No bitmap define, we use the internal one ... */
            }
        }

        // Called if refcounter is zero
        // so we don't have to close active X controls
        internal void Release()
        {
            // Unsubscribes first because TurnOffStateChange needs _DTMModule, which is cleared on
            // the next line. Afterwards the tables are null, so only NumberOfOpenControls and
            // CloseAllActiveXControls still check for that.
            TurnOffStateChange();
            _FdtActiveX = null;
            _DTMModule = null;
            _WaitingRequests.Clear();
            _WaitingRequests = null;
            _OpenActiveXControls.Clear();
            _OpenActiveXControls = null;
            _FunctionCounter.Clear();
            _FunctionCounter = null;
            _ActiveXInformation = null;
        }

        public bool OpenActiveXRequest(int functionId, ref string strInstanceId)
        {
            // Uses the DTM's own system tag, so the request is recorded as pending.
            return OpenActiveXRequest(_DTMModule.SystemTag, functionId, ref strInstanceId);
        }

        public bool OpenActiveXRequest(string systemtag, int functionId, ref string strInstanceId)
        {
            bool bcfuncActiveXRequest = false;
            if (_FdtActiveX != null)
            {
                try
                {
                    // The call XML carries only the function id. With functionId 7 it holds
                    // func:functionId="7".
                    string strInvoke = @"<?xml version=""1.0""?>" +
                                        @"<FDT xmlns=""x-schema:DTMFunctionCallSchema.xml"" xmlns:func=""x-schema:DTMFunctionsSchema.xml"" xmlns:appId=""x-schema:FDTApplicationIdSchema.xml"" >" +
                                        @"<FDTFunctionCall func:functionId=""" + functionId.ToString() + @"""></FDTFunctionCall>" +
                                        @"</FDT>";

                    // A new instance id is made on every call and handed back through the ref
                    // parameter, even when the request is for another system tag.
                    strInstanceId = Guid.NewGuid().ToString();
                    {
                        // The tags are compared case-insensitively. Only requests for this DTM are
                        // tracked, because only this DTM receives ActiveXStarted for them.
                        if (systemtag.ToUpper() == _DTMModule.SystemTag.ToUpper())
                        {
                            GenericBase.BaseClasses.FunctionInfo.FunctionEntry entry = null;
                            STATUS enFunctionStatus = STATUS.ENABLED;
                            // An unknown function id falls back to ENABLED and OFFLINE, so the
                            // control neither locks nor counts as an online dialog.
                            DATASET enFunctionDataSet = DATASET.OFFLINE; // has to added for Basic / Online types
                            if ((entry = _DTMModule.Functions.GetFunctionEntry(functionId)) != null)
                            {
                                enFunctionStatus = entry.Status;
                                enFunctionDataSet = entry.DataSet;
                            }
                            _WaitingRequests.Add(
                                strInstanceId, new ActiveXData("",
                                strInstanceId,
                                functionId,
                                enFunctionStatus,
                                enFunctionDataSet));

                        }
                        bcfuncActiveXRequest = _FdtActiveX.OpenActiveXControlRequest(systemtag, strInvoke);
                        // If the container refuses a request for this DTM, its pending entry is
                        // dropped. A refused request for a foreign tag left nothing to drop.
                        if (
                            (!bcfuncActiveXRequest) &&
                            (systemtag.ToUpper() == _DTMModule.SystemTag.ToUpper()))
                        {
                            _WaitingRequests.Remove(strInstanceId);
                        }
                    }
                }
                catch (Exception exc)
                {
                    _DTMModule.Tracer.Exception(TRACE_MODULE.GENERICBASE, exc);
                }
            }
            else
            {/* Nothing to to */ }

            return bcfuncActiveXRequest;
        }

        public bool CloseActiveXRequest(string strInstanceOrInvokeId)
        {
            // Closing is only queued here. ExecuteCall does the work later, and the return value
            // is whether the job was queued.
            return _DTMModule.JobManager.QueueJob(
                new PacJob.clsPacJobCloseActiveXControlRequest(strInstanceOrInvokeId, ExecuteCall));
        }

        /// <summary>
        /// This method is called if a user closes an active x control
        /// If a customer use multithreading it's possible that or this job is overtaken
        /// by i.e. setLock-job then we have to solve this
        /// </summary>
        /// <param name="Job"></param>
        /// <param name="bSynchronous"></param>
        /// <returns></returns>
        private bool ExecuteCall(AsyncJob Job, bool bSynchronous)
        {
            bool bcfuncCloseActiveXControlRequest = false;

            // The same callback serves close jobs and the unlock job queued by ActiveXStopped.
            if (Job is PacJob.clsPacJobCloseActiveXControlRequest)
            {
                string strInvokeId = ((PacJob.clsPacJobCloseActiveXControlRequest)Job).InvokeId;

                // A close starts only when none is running. With one in flight, the job is queued
                // again further down.
                if ((_FdtActiveX != null) && (_strId == string.Empty))
                {
                    try
                    {
                        lock (this)
                        {
                            // Callers may pass either an invoke id or the instance id from
                            // OpenActiveXRequest. An instance id is turned into the matching
                            // invoke id, and an id found in neither form is passed on unchanged.
                            if (!_OpenActiveXControls.Contains(strInvokeId))
                            {
                                // Search for Invoke Id
                                foreach (DictionaryEntry dict in _OpenActiveXControls)
                                {
                                    ActiveXData ActiveXEntry = (ActiveXData)dict.Value;

                                    if (ActiveXEntry.InstanceId == strInvokeId)
                                    {
                                        strInvokeId = ActiveXEntry.InvokeId;
                                        break;
                                    }
                                }
                            }
                        }

                        // We need to leave monitor here because in active x releasing
                        // another jobs can arrive, i.e. unlockdataset and need the lock
                        // to leave closeactivexrequest and block this execution
                        // Closing from an active x is a synchrone action and all received
                        // jobs has to wait in the queue and are handled synchrone

                        _strId = strInvokeId;

                        // Need seperate thread here to prevent problems in monitor
                        Thread thrdCloseActiveXControls =
                            new Thread(new ThreadStart(ThreadCloseActiveXControl));
                        // The container call runs on its own thread. Jobs such as the unlock job
                        // can then be processed while the container closes the control
                        // synchronously.
                        thrdCloseActiveXControls.Start();
                        bcfuncCloseActiveXControlRequest = true;
                    }
                    catch (Exception exc)
                    {
                        _DTMModule.Tracer.Exception(TRACE_MODULE.GENERICBASE, exc);
                    }
                }
                else
                {
                    // Re-queuing the same job retries it after the current close clears _strId.
                    // With no container and no close running, nothing happens and false is
                    // returned.
                    if (_strId != string.Empty)
                    {
                        bcfuncCloseActiveXControlRequest = _DTMModule.JobManager
                            .QueueJob(new PacJob.clsPacJobCloseActiveXControlRequest(strInvokeId, ExecuteCall));
                    }
                    else
                    { /* Nothing to to */ }
                }
            }
            else if (Job is PacJob.PacJobUnlockDataset)
            {
                // The null-conditional skips the unlock if Release has already cleared the module.
                _DTMModule?.UnlockDataset();
                bcfuncCloseActiveXControlRequest = true;
            }
            else { /* Nothing to to */ }

            return bcfuncCloseActiveXControlRequest;
        }

        private void ThreadCloseActiveXControl()
        {
            // _strId is cleared only after the container returns, so close jobs queued meanwhile
            // keep re-queuing until then.
            _FdtActiveX.CloseActiveXControlRequest(_strId);
            _strId = string.Empty;
        }

        public void ActiveXStarted(string invokeId, int functionId)
        {
            ActiveXData ActiveXEntry = null;

            // Check if request was handled by this dtm or was already closed!
            if (_WaitingRequests.Count > 0)
            {
                // Pending entries are matched by function id, not instance id. Every match gets
                // this invoke id, the loop does not break, and the last match enumerated is the
                // one used.
                foreach (DictionaryEntry dict in _WaitingRequests)
                {
                    ActiveXData buffer = (ActiveXData)dict.Value;
                    if (buffer.FunctionId == functionId)
                    {
                        ActiveXEntry = buffer;
                        ActiveXEntry.InvokeId = invokeId;
                    }
                }
            }

            // A control this DTM did not request gets an entry with an empty instance id and the
            // function's status and dataset.
            if (ActiveXEntry == null)
            {
                // Create an entry for a control that was not requested by this dtm
                STATUS enFunctionStatus = STATUS.ENABLED;
                DATASET enFunctionDataSet = DATASET.OFFLINE; // has to added for Basic / Online types
                GenericBase.BaseClasses.FunctionInfo.FunctionEntry entry = null;
                if ((entry = _DTMModule.Functions.GetFunctionEntry(functionId)) != null)
                {
                    enFunctionStatus = entry.Status;
                    enFunctionDataSet = entry.DataSet;
                }

                ActiveXEntry = new ActiveXData(
                    invokeId,
                    "",
                    functionId,
                    enFunctionStatus,
                    enFunctionDataSet
                    );
            }
            else
            {
                // The matched request leaves the pending table, so it cannot be matched again.
                _WaitingRequests.Remove(ActiveXEntry.InstanceId);
            }

            if (ActiveXEntry != null)
            {
                // Only controls whose dataset is not OFFLINE count toward IsOnlineDialogOpened.
                if ((ActiveXEntry.DataSet != DATASET.OFFLINE))
                {
                    _iOpenOnlineDialogs++;
                }
                else { /* Nothing to to */ }

                lock (this)
                {
                    // Hashtable.Add throws ArgumentException if this invoke id is already open.
                    _OpenActiveXControls.Add(ActiveXEntry.InvokeId, ActiveXEntry);
                }

                // Only the first open control locks the dataset. Later ones share that lock until
                // the count returns to zero.
                if (_OpenActiveXControls.Count == 1)
                {
                    _DTMModule.LockDataset();
                }
                else { /* Nothing to to */ }

                // Counts controls per function. Two open controls for function 5 leave
                // _FunctionCounter[5] at 2.
                if (_FunctionCounter.Contains(functionId))
                {
                    _FunctionCounter[functionId] = ((int)_FunctionCounter[functionId]) + 1;
                }
                else
                {
                    _FunctionCounter.Add(functionId, 1);
                }

                if (_ActiveXInformation != null)
                {
                    // The callback gets true for opened plus the updated count for this function.
                    _ActiveXInformation(
                        true,
                        functionId,
                        invokeId,
                        (int)_FunctionCounter[functionId]);
                }
                else { /* Nothing to to */ }
            }
        }

        public void ActiveXStopped(string invokeId)
        {
            int iFunctionId = -1;
            bool bOpened = false;
            bool bInformUser = false;
            lock (this)
            {
                // An unknown invoke id raises only an error message, with no callback and no
                // unlock.
                if (_OpenActiveXControls.Contains(invokeId))
                {
                    ActiveXData ActiveXEntry = (ActiveXData)_OpenActiveXControls[invokeId];
                    _OpenActiveXControls.Remove(invokeId);

                    if ((ActiveXEntry != null) && (ActiveXEntry.DataSet != DATASET.OFFLINE))
                    {
                        _iOpenOnlineDialogs--;
                    }
                    else { }

                    iFunctionId = ActiveXEntry.FunctionId;

                    // When the last control closes, the unlock is queued rather than called, and
                    // the state subscription is dropped. A pending release request is remembered
                    // for after the lock.
                    if (_OpenActiveXControls.Count == 0)
                    {
                        _DTMModule.JobManager.QueueJob(
                            new PacJob.PacJobUnlockDataset(ExecuteCall));

                        TurnOffStateChange();

                        if (_CallOnPreparedToRelease)
                        {
                            _CallOnPreparedToRelease = false;
                            bInformUser = true;
                        }
                    }
                    else { }

                    if (_FunctionCounter.Contains(iFunctionId))
                    {
                        // The count is decremented but never removed, so a function whose last
                        // control closed stays at 0.
                        _FunctionCounter[iFunctionId] = ((int)_FunctionCounter[iFunctionId]) - 1;
                    }
                    else
                    {
                        _DTMModule.Events.OnErrorMessage("FunctionId missed");
                    }

                    bOpened = true;
                }
                else
                {
                    // Take care because  of child GUIContainer ...
                    _DTMModule.Events.OnErrorMessage("InvokeId missed");
                }
            }

            // Callbacks run outside the lock so handlers can call back into this class.
            if (bOpened)
            {
                if (_ActiveXInformation != null)
                {
                    try
                    {
                        _ActiveXInformation(
                            false,
                            iFunctionId,
                            invokeId,
                            (int)_FunctionCounter[iFunctionId]);
                    }
                    catch (Exception exc)
                    {
                        // If an event was called, in which an activeX info was added,
                        // the length of parameter array hasn't to fit to the count info and
                        // then some 'index out of bound' exceptions could raised.
                        _DTMModule.Tracer.Exception(TRACE_MODULE.GENERICBASE, exc);
                    }
                }
                else { /* Nothing to to */ }

                if (bInformUser)
                {
                    // Runs after the lock is released and only once per CloseAllActiveXControls,
                    // because the flag was cleared above.
                    _DTMModule.OnPreparedToRelease();
                }
                else { /* Nothing to to */ }
            }
        }

        internal void SetGUIContainer(string invokeId, ICWGUIInformer pGUIContainer)
        {
            // Subscribes before the lookup. The subscription stays on even if the invoke id is
            // unknown.
            TurnOnStateChange();

            lock (this)
            {
                // The Hashtable indexer returns null for a missing key, so an unknown invoke id
                // changes nothing.
                ActiveXData buffer = (ActiveXData)_OpenActiveXControls[invokeId];
                if (buffer != null)
                {
                    buffer.GUIContainer = pGUIContainer;

                    ICWGUILicense pGUILicense = pGUIContainer as ICWGUILicense;
                    // The license status is updated only when the container implements
                    // ICWGUILicense and the DTM has a LicenseStatus.
                    if ((pGUILicense != null) && (_DTMModule.LicenseStatus != null))
                    {
                        _DTMModule.LicenseStatus.GUILicense = pGUILicense;
                        _DTMModule.LicenseStatus.SetLicenseStatus();
                    }
                    else { }

                    InformGUIContainerAboutDTMState(
                        pGUIContainer,
                        _DTMModule.CurrentState
                        );

                    pGUIContainer.SetCustomLock(
                        _colLockBgRed,
                        _colLockBgGreen,
                        _colLockBgBlue,
                        _strLockImagePath,
                        _bLockImageTransparent
                        );

                    // Update GUIContainer DataSet-Info
                    GenericBase.BaseClasses.FunctionInfo.FunctionEntry entry = null;
                    if ((entry = _DTMModule.Functions.GetFunctionEntry(buffer.FunctionId)) != null)
                    {
                        // OFFLINE functions show the "Database" text. Online functions, and
                        // functions not found, show "Device".
                        if (entry.DataSet == DATASET.OFFLINE)
                        {
                            pGUIContainer.SetStatusPart(2, 1033, "Database");
                        }
                        else
                        {
                            pGUIContainer.SetStatusPart(2, 1035, "Device");
                        }
                    }
                    else
                    {
                        pGUIContainer.SetStatusPart(2, 1035, "Device");
                    }

                    pGUIContainer.SetStatusPart(5, 1008, "|Direct mode");

                    // An online-only control opened while the DTM is not ONLINE starts locked.
                    // OnStateChange unlocks it once the DTM reaches ONLINE.
                    if ((_DTMModule.CurrentState != FDT_STATE.ONLINE) &&
                        (buffer.OnlineStatus == STATUS.ENABLED_ONLINE))
                    {
                        buffer.GUIContainer.SetLock(true);
                    }
                    else { }
                }
                else { }
            }
        }

        public void AddDelegate(DelegateActiveXChange newCallback)
        {
            // Callbacks form a multicast chain, and each added callback is invoked for every start
            // and stop.
            _ActiveXInformation += newCallback;
        }

        public void RemoveDelegate(DelegateActiveXChange newCallback)
        {
            _ActiveXInformation -= newCallback;
        }

        private void TurnOnStateChange()
        {
            if (!_bStateChangeInitialized)
            {
                // The flag keeps one subscription at most. The -= in TurnOffStateChange removes it
                // because delegates to the same method on the same object compare equal.
                _DTMModule.Delegates.DelegateStateChanged +=
                    new DelegateStateChanged(OnStateChange);
                _bStateChangeInitialized = true;
            }
            else { }
        }

        private void TurnOffStateChange()
        {
            if (_bStateChangeInitialized)
            {
                _DTMModule.Delegates.DelegateStateChanged -=
                    new DelegateStateChanged(OnStateChange);
                _bStateChangeInitialized = false;
            }
            else { }
        }

        internal void TriggerCommunicationIcon()
        {
            int iTurn;
            // The counter wraps at 4. From 3 it steps to 4, resets to 0 and picks the default
            // icon, so the icons cycle 1012, 1013, 1014, 1011.
            if ((++_iCommunicationTurn) == 4)
            {
                _iCommunicationTurn = 0;
            }
            else { }

            switch (_iCommunicationTurn)
            {
                case 1: { iTurn = 1012; break; }
                case 2: { iTurn = 1013; break; }
                case 3: { iTurn = 1014; break; }
                default: { iTurn = 1011; break; }
            }

            lock (this)
            {
                // Every open control with an attached container gets the same icon in status part
                // 1.
                foreach (DictionaryEntry dict in _OpenActiveXControls)
                {
                    ActiveXData pContainerEntry = (ActiveXData)dict.Value;
                    if (pContainerEntry.GUIContainer != null)
                    {
                        pContainerEntry.GUIContainer.SetStatusPart(
                            1, iTurn, "|Transaction traffic");
                    }
                    else { }
                }
            }
        }

        public void SetLockBGColor(byte colRed, byte colGreen, byte colBlue)
        {
            _colLockBgRed = colRed;
            _colLockBgGreen = colGreen;
            _colLockBgBlue = colBlue;
        }

        public void SetLockBitmap(string strFilePath, bool bTransparent)
        {
            _strLockImagePath = strFilePath;
            _bLockImageTransparent = bTransparent;
        }

        /// <summary>
        /// Get information about online dialog status
        /// 
        /// This function can be used to document a critical state
        /// to the user. For example a dtm can refuse to close
        /// if an online dialog tries to access the device online
        /// </summary>
        public bool IsOnlineDialogOpened
        {
            get
            {
                // True while at least one control with a non-OFFLINE dataset is open.
                return (_iOpenOnlineDialogs > 0);
            }
        }

        internal bool CloseAllActiveXControls()
        {
            bool bClosedOrder = false;
            // Returns true only when closes were queued. With no open controls the release flag is
            // still set, but no ActiveXStopped follows to act on it.
            if ((_OpenActiveXControls != null) && (_OpenActiveXControls.Count > 0))
            {
                bClosedOrder = true;
                _CallOnPreparedToRelease = true;
                lock (this)
                {
                    foreach (DictionaryEntry dict in _OpenActiveXControls)
                    {
                        ActiveXData pContainerEntry = (ActiveXData)dict.Value;
                        // CloseActiveXRequest only queues a job, so the table is not changed while
                        // this loop enumerates it.
                        CloseActiveXRequest(pContainerEntry.InvokeId);
                    }
                }
            }
            else
            {
                _CallOnPreparedToRelease = true;
            }
            return bClosedOrder;
        }

        private void InformGUIContainerAboutDTMState(ICWGUIInformer GUIContainer, FDT_STATE enFDTState)
        {
            // Status part 0 shows the connection text. Any state not listed, such as
            // COMMUNICATIONSET, shows "No connection".
            switch (enFDTState)
            {
                case FDT_STATE.GOINGONLINE:
                    {
                        GUIContainer.SetStatusPart(0, 1005, "Connecting...");
                        break;
                    }
                case FDT_STATE.ONLINE:
                    {
                        GUIContainer.SetStatusPart(0, 1006, "Connected");
                        break;
                    }
                case FDT_STATE.GOINGOFFLINE:
                    {
                        GUIContainer.SetStatusPart(0, 1015, "Disconnecting...");
                        break;
                    }
                case FDT_STATE.ONLINE_VALIDATING:
                    {
                        GUIContainer.SetStatusPart(0, 1005, "Checking device...");
                        break;
                    }
                default:
                    {
                        GUIContainer.SetStatusPart(0, 1025, "No connection");
                        break;
                    }
            }
            // The container always also receives the raw state value, whatever text was shown.
            GUIContainer.OnStateChanged((int)enFDTState);
        }

        internal int NumberOfOpenControls()
        {
            int iOpenActiveXControls = 0;
            // Null only after Release, in which case zero is reported.
            if (_OpenActiveXControls != null)
            {
                iOpenActiveXControls = _OpenActiveXControls.Count;
            }
            else { }
            return iOpenActiveXControls;
        }

        /// <summary> 
        /// OnStateChange
        /// 
        /// This function is called by delegate from inside DTM class after a state change
        /// was triggered and processed by a DTM jobqueue.
        /// 
        /// </summary>
        private void OnStateChange(FDT_STATE oldState, FDT_STATE newState)
        {
            lock (this)
            {
                foreach (DictionaryEntry dict in _OpenActiveXControls)
                {
                    ActiveXData ActiveXEntry = (ActiveXData)dict.Value;
                    if (ActiveXEntry.GUIContainer != null)
                    {
                        InformGUIContainerAboutDTMState(ActiveXEntry.GUIContainer, newState);

                        // On entering ONLINE, ENABLED and ENABLED_ONLINE controls unlock and every
                        // other status locks.
                        if (newState == FDT_STATE.ONLINE)
                        {
                            if ((ActiveXEntry.OnlineStatus == STATUS.ENABLED_ONLINE) ||
                                (ActiveXEntry.OnlineStatus == STATUS.ENABLED))
                            {
                                ActiveXEntry.GUIContainer.SetLock(false);
                            }
                            else
                            {
                                ActiveXEntry.GUIContainer.SetLock(true);
                            }
                        }
                        else // if old state was 'online'
                        {
                            // On leaving ONLINE, ENABLED and ENABLED_OFFLINE controls unlock and
                            // the rest lock. Changes that neither enter nor leave ONLINE update
                            // the status text only.
                            if (oldState == FDT_STATE.ONLINE)
                            {
                                if ((ActiveXEntry.OnlineStatus == STATUS.ENABLED_OFFLINE) ||
                                    (ActiveXEntry.OnlineStatus == STATUS.ENABLED))
                                {
                                    ActiveXEntry.GUIContainer.SetLock(false);
                                }
                                else
                                {
                                    ActiveXEntry.GUIContainer.SetLock(true);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One entry per requested or running control. InvokeId is filled in when a requested
        /// control starts, while OnlineStatus and DataSet stay as the function entry gave them at
        /// creation.
        /// </summary>
        public class ActiveXData
        {
            public string InvokeId { get; set; }
            public int FunctionId { get; set; }
            public string InstanceId { get; set; }
            public STATUS OnlineStatus { get; }
            public DATASET DataSet { get; }
            public ICWGUIInformer GUIContainer { get; set; }

            public ActiveXData(string strInvokeId, string strInstanceId, int iFunctionId, STATUS enOnlineStatus, DATASET enDataSet)
            {
                InvokeId = strInvokeId;
                InstanceId = strInstanceId;
                FunctionId = iFunctionId;
                OnlineStatus = enOnlineStatus;
                DataSet = enDataSet;
            }
        }
    }
}
