/*
 * Wraps an ISDKLabelModuleCB so label-module callbacks reach it on a suitable thread. Update takes
 * one of three paths. If a JobManager was assigned, the call is packed into a
 * CJobUpdateLabelModule, queued, and later replayed by JobExecuter. Otherwise, if the target
 * object is a Control whose handle exists and that needs invoking, the call is posted with
 * BeginInvoke. In every other case the wrapped callback is called directly. ReleaseLabelModule
 * makes the same choice but has no job path. Dispose and the finalizer both drop the two
 * references through Release.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

using SDKTYPELIBLib;
using JobManagement;

namespace GenericSDK.ControlBase
{
      public class CSDKLabelModuleCBWrapper : ISDKLabelModuleCB 
      {
          #region private members
          private System.Object          _ControlToInvoke   = null;
          private ISDKLabelModuleCB      _MainLabelModuleCB = null;
          int                            _iExecutedDispose  = 0;
          JobManager                     _JobManager;
          bool                           _bEnableJobManager;
          #endregion

          #region Properties
          /// <summary>
          /// Assigning any value turns on the job path for Update; nothing in this class turns it
          /// off again.
          /// </summary>
          internal JobManager JobManager { set { _JobManager = value; _bEnableJobManager = true; } }
          #endregion

          #region Constructors / Destructors
          public CSDKLabelModuleCBWrapper(System.Object ControlToInvoke, ISDKLabelModuleCB pLabelModuleCB)
          {
               this._ControlToInvoke   = ControlToInvoke;
               this._MainLabelModuleCB = pLabelModuleCB;
          }

          public void Dispose()
          {
               // CompareExchange flips the flag from 0 to 1 only once, so a second Dispose does
               // nothing; the finalizer is suppressed only when Release reports success.
               if(Interlocked.CompareExchange(ref _iExecutedDispose, 1, 0) == 0)
                    if(Release(true))
                         GC.SuppressFinalize(this);
          }

          ~CSDKLabelModuleCBWrapper()
          {
               Release(false);
          }
          #endregion

          #region Release Routine
          /// <summary>
          /// Drops both references; derived classes can override this to free more, and a false
          /// result keeps the finalizer registered.
          /// </summary>
          protected virtual bool Release(bool bCalledFromDispose)
          {
               try
               {
                    this._MainLabelModuleCB   = null;
                    this._ControlToInvoke     = null;

                    return true;
               }
               catch
               {
                    return false;
               }
          }
          #endregion

          #region ISDKLabelModuleCB methods
          void ISDKLabelModuleCB.Update(int hHandle, string strCurrentLabel)
          {
               try
               {
                    // Stays true unless the call was handed off to the job queue or the UI thread,
                    // in which case the direct call below is skipped.
                    bool bUpdateLabelModule = true;
                    if (_bEnableJobManager)
                    {
                         ((InvokeManager)_JobManager).QueueJob(new CJobUpdateLabelModule(hHandle, strCurrentLabel, JobExecuter));
                         bUpdateLabelModule = false;
                    }
                    else if (this._ControlToInvoke != null)
                    {
                         // IsHandleCreated does not create the window handle if it does not yet exist.
                         if (_ControlToInvoke is Control && ((Control)_ControlToInvoke).IsHandleCreated && ((Control)_ControlToInvoke).InvokeRequired)
                         {
                              // The arguments are boxed in the order of delUpdate's parameters,
                              // and BeginInvoke returns at once, so the label is applied later on
                              // the control's thread.
                              bUpdateLabelModule = false;
                              object[] args = new object[2]{hHandle, strCurrentLabel};
                              ((Control)this._ControlToInvoke).BeginInvoke(new delUpdate(this._MainLabelModuleCB.Update), args);
                         }
                    }
                         
                    if (bUpdateLabelModule)
                         this._MainLabelModuleCB.Update(hHandle, strCurrentLabel);
               }
               catch(Exception){}
          }

          void ISDKLabelModuleCB.ReleaseLabelModule()
          {
               try
               {
                    bool bReleaseLabelModule = true;
                    // With a job manager set, release bypasses the queue and runs directly on the
                    // calling thread.
                    if (!_bEnableJobManager)
                    {
                         if (this._ControlToInvoke != null)
                         {
                              if (_ControlToInvoke is Control && ((Control)_ControlToInvoke).Handle.ToInt32() != 0 && ((Control)_ControlToInvoke).InvokeRequired)
                              {
                                   ((Control)this._ControlToInvoke).BeginInvoke(new delReleaseLabelModule(this._MainLabelModuleCB.ReleaseLabelModule));
                                   bReleaseLabelModule = false;
                              }
                         }
                    }

                    if (bReleaseLabelModule)
                         this._MainLabelModuleCB.ReleaseLabelModule();
               }
               catch (System.Exception ex1)
               {
                    Trace.WriteLine(ex1.Message);
               }             
          }
          #endregion

          private delegate void delUpdate(int hHandle, string strCurrentLabel);
          private delegate void delReleaseLabelModule();

          /// <summary>
          /// Invoked by the job manager for each queued job; returns true only for a
          /// CJobUpdateLabelModule, which it forwards to the wrapped callback's Update, and false
          /// for any other job type.
          /// </summary>
          private bool JobExecuter(AsyncJob job, bool bSynchronous)
          {
               bool bResult = false;
               if (job is CJobUpdateLabelModule)
               {
                    bResult = true;
                    CJobUpdateLabelModule jobLabelModule = (CJobUpdateLabelModule)job;
                    _MainLabelModuleCB.Update(jobLabelModule.hHandle, jobLabelModule.CurrentLabel);
               }
               return bResult;
          }
     }
}
