/*
 * A status icon for one variable: it shows an image while the status is TOBEWRITTEN and no image
 * otherwise. An observer feeds it the variable's STATUS and DVISIBLE attributes on the UI thread.
 * AddChangeBaseObject can also link another IBaseVariable: that object's change flag forces
 * TOBEWRITTEN, and clearing it reverts to UNKNOWN only when the observed status is UNKNOWN. Most
 * IBaseVariable members are fixed values or do nothing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using GenericSDK.ControlBase;
using SDKTYPELIBLib;
using GuiControls.Classes;
using GuiControls.Interfaces;

namespace GuiControls.Controls
{
	/// <summary>
    /// Summary description for BaseStateInfo.
	/// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class BaseStateInfo : BaseControl, IBaseVariableManager, IBaseVariable
	{
		/// <summary>
		/// Owns the image list, so disposing it releases the icons.
		/// </summary>
		private System.ComponentModel.IContainer components;

        /// <summary>
        /// Set by InitializeControl; AddObserver depends on it.
        /// </summary>
        private IXPComponentManager m_ComponentManager;
        
        /// <summary>
        /// Never assigned, so it stays false and only m_bLocked decides Enabled.
        /// </summary>
        private readonly bool m_bReadonly;
        private bool m_bLocked;

        /// <summary>
        /// Keys of the registered observers, removed in Dispose.
        /// </summary>
        private ArrayList m_SdkIdList;
        private ObserverCallbackHelper m_ObserverCallbackHelper;

        /// <summary>
        /// AccessType sets both fields; the used one can be swapped for the container's type when
        /// it is DEFAULT.
        /// </summary>
        private enumSDKAccessType m_SDKAccessType = enumSDKAccessType.enAccess_BEST;
        private enumSDKAccessType m_UsedSDKAccessType = enumSDKAccessType.enAccess_BEST;

        public string VariableName { get; set; } = "";

        /// <summary>
        /// Icons loaded from the resources; SetStatus uses entry 1.
        /// </summary>
        private System.Windows.Forms.ImageList imglstStatusIcon;

        private System.Windows.Forms.PictureBox picState;

        /// <summary>
        /// The linked object whose OnChanged event this control follows.
        /// </summary>
        private IBaseVariable m_BaseChangeObject;

        /// <summary>
        /// m_Value is the status shown. m_BaseCodeValue is the last status reported by the observer
        /// and is used to decide what clearing a linked change reverts to.
        /// </summary>
        private enumSDKObserverStatusType m_Value = enumSDKObserverStatusType.enObserverStatus_UNKNOWN;
        private enumSDKObserverStatusType m_BaseCodeValue = enumSDKObserverStatusType.enObserverStatus_UNKNOWN;

        /// <summary>
        /// When false, DVISIBLE updates leave Visible alone.
        /// </summary>
        public bool UseValidity { get; set; } = true;

        public BaseStateInfo()
		{
			InitializeComponent();
            m_SdkIdList = new ArrayList();
            // Only the standard-attribute callback is wired; this control has no label observer.
            m_ObserverCallbackHelper = new ObserverCallbackHelper(new OnObserverUpdateDelegate(OnObserverUpdate));
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
        protected override void Dispose(bool disposing)
		{
            // Unregisters the observers and unsubscribes from the linked object. A new delegate
            // for the same target and method compares equal, so the -= removes the handler.
            if (disposing)
            {
                if (m_ComponentManager != null && m_SdkIdList != null)
                {
                    for (int i = 0; i < m_SdkIdList.Count; i++)
                    {
                        m_ComponentManager.RemoveComponent(((string)m_SdkIdList[i]));
                    }
                }
                if (m_ObserverCallbackHelper != null)
                    m_ObserverCallbackHelper.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
                if (m_BaseChangeObject != null)
                {
                    m_BaseChangeObject.OnChanged -= new DelegateOnChanged(OnBaseObjectChange);
                }
            }
            m_SdkIdList = null;
            m_ObserverCallbackHelper = null;
            m_ComponentManager = null;
            m_BaseChangeObject = null;
            base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ResourceManager resources = new System.Resources.ResourceManager(typeof(BaseStateInfo));
			this.imglstStatusIcon = new ImageList(this.components);
			this.picState = new PictureBox();
			this.SuspendLayout();
			// 
			// imglstStatusIcon
			// 
			this.imglstStatusIcon.ImageSize = new Size(16, 16);
			this.imglstStatusIcon.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglstStatusIcon.ImageStream")));
            this.imglstStatusIcon.TransparentColor = Color.Transparent;
			// 
			// picState
			// 
            this.picState.BackColor = Color.Transparent;
			this.picState.Dock = System.Windows.Forms.DockStyle.Fill;
			this.picState.Location = new System.Drawing.Point(0, 0);
			this.picState.Name = "picState";
            this.picState.Size = new System.Drawing.Size(64, 56);
			this.picState.SizeMode = PictureBoxSizeMode.CenterImage;
			this.picState.TabIndex = 0;
			this.picState.TabStop = false;
            this.Controls.Add(this.picState);
            this.Name = "BaseStateInfo";
            this.Size = new System.Drawing.Size(64, 56);
			this.ResumeLayout(false);
        }
		#endregion

        #region IBaseVariableManager Member

        /// <summary>
        /// Connection state changes have no effect.
        /// </summary>
        void IBaseVariableManager.OnConnectionStatusChange(enumSDKConnectionState iStatus)
        {
        }

        /// <summary>
        /// Only the component manager is kept; the display manager and writer are not used here.
        /// </summary>
        void IBaseVariableManager.InitializeControl(IXPComponentManager componentmanager, GuiControls.Interfaces.IBaseDisplayManager displaymanager, GuiControls.Interfaces.IBaseVariableWriter variablewriter)
        {
            m_ComponentManager = componentmanager;

            // Applies only after AccessType was set to DEFAULT, since the fields start as BEST.
            if (m_UsedSDKAccessType == enumSDKAccessType.enAccess_DEFAULT)
            {
                m_UsedSDKAccessType = CToolFunctions.GetContainerAccessType(this.Parent);
            }

            // No variable name means no observer, so only SetValue and the linked object change
            // the icon.
            if (this.VariableName != "")
            {
                int observerId = SDKComponentObserverDesc.GetNextId();
                this.AddObserver(observerId, new CWSingleObserver(m_UsedSDKAccessType, this.VariableName, m_ObserverCallbackHelper, observerId, new enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.enObserver_STATUS, enumSDKStdAttributeObserver.enObserver_DVISIBLE }));
            }
        }

        void IBaseVariableManager.Lock()
        {
            m_bLocked = true;
            updateLockStatus();
        }

        void IBaseVariableManager.Unlock()
        {
            m_bLocked = false;
            updateLockStatus();
        }

        #region Observer

        private delegate void DoOnUpdateDelegate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue);
        private void DoOnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
        {
            switch (enObserver)
            {
                case enumSDKStdAttributeObserver.enObserver_STATUS:
                    // Both fields are updated, so the observed status becomes the baseline that
                    // OnBaseObjectChange reverts to.
                    m_Value = (enumSDKObserverStatusType)newValue;
                    m_BaseCodeValue = m_Value;
                    SetStatus();
                    break;
               
                case enumSDKStdAttributeObserver.enObserver_DVISIBLE:
                    if (this.UseValidity)
                    {
                        this.Visible = System.Convert.ToBoolean(newValue);
                    }
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Queues updates onto the UI thread when a callback arrives from another thread.
        /// </summary>
        private void OnObserverUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
        {
            if (!this.IsDisposed)
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new DoOnUpdateDelegate(DoOnUpdate), new object[] { iVariable, enObserver, newValue });
                }
                else
                {
                    DoOnUpdate(iVariable, enObserver, newValue);
                }
            }
        }
       
        #endregion Observer

        #endregion IBaseVariableManager Member

		#region IBaseVariable Member.
        /// <summary>
        /// Not used
        /// </summary>
        [DefaultValue(true)]
        bool IBaseVariable.UseHandling { get { return true; } set { } }

        /// <summary>
        /// Always reports ReadWrite; the setter has no effect.
        /// </summary>
        [DefaultValue(enumHandling.ReadWrite)]
        enumHandling IBaseVariable.Handling
        {
            get { return enumHandling.ReadWrite; }
            set { }
        }
        #endregion

        #region IBaseVariable Member


        /// <summary>
        /// Handlers are discarded and the event is never raised.
        /// </summary>
        event DelegateOnChanged IBaseVariable.OnChanged
        {
            add { }
            remove { }
        }

        #endregion

        #region IBaseVariable Member


        public bool ValidateVariable()
        {
            // No validation is done; the result is always false.
            return false;
        }

        public enumSDKAccessType AccessType
        {
            get { return m_SDKAccessType; }
            set
            {
                m_SDKAccessType = value;
                m_UsedSDKAccessType = value;
            }
        }

        /// <summary>
        /// The mode is fixed and assignments are ignored.
        /// </summary>
        [DefaultValue(enumWriteValueMode.UseContainerSetting)]
        public enumWriteValueMode WriteValueMode
        {
            get { return enumWriteValueMode.UseContainerSetting; }
            set { }
        }

        /// <summary>
        /// Always true; assignments are ignored.
        /// </summary>
        [DefaultValue(true)]
        public bool ShowToBeWrittenState
        {
            get { return true; }
            set { }
        }
        #endregion

        #region IBaseVariable Member


        /// <summary>
        /// Stored but not read in this class.
        /// </summary>
        public GuiControls.Interfaces.enumSDKLabelUsage LabelUsage { get; set; }


        /// <summary>
        /// There is nothing to write, so it reports success.
        /// </summary>
        public bool WriteValue()
        {
            return true;
        }

        public bool DiscardUnsavedChanges()
        {
            return false;
        }

        public bool GetValue(ref object value)
        {
            // Returns the shown status, which may come from the observer, SetValue or the linked
            // object.
            value = m_Value;
            return true;
        }

        public bool SetValue(object value)
        {
            bool bRetCode = false;
            // Only a boxed enumSDKObserverStatusType is accepted; a boxed int fails the type test
            // and false is returned.
            if (value is enumSDKObserverStatusType)
            {
                enumSDKObserverStatusType newValue = (enumSDKObserverStatusType)value;
                // m_BaseCodeValue is left unchanged, so the observer's status still decides what a
                // cleared linked change reverts to.
                m_Value = newValue;
                SetStatus();
                bRetCode = true;
            }
            return bRetCode;
        }
 

        #endregion

        /// <summary>
        /// Adds Observer to XPComponent.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="comp"></param>
        private void AddObserver(int id, IXPComponent comp)
        {
            // Records the key for Dispose before registering; m_ComponentManager must be set.
            string sKey = id.ToString();
            m_SdkIdList.Add(sKey);
            m_ComponentManager.AddComponent(sKey, comp);
        }
       

        private void updateLockStatus()
        {
            this.Enabled = !(m_bReadonly || m_bLocked);
        }

        /// <summary>
        /// TOBEWRITTEN shows image 1; any other status assigns null and clears the picture.
        /// </summary>
        private void SetStatus()
        {
            Image imgState = null;

            if (m_Value == enumSDKObserverStatusType.enObserverStatus_TOBEWRITTEN)
            {
                imgState = this.imglstStatusIcon.Images[1];
            }
            this.picState.Image = imgState;
        }

        /// <summary>
        /// Unhooks the previous object before linking the new one; passing null only detaches.
        /// </summary>
        public void AddChangeBaseObject(IBaseVariable obj)
        {
            if (m_BaseChangeObject != null)
            {
                m_BaseChangeObject.OnChanged -= new DelegateOnChanged(OnBaseObjectChange);
            }
            m_BaseChangeObject = obj;
            if (m_BaseChangeObject != null)
            {
                m_BaseChangeObject.OnChanged += new DelegateOnChanged(OnBaseObjectChange);
            }
        }

        /// <summary>
        /// For example, with the observer at UNKNOWN, a true flag shows the icon and a false flag
        /// clears it again. If the observer reported any other status, a false flag leaves
        /// TOBEWRITTEN in place until the next STATUS update.
        /// </summary>
        private void OnBaseObjectChange(object source, bool changeflag)
        {
            if (changeflag)
            {
                m_Value = enumSDKObserverStatusType.enObserverStatus_TOBEWRITTEN;
            }
            else
            {
                if (m_BaseCodeValue == enumSDKObserverStatusType.enObserverStatus_UNKNOWN)
                {
                    m_Value = enumSDKObserverStatusType.enObserverStatus_UNKNOWN;
                }
            }
            SetStatus();
        }
	}
}
