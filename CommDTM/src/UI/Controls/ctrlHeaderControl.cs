/*
 * Builds a white header strip 83 pixels high in code, with two picture boxes that take no focus,
 * docked to opposite edges.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CommDTM.UI.Controls
{
    /// <summary>
    /// Header of every container page: the DTM name picture on the left and the manufacturer logo
    /// on the right, both from the assembly's Localization resources.
    /// </summary>
    public class ctrlHeaderControl : UserControl
    {
        private PictureBox picDtmName;
        private PictureBox picManufacturerLogo;

        public ctrlHeaderControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Layout stays suspended while both boxes are set up and added, so docking is not applied
        /// piecemeal during setup.
        /// </summary>
        private void InitializeComponent()
        {
            this.picDtmName = new System.Windows.Forms.PictureBox();
            this.picManufacturerLogo = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.picDtmName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picManufacturerLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // picDtmName
            // 
            this.picDtmName.Dock = System.Windows.Forms.DockStyle.Left;
            this.picDtmName.Image = CommDTM.Localization.Resources.DtmName;
            this.picDtmName.Name = "picDtmName";
            this.picDtmName.Size = new System.Drawing.Size(400, 83);
            this.picDtmName.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picDtmName.TabStop = false;
            // 
            // picManufacturerLogo
            // 
            this.picManufacturerLogo.Dock = System.Windows.Forms.DockStyle.Right;
            this.picManufacturerLogo.Image = CommDTM.Localization.Resources.ManufacturerLogo;
            this.picManufacturerLogo.Name = "picManufacturerLogo";
            this.picManufacturerLogo.Size = new System.Drawing.Size(200, 83);
            this.picManufacturerLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picManufacturerLogo.TabStop = false;
            // 
            // ctrlHeaderControl
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.picDtmName);
            this.Controls.Add(this.picManufacturerLogo);
            this.Name = "ctrlHeaderControl";
            this.Size = new System.Drawing.Size(754, 83);
            ((System.ComponentModel.ISupportInitialize)(this.picDtmName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picManufacturerLogo)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
