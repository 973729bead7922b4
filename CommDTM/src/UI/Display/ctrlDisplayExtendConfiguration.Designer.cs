#region

using System.Drawing;
using System.Windows.Forms;
using GuiControls.Controls;

#endregion

namespace CommDTM.UI.Display
{
    internal sealed partial class ctrlDisplayExtendConfiguration
    {
        private BaseLabel lblSerialInterface;
        private BaseLabel lblHARTProtocol;
        private BaseLabel lblAddressScan;
        private BaseLabel lblCommTimeout;
        private BaseComboBox cmbSerialInterface;
        private BaseComboBox cmbMaster;
        private BaseComboBox cmbNumberOfCommunicationretries;
        private BaseComboBox cmbPreamble;
        private BaseComboBox cmbStartAddress;
        private BaseComboBox cmbEndAddress;
        private BaseLabel lblMaster;
        private BaseLabel lblPreamble;
        private BaseLabel lblNumberOfCommunicationretries;
        private BaseLabel lblStartAddress;
        private BaseLabel lblEndAddress;
        private BaseComboBox cmbCommTimeout;
        private BaseLabel lblCommTimeoutUnit;
        private BaseLabel lblBaudrate;
        private BaseLabel lblRTSControl;
        private BaseComboBox cmbBaudrate;
        private BaseComboBox cmbRTSControl;
        private BaseLabel lblNumberOfStopBits;
        private BaseLabel lblDTRControl;
        private BaseLabel lblParity;
        private BaseComboBox cmbNumberOfStopBits;
        private BaseComboBox cmbDTRControl;
        private BaseComboBox cmbParity;

        private void InitializeComponent()
        {
            this.lblSerialInterface = new GuiControls.Controls.BaseLabel();
            this.lblHARTProtocol = new GuiControls.Controls.BaseLabel();
            this.lblAddressScan = new GuiControls.Controls.BaseLabel();
            this.lblCommTimeout = new GuiControls.Controls.BaseLabel();
            this.cmbSerialInterface = new GuiControls.Controls.BaseComboBox();
            this.cmbMaster = new GuiControls.Controls.BaseComboBox();
            this.cmbNumberOfCommunicationretries = new GuiControls.Controls.BaseComboBox();
            this.cmbPreamble = new GuiControls.Controls.BaseComboBox();
            this.cmbStartAddress = new GuiControls.Controls.BaseComboBox();
            this.cmbEndAddress = new GuiControls.Controls.BaseComboBox();
            this.lblMaster = new GuiControls.Controls.BaseLabel();
            this.lblPreamble = new GuiControls.Controls.BaseLabel();
            this.lblNumberOfCommunicationretries = new GuiControls.Controls.BaseLabel();
            this.lblStartAddress = new GuiControls.Controls.BaseLabel();
            this.lblEndAddress = new GuiControls.Controls.BaseLabel();
            this.cmbCommTimeout = new GuiControls.Controls.BaseComboBox();
            this.lblCommTimeoutUnit = new GuiControls.Controls.BaseLabel();
            this.lblBaudrate = new GuiControls.Controls.BaseLabel();
            this.lblRTSControl = new GuiControls.Controls.BaseLabel();
            this.cmbBaudrate = new GuiControls.Controls.BaseComboBox();
            this.cmbRTSControl = new GuiControls.Controls.BaseComboBox();
            this.lblNumberOfStopBits = new GuiControls.Controls.BaseLabel();
            this.lblDTRControl = new GuiControls.Controls.BaseLabel();
            this.lblParity = new GuiControls.Controls.BaseLabel();
            this.cmbNumberOfStopBits = new GuiControls.Controls.BaseComboBox();
            this.cmbDTRControl = new GuiControls.Controls.BaseComboBox();
            this.cmbParity = new GuiControls.Controls.BaseComboBox();
            this.SuspendLayout();
            // 
            // lblSerialInterface
            // 
            this.lblSerialInterface.AccessType = SDKTYPELIBLib.enumSDKAccessType.ACCESS_USER;
            this.lblSerialInterface.AutoSize = true;
            this.lblSerialInterface.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblSerialInterface.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblSerialInterface.Location = new System.Drawing.Point(30, 19);
            this.lblSerialInterface.Name = "lblSerialInterface";
            this.lblSerialInterface.Size = new System.Drawing.Size(80, 17);
            this.lblSerialInterface.Supplement = "";
            this.lblSerialInterface.TabIndex = 106;
            this.lblSerialInterface.Text = "Serial Interface";
            this.lblSerialInterface.UseCompatibleTextRendering = true;
            this.lblSerialInterface.UseValidity = true;
            this.lblSerialInterface.VariableName = "";
            this.lblSerialInterface.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.AutoWrite;
            // 
            // lblHARTProtocol
            // 
            this.lblHARTProtocol.AccessType = SDKTYPELIBLib.enumSDKAccessType.ACCESS_USER;
            this.lblHARTProtocol.AutoSize = true;
            this.lblHARTProtocol.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblHARTProtocol.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblHARTProtocol.Location = new System.Drawing.Point(30, 185);
            this.lblHARTProtocol.Name = "lblHARTProtocol";
            this.lblHARTProtocol.Size = new System.Drawing.Size(79, 13);
            this.lblHARTProtocol.Supplement = "";
            this.lblHARTProtocol.TabIndex = 108;
            this.lblHARTProtocol.Text = "HART Protocol";
            this.lblHARTProtocol.UseValidity = true;
            this.lblHARTProtocol.VariableName = "";
            this.lblHARTProtocol.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.AutoWrite;
            // 
            // lblAddressScan
            // 
            this.lblAddressScan.AccessType = SDKTYPELIBLib.enumSDKAccessType.ACCESS_USER;
            this.lblAddressScan.AutoSize = true;
            this.lblAddressScan.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblAddressScan.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblAddressScan.Location = new System.Drawing.Point(30, 273);
            this.lblAddressScan.Name = "lblAddressScan";
            this.lblAddressScan.Size = new System.Drawing.Size(73, 13);
            this.lblAddressScan.Supplement = "";
            this.lblAddressScan.TabIndex = 109;
            this.lblAddressScan.Text = "Address Scan";
            this.lblAddressScan.UseValidity = true;
            this.lblAddressScan.VariableName = "";
            this.lblAddressScan.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.AutoWrite;
            // 
            // lblCommTimeout
            // 
            this.lblCommTimeout.AccessType = SDKTYPELIBLib.enumSDKAccessType.ACCESS_USER;
            this.lblCommTimeout.AutoSize = true;
            this.lblCommTimeout.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblCommTimeout.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblCommTimeout.Location = new System.Drawing.Point(30, 333);
            this.lblCommTimeout.Name = "lblCommTimeout";
            this.lblCommTimeout.Size = new System.Drawing.Size(120, 13);
            this.lblCommTimeout.Supplement = "";
            this.lblCommTimeout.TabIndex = 110;
            this.lblCommTimeout.Text = "Communication Timeout";
            this.lblCommTimeout.UseValidity = true;
            this.lblCommTimeout.VariableName = "";
            this.lblCommTimeout.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.AutoWrite;
            // 
            // cmbSerialInterface
            // 
            this.cmbSerialInterface.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSerialInterface.FormattingEnabled = true;
            this.cmbSerialInterface.ItemVariable = "VarSerialInterfaceList";
            this.cmbSerialInterface.Location = new System.Drawing.Point(218, 18);
            this.cmbSerialInterface.Name = "cmbSerialInterface";
            this.cmbSerialInterface.ReadOnlyBackColor = Color.Empty;
            this.cmbSerialInterface.Scope = "GLOBAL";
            this.cmbSerialInterface.ShowEnumItems = GuiControls.Controls.enumSDKShowEnumItems.UseItemVariable;
            this.cmbSerialInterface.Size = new System.Drawing.Size(436, 21);
            this.cmbSerialInterface.TabIndex = 0;
            // 
            // cmbMaster
            // 
            this.cmbMaster.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMaster.FormattingEnabled = true;
            this.cmbMaster.ItemVariable = "";
            this.cmbMaster.Location = new System.Drawing.Point(467, 183);
            this.cmbMaster.Name = "cmbMaster";
            this.cmbMaster.ReadOnlyBackColor = Color.Empty;
            this.cmbMaster.Scope = "GLOBAL";
            this.cmbMaster.ShowEnumItems = GuiControls.Controls.enumSDKShowEnumItems.AllItems;
            this.cmbMaster.Size = new System.Drawing.Size(187, 21);
            this.cmbMaster.TabIndex = 6;
            // 
            // cmbNumberOfCommunicationretries
            // 
            this.cmbNumberOfCommunicationretries.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbNumberOfCommunicationretries.FormattingEnabled = true;
            this.cmbNumberOfCommunicationretries.ItemVariable = "";
            this.cmbNumberOfCommunicationretries.Location = new System.Drawing.Point(467, 234);
            this.cmbNumberOfCommunicationretries.Name = "cmbNumberOfCommunicationretries";
            this.cmbNumberOfCommunicationretries.ReadOnlyBackColor = Color.Empty;
            this.cmbNumberOfCommunicationretries.Scope = "GLOBAL";
            this.cmbNumberOfCommunicationretries.ShowEnumItems = GuiControls.Controls.enumSDKShowEnumItems.AllItems;
            this.cmbNumberOfCommunicationretries.Size = new System.Drawing.Size(187, 21);
            this.cmbNumberOfCommunicationretries.TabIndex = 8;
            // 
            // cmbPreamble
            // 
            this.cmbPreamble.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPreamble.FormattingEnabled = true;
            this.cmbPreamble.ItemVariable = "";
            this.cmbPreamble.Location = new System.Drawing.Point(467, 209);
            this.cmbPreamble.Name = "cmbPreamble";
            this.cmbPreamble.ReadOnlyBackColor = Color.Empty;
            this.cmbPreamble.Scope = "GLOBAL";
            this.cmbPreamble.ShowEnumItems = GuiControls.Controls.enumSDKShowEnumItems.AllItems;
            this.cmbPreamble.Size = new System.Drawing.Size(187, 21);
            this.cmbPreamble.TabIndex = 7;
            // 
            // cmbStartAddress
            // 
            this.cmbStartAddress.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbStartAddress.FormattingEnabled = true;
            this.cmbStartAddress.ItemVariable = "VarScanStartAddressList";
            this.cmbStartAddress.Location = new System.Drawing.Point(467, 269);
            this.cmbStartAddress.Name = "cmbStartAddress";
            this.cmbStartAddress.ReadOnlyBackColor = Color.Empty;
            this.cmbStartAddress.Scope = "GLOBAL";
            this.cmbStartAddress.ShowEnumItems = GuiControls.Controls.enumSDKShowEnumItems.UseItemVariable;
            this.cmbStartAddress.Size = new System.Drawing.Size(187, 21);
            this.cmbStartAddress.TabIndex = 9;
            // 
            // cmbEndAddress
            // 
            this.cmbEndAddress.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbEndAddress.FormattingEnabled = true;
            this.cmbEndAddress.ItemVariable = "VarScanStopAddressList";
            this.cmbEndAddress.Location = new System.Drawing.Point(467, 295);
            this.cmbEndAddress.Name = "cmbEndAddress";
            this.cmbEndAddress.ReadOnlyBackColor = Color.Empty;
            this.cmbEndAddress.Scope = "GLOBAL";
            this.cmbEndAddress.ShowEnumItems = GuiControls.Controls.enumSDKShowEnumItems.UseItemVariable;
            this.cmbEndAddress.Size = new System.Drawing.Size(187, 21);
            this.cmbEndAddress.TabIndex = 10;
            // 
            // lblMaster
            // 
            this.lblMaster.AccessType = SDKTYPELIBLib.enumSDKAccessType.ACCESS_USER;
            this.lblMaster.AutoSize = true;
            this.lblMaster.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblMaster.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblMaster.Location = new System.Drawing.Point(218, 185);
            this.lblMaster.Name = "lblMaster";
            this.lblMaster.Size = new System.Drawing.Size(39, 13);
            this.lblMaster.Supplement = "";
            this.lblMaster.TabIndex = 118;
            this.lblMaster.Text = "Master";
            this.lblMaster.UseValidity = true;
            this.lblMaster.VariableName = "";
            this.lblMaster.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.AutoWrite;
            // 
            // lblPreamble
            // 
            this.lblPreamble.AccessType = SDKTYPELIBLib.enumSDKAccessType.ACCESS_USER;
            this.lblPreamble.AutoSize = true;
            this.lblPreamble.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblPreamble.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblPreamble.Location = new System.Drawing.Point(218, 210);
            this.lblPreamble.Name = "lblPreamble";
            this.lblPreamble.Size = new System.Drawing.Size(51, 13);
            this.lblPreamble.Supplement = "";
            this.lblPreamble.TabIndex = 119;
            this.lblPreamble.Text = "Preamble";
            this.lblPreamble.UseValidity = true;
            this.lblPreamble.VariableName = "";
            this.lblPreamble.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.AutoWrite;
            // 
            // lblNumberOfCommunicationretries
            // 
            this.lblNumberOfCommunicationretries.AccessType = SDKTYPELIBLib.enumSDKAccessType.ACCESS_USER;
            this.lblNumberOfCommunicationretries.AutoSize = true;
            this.lblNumberOfCommunicationretries.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblNumberOfCommunicationretries.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblNumberOfCommunicationretries.Location = new System.Drawing.Point(218, 236);
            this.lblNumberOfCommunicationretries.Name = "lblNumberOfCommunicationretries";
            this.lblNumberOfCommunicationretries.Size = new System.Drawing.Size(164, 13);
            this.lblNumberOfCommunicationretries.Supplement = "";
            this.lblNumberOfCommunicationretries.TabIndex = 120;
            this.lblNumberOfCommunicationretries.Text = "Number of Communication Reries";
            this.lblNumberOfCommunicationretries.UseValidity = true;
            this.lblNumberOfCommunicationretries.VariableName = "";
            this.lblNumberOfCommunicationretries.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.AutoWrite;
            // 
            // lblStartAddress
            // 
            this.lblStartAddress.AccessType = SDKTYPELIBLib.enumSDKAccessType.ACCESS_USER;
            this.lblStartAddress.AutoSize = true;
            this.lblStartAddress.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblStartAddress.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblStartAddress.Location = new System.Drawing.Point(218, 273);
            this.lblStartAddress.Name = "lblStartAddress";
            this.lblStartAddress.Size = new System.Drawing.Size(70, 13);
            this.lblStartAddress.Supplement = "";
            this.lblStartAddress.TabIndex = 121;
            this.lblStartAddress.Text = "Start Address";
            this.lblStartAddress.UseValidity = true;
            this.lblStartAddress.VariableName = "";
            this.lblStartAddress.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.AutoWrite;
            // 
            // lblEndAddress
            // 
            this.lblEndAddress.AccessType = SDKTYPELIBLib.enumSDKAccessType.ACCESS_USER;
            this.lblEndAddress.AutoSize = true;
            this.lblEndAddress.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblEndAddress.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblEndAddress.Location = new System.Drawing.Point(218, 299);
            this.lblEndAddress.Name = "lblEndAddress";
            this.lblEndAddress.Size = new System.Drawing.Size(67, 13);
            this.lblEndAddress.Supplement = "";
            this.lblEndAddress.TabIndex = 122;
            this.lblEndAddress.Text = "End Address";
            this.lblEndAddress.UseValidity = true;
            this.lblEndAddress.VariableName = "";
            this.lblEndAddress.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.AutoWrite;
            // 
            // cmbCommTimeout
            // 
            this.cmbCommTimeout.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCommTimeout.DropDownWidth = 70;
            this.cmbCommTimeout.FormattingEnabled = true;
            this.cmbCommTimeout.ItemVariable = "VarCommunicationTimeoutList";
            this.cmbCommTimeout.Location = new System.Drawing.Point(467, 330);
            this.cmbCommTimeout.Name = "cmbCommTimeout";
            this.cmbCommTimeout.ReadOnlyBackColor = Color.Empty;
            this.cmbCommTimeout.Scope = "GLOBAL";
            this.cmbCommTimeout.ShowEnumItems = GuiControls.Controls.enumSDKShowEnumItems.UseItemVariable;
            this.cmbCommTimeout.Size = new System.Drawing.Size(174, 21);
            this.cmbCommTimeout.TabIndex = 11;
            // 
            // lblCommTimeoutUnit
            // 
            this.lblCommTimeoutUnit.AccessType = SDKTYPELIBLib.enumSDKAccessType.ACCESS_USER;
            this.lblCommTimeoutUnit.AutoSize = true;
            this.lblCommTimeoutUnit.ImageAlign = ContentAlignment.BottomRight;
            this.lblCommTimeoutUnit.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblCommTimeoutUnit.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblCommTimeoutUnit.Location = new System.Drawing.Point(642, 333);
            this.lblCommTimeoutUnit.Name = "lblCommTimeoutUnit";
            this.lblCommTimeoutUnit.Size = new System.Drawing.Size(12, 13);
            this.lblCommTimeoutUnit.Supplement = "";
            this.lblCommTimeoutUnit.TabIndex = 124;
            this.lblCommTimeoutUnit.Text = "s";
            this.lblCommTimeoutUnit.UseValidity = true;
            this.lblCommTimeoutUnit.VariableName = "";
            this.lblCommTimeoutUnit.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.AutoWrite;
            // 
            // lblBaudrate
            // 
            this.lblBaudrate.AccessType = SDKTYPELIBLib.enumSDKAccessType.ACCESS_USER;
            this.lblBaudrate.AutoSize = true;
            this.lblBaudrate.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblBaudrate.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblBaudrate.Location = new System.Drawing.Point(218, 44);
            this.lblBaudrate.Name = "lblBaudrate";
            this.lblBaudrate.Size = new System.Drawing.Size(50, 13);
            this.lblBaudrate.Supplement = "";
            this.lblBaudrate.TabIndex = 125;
            this.lblBaudrate.Text = "Baudrate";
            this.lblBaudrate.UseValidity = true;
            this.lblBaudrate.VariableName = "";
            this.lblBaudrate.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.AutoWrite;
            // 
            // lblRTSControl
            // 
            this.lblRTSControl.AccessType = SDKTYPELIBLib.enumSDKAccessType.ACCESS_USER;
            this.lblRTSControl.AutoSize = true;
            this.lblRTSControl.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblRTSControl.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblRTSControl.Location = new System.Drawing.Point(218, 148);
            this.lblRTSControl.Name = "lblRTSControl";
            this.lblRTSControl.Size = new System.Drawing.Size(65, 13);
            this.lblRTSControl.Supplement = "";
            this.lblRTSControl.TabIndex = 126;
            this.lblRTSControl.Text = "RTS Control";
            this.lblRTSControl.UseValidity = true;
            this.lblRTSControl.VariableName = "";
            this.lblRTSControl.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.AutoWrite;
            // 
            // cmbBaudrate
            // 
            this.cmbBaudrate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBaudrate.FormattingEnabled = true;
            this.cmbBaudrate.ItemVariable = "";
            this.cmbBaudrate.Location = new System.Drawing.Point(467, 44);
            this.cmbBaudrate.Name = "cmbBaudrate";
            this.cmbBaudrate.ReadOnlyBackColor = Color.Empty;
            this.cmbBaudrate.Scope = "GLOBAL";
            this.cmbBaudrate.ShowEnumItems = GuiControls.Controls.enumSDKShowEnumItems.AllItems;
            this.cmbBaudrate.Size = new System.Drawing.Size(187, 21);
            this.cmbBaudrate.TabIndex = 1;
            // 
            // cmbRTSControl
            // 
            this.cmbRTSControl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRTSControl.FormattingEnabled = true;
            this.cmbRTSControl.ItemVariable = "";
            this.cmbRTSControl.Location = new System.Drawing.Point(467, 148);
            this.cmbRTSControl.Name = "cmbRTSControl";
            this.cmbRTSControl.ReadOnlyBackColor = Color.Empty;
            this.cmbRTSControl.Scope = "GLOBAL";
            this.cmbRTSControl.ShowEnumItems = GuiControls.Controls.enumSDKShowEnumItems.AllItems;
            this.cmbRTSControl.Size = new System.Drawing.Size(187, 21);
            this.cmbRTSControl.TabIndex = 3;
            // 
            // lblNumberOfStopBits
            // 
            this.lblNumberOfStopBits.AccessType = SDKTYPELIBLib.enumSDKAccessType.ACCESS_USER;
            this.lblNumberOfStopBits.AutoSize = true;
            this.lblNumberOfStopBits.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblNumberOfStopBits.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblNumberOfStopBits.Location = new System.Drawing.Point(218, 70);
            this.lblNumberOfStopBits.Name = "lblNumberOfStopBits";
            this.lblNumberOfStopBits.Size = new System.Drawing.Size(101, 13);
            this.lblNumberOfStopBits.Supplement = "";
            this.lblNumberOfStopBits.TabIndex = 129;
            this.lblNumberOfStopBits.Text = "Number of Stop Bits";
            this.lblNumberOfStopBits.UseValidity = true;
            this.lblNumberOfStopBits.VariableName = "";
            this.lblNumberOfStopBits.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.AutoWrite;
            // 
            // lblDTRControl
            // 
            this.lblDTRControl.AccessType = SDKTYPELIBLib.enumSDKAccessType.ACCESS_USER;
            this.lblDTRControl.AutoSize = true;
            this.lblDTRControl.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblDTRControl.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblDTRControl.Location = new System.Drawing.Point(218, 122);
            this.lblDTRControl.Name = "lblDTRControl";
            this.lblDTRControl.Size = new System.Drawing.Size(66, 13);
            this.lblDTRControl.Supplement = "";
            this.lblDTRControl.TabIndex = 130;
            this.lblDTRControl.Text = "DTR Control";
            this.lblDTRControl.UseValidity = true;
            this.lblDTRControl.VariableName = "";
            this.lblDTRControl.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.AutoWrite;
            // 
            // lblParity
            // 
            this.lblParity.AccessType = SDKTYPELIBLib.enumSDKAccessType.ACCESS_USER;
            this.lblParity.AutoSize = true;
            this.lblParity.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblParity.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblParity.Location = new System.Drawing.Point(218, 96);
            this.lblParity.Name = "lblParity";
            this.lblParity.Size = new System.Drawing.Size(33, 13);
            this.lblParity.Supplement = "";
            this.lblParity.TabIndex = 131;
            this.lblParity.Text = "Parity";
            this.lblParity.UseValidity = true;
            this.lblParity.VariableName = "";
            this.lblParity.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.AutoWrite;
            // 
            // cmbNumberOfStopBits
            // 
            this.cmbNumberOfStopBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbNumberOfStopBits.FormattingEnabled = true;
            this.cmbNumberOfStopBits.ItemVariable = "";
            this.cmbNumberOfStopBits.Location = new System.Drawing.Point(467, 70);
            this.cmbNumberOfStopBits.Name = "cmbNumberOfStopBits";
            this.cmbNumberOfStopBits.ReadOnlyBackColor = Color.Empty;
            this.cmbNumberOfStopBits.Scope = "GLOBAL";
            this.cmbNumberOfStopBits.ShowEnumItems = GuiControls.Controls.enumSDKShowEnumItems.AllItems;
            this.cmbNumberOfStopBits.Size = new System.Drawing.Size(187, 21);
            this.cmbNumberOfStopBits.TabIndex = 2;
            // 
            // cmbDTRControl
            // 
            this.cmbDTRControl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDTRControl.FormattingEnabled = true;
            this.cmbDTRControl.ItemVariable = "";
            this.cmbDTRControl.Location = new System.Drawing.Point(467, 122);
            this.cmbDTRControl.Name = "cmbDTRControl";
            this.cmbDTRControl.ReadOnlyBackColor = Color.Empty;
            this.cmbDTRControl.Scope = "GLOBAL";
            this.cmbDTRControl.ShowEnumItems = GuiControls.Controls.enumSDKShowEnumItems.AllItems;
            this.cmbDTRControl.Size = new System.Drawing.Size(187, 21);
            this.cmbDTRControl.TabIndex = 4;
            // 
            // cmbParity
            // 
            this.cmbParity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbParity.FormattingEnabled = true;
            this.cmbParity.ItemVariable = "";
            this.cmbParity.Location = new System.Drawing.Point(467, 96);
            this.cmbParity.Name = "cmbParity";
            this.cmbParity.ReadOnlyBackColor = Color.Empty;
            this.cmbParity.Scope = "GLOBAL";
            this.cmbParity.ShowEnumItems = GuiControls.Controls.enumSDKShowEnumItems.AllItems;
            this.cmbParity.Size = new System.Drawing.Size(187, 21);
            this.cmbParity.TabIndex = 5;
            // 
            // ctrlDisplayExtendConfiguration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cmbParity);
            this.Controls.Add(this.cmbDTRControl);
            this.Controls.Add(this.cmbNumberOfStopBits);
            this.Controls.Add(this.lblParity);
            this.Controls.Add(this.lblDTRControl);
            this.Controls.Add(this.lblNumberOfStopBits);
            this.Controls.Add(this.cmbRTSControl);
            this.Controls.Add(this.cmbBaudrate);
            this.Controls.Add(this.lblRTSControl);
            this.Controls.Add(this.lblBaudrate);
            this.Controls.Add(this.lblCommTimeoutUnit);
            this.Controls.Add(this.cmbCommTimeout);
            this.Controls.Add(this.lblEndAddress);
            this.Controls.Add(this.lblStartAddress);
            this.Controls.Add(this.lblNumberOfCommunicationretries);
            this.Controls.Add(this.lblPreamble);
            this.Controls.Add(this.lblMaster);
            this.Controls.Add(this.cmbEndAddress);
            this.Controls.Add(this.cmbPreamble);
            this.Controls.Add(this.cmbNumberOfCommunicationretries);
            this.Controls.Add(this.cmbMaster);
            this.Controls.Add(this.cmbSerialInterface);
            this.Controls.Add(this.lblCommTimeout);
            this.Controls.Add(this.lblAddressScan);
            this.Controls.Add(this.lblHARTProtocol);
            this.Controls.Add(this.lblSerialInterface);
            this.Controls.Add(this.cmbStartAddress);
            this.Name = "ctrlDisplayExtendConfiguration";
            this.Size = new System.Drawing.Size(687, 415);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
