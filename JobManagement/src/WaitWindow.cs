/*
 * Provides an invisible modal form that waits for an AsyncJob while the calling thread keeps
 * pumping window messages. WaitForJobFinished wires the job and a state-change handler into a new
 * form and calls ShowDialog. When the form is created it subscribes to the job; a finished status
 * then closes the form and unsubscribes, which lets ShowDialog return.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace JobManagement {
    public class WaitWindow : Form {
        /// <summary>
        ///Required designer variable.
        /// </summary>
        readonly Container components;
        delOnAsyncJobStateChange m_onJobChange;
        AsyncJob m_Job;

        public WaitWindow() {
            InitializeComponent();
        }
        /// <summary>
        ///Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows FormsGenerated code
        /// <summary>
        ///Required method for Designer support - do not modify 
        ///the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(1, 1);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Location = new System.Drawing.Point(-50, -50);
            this.MinimizeBox = false;
            this.Name = "clsWaitWindow";
            this.Opacity = 0;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "WaitWindow";

        }
        #endregion

        /// <summary>
        /// Only a finished status acts; intermediate state changes leave the dialog open.
        /// </summary>
        void jobStateChange(AsyncJob Job, AsyncJob.enumStatus oldState, AsyncJob.enumStatus newState) {
            if(AsyncJob.IsFinishedStatus(newState)) {
                Close();
                Job.OnAsyncJobStatusChange -= m_onJobChange;
                m_Job = null;
            }
        }
        /// <summary>
        /// Modal dialog for Waiting
        /// </summary>
        public static void WaitForJobFinished(AsyncJob Job) {
            // The designer settings make the form 1x1, fully transparent, borderless and
            // positioned off screen, so the modal loop runs without anything visible.
            WaitWindow waitWindow = new WaitWindow();
            waitWindow.m_onJobChange = waitWindow.jobStateChange;
            waitWindow.m_Job = Job;
            waitWindow.ShowDialog();

        }

        /// <summary>
        /// Subscribes here rather than before ShowDialog. If the job has already finished, the
        /// handler is called directly so the dialog does not wait for a change that already
        /// happened.
        /// </summary>
        protected override void OnCreateControl() {
            base.OnCreateControl();
            AsyncJob job = m_Job;
            job.OnAsyncJobStatusChange += m_onJobChange;
            if(job.IsFinished()) {
                jobStateChange(job, job.Status, job.Status);
            }
        }
    }
}
