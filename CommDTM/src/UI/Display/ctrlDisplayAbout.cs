using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using SDKTYPELIBLib;

namespace CommDTM.UI.Display
{
    public class ctrlDisplayAbout : ctrlBaseDisplayControl
    {
        /// <summary>
        /// The {0} slot is the only placeholder and receives just the parsed year.
        /// </summary>
        private const string CopyrightTemplate = "Copyright © {0} Dordevel+Quadalio GmbH - All Rights Reserved.";
        #region Constructors
        /// <summary>
        /// Delegates with an empty display name, so the designer and other callers without a name
        /// still go through the full constructor.
        /// </summary>
        public ctrlDisplayAbout()
            : this("")
        { }
        public ctrlDisplayAbout(string displayname)
            : base(displayname, false)
        {
            InitializeComponent();
            // These run after InitializeComponent because it sets every label to Label. Set
            // earlier, they would be overwritten.
            this.lblDevice.LabelType = GuiControls.Controls.EnumBaseLabelType.Value;
            this.lblDtmVersion.LabelType = GuiControls.Controls.EnumBaseLabelType.Value;
            this.lblBuildDate.LabelType = GuiControls.Controls.EnumBaseLabelType.Value;
            this.lblInstallPath.LabelType = GuiControls.Controls.EnumBaseLabelType.Value;
            this.lblManufacturer.LabelType = GuiControls.Controls.EnumBaseLabelType.Value;
            // Fixed after InitializeComponent, replacing the designer's empty text.
            this.lblManufacturer.Text = "Dordevel+Quadalio GmbH";
        }

        #endregion Constructors
        #region Dispose
        //Control overrides dispose to clean up the component list.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // Runs whether or not disposing is true, so the base class cleans up on both paths.
            base.Dispose(disposing);
        }
        #endregion Dispose
        #region Component Designer generated code
        private GuiControls.Controls.BaseLabel baseLabel1;
        private GuiControls.Controls.BaseLabel lblCDevice;
        private GuiControls.Controls.BaseLabel lblDevice;
        private GuiControls.Controls.BaseLabel lblCDtmVersion;
        private GuiControls.Controls.BaseLabel lblDtmVersion;
        private GuiControls.Controls.BaseLabel lblCBuildDate;
        private GuiControls.Controls.BaseLabel lblBuildDate;
        private GuiControls.Controls.BaseLabel lblCInstallPath;
        private GuiControls.Controls.BaseLabel lblInstallPath;
        private GuiControls.Controls.BaseLabel lblCManufacturer;
        private GuiControls.Controls.BaseLabel lblManufacturer;
        private readonly System.ComponentModel.Container components;

        //NOTE: The following procedure is required by the Windows Form Designer

        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.

        #region Initialize Component
        private void InitializeComponent()
        {
            this.baseLabel1 = new GuiControls.Controls.BaseLabel();
            this.lblCDevice = new GuiControls.Controls.BaseLabel();
            this.lblDevice = new GuiControls.Controls.BaseLabel();
            this.lblCDtmVersion = new GuiControls.Controls.BaseLabel();
            this.lblDtmVersion = new GuiControls.Controls.BaseLabel();
            this.lblCBuildDate = new GuiControls.Controls.BaseLabel();
            this.lblBuildDate = new GuiControls.Controls.BaseLabel();
            this.lblCInstallPath = new GuiControls.Controls.BaseLabel();
            this.lblInstallPath = new GuiControls.Controls.BaseLabel();
            this.lblCManufacturer = new GuiControls.Controls.BaseLabel();
            this.lblManufacturer = new GuiControls.Controls.BaseLabel();
            this.SuspendLayout();
            // 
            // baseLabel1
            // 
            this.baseLabel1.AccessType = enumSDKAccessType.ReadOnly;
            this.baseLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.baseLabel1.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.baseLabel1.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.baseLabel1.Location = new System.Drawing.Point(150, 182);
            this.baseLabel1.Name = "baseLabel1";
            this.baseLabel1.Size = new System.Drawing.Size(500, 24);
            this.baseLabel1.Supplement = "";
            this.baseLabel1.TabIndex = 12;
            this.baseLabel1.Text = "";
            this.baseLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.baseLabel1.UseValidity = true;
            this.baseLabel1.VariableName = "";
            this.baseLabel1.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.ExplicitTrigger;
            // 
            // lblCDevice
            // 
            this.lblCDevice.AccessType = enumSDKAccessType.ReadOnly;
            this.lblCDevice.BackColor = System.Drawing.Color.Transparent;
            this.lblCDevice.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCDevice.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblCDevice.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblCDevice.Location = new System.Drawing.Point(12, 9);
            this.lblCDevice.Name = "lblCDevice";
            this.lblCDevice.Size = new System.Drawing.Size(132, 24);
            this.lblCDevice.Supplement = "";
            this.lblCDevice.TabIndex = 85;
            this.lblCDevice.Text = "#Device#";
            this.lblCDevice.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblCDevice.UseValidity = true;
            this.lblCDevice.VariableName = "";
            this.lblCDevice.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.ExplicitTrigger;
            // 
            // lblDevice
            // 
            this.lblDevice.AccessType = enumSDKAccessType.ReadOnly;
            this.lblDevice.BackColor = System.Drawing.Color.Transparent;
            this.lblDevice.BorderStyle = BorderStyle.Fixed3D;
            this.lblDevice.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDevice.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblDevice.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblDevice.Location = new System.Drawing.Point(150, 9);
            this.lblDevice.Name = "lblDevice";
            this.lblDevice.Size = new System.Drawing.Size(500, 24);
            this.lblDevice.Supplement = "";
            this.lblDevice.TabIndex = 84;
            this.lblDevice.Text = "HART Communication DTM";
            this.lblDevice.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblDevice.UseValidity = true;
            this.lblDevice.VariableName = "";
            this.lblDevice.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.ExplicitTrigger;
            // 
            // lblCDtmVersion
            // 
            this.lblCDtmVersion.AccessType = enumSDKAccessType.ReadOnly;
            this.lblCDtmVersion.BackColor = System.Drawing.Color.Transparent;
            this.lblCDtmVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCDtmVersion.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblCDtmVersion.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblCDtmVersion.Location = new System.Drawing.Point(17, 42);
            this.lblCDtmVersion.Name = "lblCDtmVersion";
            this.lblCDtmVersion.Size = new System.Drawing.Size(127, 24);
            this.lblCDtmVersion.Supplement = "";
            this.lblCDtmVersion.TabIndex = 87;
            this.lblCDtmVersion.Text = "#DtmVersion#";
            this.lblCDtmVersion.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblCDtmVersion.UseValidity = true;
            this.lblCDtmVersion.VariableName = "";
            this.lblCDtmVersion.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.ExplicitTrigger;
            // 
            // lblDtmVersion
            // 
            this.lblDtmVersion.AccessType = enumSDKAccessType.ReadOnly;
            this.lblDtmVersion.BackColor = System.Drawing.Color.Transparent;
            this.lblDtmVersion.BorderStyle = BorderStyle.Fixed3D;
            this.lblDtmVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDtmVersion.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblDtmVersion.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblDtmVersion.Location = new System.Drawing.Point(150, 42);
            this.lblDtmVersion.Name = "lblDtmVersion";
            this.lblDtmVersion.Size = new System.Drawing.Size(500, 24);
            this.lblDtmVersion.Supplement = "";
            this.lblDtmVersion.TabIndex = 86;
            this.lblDtmVersion.Text = "1.0.0";
            this.lblDtmVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblDtmVersion.UseValidity = true;
            this.lblDtmVersion.VariableName = "";
            this.lblDtmVersion.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.ExplicitTrigger;
            // 
            // lblCBuildDate
            // 
            this.lblCBuildDate.AccessType = enumSDKAccessType.ReadOnly;
            this.lblCBuildDate.BackColor = System.Drawing.Color.Transparent;
            this.lblCBuildDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCBuildDate.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblCBuildDate.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblCBuildDate.Location = new System.Drawing.Point(22, 82);
            this.lblCBuildDate.Name = "lblCBuildDate";
            this.lblCBuildDate.Size = new System.Drawing.Size(122, 24);
            this.lblCBuildDate.Supplement = "";
            this.lblCBuildDate.TabIndex = 89;
            this.lblCBuildDate.Text = "#BuildDate#";
            this.lblCBuildDate.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblCBuildDate.UseValidity = true;
            this.lblCBuildDate.VariableName = "";
            this.lblCBuildDate.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.ExplicitTrigger;
            // 
            // lblBuildDate
            // 
            this.lblBuildDate.AccessType = enumSDKAccessType.ReadOnly;
            this.lblBuildDate.BackColor = System.Drawing.Color.Transparent;
            this.lblBuildDate.BorderStyle = BorderStyle.Fixed3D;
            this.lblBuildDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBuildDate.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblBuildDate.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblBuildDate.Location = new System.Drawing.Point(150, 82);
            this.lblBuildDate.Name = "lblBuildDate";
            this.lblBuildDate.Size = new System.Drawing.Size(500, 24);
            this.lblBuildDate.Supplement = "";
            this.lblBuildDate.TabIndex = 88;
            this.lblBuildDate.Text = "11/12/2024";
            this.lblBuildDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblBuildDate.UseValidity = true;
            this.lblBuildDate.VariableName = "";
            this.lblBuildDate.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.ExplicitTrigger;
            this.lblBuildDate.TextChanged += new System.EventHandler(this.lblBuildDate_TextChanged);
            // 
            // lblCInstallPath
            // 
            this.lblCInstallPath.AccessType = enumSDKAccessType.ReadOnly;
            this.lblCInstallPath.BackColor = System.Drawing.Color.Transparent;
            this.lblCInstallPath.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCInstallPath.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblCInstallPath.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblCInstallPath.Location = new System.Drawing.Point(17, 158);
            this.lblCInstallPath.Name = "lblCInstallPath";
            this.lblCInstallPath.Size = new System.Drawing.Size(127, 24);
            this.lblCInstallPath.Supplement = "";
            this.lblCInstallPath.TabIndex = 91;
            this.lblCInstallPath.Text = "#Install Path#";
            this.lblCInstallPath.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblCInstallPath.UseValidity = true;
            this.lblCInstallPath.VariableName = "";
            this.lblCInstallPath.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.ExplicitTrigger;
            // 
            // lblInstallPath
            // 
            this.lblInstallPath.AccessType = enumSDKAccessType.ReadOnly;
            this.lblInstallPath.AutoEllipsis = true;
            this.lblInstallPath.BackColor = System.Drawing.Color.Transparent;
            this.lblInstallPath.BorderStyle = BorderStyle.Fixed3D;
            this.lblInstallPath.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInstallPath.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblInstallPath.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblInstallPath.Location = new System.Drawing.Point(150, 158);
            this.lblInstallPath.Name = "lblInstallPath";
            this.lblInstallPath.Size = new System.Drawing.Size(500, 24);
            this.lblInstallPath.Supplement = "";
            this.lblInstallPath.TabIndex = 90;
            this.lblInstallPath.Text = "";
            this.lblInstallPath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblInstallPath.UseValidity = true;
            this.lblInstallPath.VariableName = "";
            this.lblInstallPath.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.ExplicitTrigger;
            // 
            // lblCManufacturer
            // 
            this.lblCManufacturer.AccessType = enumSDKAccessType.ReadOnly;
            this.lblCManufacturer.BackColor = System.Drawing.Color.Transparent;
            this.lblCManufacturer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCManufacturer.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblCManufacturer.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblCManufacturer.Location = new System.Drawing.Point(17, 121);
            this.lblCManufacturer.Name = "lblCManufacturer";
            this.lblCManufacturer.Size = new System.Drawing.Size(127, 24);
            this.lblCManufacturer.Supplement = "";
            this.lblCManufacturer.TabIndex = 92;
            this.lblCManufacturer.Text = "#Manufacturer#";
            this.lblCManufacturer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblCManufacturer.UseValidity = true;
            this.lblCManufacturer.VariableName = "";
            this.lblCManufacturer.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.ExplicitTrigger;
            // 
            // lblManufacturer
            // 
            this.lblManufacturer.AccessType = enumSDKAccessType.ReadOnly;
            this.lblManufacturer.BackColor = System.Drawing.Color.Transparent;
            this.lblManufacturer.BorderStyle = BorderStyle.Fixed3D;
            this.lblManufacturer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblManufacturer.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblManufacturer.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblManufacturer.Location = new System.Drawing.Point(150, 121);
            this.lblManufacturer.Name = "lblManufacturer";
            this.lblManufacturer.Size = new System.Drawing.Size(500, 24);
            this.lblManufacturer.Supplement = "";
            this.lblManufacturer.TabIndex = 93;
            this.lblManufacturer.Text = "";
            this.lblManufacturer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblManufacturer.UseValidity = true;
            this.lblManufacturer.VariableName = "";
            this.lblManufacturer.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.ExplicitTrigger;
            // 
            // ctrlDisplayAbout
            // 
            this.Controls.Add(this.lblManufacturer);
            this.Controls.Add(this.lblCManufacturer);
            this.Controls.Add(this.lblCInstallPath);
            this.Controls.Add(this.lblInstallPath);
            this.Controls.Add(this.lblCBuildDate);
            this.Controls.Add(this.lblBuildDate);
            this.Controls.Add(this.lblCDtmVersion);
            this.Controls.Add(this.lblDtmVersion);
            this.Controls.Add(this.lblCDevice);
            this.Controls.Add(this.lblDevice);
            this.Controls.Add(this.baseLabel1);
            this.Name = "ctrlDisplayAbout";
            this.Size = new System.Drawing.Size(1305, 217);
            this.ResumeLayout(false);

        } 
        #endregion

        #region Data Bindings
        /// <summary>
        /// Binds only the value label; the caption has its own property below.
        /// </summary>
        [DefaultValue("")]
        public string VariableDevice
        {
            get { return this.lblDevice.VariableName; }
            set { this.lblDevice.VariableName = value; }
        }

        /// <summary>
        /// Binds only the caption, so the device caption and value can follow different variables,
        /// unlike the other pairs.
        /// </summary>
        [DefaultValue("")]
        public string VariableLabelDevice
        {
            get { return this.lblCDevice.VariableName; }
            set { this.lblCDevice.VariableName = value; }
        }

        /// <summary>
        /// The getter reads only the caption label, and the setter binds the caption and value
        /// labels to the same variable. The same pattern holds for the build date, install path and
        /// manufacturer.
        /// </summary>
        [DefaultValue("")]
        public string VariableVersion
        {
            get { return this.lblCDtmVersion.VariableName; }
            set 
            { 
                this.lblCDtmVersion.VariableName = value;
                this.lblDtmVersion.VariableName = value;
            }
        }

        [DefaultValue("")]
        public string VariableBuildDate
        {
            get { return this.lblCBuildDate.VariableName; }
            set
            {
                this.lblCBuildDate.VariableName = value;
                this.lblBuildDate.VariableName = value;
            }
        }

        public void SetCopyrightInfo(string value)
        {
            DateTime copyrightDatetime;
            // Parsing follows the current culture's day and month order. A text in another
            // culture's order can fail, or be read with day and month swapped, but only the year
            // is used, so a swap does not change the output.
            if (DateTime.TryParse(value, DateTimeFormatInfo.CurrentInfo, DateTimeStyles.AssumeLocal, out copyrightDatetime))
            {
                // Invariant culture keeps the year as plain ASCII digits whatever the UI culture
                // is.
                this.baseLabel1.Text = string.Format(CultureInfo.InvariantCulture, CopyrightTemplate, copyrightDatetime.Year);
            }
        }
        [DefaultValue("")]
        public string VariableInstallPath
        {
            get { return this.lblCInstallPath.VariableName; }
            set
            {
                this.lblCInstallPath.VariableName = value;
                this.lblInstallPath.VariableName = value;
            }
        }

        [DefaultValue("")]
        public string VariableManufacturer
        {
            get { return this.lblCManufacturer.VariableName; }
            set
            {
                this.lblCManufacturer.VariableName = value;
                this.lblManufacturer.VariableName = value;
            }
        }

        #endregion Data Bindings
        #region Events
        private void lblBuildDate_TextChanged(object sender, EventArgs e)
        {
            //the date is set when the gui is initializet the copyright date is set here
            this.SetCopyrightInfo(this.lblBuildDate.Text);
        }
        #endregion Events
    }
}
#endregion Component Designer generated code
