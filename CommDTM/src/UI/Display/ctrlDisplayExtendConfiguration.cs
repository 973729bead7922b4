/*
 * Binds the extended modem configuration page's labels and combo boxes to named variables, and
 * presets and locks the serial port settings according to the selected HART interface type. The
 * constructor links each label and its combo box to one shared variable name.
 * SetHartCommInterfaceType sets which serial combo boxes can be edited, through the two private
 * helpers that lock or unlock all five serial settings. WriteValues writes nothing while the page
 * is hidden.
 */
#region

using GuiControls.Controls;
using SDKTYPELIBLib;
using System.Runtime.InteropServices;
using CommDTM.Variables;
using GuiControls.Interfaces;

#endregion

namespace CommDTM.UI.Display
{
    [ComVisible(false)]
    internal sealed partial class ctrlDisplayExtendConfiguration : ctrlBaseDisplayControl
    {
        #region Constructor

        public ctrlDisplayExtendConfiguration()
            : base(OBJID.MenuConfigurationExtModem.ToString(), false)
        {
            // Must run first: the control fields are null until InitializeComponent creates them.
            InitializeComponent();

            // Each label and its combo box get the same variable name, so both are bound to one
            // variable.
            lblSerialInterface.VariableName = OBJID.VarSerialInterface.ToString();
            cmbSerialInterface.VariableName = OBJID.VarSerialInterface.ToString();
            
            lblBaudrate.VariableName = OBJID.VarBaudRate.ToString();
            cmbBaudrate.VariableName = OBJID.VarBaudRate.ToString();

            lblNumberOfStopBits.VariableName = OBJID.VarNumofStopBits.ToString();
            cmbNumberOfStopBits.VariableName = OBJID.VarNumofStopBits.ToString();

            lblRTSControl.VariableName = OBJID.VarRts.ToString();
            cmbRTSControl.VariableName = OBJID.VarRts.ToString();
            
            lblDTRControl.VariableName = OBJID.VarDtr.ToString();
            cmbDTRControl.VariableName = OBJID.VarDtr.ToString();
            
            lblParity.VariableName = OBJID.VarParity.ToString();
            cmbParity.VariableName = OBJID.VarParity.ToString();

            // The section headings bind only a label, with no matching combo box.
            lblHARTProtocol.VariableName = OBJID.LabelHartProtocoll.ToString();

            lblMaster.VariableName = OBJID.VarMasterType.ToString();
            cmbMaster.VariableName = OBJID.VarMasterType.ToString();
            
            lblPreamble.VariableName = OBJID.VarPreambleCount.ToString();
            cmbPreamble.VariableName = OBJID.VarPreambleCount.ToString();
            
            lblNumberOfCommunicationretries.VariableName = OBJID.VarRetries.ToString();
            cmbNumberOfCommunicationretries.VariableName = OBJID.VarRetries.ToString();

            lblAddressScan.VariableName = OBJID.LabelAddressScan.ToString();

            lblStartAddress.VariableName = OBJID.VarScanStartAddress.ToString();
            cmbStartAddress.VariableName = OBJID.VarScanStartAddress.ToString();

            lblEndAddress.VariableName = OBJID.VarScanStopAddress.ToString();
            cmbEndAddress.VariableName = OBJID.VarScanStopAddress.ToString();
            
            // The unit label uses its own Label id, while the timeout caption uses the timeout
            // variable itself.
            lblCommTimeoutUnit.VariableName = OBJID.LabelCommunicationTimeoutUnit.ToString();
            lblCommTimeout.VariableName = OBJID.VarCommunicationTimeout.ToString();
            cmbCommTimeout.VariableName = OBJID.VarCommunicationTimeout.ToString();
        }

        #endregion

        #region Display

        public override bool WriteValues()
        {
            // A hidden page returns true without calling the base writer, so its values are never
            // written and it never reports a failure.
            return (Visible == false) || base.WriteValues();
        }

        /// <summary>
        /// With fromBackend true, no presets are applied and only the lock state changes, so values
        /// that are already loaded stay as they are.
        /// </summary>
        public void SetHartCommInterfaceType(VarCommunicationInterface.CommunicationInterfaceType commInterfaceType, bool fromBackend)
        {
            switch (commInterfaceType)
            {
                case VarCommunicationInterface.CommunicationInterfaceType.HARTModem:
                    if (!fromBackend)
                    {
                        // The combo boxes are unlocked before the preset indices are set and
                        // locked again afterwards.
                        EnableAllSerialSettingsControls();
                        // The presets are list positions, not values, so they depend on the order
                        // of each combo box's item list.
                        cmbBaudrate.SelectedIndex = 0;
                        cmbNumberOfStopBits.SelectedIndex = 0;
                        cmbParity.SelectedIndex = 1;
                        cmbDTRControl.SelectedIndex = 0;
                        cmbRTSControl.SelectedIndex = 0;
                    }
                    DisableAllSerialSettingsControls();
                    break;
                // Same order as the modem case, with different preset positions.
                case VarCommunicationInterface.CommunicationInterfaceType.HARTMultiplexerModem:
                    if (!fromBackend)
                    {
                        EnableAllSerialSettingsControls();
                        cmbBaudrate.SelectedIndex = 5;
                        cmbNumberOfStopBits.SelectedIndex = 0;
                        cmbParity.SelectedIndex = 1;
                        cmbDTRControl.SelectedIndex = 1;
                        cmbRTSControl.SelectedIndex = 3;
                    }
                    // After all five are locked, baudrate and RTS are unlocked again, so only
                    // those two stay editable.
                    DisableAllSerialSettingsControls();
                    ((IBaseVariableManager)cmbBaudrate).Unlock();
                    ((IBaseVariableManager)cmbRTSControl).Unlock();
                    break;
                // Any other interface type unlocks all five serial settings and drops their
                // unsaved edits.
                default:
                    EnableAllSerialSettingsControls();
                    cmbBaudrate.DiscardUnsavedChanges();
                    cmbNumberOfStopBits.DiscardUnsavedChanges();
                    cmbParity.DiscardUnsavedChanges();
                    cmbDTRControl.DiscardUnsavedChanges();
                    cmbRTSControl.DiscardUnsavedChanges();
                    break;
            }
        }

        /// <summary>
        /// Unlocks exactly the five serial settings combo boxes; the other combo boxes are left as
        /// they are.
        /// </summary>
        private void EnableAllSerialSettingsControls()
        {
            ((IBaseVariableManager)cmbBaudrate).Unlock();
            ((IBaseVariableManager)cmbNumberOfStopBits).Unlock();
            ((IBaseVariableManager)cmbDTRControl).Unlock();
            ((IBaseVariableManager)cmbRTSControl).Unlock();
            ((IBaseVariableManager)cmbParity).Unlock();
        }

        /// <summary>
        /// Locks the same five combo boxes that EnableAllSerialSettingsControls unlocks.
        /// </summary>
        private void DisableAllSerialSettingsControls()
        {
            ((IBaseVariableManager)cmbBaudrate).Lock();
            ((IBaseVariableManager)cmbNumberOfStopBits).Lock();
            ((IBaseVariableManager)cmbDTRControl).Lock();
            ((IBaseVariableManager)cmbRTSControl).Lock();
            ((IBaseVariableManager)cmbParity).Lock();
        }

        #endregion
    }
}
