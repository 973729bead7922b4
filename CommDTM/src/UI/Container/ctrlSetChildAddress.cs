/*
 * Hosts a single address assignment display in a COM-registrable container whose one configured
 * button is Close. Construction builds the layout, routes the display's CloseRequested event to
 * CloseUI and gives the display its menu name. Once initialized, the container passes its SDK
 * manager to the display before the base initialization runs, and OnLoad makes the display
 * visible.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CommDTM.UI.Display;
using GuiControls.Controls;
using GuiControls.Interfaces;
using SDKTYPELIBLib;

namespace CommDTM.UI.Container
{
    /// <summary>
    /// This COM-visible container hosts the set-child-address display. Close is the only button it
    /// shows.
    /// </summary>
    [ComVisible(true), Guid("C0679A16-24CD-482F-BAF4-EB3F7029E469"), ProgId("LORVINOR.HART.CommDTM.SetChAddrCtrl")]
    public class ctrlSetChildAddress: ctrlBaseContainer
    {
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

        /// <summary>
        /// This field holds a ctrlDisplayAddressAssignmentList, a different type from the
        /// ctrlDisplayDevAddressAssignmentList that the device address list container hosts.
        /// </summary>
        private ctrlDisplayAddressAssignmentList ctrlDisplaySetChildAddress;

        private readonly System.ComponentModel.Container components = null;

        public ctrlSetChildAddress()  : base(string.Empty)
        {
            // This must run before the wiring below, because the display control is only created
            // inside InitializeComponent.
            InitializeComponent();

            this.BackColor = UiConsts.CCOLOR_DEFBACKCOLOR;

            // A close request from the inner display closes the whole UI.
            this.ctrlDisplaySetChildAddress.CloseRequested += ctrlDisplaySetChildAddress_CloseRequested;

            // The display is named with the address assignment list menu id.
            this.ctrlDisplaySetChildAddress.SetDisplayName(OBJID.MenuAddressAssignmentList.ToString());
            // Only the first slot, Close, gets a variable. The other three slots stay empty, so no
            // Apply, Cancel or default button is bound.
            SetButtonVariables(OBJID.ButtonClose.ToString(), string.Empty, string.Empty, string.Empty);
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

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ctrlDisplaySetChildAddress = new CommDTM.UI.Display.ctrlDisplayAddressAssignmentList();
            this.SuspendLayout();
            // 
            // ctrlDisplayConfiguration
            // 
            this.ctrlDisplaySetChildAddress.ClipRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.ctrlDisplaySetChildAddress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctrlDisplaySetChildAddress.Location = new System.Drawing.Point(0, 100);
            this.ctrlDisplaySetChildAddress.Name = "ctrlDisplayConfiguration";
            this.ctrlDisplaySetChildAddress.Size = new System.Drawing.Size(456, 268);
            this.ctrlDisplaySetChildAddress.TabIndex = 3;
            this.ctrlDisplaySetChildAddress.TabStop = false;
            this.Controls.Add(this.ctrlDisplaySetChildAddress);

            // 
            // ctrlAbout
            // 
            this.Name = "ctrlAbout";
            this.Size = new System.Drawing.Size(456, 372);
            this.Controls.SetChildIndex(this.ctrlDisplaySetChildAddress, 0);
            this.ResumeLayout(false);
        }
        #endregion

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            // The display is made visible only after the base load has run.
            this.ctrlDisplaySetChildAddress.Visible = true;
        }

        protected override void OnInitialized()
        {
            // The SDK manager is handed to the display before base.OnInitialized runs, so the
            // display already holds it during the base initialization.
            this.ctrlDisplaySetChildAddress.SDKManager = SDKManager;
            base.OnInitialized();
        }

        void ctrlDisplaySetChildAddress_CloseRequested(object sender, EventArgs e)
        {
            this.CloseUI();
        }
    }
}
