/*
 * Lets a derived container supply a separate object as its inner control, which is reported to
 * GuiConnector when the ActiveX control is initialized. The derived class must call
 * SetInnerControl first; after initialization the inner control is fixed.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GenericSDK.ControlBase;
using GuiControls.Controls;
using GuiControls.Interfaces;
using JobManagement;
using SDKTYPELIBLib;
using GuiControls.Classes;


namespace GuiControls.Containers
{
    [ComVisible(true)]
    public class FDTGuiControlContainerWithInnerControl : FDTGuiContainer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Object reported to GuiConnector instead of this container; null until SetInnerControl
        /// succeeds.
        /// </summary>
        private Object m_InnerCtrl;
        /// <summary>
        /// Set once the inner control has been reported, after which SetInnerControl refuses any
        /// replacement.
        /// </summary>
        private bool m_InnerCtrlInitialized = false;

        public FDTGuiControlContainerWithInnerControl()
        {
            InitializeComponent();
        }

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // The reference is dropped only when disposing is true.
                m_InnerCtrl = null;
            }
            base.Dispose(disposing);
        }
        #endregion Dispose

        #region Windows Forms Code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        /// <summary>
        /// Implement Create and Destroy of implemented InnerCtrl
        /// </summary>
        protected override bool OnActiveXControlInit()
        {
            bool success = false;
            // With no inner control set, nothing is reported and initialization returns false,
            // unlike FDTSDKGuiContainer, which reports itself.
            if (m_InnerCtrl != null)
            {
                m_InnerCtrlInitialized = true;
                GuiConnector.OnInnerControlCreated(InvokeId, m_InnerCtrl);
                success = true;
            }
            return success;
        }

 
        /// <summary>
        /// Returns false and keeps the old value if the container is disposed, disposing or already
        /// initialized.
        /// </summary>
        protected bool SetInnerControl(object innerctrl)
        {
            bool success = false;
            if ((!this.IsDisposed) && (!this.Disposing) && (!m_InnerCtrlInitialized))
            {
                m_InnerCtrl = innerctrl;
                success = true;
            }
            return success;
        }
    }
}
