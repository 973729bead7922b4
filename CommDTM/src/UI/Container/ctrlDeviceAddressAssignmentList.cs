/*
 * Wraps one display control, the device address assignment list, in a container that can be
 * registered and created as a COM control. The constructor builds the layout, routes the display's
 * close request to CloseUI, names the display and puts Refresh in the default button slot. The
 * later lifecycle hooks pass state down to the display: OnInitialized hands over the SDK manager,
 * OnLock and OnUnlock mirror the lock flag, and a Refresh click asks the display to rebuild its
 * list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using SDKTYPELIBLib;
using GuiControls.Controls;
using GuiControls.Classes;
using GuiControls.Containers;
using CommDTM.UI.Display;

namespace CommDTM.UI.Container
{
    /// <summary>
    /// This COM-visible container hosts the device address list. Its only button is Refresh, placed
    /// in the default button slot.
    /// </summary>
    [ComVisible(true), Guid("47811E72-5526-4EB5-8E40-0742ED915296"), ProgId("LORVINOR.HART.CommDTM.DevAdrAssignCtrl")]
    public class ctrlDeviceAddressAssignmentList : ctrlBaseContainer
    {
        /// <summary>
        /// Registration and unregistration are both handed to the shared FDT GUI container helper,
        /// which receives the concrete type as t.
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

        private CommDTM.UI.Display.ctrlDisplayDevAddressAssignmentList ctrlDisplayAddressAssignmentList;

        private readonly System.ComponentModel.Container components = null;

        public ctrlDeviceAddressAssignmentList() : base(String.Empty)
        {
            
            // This must run first, because the display control that is wired up and named below is
            // only created inside InitializeComponent.
            InitializeComponent();

            this.BackColor = UiConsts.CCOLOR_DEFBACKCOLOR;

            // A close request from the inner display closes the whole UI.
            this.ctrlDisplayAddressAssignmentList.CloseRequested += ctrlDisplayAddressAssignmentList_CloseRequested;

            this.ctrlDisplayAddressAssignmentList.SetDisplayName(OBJID.MenuDeviceAddressAssignmentList.ToString());
            // Only the fourth slot, the default button, is set. Its clicks arrive in
            // OnButtonClick_Default.
            SetButtonVariables(string.Empty, string.Empty, string.Empty, OBJID.ButtonRefresh.ToString());
        }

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


        private void InitializeComponent()
        {
            this.ctrlDisplayAddressAssignmentList = new CommDTM.UI.Display.ctrlDisplayDevAddressAssignmentList();
            pnlMain.SuspendLayout();
            SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.ctrlDisplayAddressAssignmentList);

            this.pnlMain.Size = new System.Drawing.Size(768, 352);
            // 
            // ctrlDisplayAddressAssignmentList
            // 
            this.ctrlDisplayAddressAssignmentList.ClipRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.ctrlDisplayAddressAssignmentList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctrlDisplayAddressAssignmentList.Location = new System.Drawing.Point(0, 0);
            this.ctrlDisplayAddressAssignmentList.Name = "ctrlDisplayAddressAssignmentList";
            this.ctrlDisplayAddressAssignmentList.Size = new System.Drawing.Size(764, 348);
            this.ctrlDisplayAddressAssignmentList.TabIndex = 4;
            this.ctrlDisplayAddressAssignmentList.TabStop = false;
            // 
            // ctrlDeviceAddressAssignmentList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);

            this.Name = "ctrlDeviceAddressAssignmentList";
            this.Size = new System.Drawing.Size(768, 461);
            pnlMain.ResumeLayout(false);
            ResumeLayout(false);
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The display is made visible only after the base load has run.
            this.ctrlDisplayAddressAssignmentList.Visible = true;
        }

        /// <summary>
        /// The lock state is copied to the inner display before the base container handles it.
        /// OnUnlock clears it the same way.
        /// </summary>
        protected override void OnInitialized()
        {
            // The container's SDK manager is passed to the display before base.OnInitialized runs,
            // so the display already holds it during the base initialization.
            this.ctrlDisplayAddressAssignmentList.SDKManager = SDKManager;
            base.OnInitialized();
        }

        protected override void OnLock()
        {
            this.ctrlDisplayAddressAssignmentList.Locked = true;
            base.OnLock();
        }

        protected override void OnUnlock()
        {
            this.ctrlDisplayAddressAssignmentList.Locked = false;
            base.OnUnlock();
        }

        void ctrlDisplayAddressAssignmentList_CloseRequested(object sender, EventArgs e)
        {
            this.CloseUI();
        }

        /// <summary>
        /// The default button is Refresh. Each click asks the inner display to rebuild its device
        /// list.
        /// </summary>
        protected override void OnButtonClick_Default(object sender, System.EventArgs e)
        {
            this.ctrlDisplayAddressAssignmentList.RefreshDeviceList();
        }
    }    
}
