/*
 * Shows the DTM communication log as read-only text that grows with each update of the observed
 * log variable. OnInitialised registers one observer whose notifications reach OnObserverUpdate,
 * are moved to the UI thread and handled in DoOnUpdate. The first two updates after initialisation
 * are skipped; later ones are deserialized into a TransactionLog, formatted by
 * TransactionLogBuilder and appended, with the oldest lines trimmed once the box grows past a
 * limit. CleanLog empties the box on demand.
 */
using GenericSDK.ControlBase;
using GuiControls.Classes;
using GuiControls.Controls;
using System;
using System.ComponentModel;

namespace CommDTM.UI.Display
{
    using System.Windows.Forms;
    using CommDTM.Helpers;
    using SDKTYPELIBLib;
    using System.Linq;

    public class ctrlDisplayCommunicationLog : ctrlBaseDisplayControl
    {
        /// <summary>
        /// Counts updates since OnInitialised; with ignoreUpdateCount at 2, the third notification
        /// is the first one shown.
        /// </summary>
        int totalUpdateCount = 0;

        const int ignoreUpdateCount = 2;

        private ObserverCallbackHelper m_ObserverCallbackHelper;

        private int m_VarCommunicationLogObserverId;

        #region Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {

                if (m_ObserverCallbackHelper != null)
                {
                    m_ObserverCallbackHelper.Dispose();
                }
            }

            m_ObserverCallbackHelper = null;

            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.logBox = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // logBox
            // 
            this.logBox.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.logBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.logBox.Location = new System.Drawing.Point(0, 0);
            this.logBox.MaxLength = 0;
            this.logBox.Multiline = true;
            this.logBox.Name = "logBox";
            this.logBox.ReadOnly = true;
            this.logBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.logBox.Size = new System.Drawing.Size(1003, 559);
            this.logBox.TabIndex = 0;
            // 
            // ctrlDisplayCommunicationLog
            // 
            this.AutoScroll = true;
            this.AutoScrollMinSize = new System.Drawing.Size(511, 337);
            this.Controls.Add(this.logBox);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ctrlDisplayCommunicationLog";
            this.Size = new System.Drawing.Size(1003, 559);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Guards the trim-and-append step in DoOnUpdate.
        /// </summary>
        private readonly object _logBuilderLock = new object();

        public ctrlDisplayCommunicationLog()
            : this(string.Empty)
        {
        }

        public ctrlDisplayCommunicationLog(string displayname) : base(displayname, false)
        {
            InitializeComponent();
        }


        /// <summary>
        /// Resets the update counter and creates a new callback helper before registering the
        /// single log observer, keyed by its ID as a string.
        /// </summary>
        protected override void OnInitialised()
        {
            base.OnInitialised();
            totalUpdateCount = 0;
            m_ObserverCallbackHelper = new ObserverCallbackHelper(new OnObserverUpdateDelegate(OnObserverUpdate));

            m_VarCommunicationLogObserverId = SDKComponentObserverDesc.GetNextId();

            base.ComponentManager.AddComponent(m_VarCommunicationLogObserverId.ToString(),
                new CWSingleObserver(enumSDKAccessType.dtm, OBJID.VarCommunicationLogList.ToString(), m_ObserverCallbackHelper,
                    m_VarCommunicationLogObserverId, new enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.valueChanged }));
        }

        public string DataPath { get; set; }

        public string LangId { get; set; }

		public bool Locked { get; set; }

		private delegate void DoOnUpdateDelegate(int iVariable, enumSDKStdAttributeObserver enObserver, Object newValue);

        private void DoOnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, Object newValue)
        {                   
            if (iVariable == m_VarCommunicationLogObserverId)
            {
                var updateCount = ++this.totalUpdateCount;

                if (updateCount <= ignoreUpdateCount)
                {
                    return;
                }

                TransactionLog list;

                try
                {
                    var transLogData = newValue as String;
                    // A null, empty or non-string value yields no list, and a payload that fails
                    // to deserialize is also treated as no list, so such updates add nothing.
                    list = string.IsNullOrEmpty(transLogData) ?
                        null :
                        DtmSerialization.Deserialize<TransactionLog>(transLogData);
                }
                catch
                {
                    list = null;
                }

                if (list != null)
                {
                    lock (_logBuilderLock)
                    {
                        // Once the box holds more than 20,000 lines, the oldest 20 are removed
                        // before appending; e.g. 20,005 lines become 19,985.
                        if (logBox.Lines.Length > MAX_LOG_LINES__MAX_COUNT)
                        {
                            var innerText = logBox.Lines.Skip(MAX_LOG_LINES__REMOVE);
                            logBox.Lines = innerText.ToArray();
                        }

                        var newLog = new TransactionLogBuilder(list).ToString();
                        logBox.AppendText(newLog);
                        logBox.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Called by the observer helper, possibly on another thread; the update is queued onto the
        /// UI thread and dropped once the control is disposed.
        /// </summary>
        private void OnObserverUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, Object newValue)
        {
            //Dispatch to UI-thread
            if (!IsDisposed)
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new DoOnUpdateDelegate(DoOnUpdate), new Object[] { iVariable, enObserver, newValue });
                }
                else
                {
                    DoOnUpdate(iVariable, enObserver, newValue);
                }
            }
        }

        private System.Windows.Forms.RichTextBox logBox;

        private const int MAX_LOG_LINES__REMOVE = 20;
        private const int MAX_LOG_LINES__MAX_COUNT = (20 * 1000); // if more than MAX_LOG_LINES__MAX_COUNT lines in logBox, remove 20 lines

        /// <summary>
        /// Clears only the text; the update counter is not reset, so updates past the first two
        /// keep being appended.
        /// </summary>
        public void CleanLog()
        {
            logBox.Clear();
        }
    }
}
