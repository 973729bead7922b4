/*
 * Provides a window-backed trigger source that calls the virtual OnTrigger and OnAwakeTrigger
 * hooks for derived classes such as the job queue. In worker-thread mode a dedicated thread waits
 * on m_ChangeEvent, with an optional timeout, and calls OnTrigger after each wake-up. Otherwise
 * SignalNextTrigger posts a registered window message and a Forms timer supplies the cyclic
 * trigger, so OnTrigger runs on the window's thread. Awake requests run directly on the thread
 * recorded in ExecutingThreadID and are posted from any other thread. A separate 100 ms timer
 * raises _OnDateTimeStamp, and StopExecution sets ExecutionStopped, wakes the worker and disables
 * both timers.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace JobManagement
{
	public class AsyncJobStarter : Form
    {
		#region nested types

	    /// <summary>
	    /// Carries the arguments of a failed post to the thread-pool retry loop.
	    /// </summary>
	    private sealed class MessageInfo
	    {
	        public MessageInfo(
	            System.Runtime.InteropServices.HandleRef hWnd,
	            int msg,
	            int wParam,
	            int lParam)
	        {
	            HWnd = hWnd;
	            Msg = msg;
	            WParam = wParam;
	            LParam = lParam;
	        }

	        public int Msg { get; }
	        public int WParam { get; }
	        public int LParam { get; }
	        public HandleRef HWnd { get; }
	    }

	    #endregion

		#region constants
		
		private const string cThreadName = "AsyncJobStarterThread";
		/// <summary>
		/// A cyclic interval of -1 or less disables the timeout: the worker waits without limit and
		/// no trigger timer is started.
		/// </summary>
		private const int cNoCyclicTrigger = -1;
		/// <summary>
		/// Mono has no user32: there the ids are taken from the range RegisterWindowMessage uses, and
		/// PostMessage goes through BeginInvoke to the window's thread.
		/// </summary>
		private static readonly bool cbNoUser32 = Environment.OSVersion.Platform == PlatformID.Unix;
		/// <summary>
		/// Both ids are computed once per process, before any instance exists, and WndProc matches
		/// incoming messages against them.
		/// </summary>
		private static readonly int cuiTrigger = RegisterMessage("TriggerMessage");
		private static readonly int cuiAwakeTrigger = RegisterMessage("TriggerAwakeMessage");
		private static int RegisterMessage(string lpString)
		{
			// On Unix the hash is masked to 14 bits, 0..16383, so the id lands between 0xC000
			// (49152) and 0xFFFF (65535).
			return cbNoUser32 ? 0xC000 + (lpString.GetHashCode() & 0x3FFF) : RegisterWindowMessage(lpString);
		}

		#endregion

	    #region from winuser.h

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern int RegisterWindowMessage(string lpString);

		#endregion

		#region ui

		private TextBox m_txtState;
		private IContainer components;

	    #endregion

		#region members

		private System.Windows.Forms.Timer _TriggerTimer;
		private System.Windows.Forms.Timer _StampTimer;
		public const int _ciStampTimerInterval = 100;

		/// <summary>
		/// Created only in worker-thread mode; whether it is null tells SignalNextTrigger and
		/// StopExecution which mode is active.
		/// </summary>
		private readonly ManualResetEvent m_ChangeEvent;
		private readonly int m_iTimeoutTimeMS;
		private const string csTriggerMessage = "TriggerMessage";
		private const string csTriggerAwakeMessage = "TriggerAwakeMessage";

		/// <summary>
		/// Keeps StampTimerTick from re-entering if a handler pumps messages and a nested tick
		/// arrives on the same thread.
		/// </summary>
		private bool _bStampTimerTickInProgress;

		private bool _bShowDebugWindow = true;

		// Registry paths that hold parameters for DTJM tracing
		private const string _cstrRegistryKeyParameterRootPath =
			"SOFTWARE\\ZenbeFen\\LanleRel";
		private const string _cstrRegistryKeyIsDebuggingSystem =
			"IsDebuggingSystem";

		/// <summary>
		/// Read once in the constructor; when true, trigger exceptions are also shown in a message
		/// box.
		/// </summary>
		private readonly bool _bIsDebuggingSystem;
		private ILogger _Logger;

		#endregion

        #region public definitions

		public delegate void delDateTimeStamp(DateTime dtStamp);
		public event delDateTimeStamp _OnDateTimeStamp;

		#endregion

		#region public members

		public string SystemTag { get; set; } = "";

	    #endregion

		#region constructor

		/// <summary>
		/// InitializeComponent must run first because the timers and text box used below are
		/// created there. In message mode SignalNextTrigger posts at once, which reads Handle, so
		/// the window handle is created during construction.
		/// </summary>
		public AsyncJobStarter(bool bUseWorkerThread, int CyclicalTriggerTimeMS, Type DTMType)
		{
			InitializeComponent();

			m_iTimeoutTimeMS = CyclicalTriggerTimeMS;

			Text = string.Format("JobManager Window ({0})", DTMType.ToString());
			// The backing field starts true, so this takes the hiding branch of the setter.
			ShowDebugWindow = false;	//Does not initialize Visible to false

			if (bUseWorkerThread)
			{
				m_ChangeEvent = new ManualResetEvent(false);
				new Thread(workerThread) {Name = cThreadName}.Start();
			}
			else
			{
				//Timer that sends regular timeout trigger
				if (m_iTimeoutTimeMS > cNoCyclicTrigger)
				{
					_TriggerTimer.Interval = m_iTimeoutTimeMS;
					_TriggerTimer.Enabled = true;
				}
				SignalNextTrigger();	// Initialize DTM
			}

			// Stamp Timer
			_bStampTimerTickInProgress = false;
			_StampTimer.Interval = _ciStampTimerInterval;
			_StampTimer.Enabled = true;

			_bIsDebuggingSystem = ReadDebuggingSystemInfo();
		}

		internal void Initialize(ILogger logger)
		{
			_Logger = logger;
		}

		#endregion

		#region dispose

		/// <summary>
		/// Disposing components also disposes both timers, since they were created with it as their
		/// container.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				components?.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

        #region private methods

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Framework Exceptions caught since PostMessage is external call outside the scope of the .NET framework.")]
		private void PostMessage(int msg, int wParam, int lParam)
		{
			// HandleRef keeps the form reachable while the native call uses its handle; reading
			// Handle creates the window handle if it does not exist yet.
			var msgInfo = new HandleRef(this, Handle);
			if (cbNoUser32)
			{
				BeginInvoke((MethodInvoker)delegate { var m = Message.Create(Handle, msg, (IntPtr)wParam, (IntPtr)lParam); WndProc(ref m); });
				return;
			}
			// PostMessage returns 0 on failure, for example when the thread's message queue is
			// full; the post is then retried from the thread pool instead of being dropped.
			var lastError = PostMessage(msgInfo, msg, wParam, lParam);
			if (lastError == 0)
			{
				// Retry later.
				var state = new MessageInfo(msgInfo, msg, wParam, lParam);
				ThreadPool.QueueUserWorkItem(PostMessageWorkItem, state);
			}
		}

		private void PostMessageWorkItem(object messageInfo)
		{
			var state = messageInfo as MessageInfo;
			if (state != null)
			{
				var lastError = PostMessage(state.HWnd, state.Msg, state.WParam, state.LParam);
				// Retries every 300 ms until a post succeeds, with no limit on the number of
				// attempts.
				while (lastError == 0)
				{
					// Keep trying (in theory this thread should never terminate).
					Thread.Sleep(300);
					lastError = PostMessage(state.HWnd, state.Msg, state.WParam, state.LParam);
				}
			}
		}

		protected override void WndProc(ref Message m)
		{
			// Exceptions from OnTrigger are caught so the message loop keeps running; awake
			// messages are not wrapped, and every message still reaches base.WndProc.
			if (m.Msg == cuiTrigger)
			{
				try
				{
					sendNextTrigger();
				}
				catch (Exception e)
				{
					// Exceptions thrown from here would be swallowed by the message loop,
					// so simply track the exception and display it here.
					var eventSource = "Application";
					var eventCategory = "ZenbeFen DTM Job Manager";
					var description = "WndProc: " + e.Message + " " + e.StackTrace;

					if (_Logger != null)
					{
						// A logger given through Initialize takes the exception; otherwise the
						// event log is used, creating the source under Application when missing,
						// and any failure while logging is ignored.
						_Logger.Log(eventCategory, e, "WndProc catched exception " + e.GetType()?.ToString());
					}
					else
					{
						try
						{
							if (!EventLog.SourceExists(eventCategory))

							{
								EventLog.CreateEventSource(eventCategory, eventSource);
							}
							EventLog.WriteEntry(
								eventCategory,
								description,
								EventLogEntryType.Warning);
						}
						catch
						{
						}
					}

					if (_bIsDebuggingSystem)
					{
						System.Windows.Forms.MessageBox.Show(string.Format("Exception caught by the LanleRel: {0}", description), "Exception caught by LanleRel");
					}

				}
			}

			if (m.Msg == cuiAwakeTrigger)
			{
				// WParam and LParam carry the identifier and awake condition given to
				// SignalAwakeTrigger.
				sendAwakeTrigger((int) m.WParam, (int) m.LParam);
			}
			base.WndProc(ref m);
		}

		private void workerThread()
		{
			// The first thread to run a trigger becomes the executing thread, which
			// SignalAwakeTrigger compares against.
			if (ExecutingThreadID == 0)
				ExecutingThreadID = Thread.CurrentThread.ManagedThreadId;

			// After StopExecution sets the event, the wait returns and sendNextTrigger runs once
			// more before this condition ends the thread.
			while (!ExecutionStopped)
			{
				// Either wait for next trigger or cyclical trigger time to elapse.
				if (m_iTimeoutTimeMS <= cNoCyclicTrigger)
				{
					m_ChangeEvent.WaitOne();
				}
				else
				{
					m_ChangeEvent.WaitOne(m_iTimeoutTimeMS, false);
				}

				// Reset comes before OnTrigger, so a signal raised during the trigger sets the
				// event again and causes one more pass.
				m_ChangeEvent.Reset();
				sendNextTrigger();
			}
		}

		private void sendNextTrigger()
		{
			if (ExecutingThreadID == 0)
				ExecutingThreadID = Thread.CurrentThread.ManagedThreadId;

			OnTrigger();
		}

		private void sendAwakeTrigger(int iIdentifier, int iAwakeCondition)
		{
            OnAwakeTrigger(iIdentifier, iAwakeCondition);
        }

		private void TriggerTimerTick(object sender, EventArgs e)
		{
			sendNextTrigger();
		}

		private void StampTimerTick(object sender, EventArgs e)
		{
			if (!_bStampTimerTickInProgress)
			{
				try
				{
					_bStampTimerTickInProgress = true;
					(_OnDateTimeStamp)?.Invoke(DateTime.Now);
				}
				finally
				{
					_bStampTimerTickInProgress = false;
				}
			}
		}

		#endregion

		#region protected methods

		/// <summary>
		/// Empty here; derived classes put their per-trigger work in it, called from the worker
		/// thread, the trigger timer or a posted trigger message.
		/// </summary>
		protected virtual void OnTrigger()
		{
		}

		/// <summary>
		/// Receives the identifier and condition of a wake-up, either directly from
		/// SignalAwakeTrigger or from the posted message.
		/// </summary>
		protected virtual void OnAwakeTrigger(int iIdentifier, int iAwakeCondition)
		{
		}

		#endregion

		#region protected properties

		protected string DebugStateText
		{
			get => m_txtState.Text;
            set
			{
				// Refresh repaints at once instead of waiting for the next paint message.
				m_txtState.Text = value;
				Refresh();
			}
		}

		#endregion

		#region public properties

		public int ExecutingThreadID { get; private set; }

		public bool ExecutionStopped { get; private set; }

		/// <summary>
		/// Showing gives a taskbar entry and a sizable 352x275 window at (0,0); hiding leaves a
		/// borderless 10x10 window parked at (-50,-50). Setting the current value again does
		/// nothing.
		/// </summary>
		public bool ShowDebugWindow
		{
		    get => _bShowDebugWindow;
            set
			{
				//Ignore if no change
				if (value && !_bShowDebugWindow)
				{
					ShowInTaskbar = true;	// May activate the window.
					FormBorderStyle = FormBorderStyle.Sizable;
					Size = new Size(352, 275);
					StartPosition = FormStartPosition.WindowsDefaultLocation;	//This is required to apply Window-Location AFTER Window has shown
					Location = new Point(0, 0);
					Show();									//Also required (or Location is or stays out of Screen)
					_bShowDebugWindow = value;
				}
				// Ignore if no change
				else if (!value && _bShowDebugWindow)
				{
					Hide();
					ShowInTaskbar = false;	// May activate the window.
					FormBorderStyle = FormBorderStyle.None;
					Size = new Size(10, 10);
					StartPosition = FormStartPosition.Manual;
					Location = new Point(-50, -50);	//Hide() sometimes doesn't remove window frame from screen (if debugging)
					_bShowDebugWindow = value;
				}
			}
		}

		#endregion
		#region public methods

		/// <summary>
		/// Does not wait for the worker thread to end; it is only woken so it can observe
		/// ExecutionStopped.
		/// </summary>
		public virtual void StopExecution()
		{
			ExecutionStopped = true;
			m_ChangeEvent?.Set();

			if (Visible)
			{
				Visible = false;
			}

			_TriggerTimer.Enabled = false;
		    _StampTimer.Enabled = false;
		}

		/// <summary>
		/// Worker mode sets the event; message mode posts a trigger message, so OnTrigger runs
		/// later on the window thread rather than inside this call.
		/// </summary>
		protected void SignalNextTrigger()
		{
			if (m_ChangeEvent != null)
			{
				m_ChangeEvent.Set();
			}
			else
			{
				PostMessage(cuiTrigger, 0, 0);
			}
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "No exception is expected should the registry value not be present.")]
		private bool ReadDebuggingSystemInfo()
		{
			// Returns true only when the value under HKLM parses as a boolean true,
			// case-insensitively. A missing key gives false without parsing, and a missing or
			// non-boolean value makes bool.Parse throw, which the catch turns into false.
			var bRetVal = false;
			//Read Debugging trace parameter
			var regKeyParameter =
				Registry.LocalMachine.OpenSubKey(
					_cstrRegistryKeyParameterRootPath,
					false);
			if (regKeyParameter != null)
			{
				try
				{
					bRetVal = bool.Parse(
						(string) regKeyParameter.GetValue(
							_cstrRegistryKeyIsDebuggingSystem));
				}
				catch
				{
					// Missing key or improper value default to false for ID.
					bRetVal = false;
				}
			}

			return bRetVal;
		}

		internal void SignalAwakeTrigger(int iIdentifier, int iAwakeCondition)
		{
			// Before any trigger has run, ExecutingThreadID is 0, which matches no managed thread
			// id, so the request is posted; on the executing thread the hook runs before this call
			// returns.
			if (ExecutingThreadID == Thread.CurrentThread.ManagedThreadId)
			{
				OnAwakeTrigger(iIdentifier, iAwakeCondition);
			}
			else
			{
				PostMessage(cuiAwakeTrigger, iIdentifier, iAwakeCondition);
			}
		}

		#endregion

		#region from winuser.h

		[DllImport("user32.dll")]
		private static extern int PostMessage(HandleRef hWnd, int msg, int wParam, int lParam);

		#endregion

		#region from Code Generated by Windows Form Designer

        /// <remarks>
        ///Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </remarks>
        private void InitializeComponent()
        {
            components = new Container();
            m_txtState = new TextBox();
            _TriggerTimer = new System.Windows.Forms.Timer(components);
            _StampTimer = new System.Windows.Forms.Timer(components);
            SuspendLayout();
            //
            //m_txtState
            //
            m_txtState.Dock = DockStyle.Fill;
            m_txtState.Location = new Point(0, 0);
            m_txtState.Multiline = true;
            m_txtState.Name = "m_txtState";
            m_txtState.ReadOnly = true;
            m_txtState.Size = new Size(352, 275);
            m_txtState.TabIndex = 0;
            m_txtState.Text = "";
            //
            //_TriggerTimer
            //
            _TriggerTimer.Tick += TriggerTimerTick;
            //
            //_StampTimer
            //
            _StampTimer.Tick += StampTimerTick;
            //
            //clsAsyncJobStarter
            //
            AutoScaleBaseSize = new Size(5, 13);
            ClientSize = new Size(352, 275);
            ControlBox = false;
            Controls.Add(m_txtState);
            Name = "clsAsyncJobStarter";
            Text = "JobManager Window";
            ResumeLayout(false);
        }

        #endregion
    }
}
