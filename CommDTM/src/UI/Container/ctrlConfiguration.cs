/*
 * A COM-visible configuration container that shows a communication interface combo box above an
 * extended configuration display. The interface type reaches the display along two paths. A user
 * selection in the combo box calls UpdateCommunicationInterface with fromBackend false. Backend
 * changes arrive through an observer that OnInitialized registers on the value of
 * VarCommunicationInterface; they are marshalled to the UI thread and passed on with fromBackend
 * true. Either path ends in the display's SetHartCommInterfaceType.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using SDKTYPELIBLib;
using GuiControls.Interfaces;
using GuiControls.Controls;
using GuiControls.Classes;
using GuiControls.Containers;

namespace CommDTM.UI.Container
{
    /// <summary>
    /// Summary description for ctrlConfiguration.
    /// </summary>
    [ComVisible(true), Guid("3E283BC9-CA49-4BAE-9E2C-27DCD290B40D"), ProgId("LORVINOR.HART.CommDTM.ConfigCtrl")]
    public class ctrlConfiguration : ctrlBaseContainer
    {
        /// <summary>
        /// Registration is handed to FDTGuiContainer; `new` hides the base class's static method of
        /// the same name.
        /// </summary>
        [ComRegisterFunction()]
        static new void ComRegister(Type t)
        {
            GuiControls.Containers.FDTGuiContainer.ComRegisterGui(t);
        }

        [ComUnregisterFunction()]
        static new void ComUnregister(Type t)
        {
            GuiControls.Containers.FDTGuiContainer.ComUnregisterGui(t);
        }

        #region Private Members
        /// <summary>
        /// Same signature as OnObserverUpdate, so BeginInvoke can queue DoOnUpdate with the
        /// unchanged arguments.
        /// </summary>
        delegate void DoOnUpdateDelegate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue);
        
        private CommDTM.UI.Display.ctrlDisplayExtendConfiguration dispConfiguration;
        /// <summary>
        /// Set in OnInitialized; it serves both as the component key and as the way DoOnUpdate
        /// recognises this observer's callbacks.
        /// </summary>
        private int m_CommunicationInterfaceObserverId;

        private System.Windows.Forms.Panel panelCommunicationInterface;
        private System.Windows.Forms.Panel panel2;
        private GuiControls.Controls.BaseComboBox cmbCommunucationInterface;
        private GuiControls.Controls.BaseLabel lblCommunucationInterface;

        /// <summary>
        /// Wraps OnObserverUpdate; it is created in the constructor, before OnInitialized hands it
        /// to the observer.
        /// </summary>
        private readonly GuiControls.Classes.ObserverCallbackHelper m_ObserverCallbackHelper;

        private readonly System.ComponentModel.Container components = null;
        #endregion


        #region constructor/destructor

        public ctrlConfiguration()
            : base(string.Empty)
        {
            InitializeComponent();
            this.SetWriteMenu(OBJID.MenuConfiguration.ToString());
            this.BackColor = UiConsts.CCOLOR_DEFBACKCOLOR;

            SetButtonVariables(OBJID.ButtonClose.ToString(), OBJID.ButtonApply.ToString(), OBJID.ButtonCancel.ToString(), string.Empty);

            // instantiate observer callback helper class
            this.m_ObserverCallbackHelper = new GuiControls.Classes.ObserverCallbackHelper(this.OnObserverUpdate);

            this.lblCommunucationInterface.VariableName = DianavLocID.LabelCommunicationInterface.ToString();
            this.cmbCommunucationInterface.VariableName = OBJID.VarCommunicationInterface.ToString();
            
            // Wired here after InitializeComponent, so user selections reach
            // UpdateCommunicationInterface.
            this.cmbCommunucationInterface.SelectedIndexChanged += new System.EventHandler(this.cmbCommunucationInterface_SelectedIndexChanged);

            //all new controls are write on value changed
            this.DefaultWriteValueMode = enumWriteValueMode.AutoWrite;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel2 = new System.Windows.Forms.Panel();
            this.panelCommunicationInterface = new System.Windows.Forms.Panel();
            this.cmbCommunucationInterface = new GuiControls.Controls.BaseComboBox();
            this.lblCommunucationInterface = new GuiControls.Controls.BaseLabel();
            this.dispConfiguration = new CommDTM.UI.Display.ctrlDisplayExtendConfiguration();
            this.pnlMain.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panelCommunicationInterface.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.panel2);
            this.pnlMain.Size = new System.Drawing.Size(685, 360);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.dispConfiguration);
            this.panel2.Controls.Add(this.panelCommunicationInterface);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(685, 360);
            this.panel2.TabIndex = 3;
            // 
            // panelCommunicationInterface
            // 
            this.panelCommunicationInterface.Controls.Add(this.cmbCommunucationInterface);
            this.panelCommunicationInterface.Controls.Add(this.lblCommunucationInterface);
            this.panelCommunicationInterface.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelCommunicationInterface.Location = new System.Drawing.Point(0, 0);
            this.panelCommunicationInterface.Name = "panelCommunicationInterface";
            this.panelCommunicationInterface.Size = new System.Drawing.Size(685, 37);
            this.panelCommunicationInterface.TabIndex = 3;
            // 
            // cmbCommunucationInterface
            // 
            this.cmbCommunucationInterface.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCommunucationInterface.DropDownWidth = 436;
            this.cmbCommunucationInterface.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cmbCommunucationInterface.FormattingEnabled = true;
            this.cmbCommunucationInterface.IntegralHeight = false;
            this.cmbCommunucationInterface.ItemVariable = "VarCommunicationInterfaceList";
            this.cmbCommunucationInterface.Location = new System.Drawing.Point(219, 8);
            this.cmbCommunucationInterface.Name = "cmbCommunucationInterface";
            this.cmbCommunucationInterface.ReadOnlyBackColor = System.Drawing.Color.Empty;
            this.cmbCommunucationInterface.Scope = "GLOBAL";
            this.cmbCommunucationInterface.ShowEnumItems = GuiControls.Controls.enumSDKShowEnumItems.UseItemVariable;
            this.cmbCommunucationInterface.Size = new System.Drawing.Size(436, 21);
            this.cmbCommunucationInterface.TabIndex = 104;
            // 
            // lblCommunucationInterface
            // 
            this.lblCommunucationInterface.AccessType = SDKTYPELIBLib.enumSDKAccessType.DSM_SDK_VAR_ACCESS_INPUT;
            this.lblCommunucationInterface.AutoSize = true;
            this.lblCommunucationInterface.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblCommunucationInterface.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblCommunucationInterface.Location = new System.Drawing.Point(30, 10);
            this.lblCommunucationInterface.Name = "lblCommunucationInterface";
            this.lblCommunucationInterface.Size = new System.Drawing.Size(124, 13);
            this.lblCommunucationInterface.Supplement = "";
            this.lblCommunucationInterface.TabIndex = 105;
            this.lblCommunucationInterface.Text = "Communication Interface";
            this.lblCommunucationInterface.UseValidity = true;
            this.lblCommunucationInterface.VariableName = "";
            this.lblCommunucationInterface.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.EnterKeyTrigger;
            // 
            // dispConfiguration
            // 
            this.dispConfiguration.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dispConfiguration.Location = new System.Drawing.Point(0, 37);
            this.dispConfiguration.Name = "dispConfiguration";
            this.dispConfiguration.Size = new System.Drawing.Size(685, 323);
            this.dispConfiguration.TabIndex = 4;
            // 
            // ctrlConfiguration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "ctrlConfiguration";
            this.Size = new System.Drawing.Size(685, 500);
            this.pnlMain.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panelCommunicationInterface.ResumeLayout(false);
            this.panelCommunicationInterface.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        private void UpdateCommunicationInterface(int selectedValue, bool fromBackend)
        {
            // The cast does not check the range, so an int outside the enum's defined values
            // passes through as it is.
            Variables.VarCommunicationInterface.CommunicationInterfaceType newMode = (Variables.VarCommunicationInterface.CommunicationInterfaceType)selectedValue;
            this.dispConfiguration.SetHartCommInterfaceType(newMode, fromBackend);            
        }

        #region ctrlBaseContainer
        protected override void OnInitialized()
        {
            base.OnInitialized();

            this.m_CommunicationInterfaceObserverId = GuiControls.Controls.SDKComponentObserverDesc.GetNextId();
            // The observer is stored under its id formatted as a string and reports only value
            // changes.
            this.ComponentManager.AddComponent(
                string.Format("{0}", this.m_CommunicationInterfaceObserverId),
                new GenericSDK.ControlBase.CWSingleObserver(
                    enumSDKAccessType.DSM_SDK_VAR_ACCESS_INPUT,
                    OBJID.VarCommunicationInterface.ToString(),
                    this.m_ObserverCallbackHelper,
                    this.m_CommunicationInterfaceObserverId,
                    new enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.DSM_SDK_OBSERVER_ON_STD_ATTRIBUTE_VALUE }));
        }

        #endregion

        #region Private Methods

        private void DoOnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
        {
            // update comm interface
            if (iVariable == this.m_CommunicationInterfaceObserverId)
            {
                // The unboxing requires newValue to hold a boxed int.
                this.UpdateCommunicationInterface((int)newValue, true);
            }
        }

        private void OnObserverUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
        {
            // Observer callbacks can still arrive after the control is disposed; they are dropped.
            if (!this.IsDisposed)
            {
                // dispatch the updates to the right thread and to the corresponding method
                if (this.InvokeRequired)
                {
                    // BeginInvoke queues the call without blocking the observer's thread;
                    // DoOnUpdate runs later on the UI thread.
                    this.BeginInvoke(new DoOnUpdateDelegate(this.DoOnUpdate), new object[] { iVariable, enObserver, newValue });
                }
                else
                {
                    DoOnUpdate(iVariable, enObserver, newValue);
                }
            }
        }

        #endregion
        #region Private Events
        private void cmbCommunucationInterface_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The value starts as a boxed long, which GetValue replaces by ref; it is unboxed as
            // Int64 and then narrowed, so 2L becomes 2.
            object value = 0L;
            this.cmbCommunucationInterface.GetValue(ref value);
            int selectedValue = (int)(Int64)value;

            this.UpdateCommunicationInterface(selectedValue, false);
        }
        #endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Moving the Fill-docked display to the front of the z-order docks it last, so it
            // fills only the space left below the Top-docked interface panel.
            dispConfiguration.BringToFront();
        }

        
    }    
}
